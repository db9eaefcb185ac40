using System.Collections.Generic;
using DraneTor;
using DraneTor.Entity;

namespace Tests
{
    /// <summary>Connectors made as a caller makes them, keyed for the stand-in exchange.</summary>
    public static class StandIn
    {
        /// <summary>The connector of apiType with key (default: its own key in accounts.json, "key-" + apiType in lower case).</summary>
        public static ServerRestApi Connect(string apiType, string key = null)
        {
            var api = new ServerRestApi(apiType);
            // The secret is base64 text, as some exchanges (Kraken) give theirs; the stand-in checks no signature.
            api.SetKey("c2VjcmV0", key ?? "key-" + apiType.ToLowerInvariant(), "passphrase");
            return api;
        }

        /// <summary>The available and the frozen amount of one currency in a get_balance list.</summary>
        public static (decimal, decimal) Holding(List<BalanceInfo> balances, string symbol)
        {
            var info = balances.Find(b => b.symbol == symbol);
            return (info.balance, info.frozen);
        }
    }
}

/*
 * Defines the operations each exchange client implements: set credentials, query ticker, depth,
 * order info, order list, klines, balance and difficulty, and place or cancel orders.
 */
using DraneTor.Entity;

using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace DraneTor
{
    public interface IRestApi
    {
        #region public method
        /// <summary>
        /// extend1 defaults to an empty string, so callers may pass only the secret and the api
        /// key.
        /// </summary>
        void SetKey(string sec_key, string api_key, string extend1 = "");
        TickerModel ticker(string symbol);

        DepthModel depth(string symbol, string site);

        TradeModel trade(string symbol, string type, string price, string amount);

        OrderInfoModel orderinfo(string symbol, string orderid);

        CancelOrderModel cancel_order(string symbol, string orderid);

        List<OrderListModel> orderlist(string symbol,string before ,string after,string limit);

        string difficulty();

        List<KlineInfo> get_lineinfo(string symbol,string period,string limit);

        List<BalanceInfo> get_balance();
        #endregion
    }
}

/*
 * Sets up the ZBG exchange client and a currency lookup table for this IRestApi implementation.
 * SetKey builds a ZBGRestApi from the secret key, API key and optional extra value, and stores it
 * in ZBGapi. It then fills CurrencyIds with a fixed table that maps numeric id strings to
 * lowercase coin tickers. ZBGapi and CurrencyIds are shared with the rest of the class, so code
 * that uses either one depends on SetKey having run first.
 */
using PrileDor.Component.Restapi.ZBG;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DraneTor
{
    public partial class zbgRestApi : IRestApi
    {
        //设置Key,初始化服务
        public void SetKey(string sec_key, string api_key, string extend1 = "")
        {
            // The client is created before the id table is filled, and the three arguments are
            // handed to it unchanged.
            this.ZBGapi = new ZBGRestApi(sec_key, api_key, extend1);

            // Keys are numeric ids written as strings and values are tickers, so lookups must use
            // the string form; for example, the key "2" maps to "btc". Every call to SetKey
            // repeats each Add below with the same keys.
            CurrencyIds.Add("4", "zb");
            CurrencyIds.Add("22", "zt");
            CurrencyIds.Add("2", "btc");
            CurrencyIds.Add("5", "eth");
            CurrencyIds.Add("11", "usdt");
            CurrencyIds.Add("23", "qc");
            CurrencyIds.Add("7", "eos");
            CurrencyIds.Add("21", "ltc");
            CurrencyIds.Add("81", "bch");
            CurrencyIds.Add("10", "qtum");
            CurrencyIds.Add("82", "bts");
            CurrencyIds.Add("9", "ubtc");
            CurrencyIds.Add("6", "etc");
            CurrencyIds.Add("8", "hc");
            CurrencyIds.Add("90", "xrp");
            CurrencyIds.Add("148", "comc");
            CurrencyIds.Add("147", "datx");
            CurrencyIds.Add("101", "ada");
            CurrencyIds.Add("145", "lext");
            CurrencyIds.Add("144", "sso");
            CurrencyIds.Add("139", "sct");
            CurrencyIds.Add("137", "ytgm");
            CurrencyIds.Add("136", "aidt");
            CurrencyIds.Add("132", "pax");
            CurrencyIds.Add("129", "lbt");
            CurrencyIds.Add("127", "bcac");
            CurrencyIds.Add("126", "airc");
            CurrencyIds.Add("125", "sdc");
            CurrencyIds.Add("123", "kuyc");
            CurrencyIds.Add("122", "box");
            CurrencyIds.Add("121", "supm");
            CurrencyIds.Add("111", "xwc");
            CurrencyIds.Add("110", "dag");
            CurrencyIds.Add("109", "uc");
            CurrencyIds.Add("107", "hqc");
            CurrencyIds.Add("102", "trcb");
            CurrencyIds.Add("103", "btmc");
            CurrencyIds.Add("100", "lst");
            CurrencyIds.Add("75", "can");
            CurrencyIds.Add("74", "qun");
            // The ticker here is the literal text "true", stored as a string like every other
            // value rather than as a boolean.
            CurrencyIds.Add("72", "true");
            CurrencyIds.Add("68", "icx");
            CurrencyIds.Add("67", "elf");
            CurrencyIds.Add("65", "ensa");
            CurrencyIds.Add("64", "topc");
            CurrencyIds.Add("63", "mco");
            CurrencyIds.Add("62", "bnb");
            CurrencyIds.Add("60", "sexc");
            CurrencyIds.Add("59", "hotc");
            CurrencyIds.Add("58", "fun");
            CurrencyIds.Add("57", "xps");
            CurrencyIds.Add("56", "snt");
            CurrencyIds.Add("55", "eosdac");
            CurrencyIds.Add("54", "chat");
            CurrencyIds.Add("49", "gnt");
            CurrencyIds.Add("48", "vlc");
            CurrencyIds.Add("45", "gram");
            CurrencyIds.Add("43", "rcn");
            CurrencyIds.Add("42", "btm");
            CurrencyIds.Add("40", "qash");
            // The ids are not listed in numeric order, since "18" appears here after "40".
            CurrencyIds.Add("18", "ink");
            CurrencyIds.Add("35", "zrx");
            CurrencyIds.Add("33", "tnb");
            CurrencyIds.Add("32", "ae");
            CurrencyIds.Add("30", "cdc");
            CurrencyIds.Add("27", "ht");
            CurrencyIds.Add("26", "kcc");
            CurrencyIds.Add("25", "xuc");
            CurrencyIds.Add("24", "ccc");
            CurrencyIds.Add("96", "acg");
            CurrencyIds.Add("98", "pmd");
            CurrencyIds.Add("97", "rating");
            CurrencyIds.Add("95", "ges");
            CurrencyIds.Add("83", "eon");
            CurrencyIds.Add("84", "meetone");
            CurrencyIds.Add("85", "eop");
            CurrencyIds.Add("86", "add");
            CurrencyIds.Add("87", "iq");
            CurrencyIds.Add("92", "pcc");
            CurrencyIds.Add("93", "abc");
            // This is the last entry, so any id not added above has no ticker in the table after
            // SetKey returns.
            CurrencyIds.Add("94", "cncc");
        }

    }
}

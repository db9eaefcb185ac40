/*
 * Places an order through the CoinW client: the caller's order type is checked and reduced to a
 * buy or sell side, sent as a side code with price and amount, and the logged JSON reply becomes a
 * TradeModel with status "0" on success or "-1" otherwise.
 */
using System;
using PrileDor.Component.Restapi;
using DraneTor.Common;
using DraneTor.Entity;
using PrileDor.Component.Restapi.Coinw;
using PrileDor.Component.Restapi.BasicManage;
using NLog;

namespace DraneTor
{
    public partial class CoinWRestApi : IRestApi
    {
        public TradeModel trade(String symbol, String type, String price, String amount)
        {
            TradeModel tm = new TradeModel();
            try {
                string buysell = "buy";
                // Any type other than the four listed throws here, and the catch below turns that
                // into a "-1" result instead of letting it escape.
                switch (type)
                {
                    case "buy":
                        type = "limit";
                        buysell = "buy";
                        break;
                    case "sell":
                        type = "limit";
                        buysell = "sell";
                        break;
                    case "buy_market":
                        type = "market";
                        buysell = "buy";
                        break;
                    case "sell_market":
                        type = "market";
                        buysell = "sell";
                        break;
                    default:
                        throw new ArgumentException("unknown order type: " + type);
                }
                string retstr = "";
                // Buy orders go out with side code "0" and sell orders with "1".
                if (buysell.Equals("buy"))
                {
                   retstr= coinwapi.newOrder(symbol, "0", price, amount);
                }
                else
                {
                    retstr = coinwapi.newOrder(symbol, "1", price, amount);
                }

                log.Info("coinwapi_neworder:" + retstr);

                dynamic retobj = DynamicJson.Parse(retstr);


                // Success depends only on the reply message containing this success text. On
                // success, data holds the reply's data field; otherwise it holds the message
                // itself.
                if (StrHelper.ToString(retobj.msg).ToString().Contains("委托成功"))
                {
                    tm.status = "0";
                    tm.data = retobj.data.ToString();
                }
                else
                {
                    tm.status = "-1";
                    tm.data = retobj.msg.ToString();
                }

                return tm;
            }
            catch (Exception ex)
            {
                // Any failure, including parsing errors, ends here with a fixed error text rather
                // than the exception message.
                log.Debug("coinwapi trade:"+ex.Message);
                tm.status = "-1";
                tm.data = "下单异常！";
                return tm;
            }

         }
    }
}

/*
 * Builds one order list for a symbol by querying the exchange API once for each of five order
 * states (open, filled, canceled, cancel, partially-filled). Each JSON response is parsed
 * dynamically, and every order in it becomes an OrderListModel tagged with a numeric status code.
 * The results are appended in that fixed query order and returned together. Any exception in any
 * query or mapping step is logged, and the method returns null instead of the orders gathered so
 * far.
 */
using PrileDor.Component.Restapi;
using DraneTor.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor
{
    public partial class coinmexRestApi : IRestApi
    {

        /// <summary>
        /// 订单列表接口
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="before"></param>
        /// <param name="after"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            try
            {
                // Orders are grouped by queried state, not sorted by date; for example, every open
                // order comes before any filled one.
                List<OrderListModel> list = new List<OrderListModel>();
                OrderListModel model = new OrderListModel();
                #region open 挂单中 状态0
                // If queryOrder returns null, the ToString call on the next line throws, and the
                // catch below turns the whole call into null.
                string stropen = coinmexapi.queryOrder(symbol, "open");
                log.Info("coinmex_orderinfo:" + stropen.ToString());
                // This is a plain substring test on the raw response text. A reply without any
                // "orderId" text, such as an empty array, skips parsing and adds nothing for this
                // state.
                if (Convert.ToString(stropen.ToString()).Contains("orderId"))
                {
                    // The parsed value is enumerated as a sequence of order objects. Each one must
                    // expose price, volume, orderId, averagePrice, filledVolume and createdDate;
                    // any exception while reading them ends the whole method with null.
                    dynamic dynjsonobj = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(stropen);
                    foreach (dynamic item in dynjsonobj)
                    {
                        // A fresh instance is needed for each item because the list stores
                        // references. Reusing one model would leave every entry showing the last
                        // order read.
                        model = new OrderListModel();
                        model.price = item.price.ToString();
                        // The exchange's volume becomes amount, and filledVolume below becomes
                        // deal_amount.
                        model.amount = item.volume.ToString();
                        model.order_id = item.orderId.ToString();
                        model.avg_price = item.averagePrice.ToString();
                        model.deal_amount = item.filledVolume.ToString();
                        // The raw createdDate text goes through GetTime, and the result is stored
                        // as a string.
                        model.create_date = Convert.ToString(GetTime(item.createdDate.ToString()));
                        // Open orders get code 0. The other sections use 2 for filled, -1 for
                        // canceled, 3 for cancel and 1 for partially-filled.
                        model.status = "0";
                        list.Add(model);

                    }
                }
                #endregion
                #region filled 历史订单 状态2
                // stropen is reused for each state's response; only the state string and the
                // status code differ from the open section.
                stropen = coinmexapi.queryOrder(symbol, "filled");
                log.Info("coinmex_orderinfo:" + stropen.ToString());
                if (Convert.ToString(stropen.ToString()).Contains("orderId"))
                {
                    dynamic dynjsonobj = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(stropen);
                    foreach (dynamic item in dynjsonobj)
                    {
                        model = new OrderListModel();
                        model.price = item.price.ToString();
                        model.amount = item.volume.ToString();
                        model.order_id = item.orderId.ToString();
                        model.avg_price = item.averagePrice.ToString();
                        model.deal_amount = item.filledVolume.ToString();
                        model.create_date = Convert.ToString(GetTime(item.createdDate.ToString()));
                        model.status = "2";
                        list.Add(model);

                    }
                }
                #endregion
                #region canceled 已撤销 状态 -1
                stropen = coinmexapi.queryOrder(symbol, "canceled");
                log.Info("coinmex_orderinfo:" + stropen.ToString());
                if (Convert.ToString(stropen.ToString()).Contains("orderId"))
                {
                    dynamic dynjsonobj = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(stropen);
                    foreach (dynamic item in dynjsonobj)
                    {
                        model = new OrderListModel();
                        model.price = item.price.ToString();
                        model.amount = item.volume.ToString();
                        model.order_id = item.orderId.ToString();
                        model.avg_price = item.averagePrice.ToString();
                        model.deal_amount = item.filledVolume.ToString();
                        model.create_date = Convert.ToString(GetTime(item.createdDate.ToString()));
                        model.status = "-1";
                        list.Add(model);
                    }
                }
                #endregion
                #region cancel 等待撤单 状态 3
                // "cancel" is a separate query from "canceled" above, and its orders are tagged 3
                // rather than -1.
                stropen = coinmexapi.queryOrder(symbol, "cancel");
                log.Info("coinmex_orderinfo:" + stropen.ToString());
                if (Convert.ToString(stropen.ToString()).Contains("orderId"))
                {
                    dynamic dynjsonobj = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(stropen);
                    foreach (dynamic item in dynjsonobj)
                    {
                        model = new OrderListModel();
                        model.price = item.price.ToString();
                        model.amount = item.volume.ToString();
                        model.order_id = item.orderId.ToString();
                        model.avg_price = item.averagePrice.ToString();
                        model.deal_amount = item.filledVolume.ToString();
                        model.create_date = Convert.ToString(GetTime(item.createdDate.ToString()));
                        model.status = "3";
                        list.Add(model);
                    }
                }
                #endregion
                #region partially-filled 已部分成交 状态 1
                // Partially filled orders are queried last, so they appear at the end of the list
                // even though their code is 1.
                stropen = coinmexapi.queryOrder(symbol, "partially-filled");
                log.Info("coinmex_orderinfo:" + stropen.ToString());
                if (Convert.ToString(stropen.ToString()).Contains("orderId"))
                {
                    dynamic dynjsonobj = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(stropen);
                    foreach (dynamic item in dynjsonobj)
                    {
                        model = new OrderListModel();
                        model.price = item.price.ToString();
                        model.amount = item.volume.ToString();
                        model.order_id = item.orderId.ToString();
                        model.avg_price = item.averagePrice.ToString();
                        model.deal_amount = item.filledVolume.ToString();
                        model.create_date = Convert.ToString(GetTime(item.createdDate.ToString()));
                        model.status = "1";
                        list.Add(model);
                    }
                }
                #endregion
                // If no response contained "orderId", this is an empty list rather than null.
                return list;
            }
            catch (Exception ex)
            {

                // Only the exception message is logged, at debug level. Callers must treat null as
                // failure and an empty list as no orders.
                log.Debug("获取coinmex_orderlist" + ex.Message);
                // Orders already added for earlier states are discarded here.
                return null;
            }
        }



    }
}

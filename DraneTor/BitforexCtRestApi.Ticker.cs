/*
 * Fetches the 24-hour ticker for one symbol through apiClient, parses the JSON reply dynamically
 * and copies its data fields into a TickerModel. Callers get null either when the reply reports
 * failure or when any step throws.
 */
using System;
using System.Net.Http;
using System.Security.Policy;
using DraneTor.Common;
using DraneTor.Entity;
using PrileDor.Component.Restapi.BasicManage;

namespace DraneTor
{
    /// <summary>
    /// Bitforex Api交互类
    /// </summary>
    public partial class BitforexCtRestApi : IRestApi
    {
        /// <summary>
        ///  行情数据------24小时聚合行情
        /// </summary>
        /// <returns></returns>
        public TickerModel ticker(string symbol)
        {
            try
            {
                TickerModel returnentity = new TickerModel();
                string json = apiClient.getTickerInfo(symbol);
                dynamic oJson = DynamicJson.Parse(json);
                // When the success flag is false, nothing under data is read and the caller gets
                // null.
                if (oJson.success)
                {
                    returnentity.buy = StrHelper.ToDouble(oJson.data.buy.ToString());
                    returnentity.sell = StrHelper.ToDouble(oJson.data.sell.ToString());
                    returnentity.last = StrHelper.ToDouble(oJson.data.last.ToString());
                    returnentity.low = StrHelper.ToDouble(oJson.data.low.ToString());
                    returnentity.sell = StrHelper.ToDouble(oJson.data.sell.ToString());
                    returnentity.vol = StrHelper.ToDouble(oJson.data.vol.ToString());
                    return returnentity;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not the symbol value.
                log.Error("BitforexApi_symbol" + ex.Message);
                return null;
            }
            
        }
    }
}

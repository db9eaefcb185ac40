using System;

namespace DraneTor
{
    public partial class ZBRestApi : IRestApi
    {
        //查询订单信息
        public Entity.OrderInfoModel orderinfo(string symbol, string orderid)
        {
            // Any exception thrown while fetching, parsing or reading a field lands in the catch
            // below and yields null, so callers must handle null.
            try{
            dynamic zbData = PrileDor.Component.Restapi.BasicManage.DynamicJson.Parse(zbrest.getOrder(symbol, orderid));
            log.Info("获取zb_orderinfo:" + zbData.ToString());
            var model = new Entity.OrderInfoModel();
            // Only a reply without a "code" field is treated as an order, and its fields are read
            // straight off the dynamic object.
            if (!zbData.IsDefined("code")) {
                model.amount = zbData.total_amount.ToString();
            string zb_status = zbData.status.ToString();
            model.order_id = zbData.id.ToString();
            // Average price stays 0 when trade_money is not positive; otherwise it is trade_money
            // divided by trade_amount, e.g. 100 / 4 gives 25, and a zero trade_amount throws and
            // is caught below.
            decimal api_avg_price = default(decimal);
		    if (Common.StrHelper.ToDecimal(zbData.trade_money.ToString()) > 0) {
			    api_avg_price = Common.StrHelper.ToDecimal(zbData.trade_money.ToString()) / Common.StrHelper.ToDecimal(zbData.trade_amount.ToString());
            }
            model.avg_price = api_avg_price.ToString();
			model.deal_amount = zbData.trade_amount.ToString();
            model.create_date = UnixTimestampToDateTime(zbData.trade_date.ToString());
            
            // Status strings are remapped: "3" to "0", "2" unchanged, "1" to "-1", and any other
            // value passes through as is.
            switch (zb_status)
            {
                case "3": model.status = "0"; break;
                case "2": model.status = "2"; break;
                case "1": model.status = "-1"; break;
                default: model.status = zb_status; break; //未知状态
            }

               
                return model;
            }
            log.Error("zb_orderinfo:" + zbData.ToString());

            // An error reply has a "code" field and gives null to the caller.
            return null;

            }catch(Exception ex){
                // Only the exception message is logged, at Debug level, without the stack trace.
                log.Debug("zb_orderinfo"+ex.Message);
                return null;
            }

        }
    }
}

/*
 * Cancels a DigiFinex order through DigiFinexapi.cancel and maps the JSON reply onto a
 * CancelOrderModel, using errorKey to turn the reply's code into text; failures, unknown codes and
 * exceptions come back as result "false" with an error message.
 */
using System;
using System.Diagnostics;
using System.Net.Sockets;
using DraneTor.Common;
using NLog;
using Newtonsoft.Json;
using DraneTor.Entity;
using PrileDor.Component.Restapi.DigiFinex;
using PrileDor.Component.Restapi.BasicManage;

namespace DraneTor
{
  public partial class digifinexRestApi : IRestApi
  {
    #region 取消订单
    /// <summary>
    /// symbol is not used; only orderid is sent.
    /// </summary>
    public CancelOrderModel cancel_order(string symbol, string orderid)
    {
      CancelOrderModel objCancelOrderModel = new CancelOrderModel();
      try
      {
        string strRev = DigiFinexapi.cancel(orderid);
        // An empty reply returns null rather than a model, so callers must check for null.
        if (strRev == "") { return null; }
        log.Info("DigiFinex_cancel_order:" + strRev);
        dynamic djsonRev = DynamicJson.Parse(strRev);
        log.Info("DigiFinex_cancel_order:" + djsonRev.ToString());
        if (errorKey.ContainsKey(StrHelper.ToString(djsonRev.code)))
        {
          if (errorKey[StrHelper.ToString(djsonRev.code)] == "成功")
          {
            objCancelOrderModel.result = "true";
            // A success code alone is not enough: the first id in the success array must equal
            // orderid, otherwise the cancel counts as failed.
            if (djsonRev.success[0] == orderid) objCancelOrderModel.order_id = orderid;
            else { objCancelOrderModel.result = "false"; objCancelOrderModel.error = "订单撤销失败"; }
          }
          else
          {
            objCancelOrderModel.result = "false";
            objCancelOrderModel.error = errorKey[StrHelper.ToString(djsonRev.code)];
          }
        }
        else
        {
          objCancelOrderModel.result = "false";
          objCancelOrderModel.error = strRev.ToString();
        }
        return objCancelOrderModel;
      }
      catch (Exception ex)
      {
        log.Debug("DigiFinex_cancel_order" + ex.Message);
        objCancelOrderModel.result = "false";
        objCancelOrderModel.error = ex.Message;
        return objCancelOrderModel;
      }
    }
    #endregion


  }
}

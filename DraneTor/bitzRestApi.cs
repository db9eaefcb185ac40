/*
 * Builds the BitzRestApi client from the caller's keys, then fills errorKey with the exchange's
 * result codes, held as strings, each paired with a Chinese message. Within this file, Bitzapi and
 * errorKey get their values only in SetKey.
 */
using PrileDor.Component.Restapi;
using PrileDor.Component.Restapi.BitZ;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;

namespace DraneTor
{
    public partial class bitzRestApi : IRestApi
    {
        /// <summary>
        /// The three arguments go to the BitzRestApi constructor unchanged and in the same order;
        /// extend1 defaults to an empty string.
        /// </summary>
        public void SetKey(string sec_key, string api_key, string extend1 = "")
        {
            // Each call replaces any earlier Bitzapi instance, and the keys are not checked here.
            Bitzapi = new BitzRestApi(sec_key, api_key, extend1);
            // Keys are text that includes the sign, so a lookup must use "-110", not the number
            // -110.
            errorKey.Add("200", "成功");
            errorKey.Add("-102", "参数错误");
            errorKey.Add("-103", "校验失败");
            errorKey.Add("-104", "网络异常-1");
            errorKey.Add("-105", "签名不匹配");
            errorKey.Add("-106", "网络异常-2");
            errorKey.Add("-109", "scretKey错误");
            errorKey.Add("-110", "访问请求次数超限");
            errorKey.Add("-100015", "交易密码错误");
            errorKey.Add("-100044", "请求数据失败");
            // Four different codes share the same message.
            errorKey.Add("-100101", "交易对信息不存在");
            errorKey.Add("-100201", "交易对信息不存在");
            errorKey.Add("-100301", "交易对信息不存在");
            errorKey.Add("-100401", "交易对信息不存在");
            errorKey.Add("-100302", "k线type值错误");
            errorKey.Add("-100303", "k线size值超出范围");
            errorKey.Add("-200003", "请先完善交易密码");
            errorKey.Add("-200005", "该账号不可交易");
            errorKey.Add("-200025", "临时停牌");
            errorKey.Add("-200027", "价格错误");
            errorKey.Add("-200028", "数量需大于0");
            // The %s and %d placeholders are stored as literal text and are not filled in here.
            errorKey.Add("-200029", "交易数量需在%s到%d之间");
            errorKey.Add("-200030", "超过价格范围");
            errorKey.Add("-200031", "资产不足");
            errorKey.Add("-200032", "系统错误，请联系客服");
            errorKey.Add("-200033", "下单失败");
            errorKey.Add("-200034", "委托记录数据已更新");
            errorKey.Add("-200035", "撤销失败，该委托单已成交");
            errorKey.Add("-200037", "交易方向错误");
            errorKey.Add("-200038", "交易对错误");
            errorKey.Add("-300069", "api_key不合法");
            errorKey.Add("-300101", "下单金额和数量不能小于0");
            errorKey.Add("-300102", "交易密码错误");
            errorKey.Add("-301001", "网络异常-3");
        }
    }
}

namespace DraneTor
{
	/// <summary>
	/// 对接digifinex
/// </summary>
public partial class digifinexRestApi: IRestApi {
		/// <summary>
		/// Each call replaces the DigiFinex client with one built from the given keys and registers
		/// the status codes again on the same errorKey collection, so the collection's own rules
		/// for repeated keys decide what a second call does.
		/// </summary>
		public void SetKey(string sec_key, string api_key, string extend1 = "") {
			DigiFinexapi = new PrileDor.Component.Restapi.DigiFinex.DigiFinexRestApi(sec_key, api_key, extend1);


			// Codes are stored as strings and map to Chinese messages: the 1000x range covers key,
			// signature, rate, permission and timestamp failures, and 2000x covers trading and
			// order rejections.
			errorKey.Add("0", "成功");
			errorKey.Add("10002", "ApiKey错误");
			errorKey.Add("10003", "签名错误");
			errorKey.Add("10004", "参数错误");
			errorKey.Add("10005", "频率限制");
			errorKey.Add("10006", "无权限");
			errorKey.Add("10007", "访问者IP不在白名单内");
			errorKey.Add("10008", "时间戳不在1分钟内");
			errorKey.Add("20001", "交易未开启，请在交易时间内进行交易");
			errorKey.Add("20002", "该币种对暂时不允许交易");
			errorKey.Add("20003", "您的挂单价格或数量有误");
			errorKey.Add("20004", "交易价格超出了跌停价格限制");
			errorKey.Add("20005", "交易价格超出了涨停价格限制");
			errorKey.Add("20006", "交易额不能低于10元");
			errorKey.Add("20007", "价格精度限制");
			errorKey.Add("20008", "数量精度限制");
			errorKey.Add("20009", "最小交易数量限制");
			errorKey.Add("20010", "最小交易额限制");
			errorKey.Add("20011", "账户余额不足");
			errorKey.Add("20012", "无效的交易类型（buy/sell)");
			errorKey.Add("20013", "没有找到该订单");
			errorKey.Add("20014", "日期格式不对，例：2018-07-25");
			errorKey.Add("20015", "查询的订单日期超过限制");

		}



	}
}

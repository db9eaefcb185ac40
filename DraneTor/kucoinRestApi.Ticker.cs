/*
 * Builds a best-bid/best-ask quote for one symbol from the depth data that Kucoinapi.getDepth
 * returns: the highest BUY price and the lowest SELL price, each with its amount, go into a
 * TickerModel. An unsuccessful response or any thrown error is logged and yields null.
 */
using System;
using PrileDor.Component.Restapi.BasicManage;
using Newtonsoft.Json.Linq;
using NLog;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using DraneTor.Entity;
using DraneTor.Common;

namespace DraneTor {
	public partial class kucoinRestApi:IRestApi {
		/// <summary>
		/// 获取报价
		/// </summary>
		public TickerModel ticker(string symbol) {
			try {
				TickerModel model = new TickerModel();
				string res = Kucoinapi.getDepth(symbol);
				dynamic json = DynamicJson.Parse(res);
				// Lowercasing first means both "True" and "true" count as success.
				if ((json.success.ToString().ToLower() == "true")) {
                    List<bidsmodel> blist = new List<bidsmodel>();
					int count = Convert.ToInt32("20");
					foreach (var item in json.data.BUY) {
						blist.Add(new bidsmodel() { 
							price = StrHelper.ToDecimal(item[0].ToString()),
							amount = StrHelper.ToDecimal(item[1].ToString())
						});
					}
					// Sorting descending puts the highest bid at index 0, and keeping 20 entries
					// does not change it. An empty BUY list makes index 0 throw, which the catch
					// turns into null.
					blist = blist.OrderByDescending(s => s.price).Take(count).ToList();
					model.buy = blist[0].price.ToString().ToDouble();
					model.buy_amount = blist[0].amount.ToString().ToDouble();

                    List<bidsmodel> clist = new List<bidsmodel>();
					foreach (var item in json.data.SELL) {
						clist.Add(new bidsmodel() {
							price = StrHelper.ToDecimal(item[0].ToString()),
							amount = StrHelper.ToDecimal(item[1].ToString())
						});
					}
					// Ascending order puts the lowest ask first, so asks at 1.02 and 1.01 give
					// sell = 1.01.
					clist = clist.OrderBy(s => s.price).Take(count).ToList();
					model.sell = clist[0].price.ToString().ToDouble();
					model.sell_amount = clist[0].amount.ToString().ToDouble(); 
					return model;
				} else {
					log.Error("Kucoinapi_ticker:" + res);
					return null;
				}
			} catch (Exception ex) {
				log.Error("Kucoinapi_ticker:" + ex.Message);
				return null;
			}
		}
	}
}

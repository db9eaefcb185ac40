/*
 * Converts exchange response strings into decimals and local times: numbers go through a
 * float-style decimal parse, and Unix timestamps are added to a 1970 epoch already shifted into
 * the machine's local time zone.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using PrileDor.Component.Restapi;
using PrileDor.Component.Restapi.Cobinhood;
using NLog;
namespace DraneTor
{
    public partial class cobinhoodRestApi : IRestApi
    {
        private CobinhoodRestApi Cobinhoodapi = new CobinhoodRestApi("","","");
        //クラスが実行された時にプロジェクトのフォルダ、NLog.configを探す
        Logger log = LogManager.GetCurrentClassLogger();
        Dictionary<string, string> errorKey = new Dictionary<string, string>();
        /// <summary>
        /// Plain decimals and either exponent form are parsed.
        /// </summary>
        public decimal ChangeDataToD(String strData){
            decimal ret = 0.0M;
            // NumberStyles.Float lets "1.5E-05" parse to 0.000015, and null or non-numeric text
            // throws instead of returning zero.
            ret = Convert.ToDecimal(decimal.Parse(strData.ToString(), System.Globalization.NumberStyles.Float));
            return ret;
        }

        private String UnixTimestampToDateTime(String timestamp){
            var result = DateTime.MinValue;
            DateTime epoch = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            try{
                // A 10-character value such as "1530000000" is read as seconds, and any other
                // length, such as 13 digits, as milliseconds.
                if(timestamp.Length == 10){
                    result = epoch.AddSeconds(long.Parse(timestamp));
                }else{
                    result = epoch.AddMilliseconds(long.Parse(timestamp));
                }
            }catch(Exception){
                // Unparsable text yields the epoch's own string instead of an exception.
                return epoch.ToString();
            }
            return result.ToString();
        }
        public static DateTime GetTime(string timeStamp)
        {
            DateTime dtDateTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            //Cobinhoodの場合、1秒は10,000,000
            long lTime = long.Parse(timeStamp.Split('.')[0] + "0000");
            // The digits before any '.' get "0000" appended, which turns milliseconds into ticks,
            // so "1530000000123.7" becomes 15300000001230000 ticks.
            DateTime result = dtDateTime.AddTicks(lTime);     
            return result;
        }


    }
}

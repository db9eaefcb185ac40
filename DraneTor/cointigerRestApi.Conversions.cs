/*
 * Converts a millisecond Unix timestamp string into a local-time DateTime for the cointiger REST
 * client.
 */
using PrileDor.Component.Restapi;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;

namespace DraneTor
{
    public partial class cointigerRestApi : IRestApi
    {
        public static DateTime GetTime(string timeStamp)   
         {   
              DateTime timeStampStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));

              // Appending "0000" turns milliseconds into 100-nanosecond ticks: "1500" becomes
              // 15,000,000 ticks, which is 1.5 seconds. Non-numeric input makes long.Parse throw.
              long timeStampFinal = long.Parse(timeStamp + "0000");   
              DateTime timeGet = timeStampStart.AddTicks(timeStampFinal);   
              return timeGet;   
         }  

    }
}

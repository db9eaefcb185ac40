/*
 * Rounds a numeric string to a number of decimal places given as a string, and falls back to the
 * original text when either string cannot be used.
 */
using PrileDor.Component.Restapi;
using PrileDor.Component.Tools;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Security.Cryptography;

namespace DraneTor
{
    public partial class HuobiRestApi : IRestApi
    {
        public string Math_String(string values, string precision)
        {
            
            try
            {
                // The default midpoint rule rounds to even, so "2.345" at precision "2" gives
                // 2.34.
                decimal ret = Math.Round(Convert.ToDecimal(values), Convert.ToInt32(precision));
                return ret.ToString();
            }
            catch (Exception)
            {
                
                // Unparsable input or precision outside 0–28 returns the input unchanged.
                return values;
            }
        }
    }
}

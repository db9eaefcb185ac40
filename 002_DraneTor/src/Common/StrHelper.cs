using Autofac;
using PrileDor.Component.Tools;
using NLog;
using System;
using System.Linq;

namespace DraneTor.Common
{
    /// <summary>
    /// Parses numeric text from exchange replies.
    /// </summary>
    public static class StrHelper
    {
        /// <summary>
        /// Throws on null. Values with an exponent in either case, such as "1.5E-3" giving 0.0015,
        /// go through NumberStyles.Float.
        /// </summary>
        public static decimal ToDecimal(this string value)
        {
            decimal i = 0.0m;
            if (value.ToUpper().Contains("E"))
            {
                i = decimal.Parse(value.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);


            }
            else
            {
                // Plain text is parsed with the invariant culture, as exchanges write it.
                i = Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture);
            }

            return i;
        }

        public static double ToDouble(this string value)
        {
            double i = 0.0;
            if (value.Contains("E"))
            {
                i = double.Parse(value.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);


            }
            else
            {
                i = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
            }

            return i;
        }

        /// <summary>
        /// Null becomes "" instead of throwing.
        /// </summary>
        public static string ToString(object obj)
        {
            return obj == null ? "" : obj.ToString();
        }
 
    }
}

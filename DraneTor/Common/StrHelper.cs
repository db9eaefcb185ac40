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
                i = decimal.Parse(value, System.Globalization.NumberStyles.Float, CultureOf(value));


            }
            else
            {
                i = Convert.ToDecimal(value, CultureOf(value));
            }

            return i;
        }

        public static double ToDouble(this string value)
        {
            double i = 0.0;
            if (value.Contains("E"))
            {
                i = double.Parse(value, System.Globalization.NumberStyles.Float, CultureOf(value));


            }
            else
            {
                i = Convert.ToDouble(value, CultureOf(value));
            }

            return i;
        }

        /// <summary>
        /// Exchanges write numbers with a dot, read with the invariant culture. Text that holds this
        /// host's own decimal separator and no dot, a number this process formatted under a comma
        /// culture, is read with the current culture.
        /// </summary>
        private static IFormatProvider CultureOf(string value)
        {
            string separator = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            return value.Contains(separator) && !value.Contains(".") ? System.Globalization.CultureInfo.CurrentCulture : System.Globalization.CultureInfo.InvariantCulture;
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

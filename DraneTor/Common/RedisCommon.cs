/*
 * Caches depth strings in Redis when the "cache" app setting is exactly "1": SetDepth stores a
 * value for ten seconds and GetDepth reads it back. With any other setting both do nothing and
 * GetDepth returns an empty string; errors are logged, never thrown.
 */
using Autofac;
using PrileDor.Component.Tools;
using NLog;
using System;
using System.Configuration;
using System.Text;

namespace DraneTor.Common
{
    public class RedisCommon
    {

        /// <summary>
        /// Read once on first use of the class, so a changed setting needs a restart to take
        /// effect.
        /// </summary>
        private static readonly String rediscache = ConfigurationManager.AppSettings["cache"].ToString();

        public static void SetDepth(string key,string value)
        {
            if(rediscache=="1")
            {
                try
                {
                    
                    TimeSpan expiration = new TimeSpan(0, 0, 0, 10);
                    RedisHelper.Set(key, value, expiration);
                }
                catch (Exception e)
                {
                    LogManager.GetCurrentClassLogger().Error("SetDepth" + e.Message);
                }
            }
            
            
        }

        public static string GetDepth(string key)
        {
            if (rediscache == "1")
            {
                try
                {
                    return RedisHelper.GetString(key);
                }
                catch (Exception e)
                {
                    LogManager.GetCurrentClassLogger().Error("GetDepth" + e.Message);

                    // A failed read returns the same empty string as a disabled cache.
                    return "";
                }
            }
            else
            {
                return "";
            }


        }

        
    }
}

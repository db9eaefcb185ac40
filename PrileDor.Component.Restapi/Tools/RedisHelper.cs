using System;
using System.Configuration;
using StackExchange.Redis;

namespace PrileDor.Component.Tools
{
    /// <summary>
    /// String get and set on the Redis server named by the appSettings key "redis".
    /// </summary>
    public static class RedisHelper
    {
        private static readonly Lazy<ConnectionMultiplexer> connection = new Lazy<ConnectionMultiplexer>(
            () => ConnectionMultiplexer.Connect(ConfigurationManager.AppSettings["redis"]));

        public static void Set(string key, string value, TimeSpan? expiry = null)
        {
            connection.Value.GetDatabase().StringSet(key, value, expiry);
        }

        /// <summary>
        /// A key that is not set gives "".
        /// </summary>
        public static string GetString(string key)
        {
            return (string)connection.Value.GetDatabase().StringGet(key) ?? "";
        }
    }
}

using System;

namespace DraneTor
{
    public partial class digifinexRestApi : IRestApi
    {
        /// <summary>
        /// 难度值
        /// </summary>
        public string difficulty()
        {
            // Every path returns an empty string, so callers always receive "" for difficulty.
            try
            {
                return "";
            }
            catch (Exception)
            {
                // Exceptions are swallowed here rather than passed to the caller.
                return "";
            }
        }
    }
}

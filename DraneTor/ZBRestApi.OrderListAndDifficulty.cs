/*
 * Supplies ZBRestApi's order list and difficulty members: orderlist always throws
 * NotSupportedException, and difficulty always returns an empty string.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using NLog;
using DraneTor.Entity;
using DraneTor.Common;

namespace DraneTor
{
    public partial class ZBRestApi : IRestApi
    {
        public List<OrderListModel> orderlist(string symbol, string before, string after, string limit)
        {
            throw new NotSupportedException();
        }

        public string difficulty()
        {
            return "";
        }
    }
}

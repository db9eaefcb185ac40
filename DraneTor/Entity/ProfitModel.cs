/*
 * Records one buy leg and one sell leg together with the profit between them, tagged with a
 * strategy id and a member id. Each leg has its own order id, amount, price, time, terrace name
 * and symbol, so the two legs may differ in terrace and symbol.
 */
using System;

namespace DraneTor.Entity
{
    public class ProfitModel
    {
        public int strategy_id
        {
            get;
            set;
        }

        public int memberid
        {
            get;
            set;
        }

        public string buy_orderid
        {
            get;
            set;
        }

        public string sell_orderid
        {
            get;
            set;
        }

        public decimal buy_amount
        {
            get;
            set;
        }

        public decimal sell_amount
        {
            get;
            set;
        }

        public decimal buy_price
        {
            get;
            set;
        }

        public decimal sell_price
        {
            get;
            set;
        }

        public DateTime buy_data
        {
            get;
            set;
        }

        public DateTime sell_data
        {
            get;
            set;
        }

        /// <summary>
        /// A plain settable value; nothing here derives it from the prices and amounts of the two
        /// legs.
        /// </summary>
        public decimal profit
        {
            get;
            set;
        }

        public string buy_terrace_name
        {
            get;
            set;
        }

        public string sell_terrace_name
        {
            get;
            set;
        }

        public string buy_symbol
        {
            get;
            set;
        }

        public string sell_symbol
        {
            get;
            set;
        }
    }
}

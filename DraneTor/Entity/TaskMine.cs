/*
 * Holds one member's task settings for a terrace and symbol: API credentials, fee and rebate
 * rates, how buy and sell prices are chosen, order amount, stop conditions and two frequency
 * values. Both names and ids are kept for terrace and symbol, and nothing here keeps each pair
 * consistent.
 */
using System;

namespace DraneTor.Entity
{
    public class TaskMine
    {
        public int member_id
        {
            get;
            set;
        }

        public string terrace
        {
            get;
            set;
        }

        public int terrace_id
        {
            get;
            set;
        }

        public string symbol
        {
            get;
            set;
        }

        public int symbol_id
        {
            get;
            set;
        }

        public string terrace_seckey
        {
            get;
            set;
        }

        public string terrace_apikey
        {
            get;
            set;
        }

        public string terrace_seckey2
        {
            get;
            set;
        }

        public decimal rake_back
        {
            get;
            set;
        }

        public decimal rake_fee
        {
            get;
            set;
        }

        public decimal mine_fee
        {
            get;
            set;
        }

        public Int32 mine_type
        {
            get;
            set;
        }

        /// <summary>
        /// The buy side and the sell side each combine a price type, a depth and a diff; the types
        /// are plain int codes with no enum to restrict their values.
        /// </summary>
        public int buy_price_type
        {
            get;
            set;
        }

        public Int32 buy_price_depth
        {
            get;
            set;
        }

        public decimal buy_price_diff
        {
            get;
            set;
        }

        public Int32 sell_price_type
        {
            get;
            set;
        }

        public Int32 sell_price_depth
        {
            get;
            set;
        }

        public decimal sell_price_diff
        {
            get;
            set;
        }

        public decimal amount
        {
            get;
            set;
        }

        /// <summary>
        /// The stop settings are a condition type, a number of seconds, a type and a price; as ints
        /// and a decimal they accept any value, including zero or negatives.
        /// </summary>
        public Int32 mine_cond_type
        {
            get;
            set;
        }

        public Int32 stop_mine_second
        {
            get;
            set;
        }

        public Int32 stop_mine_type
        {
            get;
            set;
        }

        public decimal stop_mine_price
        {
            get;
            set;
        }

        /// <summary>
        /// Two int frequencies, with no range check on either.
        /// </summary>
        public Int32 frequency_make
        {
            get;
            set;
        }

        public Int32 frequency_select
        {
            get;
            set;
        }
    }
}

/*
 * Holds a market snapshot: best buy and sell prices with their amounts, plus high, last, low and
 * volume. Unlike the other price types here these are doubles, so converting them to decimal can
 * round.
 */
namespace DraneTor.Entity
{
    public class TickerModel
    {
        public double buy
        {
            get;
            set;
        }

        public double buy_amount
        {
            get;
            set;
        }

        public double sell
        {
            get;
            set;
        }

        public double sell_amount
        {
            get;
            set;
        }

        public double high
        {
            get;
            set;
        }

        public double last
        {
            get;
            set;
        }

        public double low
        {
            get;
            set;
        }

        public double vol
        {
            get;
            set;
        }
    }
}

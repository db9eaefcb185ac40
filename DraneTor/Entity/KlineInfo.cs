/*
 * Holds one candlestick: an id, open, close, low and high prices, and amount and vol figures, all
 * as decimals.
 */
namespace DraneTor.Entity
{
    public class KlineInfo
    {
        /// <summary>
        /// A long rather than an int, so values beyond the int range of about 2.1 billion still
        /// fit.
        /// </summary>
        public long id
        {
            get;
            set;
        }

        public decimal amount
        {
            get;
            set;
        }
        public decimal open
        {
            get;
            set;
        }

        public decimal close
        {
            get;
            set;
        }

        public decimal low
        {
            get;
            set;
        }

        public decimal high
        {
            get;
            set;
        }

        public decimal vol
        {
            get;
            set;
        }

        
    }
}

/*
 * Holds one trading pair's description: its name, base and quote currencies, and price and amount
 * decimals, each kept as text rather than as numbers.
 */
namespace DraneTor.Common
{
    public class fcoinsymbols
    {
        public string name
        {
            get;
            set;
        }

        public string base_currency
        {
            get;
            set;
        }

        public string quote_currency
        {
            get;
            set;
        }

        public string price_decimal
        {
            get;
            set;
        }

        public string amount_decimal
        {
            get;
            set;
        }
    }

}

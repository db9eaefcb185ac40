/*
 * Describes one trading pair: base and quote currency, symbol, partition, and price and amount
 * precision. The precisions are held as strings and must be parsed before they can be used as
 * numbers.
 */
namespace DraneTor.Entity
{
    public class HBsymbols
    {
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

        public string price_precision
        {
            get;
            set;
        }

        public string amount_precision
        {
            get;
            set;
        }

        public string symbol_partition
        {
            get;
            set;
        }

        public string symbol
        {
            get;
            set;
        }
    }
}

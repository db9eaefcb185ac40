/*
 * Holds one currency's balance and frozen amount, both as decimals, along with its symbol.
 */
namespace DraneTor.Entity
{
    public class BalanceInfo
    {
        public string symbol
        {
            get;
            set;
        }

        public decimal balance
        {
            get;
            set;
        }

        public decimal frozen
        {
            get;
            set;
        }
    }
}

/*
 * Holds an order book as two lists of price and amount levels; bids and asks share the one level
 * type bidsmodel.
 */
using System.Collections.Generic;

namespace DraneTor.Entity
{
    public class DepthModel
    {
        public List<bidsmodel> bids
        {
            get;
            set;
        }

        public List<bidsmodel> asks
        {
            get;
            set;
        }
    }

    public class bidsmodel
    {
        public decimal price
        {
            get;
            set;
        }

        public decimal amount
        {
            get;
            set;
        }
    }
}

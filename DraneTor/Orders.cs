/*
 * Carries one order's values as public settable properties, with no logic or validation.
 */
using System;

namespace DraneTor
{
    public class orders
    {
        public int pairing_id { get; set; }
        public string order_id { get; set; }
        public string order_type { get; set; }
        /// <summary>
        /// Decimal holds base-ten rates and amounts exactly, without binary floating-point
        /// rounding.
        /// </summary>
        public decimal rate { get; set; }
        public decimal amount { get; set; }
        public DateTime date { get; set; }
    }
}

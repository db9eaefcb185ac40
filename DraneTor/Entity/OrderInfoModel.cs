/*
 * Describes one order's state: id, price and amount, average price, dealt amount, creation date,
 * status, flag, and filled fees with their type. Every field is a string, so numbers and dates
 * need parsing, and nothing here checks their format.
 */
namespace DraneTor.Entity
{
    public class OrderInfoModel
    {
        public string order_id
        {
            get;
            set;
        }

        public string amount
        {
            get;
            set;
        }

        public string price
        {
            get;
            set;
        }

        public string avg_price
        {
            get;
            set;
        }

        public string deal_amount
        {
            get;
            set;
        }

        public string create_date
        {
            get;
            set;
        }

        public string status
        {
            get;
            set;
        }

        public string flag
        {
            get;
            set;
        }

        public string fill_fees
        {
            get;
            set;
        }
        public string fees_type
        {
            get;
            set;
        }
    }
}

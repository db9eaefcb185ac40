/*
 * Carries one entry of an order list with the same ten string fields as OrderInfoModel, but as a
 * separate type, so moving a value between the two means copying each field. Numeric and date
 * fields are text and must be parsed before use.
 */
namespace DraneTor.Entity
{
    public class OrderListModel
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

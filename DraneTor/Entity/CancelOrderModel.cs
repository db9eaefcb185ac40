/*
 * Carries the outcome of a cancel request as result, order id, success and error, all strings, so
 * callers compare text rather than booleans.
 */
namespace DraneTor.Entity
{
    public class CancelOrderModel
    {
        public string result
        {
            get;
            set;
        }

        public string order_id
        {
            get;
            set;
        }

        public string success
        {
            get;
            set;
        }

        public string error
        {
            get;
            set;
        }
    }
}

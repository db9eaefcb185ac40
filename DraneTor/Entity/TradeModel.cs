/*
 * Carries a trade request's outcome as a status string and a data string.
 */
namespace DraneTor.Entity
{
    public class TradeModel
    {
        public string status
        {
            get;
            set;
        }

        public string data
        {
            get;
            set;
        }
    }
}

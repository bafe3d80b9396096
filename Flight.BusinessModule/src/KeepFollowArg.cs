/*
 * Carries the order ID to cancel next and each chase round's outcome between rounds.
 */
using Flight.Base;

namespace Flight.BusinessModule
{
    public class KeepFollowArg
    {
        public string CancelOrderID { get; set; }
        public ResultInfo Result { get; set; }
    }
}

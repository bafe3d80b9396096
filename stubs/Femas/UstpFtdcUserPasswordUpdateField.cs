// Stand-in for Femas.UstpFtdcUserPasswordUpdateField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcUserPasswordUpdateField
    {
        public string BrokerID { get; set; }
        public string NewPassword { get; set; }
        public string OldPassword { get; set; }
        public string UserID { get; set; }
    }
}

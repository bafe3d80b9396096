using Flight.Base;

namespace Privotec.Interface
{
    /// <summary>
    /// A widget's account linkage: the account and trade group it chose and where it sits (page,
    /// container, group), so the widgets of its group follow it.
    /// </summary>
    public class AccountLinkageParam
    {
        public BrokerAccount BrokerAccount { get; set; }

        public string TradeGroupID { get; set; } = string.Empty;

        public int DiyPageHashCode { get; set; } = -1;

        public int DiyContainerHashCode { get; set; } = -1;

        public string DiyGroupName { get; set; } = string.Empty;
    }
}

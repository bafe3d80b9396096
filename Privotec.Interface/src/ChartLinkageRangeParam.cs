using Flight.Base;

namespace Privotec.Interface
{
    /// <summary>
    /// Where a linked chart sits (window, page, container, group) and what it is, so a period or
    /// security change reaches the charts of its group.
    /// </summary>
    public class ChartLinkageRangeParam
    {
        public ChartGroupBusType ChartGroupType { get; set; }

        public string MultiScreenWindowID { get; set; }

        public string WidgetKey { get; set; }

        public string DiyGroupName { get; set; } = string.Empty;

        public int DiyContainerHashCode { get; set; } = -1;

        public int DiyPageHashCode { get; set; } = -1;
    }
}

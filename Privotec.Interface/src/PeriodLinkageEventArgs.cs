/*
 * Protobuf message telling linked charts that the period changed, naming the sending window,
 * group, chart group, page, container and widget together with the new period.
 */
using ProtoBuf;

namespace Privotec.Interface
{
    [ProtoContract]
    public class PeriodLinkageEventArgs
    {

        /// <summary>
        /// Tag numbers fix the wire layout and must stay unchanged.
        /// </summary>
        [ProtoMember(1)]
        public string WindowID { get; set; }

        [ProtoMember(2)]
        public string DiyGroupName { get; set; }

        [ProtoMember(3)]
        public string DiyGroupID { get; set; }

        [ProtoMember(4)]
        public int ChartGroupType { get; set; }

        [ProtoMember(5)]
        public int CandleChartGroupHash { get; set; }

        [ProtoMember(6)]
        public PeriodDto Period { get; set; }

        [ProtoMember(7)]
        public int DiyPageHashCode { get; set; }

        [ProtoMember(8)]
        public int DiyContainerHashCode { get; set; }

        [ProtoMember(9)]
        public string WidgetKey { get; set; }
       
    }
}

/*
 * Protobuf message sent when a chart's cross line moves, naming the sending window, group, chart
 * group and widget, plus the time range, period, security and price the cross line points at.
 */
using ProtoBuf;
using System;
using Privotec.Interface.Rpc;

namespace Privotec.Interface
{
    /// <summary>
    /// The ProtoMember numbers are the wire tags, so changing or reusing one breaks reading
    /// messages written with the old numbers.
    /// </summary>
    [ProtoContract]
    public class CrossLineLinkageEventArgs
    {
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
        public DateTime BeginTime { get; set; }

        [ProtoMember(7)] 
        public DateTime EndTime { get; set; }

        [ProtoMember(8)]
        public PeriodDto Period { get; set; }

        [ProtoMember(9)]
        public SecurityDto Security { get; set; }

        [ProtoMember(10)]
        public double CrossLinePrice { get; set; }



        [ProtoMember(11)]
        public bool MenuIsShowCrossLine { get; set; }

        /// <summary>
        /// These hash codes have no -1 default, unlike AccountLinkageEventArgs, so an unset value
        /// reads as 0.
        /// </summary>
        [ProtoMember(12)]
        public int DiyPageHashCode { get; set; }

        [ProtoMember(13)]
        public int DiyContainerHashCode { get; set; }

        [ProtoMember(14)]
        public string WidgetKey { get; set; }
    }
}

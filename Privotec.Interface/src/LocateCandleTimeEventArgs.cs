/*
 * Protobuf message asking linked charts to locate a candle by time, naming the sending window,
 * group, chart group and widget, the period, and the time to go to.
 */
using ProtoBuf;
using System;

namespace Privotec.Interface
{
    [ProtoContract]
    public class LocateCandleTimeEventArgs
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

        /// <summary>
        /// Nullable here, while the other linkage messages use a plain DateTime, so a request can
        /// carry a begin time alone.
        /// </summary>
        [ProtoMember(7)]
        public DateTime? EndTime { get; set; }

        [ProtoMember(8)]
        public PeriodDto Period { get; set; }

        [ProtoMember(9)]
        public int DiyPageHashCode { get; set; }

        [ProtoMember(10)]
        public int DiyContainerHashCode { get; set; }

        [ProtoMember(11)]
        public string WidgetKey { get; set; }
    }
}

/*
 * Protobuf message telling linked charts to switch security, naming the sending window, group,
 * chart group, page, container and widget with the chosen security.
 */
using Privotec.Interface.Rpc;
using ProtoBuf;

namespace Privotec.Interface
{
    [ProtoContract]
    public class SecurityLinkageEventArgs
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
        public SecurityDto Security { get; set; }

        [ProtoMember(7)]
        public int DiyPageHashCode { get;set; }

        /// <summary>
        /// Tag 8 is unused here; the numbers must stay as they are so existing messages still read
        /// back.
        /// </summary>
        [ProtoMember(9)]
        public int DiyContainerHashCode { get; set; }

        [ProtoMember(10)]
        public string WidgetKey { get; set; }
    }
}

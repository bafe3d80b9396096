using System.ComponentModel;

using Flight.Base;

using ProtoBuf;

namespace Privotec.Interface
{
    /// <summary>
    /// 账户联动事件
    /// </summary>
    [ProtoContract]
    public class AccountLinkageEventArgs
    {
        /// <summary>
        /// 发起联动的窗口标识
        /// </summary>
        [ProtoMember(1)]
        public string WindowID { get; set; } = string.Empty;

        /// <summary>
        /// 发起联动的窗口组别名称
        /// </summary>
        [ProtoMember(2)]
        public string DiyGroupName { get; set; } = string.Empty;

        /// <summary>
        /// 页面哈希值
        /// </summary>
        [ProtoMember(3)]
        [DefaultValue(-1)]
        public int DiyPageHashCode { get; set; } = -1;

        /// <summary>
        /// 发起联动的窗体标识
        /// </summary>
        [ProtoMember(4)]
        [DefaultValue(-1)]
        public int DiyContainerHashCode { get; set; } = -1;

        /// <summary>
        /// 券商账号
        /// </summary>
        [ProtoMember(5)]
        public BrokerAccount BrokerAccount { get; set; }

        /// <summary>
        /// 交易分组ID
        /// </summary>
        [ProtoMember(6)]
        public string TradeGroupID { get; set; } = string.Empty;
    }
}

using ProtoBuf;

namespace Privotec.Interface.Rpc
{
    /// <summary>
    /// 期货挂单(限价单)
    /// </summary>
    [ProtoContract]
    public class FutureRestingOrder
    {
        /// <summary>
        /// 合约
        /// </summary>
        [ProtoMember(1)]
        public string Code { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        [ProtoMember(2)]
        public string Volumn { get; set; }
        /// <summary>
        /// 方向
        /// </summary>
        [ProtoMember(3)]
        public string Direction { get; set; }
        /// <summary>
        /// 开平
        /// </summary>
        [ProtoMember(4)]
        public string PosSide { get; set; }
        /// <summary>
        /// 报单价格
        /// </summary>
        [ProtoMember(5)]
        public double Price { get; set; }
        /// <summary>
        /// 是否模拟挂单
        /// </summary>
        [ProtoMember(6)]
        public bool IsMoNi { get; set; }
    }
}

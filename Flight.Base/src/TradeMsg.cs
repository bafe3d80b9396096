using System.Collections.Generic;
using System.Text.Json.Serialization;
using ProtoBuf;

namespace Flight.Base
{
    /// <summary>
    /// 交易信息
    /// </summary>
    [ProtoContract]
    public class TradeMsg
    {
        /// <summary>
        /// 消息类型
        /// </summary>
        [ProtoMember(1)]
        public TradeMsgType MsgType { set; get; }

        /// <summary>
        /// 消息数据
        /// </summary>
        public object Data { set; get; }

        /// <summary>
        /// Data on the wire: only a ContractStatusClass travels; transactions go as TransactionTradeMsg.
        /// </summary>
        [ProtoMember(2)]
        private ContractStatusClass ContractStatus { get => Data as ContractStatusClass; set => Data = value; }

        /// <summary>
        /// 消息ID，对应的请求ID
        /// </summary>
        [ProtoMember(3)]
        public int MsgID { set; get; }

        /// <summary>
        /// 这个ID的消息是否结束了
        /// </summary>
        [ProtoMember(4)]
        public bool IsLast { set; get; }

    }

    /// <summary>
    /// 交易信息
    /// </summary>
    [ProtoContract]
    public class TransactionTradeMsg
    {
        /// <summary>
        /// 消息类型
        /// </summary>
        [ProtoMember(1)]
        public TradeMsgType MsgType { set; get; }

        /// <summary>
        /// 消息数据
        /// </summary>
        [ProtoMember(2)]
        public List<TransactionInfo> Data { set; get; }

        /// <summary>
        /// 消息ID，对应的请求ID
        /// </summary>
        [ProtoMember(3)]
        public int MsgID { set; get; }

        /// <summary>
        /// 这个ID的消息是否结束了
        /// </summary>
        [ProtoMember(4)]
        public bool IsLast { set; get; }

    }
}

using ProtoBuf;

namespace Flight.Base
{
    /// <summary>
    /// 请求查询转账流水的参数
    /// </summary>
    [ProtoContract]
    public class GetTransferSerialArg
    {
        /// <summary>
        /// 银行代码
        /// </summary>
        [ProtoMember(1)]
        public string BankID { set; get; }

        /// <summary>
        /// 交易帐号
        /// </summary>
        [ProtoMember(2)]
        public BrokerAccount BrokerAccount { set; get; }
    }
    /// <summary>
    /// 期货可用银行
    /// </summary>
    [ProtoContract]
    public class ContractBank
    {
        /// <summary>
        /// 银行Id
        /// </summary>
        [ProtoMember(1)]
        public string BankID { set; get; }

        /// <summary>
        /// 银行名称
        /// </summary>
        [ProtoMember(2)]
        public string BankName { set; get; }

        /// <summary>
        /// 银行账户
        /// </summary>
        [ProtoMember(3)]
        public string BankAccount { set; get; }
    }
}

using System;
using ProtoBuf;

namespace Flight.Base
{
    /// <summary>
    /// 交易登录的模型
    /// </summary>
    [ProtoContract]
    public class TradeLoginInfo
    {
        /// <summary>
        /// 会话Id
        /// </summary>
        [ProtoMember(1)]
        public string SessionID { set; get; }

        /// <summary>
        /// 登录时间
        /// </summary>
        [ProtoMember(2)]
        public DateTime LoginTime { set; get; }

        /// <summary>
        /// 交易日
        /// </summary>
        [ProtoMember(3)]
        public DateTime TradingDay { set; get; }
    }
}

/*
 * Login and connection settings for one trading account, serialized with protobuf. TradeAdapterCfg
 * holds server addresses, broker and account identity, credentials, terminal IP and MAC, app
 * authentication data and the profit algorithm. It nests a TradeAdapterCfgEx as field 15 for
 * system information, authentication mode and FIX connection values. BackupAddresses starts as an
 * empty list, so protobuf-net's habit of appending repeated fields into the existing list still
 * yields only the values that were sent.
 */
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace Flight.Base
{
    /// <summary>
    /// 通用账户登录数据结构
    /// </summary>
    [ProtoContract]
    public class TradeAdapterCfg
    {
        /// <summary>
        /// 公司Id
        /// </summary>
        [ProtoMember(1)]
        public string CompanyID { set; get; }

        /// <summary>
        /// 交易服务器地址,可带端口号
        /// </summary>
        [ProtoMember(2)]
        public string Address { set; get; }


        /// <summary>
        /// 备用交易服务器地址,可带端口号
        /// </summary>
        [ProtoMember(3)]
        public List<string> BackupAddresses { set; get; } = new List<string>();

        /// <summary>
        /// 查询服务器地址
        /// </summary>
        [ProtoMember(4)]
        public string QryAddress { set; get; }
        /// <summary>
        /// 网点ID
        /// </summary>
        [ProtoMember(5)]
        public string BrokerID { set; get; }

        /// <summary>
        /// 网点名称
        /// </summary>
        [ProtoMember(6)]
        public string BrokerName { set; get; }

        /// <summary>
        /// 账户
        /// </summary>
        [ProtoMember(7)]
        public string BrokerAccount { set; get; }

        /// <summary>
        /// Account password as field 8; the PIN in field 18 is a separate value.
        /// </summary>
        [ProtoMember(8)]
        public string Password { set; get; }

        /// <summary>
        /// IP
        /// </summary>
        [ProtoMember(9)]
        public string IP { set; get; }

        /// <summary>
        /// MAC地址
        /// </summary>
        [ProtoMember(10)]
        public string Mac { set; get; }

        /// <summary>
        /// 系统密钥
        /// </summary>
        [ProtoMember(11)]
        public string AppID { set; get; }

        /// <summary>
        /// 授权码
        /// </summary>
        [ProtoMember(12)]
        public string AuthCode { set; get; }
        /// <summary>
        /// 证书文件名称
        /// </summary>
        [ProtoMember(13)]
        public string AuthFile { get; set; }
        /// <summary>
        /// 委托方式
        /// 证书登录方法时为0
        /// </summary>
        [ProtoMember(14)]
        public string EntrustWay { set; get; }

        /// <summary>
        /// Extra settings object, null until assigned because no initializer creates it.
        /// </summary>
        [ProtoMember(15)]
        public TradeAdapterCfgEx TradeAdapterCfgEx { set; get; }

        /// <summary>
        /// 是否内部账户 L2账户登录时用到
        /// </summary>
        [ProtoMember(16)]
        public bool IsInnerUser { set; get; }

        /// <summary>
        /// The DefaultValue and the initializer must name the same value. protobuf-net leaves out a
        /// member equal to its DefaultValue when writing, and the reader then keeps whatever the
        /// constructor set. A mismatch would turn a sent OnlyLost into the initializer's value
        /// after a round trip.
        /// </summary>
        [ProtoMember(17), DefaultValue(ProfitAlgorithm.OnlyLost)]
        public ProfitAlgorithm ProfitAlgorithm { set; get; } = ProfitAlgorithm.OnlyLost;

        /// <summary>
        /// pin
        /// 原密码，目前C#期货账户使用
        /// </summary>
        [ProtoMember(18)]
        public string PIN { set; get; }
    }


    /// <summary>
    /// Secondary login settings carried inside TradeAdapterCfg as its field 15; its own tags 1-14
    /// are numbered independently of the outer class.
    /// </summary>
    [ProtoContract]
    public class TradeAdapterCfgEx
    {
        /// <summary>
        /// 系统信息
        /// </summary>
        [ProtoMember(1)]
        public string SystemInfo { set; get; }

        /// <summary>
        /// 系统信息长度
        /// </summary>
        [ProtoMember(2)]
        public string SysInfoIntegrity { set; get; }

        /// <summary>
        /// 文件摘要
        /// </summary>
        [ProtoMember(3)]
        public int SysInfoResult { set; get; }

        /// <summary>
        /// 认证方式
        /// </summary>
        [ProtoMember(4)]
        public string SafeMode { set; get; }


        /// <summary>
        /// 行情传输码-原密码
        /// </summary>
        [ProtoMember(5)]
        public string CommunicatePwd { set; get; }
        [ProtoMember(6)]
        public bool IsFens { set; get; }

        /// <summary>
        /// FIX 接入的连接用户、密码，应用名、版本，缺省用户、委托方式、源与目的营业部代码
        /// </summary>
        [ProtoMember(7)]
        public string ConnectUser { set; get; }

        /// <summary>
        /// Fields 8-14 continue the FIX connection values listed in the comment on ConnectUser, in
        /// the same order: password, app name, version, default user, entrust way, then source and
        /// destination branch codes.
        /// </summary>
        [ProtoMember(8)]
        public string ConnectPassword { set; get; }

        [ProtoMember(9)]
        public string PszAppName { set; get; }

        [ProtoMember(10)]
        public string PszVersion { set; get; }

        [ProtoMember(11)]
        public string PszUser { set; get; }

        [ProtoMember(12)]
        public string PszWTFS { set; get; }

        [ProtoMember(13)]
        public string SourceFBDM { set; get; }

        [ProtoMember(14)]
        public string DestFBDM { set; get; }
    }
}

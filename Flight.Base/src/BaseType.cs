/*
 * Declares protobuf-net message types for trading requests and their results: order, exercise and
 * quote arguments, account, certificate and login parameters, and the records returned for them.
 * Each member is found on the wire by its ProtoMember number, not by its name. A name can change
 * freely, but a number, once used, must keep its meaning at both ends. Most request types carry a
 * BrokerAccount beside their own fields. protobuf-net skips members equal to their default, so a
 * member initialized to true also declares DefaultValue(true); without it, false would not be
 * written and would read back as true.
 */
using System;
using System.ComponentModel;
using ProtoBuf;

namespace Flight.Base;

/// <summary>
/// Holds one trading status for a code on an exchange. Tags 1 to 3 are the wire identity, so
/// reordering the properties is harmless but renumbering breaks messages from the other side.
/// </summary>
[ProtoContract]
public class ContractStatusClass
{
    [ProtoMember(1)]
    public string Code { get; set; }

    [ProtoMember(2)]
    public Exchange_F Exchange { get; set; }

    [ProtoMember(3)]
    public TradeStatus Status { get; set; }
}

/// <summary>
/// Holds an investor record. OpenDate goes through protobuf-net's DateTime handling, not a plain
/// integer field.
/// </summary>
[ProtoContract]
public class InvestorInfo
{
    [ProtoMember(1)]
    public string InvestorID { get; set; }

    [ProtoMember(2)]
    public string InvestorName { get; set; }

    [ProtoMember(3)]
    public DateTime OpenDate { get; set; }
}

/// <summary>
/// Pairs a symbol with its exchange and the account that the request is made under.
/// </summary>
[ProtoContract]
public class SymbolInfo
{
    [ProtoMember(1)]
    public string Symbol { get; set; }
    [ProtoMember(2)]
    public Exchange_F Exchange { get; set; }
    [ProtoMember(3)]
    public BrokerAccount BrokerAccount { get; set; }
}

/// <summary>
/// Holds the request that sends an exercise or abandon order, as chosen by ActionType.
/// </summary>
[ProtoContract]
public class SendExecOrderArg
{
    [ProtoMember(1)]
    public string Symbol { get; set; }

    [ProtoMember(2)]
    public Exchange_F Exchange { get; set; }

    [ProtoMember(3)]
    public int Quantity { get; set; }

    [ProtoMember(4)]
    public Offset Offset { get; set; }

    [ProtoMember(5)]
    public HedgeFlag HedgeFlag { get; set; }

    [ProtoMember(6)]
    public ActionType ActionType { get; set; }

    [ProtoMember(7)]
    public PosSide PosSide { get; set; }

    /// <summary>
    /// False is the protobuf default, so false is not written and a missing field reads back as
    /// false.
    /// </summary>
    [ProtoMember(8)]
    public bool AutoClose { get; set; }

    [ProtoMember(9)]
    public BrokerAccount BrokerAccount { get; set; }
}

/// <summary>
/// Names the exercise order to cancel by OrderID, with exchange, symbol and account sent alongside.
/// </summary>
[ProtoContract]
public class CancelExecOrderArg
{
    [ProtoMember(1)]
    public string OrderID { get; set; }
    [ProtoMember(2)]
    public Exchange_F Exchange { get; set; }
    [ProtoMember(3)]
    public string Symbol { get; set; }
    [ProtoMember(4)]
    public BrokerAccount BrokerAccount { get; set; }
}

/// <summary>
/// Holds one exercise order as reported back, with its status, times and the identifiers the order
/// carries.
/// </summary>
[ProtoContract]
public class ExecOrderInfo
{
    [ProtoMember(1)]
    public string OrderID { get; set; }

    [ProtoMember(2)]
    public string Symbol { get; set; }

    [ProtoMember(3)]
    public Exchange_F Exchange { get; set; }

    [ProtoMember(4)]
    public int Quantity { get; set; }

    [ProtoMember(5)]
    public DateTime OrderTime { get; set; }

    [ProtoMember(6)]
    public ExecOrderStatus Status { get; set; }

    [ProtoMember(7)]
    public ActionType ActionType { get; set; }

    [ProtoMember(8)]
    public PosSide PosSide { get; set; }

    [ProtoMember(9)]
    public string Note { get; set; }

    [ProtoMember(10)]
    public string ConfirmID { get; set; }

    [ProtoMember(11)]
    public string ReportID { get; set; }

    [ProtoMember(12)]
    public HedgeFlag HedgeFlag { get; set; }

    /// <summary>
    /// FrontID is an int while SessionID is a string. The two keep their own wire types, so
    /// changing either type breaks compatibility.
    /// </summary>
    [ProtoMember(13)]
    public int FrontID { get; set; }

    [ProtoMember(14)]
    public string SessionID { get; set; }

    /// <summary>
    /// 委托引用
    /// </summary>
    [ProtoMember(15)]
    public string OrderRef { get; set; }
}

/// <summary>
/// 获取期权交易费用请求参数
/// </summary>
[ProtoContract]
public class GetOptionTradeCostArg
{
    [ProtoMember(1)]
    public string Symbol { get; set; }

    [ProtoMember(2)]
    public Exchange_F Exchange { get; set; }

    /// <summary>
    /// The initializer 0 equals the protobuf default, so an unset price and an explicit 0 look the
    /// same to the receiver.
    /// </summary>
    [ProtoMember(3)]
    public double InputPrice { get; set; } = 0;

    [ProtoMember(4)]
    public HedgeFlag HedgeFlag { get; set; }

    [ProtoMember(5)]
    public BrokerAccount BrokerAccount { get; set; }
}

/// <summary>
/// 期权交易费用
/// </summary>
[ProtoContract]
public class OptionTradeCost
{
    [ProtoMember(1)]
    public string Symbol { get; set; }

    [ProtoMember(2)]
    public Exchange_F Exchange { get; set; }

    [ProtoMember(3)]
    public HedgeFlag HedgeFlag { get; set; }

    /// <summary>
    /// The three doubles carry the cost figures for the symbol, exchange and hedge flag given
    /// above.
    /// </summary>
    [ProtoMember(4)]
    public double FixedMargin { get; set; }

    [ProtoMember(5)]
    public double MiniMargin { get; set; }

    [ProtoMember(6)]
    public double Royalty { get; set; }

}

/// <summary>
/// 询价信息
/// </summary>
[ProtoContract]
public class ForQuoteInfo
{
    /// <summary>
    /// 订阅号
    /// </summary>
    [ProtoMember(1)]
    public string Symbol { get; set; }

    /// <summary>
    /// 交易所
    /// </summary>
    [ProtoMember(2)]
    public Exchange_F Exchange { get; set; }

    /// <summary>
    /// 插入时间
    /// </summary>
    [ProtoMember(3)]
    public DateTime InsertTime { get; set; }

    /// <summary>
    /// Holds the status of the quote request, with StatusMsg carrying its text.
    /// </summary>
    [ProtoMember(4)]
    public ForQuoteStatus ForQuoteStatus { get; set; }

    [ProtoMember(5)]
    public string StatusMsg { get; set; }
}

/// <summary>
/// 获取持仓参数
/// </summary>
[ProtoContract]
public class GetPositionInfoArg
{
    /// <summary>
    /// 账号信息
    /// </summary>
    [ProtoMember(1)]
    public BrokerAccount BrokerAccount { get; set; }

    /// <summary>
    /// 使用流控
    /// </summary>
    [ProtoMember(2)]
    [DefaultValue(true)]
    public bool UseTrafficControl { get; set; } = true;

    /// <summary>
    /// 请求套利持仓
    /// </summary>
    [ProtoMember(3)]
    public bool IsRequestArbitrage { get; set; } = false;
}

/// <summary>
/// 请求合约信息
/// </summary>
[ProtoContract]
public class GetContractStatusArg
{
    /// <summary>
    /// Asks for a contract's status by symbol under the given account.
    /// </summary>
    [ProtoMember(1)]
    public string Symbol { get; set; }
    [ProtoMember(2)]
    public BrokerAccount BrokerAccount { get; set; }
}

/// <summary>
/// 交易状态
/// </summary>
[ProtoContract]
public class TradeStatusInfo
{
    /// <summary>
    /// 交易状态
    /// </summary>
    [ProtoMember(1)]
    public TradeStatus TradeStatus { get; set; }
}

/// <summary>
/// 合并发单参数
/// </summary>
[ProtoContract]
public class MultiSendOrderArg
{
    /// <summary>
    /// 发单参数
    /// </summary>
    [ProtoMember(1)]
    public SendOrderArg SendOrderArg { get; set; }

    /// <summary>
    /// 报单是否挂起
    /// </summary>
    [ProtoMember(2)]
    public ParentOrder ParentOrder { get; set; }

    /// <summary>
    /// This member uses tag 5, and tags 3 and 4 are not assigned in this contract. The number must
    /// stay 5 to match what is already exchanged.
    /// </summary>
    [ProtoMember(5)]
    public BrokerAccount BrokerAccount { get; set; }
}

/// <summary>
/// 经纪商证书信息
/// </summary>
[ProtoContract]
public class SMCertInfo
{
    /// <summary>
    /// These members are public fields rather than properties. protobuf-net serializes a field
    /// marked with ProtoMember the same way.
    /// </summary>
    [ProtoMember(1)]
    public string CertID;

    [ProtoMember(2)]
    public string UserID;

    [ProtoMember(3)]
    public string DeviceID;

    /// <summary>
    /// CertStartTime is a property while CertExpireTime below is a field. Both are serialized by
    /// their tag.
    /// </summary>
    [ProtoMember(4)]
    public DateTime CertStartTime { get; set; }

    [ProtoMember(5)]
    public DateTime CertExpireTime;

    [ProtoMember(6)]
    public bool IsCurrent;
}

/// <summary>
/// 证书请求参数
/// </summary>
[ProtoContract]
public class CertEnrollArg
{
    /// <summary>
    /// Holds a certificate request, carrying the adapter configuration together with the account.
    /// </summary>
    [ProtoMember(1)]
    public TradeAdapterCfg AdapterCfg { get; set; }
    [ProtoMember(2)]
    public BrokerAccount BrokerAccount { get; set; }
}

[ProtoContract]
public class ResetPinArg
{
    /// <summary>
    /// Carries the new PIN with the account and adapter configuration it applies to.
    /// </summary>
    [ProtoMember(1)]
    public string Pin { get; set; }
    [ProtoMember(2)]
    public BrokerAccount BrokerAccount { get; set; }
    [ProtoMember(3)]
    public TradeAdapterCfg AdapterCfg { get; set; }
}

[ProtoContract]
public class CertRevokeArg
{
    /// <summary>
    /// Names the certificate to revoke by CertID, under the account.
    /// </summary>
    [ProtoMember(1)]
    public string CertID { get; set; }
    [ProtoMember(2)]
    public BrokerAccount BrokerAccount { get; set; }
}

/// <summary>
/// 登录请求参数
/// </summary>
[ProtoContract]
public class LoginArg
{
    /// <summary>
    /// 账户参数
    /// </summary>
    [ProtoMember(1)]
    public BrokerAccount BrokerAccount { get; set; }

    /// <summary>
    /// 交易账户
    /// </summary>
    [ProtoMember(2)]
    public UseTraderMember UseTraderMember { get; set; }

    /// <summary>
    /// 开启用户认证
    /// </summary>
    [ProtoMember(3)]
    [DefaultValue(true)]
    public bool CheckAccess { get; set; } = true;

    /// <summary>
    /// False is the protobuf default, so unlike CheckAccess this member needs no DefaultValue
    /// attribute to round-trip.
    /// </summary>
    [ProtoMember(4)]
    public bool IsReTry { get; set; } = false;
}

/// <summary>
/// 登录回调参数
/// </summary>
[ProtoContract]
public class LoginRtnArg
{
    /// <summary>
    /// 账户参数
    /// </summary>
    [ProtoMember(1)]
    public BrokerAccount BrokerAccount { get; set; }

    /// <summary>
    /// 标识终端  notify用
    /// </summary>
    [ProtoMember(2)]
    public string? CallerID { get; set; }
}

/// <summary>
/// 网格策略基本信息
/// </summary>
[ProtoContract]
public class GridStrategyInfo
{
    /// <summary>
    /// Holds a grid strategy's identity and state. ID and Symbol are nullable, so a receiver must
    /// allow for them being absent.
    /// </summary>
    [ProtoMember(1)]
    public BrokerAccount BrokerAccount { get; set; }

    [ProtoMember(2)]
    public string? ID { get; set; }

    [ProtoMember(3)]
    public StrategyType StrategyType { get; set; }

    [ProtoMember(4)]
    public string? Symbol { get; set; }

    [ProtoMember(5)]
    public StrategyState State { get; set; }
}

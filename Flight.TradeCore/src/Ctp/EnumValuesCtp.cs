/*
 * Maps single-character protocol codes to named enums. Each member's value is the character's code
 * stored in an sbyte, so '0' is 48 and '1' is 49. A char field holding '0', cast to sbyte and then
 * to EnumDirectionType, gives Buy, and the reverse cast gives the character back. These values
 * differ from the small integers used by the enums in Flight.TradeCore, so converting between the
 * two sets needs a mapping, not a cast.
 */
using System;

namespace Flight.TradeCore.Ctp
{
    using CThostFtdcExecResult = System.Char;

    /// <summary>
    /// Members are not in character order and some characters have no member, such as '5'. A cast
    /// from such a code still succeeds but matches no name.
    /// </summary>
    public enum EnumExecResult : sbyte
    {
        OK = (sbyte)'0',     // 成功
        NoPosition = (sbyte)'1',     // 仓位不足
        NoDeposit = (sbyte)'2',     // 资金不足
        NoInstrument = (sbyte)'6',     // 合约不存在
        InvalidVolume = (sbyte)'8',     // 废弃持仓量无效
        Unknown = (sbyte)'a',     //  未知
        NoParticipant = (sbyte)'3',     // 会员编码或经纪公司代码不存在
        NoClient = (sbyte)'4',     // 客户代码不存在或没有操作该客户的权限
        NoRight = (sbyte)'7',     // 该客户无执行权限
        NoEnoughHistoryTrade = (sbyte)'9',     // 不存在足够的昨仓
        Canceled = (sbyte)'c',     // 已撤单
        NoExec = (sbyte)'n'      // 不执行
    }

    /// <summary>
    /// Exex is '1' (49) and Abandon is '2' (50), not the 1 and 2 of ActionType. A plain numeric
    /// cast from ActionType would give an undefined value here.
    /// </summary>
    public enum EnumActionType : sbyte
    {
        Exex = (sbyte)'1',
        Abandon = (sbyte)'2'
    }

    public enum EnumActionFlagType : sbyte
    {
        Delete = (sbyte)'0',
        Modify = (sbyte)'3'
    }

    public enum EnumAlgorithmType : sbyte
    {
        All = (sbyte)'1',
        OnlyLost = (sbyte)'2',
        OnlyGain = (sbyte)'3',
        None = (sbyte)'4'
    }

    public enum EnumDirectionType : sbyte
    {
        Buy = (sbyte)'0',
        Sell = (sbyte)'1'
    }

    /// <summary>
    /// Codes are the letters 'a' to 'c' (97 to 99), while ForQuoteStatus uses 0 to 2.
    /// </summary>
    public enum EnumForQuoteStatus : sbyte
    {
        Submitted = (sbyte)'a',
        Accepted = (sbyte)'b',
        Rejected = (sbyte)'c'
    }

    public enum EnumForceCloseReasonType : sbyte
    {
        NotForceClose = (sbyte)'0',
        LackDeposit = (sbyte)'1',
        ClientOverPositionLimit = (sbyte)'2',
        MemberOverPositionLimit = (sbyte)'3',
        NotMultiple = (sbyte)'4',
        Violation = (sbyte)'5',
        Other = (sbyte)'6',
        PersonDeliv = (sbyte)'7',

    }

    public enum EnumHedgeFlagType : sbyte
    {
        Speculation = (sbyte)'1',
        Arbitrage = (sbyte)'2',
        Hedge = (sbyte)'3',
        MarketMaker = (sbyte)'5'
    }

    public enum EnumIncludeCloseProfit : sbyte
    {
        Include = (sbyte)'0',
        NotInclude = (sbyte)'2'
    }

    public enum InstStatusEnterReason : sbyte
    {
        Automatic = (sbyte)'1',
        Manual = (sbyte)'2',
        Fuse = (sbyte)'3'

    }
    /// <summary>
    /// Codes start at '0' (48), while TradeStatus starts with None = 0. For example, Continous is
    /// 50 here but 3 in TradeStatus.
    /// </summary>
    public enum EnumInstrumentStatus : sbyte
    {
        BeforeTrading = (sbyte)'0',
        NoTrading = (sbyte)'1',
        Continous = (sbyte)'2',
        AuctionOrdering = (sbyte)'3',
        AuctionBalance = (sbyte)'4',
        AuctionMatch = (sbyte)'5',
        Closed = (sbyte)'6'
    }

    public enum EnumMarginPriceType : sbyte
    {
        PreSettlementPrice = (sbyte)'1',
        SettlementPrice = (sbyte)'2',
        AveragePrice = (sbyte)'3',
        OpenPrice = (sbyte)'4'
    }

    public enum EnumOffsetFlagType : sbyte
    {
        Open = (sbyte)'0',
        Close = (sbyte)'1',
        ForceClose = (sbyte)'2',
        CloseToday = (sbyte)'3',
        CloseYesterday = (sbyte)'4',
        ForceOff = (sbyte)'5',
        LocalForceClose = (sbyte)'6'
    }

    /// <summary>
    /// After '9' the codes continue with the letters 'A' to 'G', so the values are not contiguous:
    /// LimitPrice is 50, AskPrice1PlusOneTicks is 57 and AskPrice1PlusTwoTicks is 65.
    /// </summary>
    public enum EnumOrderPriceTypeType : sbyte
    {
        AnyPrice = (sbyte)'1',
        LimitPrice = (sbyte)'2',
        BestPrice = (sbyte)'3',
        LastPrice = (sbyte)'4',
        LastPricePlusOneTicks = (sbyte)'5',
        LastPricePlusTwoTicks = (sbyte)'6',
        LastPricePlusThreeTicks = (sbyte)'7',
        AskPrice1 = (sbyte)'8',
        AskPrice1PlusOneTicks = (sbyte)'9',
        AskPrice1PlusTwoTicks = (sbyte)'A',
        AskPrice1PlusThreeTicks = (sbyte)'B',
        BidPrice1 = (sbyte)'C',
        BidPrice1PlusOneTicks = (sbyte)'D',
        BidPrice1PlusTwoTicks = (sbyte)'E',
        BidPrice1PlusThreeTicks = (sbyte)'F',
        FiveLevelPrice = (sbyte)'G'
    }

    public enum EnumOrderSubmitStatusType : sbyte
    {
        InsertSubmitted = (sbyte)'0',
        CancelSubmitted = (sbyte)'1',
        ModifySubmitted = (sbyte)'2',
        Accepted = (sbyte)'3',
        InsertRejected = (sbyte)'4',
        CancelRejected = (sbyte)'5',
        ModifyRejected = (sbyte)'6'
    }

    /// <summary>
    /// Long is '2' here but '0' in EnumPosDetailDirectionType, so a value of one type cannot be
    /// cast into the other.
    /// </summary>
    public enum EnumPosiDirectionType : sbyte
    {
        Net = (sbyte)'1',
        Long = (sbyte)'2',
        Short = (sbyte)'3'
    }

    public enum EnumPosDetailDirectionType : sbyte
    {
        Long = (sbyte)'0',
        Short = (sbyte)'1'
    }

    public enum EnumTimeConditionType : sbyte
    {
        IOC = (sbyte)'1',
        GFS = (sbyte)'2',
        GFD = (sbyte)'3',
        GTD = (sbyte)'4',
        GTC = (sbyte)'5',
        GFA = (sbyte)'6'
    }

    public enum EnumVolumeConditionType : sbyte
    {
        AV = (sbyte)'1',
        MV = (sbyte)'2',
        CV = (sbyte)'3'
    }
}

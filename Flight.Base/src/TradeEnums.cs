using System;

namespace Flight.Base
{
    /// <summary>
    /// 产品类别
    /// </summary>
    public enum ProductClass
    {
        /// <summary>
        /// Numbering starts at 1, so default(ProductClass) is 0, an unnamed value; a field left
        /// unset on PositionDetail or TransactionInfo holds that 0.
        /// </summary>
        Futures = 1,
        Options = 2,
        CFD = 3,
        Swap = 4,
        Spot = 5,
        FX = 6,
        // No second names: a class's name goes out as text (settings keys, group keys, the filters'
        // items, the analytics path), and an enum value with two names gives either. No known
        // values for these (values chosen here): no class; the quote node; spreads; ETFs and the option kinds;
        // stocks, indexes and funds; the gold exchange's metals; DIY arbitrage; Flight.Product's board classes
        All = 0, 行情 = 17,
        Combination = 7,
        Etf = 8, EtfOption = 9, StockOption = 10, IndexOption = 11, BondOption = 12,
        Stock = 13, Index = 14, Fund = 15,
        SpecialOption = 16, ProductClass_Metal = 18, DiyArbitrage = 19,
        TianXuan = 20, CBBC = 21,
        OnlyAmount = 22,
    }

    /// <summary>
    /// 委托状态
    /// </summary>
    public enum OrderStatus
    {
        /// <summary>
        /// Starts at 1; an unset status reads as 0, which matches no member.
        /// </summary>
        Inserted = 1,
        PartialCancelled,
        AllCancelled,
        PartialDealed,
        AllDealed,
        // No second names: the order messages show a status by its name. No known values
        // for these (values chosen here):
        None = 0,
        Rejected = 6, PendingCancel = 7, New = 8,
        Expired = 9, CancelFailed = 10, Submit = 11, Wait = 12,
    }

    /// <summary>
    /// 投机套保标志
    /// </summary>
    public enum HedgeFlag
    {
        /// <summary>
        /// Speculation is 0, so an unset HedgeFlag reads as Speculation.
        /// </summary>
        Speculation,
        Hedge,
        // No second names: the order confirmations show a flag by its name and the mouse-order
        // settings save it by name. No known values for these (values chosen here):
        Arbitrage = 2, MarketMaker = 3, Covered = 4,
        Option = 5, Combine = 6, Unknow = 7,
        SELFOPEN_HEDGE = 8, // Flight.Sdk's condition codes
    }

    /// <summary>
    /// 方向
    /// </summary>
    public enum OrderSide
    {
        /// <summary>
        /// Starts at 1; an unset OrderSide is 0 and matches no member.
        /// </summary>
        Buy = 1,
        Sell,
        ETFPurchase,
        ETFRedemption,
        Borrow,
        Lend,
        CreditPurchase,
        CreditRedemption,
        // No second names: the trade and order messages and the order grids show a side by its name.
    }

    public enum PosSide
    {
        /// <summary>
        /// Long is 0, so an unset PosSide reads as Long.
        /// </summary>
        [System.ComponentModel.Description("多")] Long,
        [System.ComponentModel.Description("空")] Short,
        // names the adapters spell differently
        [System.ComponentModel.Description("多")] Buy = Long, [System.ComponentModel.Description("多")] LONG = Long, [System.ComponentModel.Description("空")] Sell = Short, [System.ComponentModel.Description("空")] SHORT = Short,
        Net = 2, NetPos = Net, Unknow = 3,
        // Flight.TradeCore's FIX adapter names the long side Flat (the opposite of Short in FixConvert.GetLegPosSide)
        [System.ComponentModel.Description("多")] Flat = Long,
        // names the grid strategy, toolbar and stop grids spell (a buy-to-close position is short); the grids show the side by its description
        [System.ComponentModel.Description("多")] 多 = Long, [System.ComponentModel.Description("多")] long_pos = Long, [System.ComponentModel.Description("空")] Shortage = Short, [System.ComponentModel.Description("空")] short_pos = Short, [System.ComponentModel.Description("空")] BuyClose = Short,
    }

    /// <summary>
    /// 开平标志
    /// </summary>
    public enum Offset
    {
        /// <summary>
        /// Starts at 1; an unset Offset on TransactionInfo is 0 and matches no member.
        /// </summary>
        Open = 1,
        Close,
        CloseToday,
        CloseYesterday,
        Execute,
        Abandon,
        // No second names: the trade and order messages show an offset by its name. No known
        // values for these (values chosen here):
        None = 0,
        ForceClose = 7,
        ForceOff = 8, LocalForceClose = 9, ForceClose_LocalClose = 10,
        OpenByCombine = 11, AUTO = 12,
    }
    /// <summary>
    /// 交易场所
    /// </summary>
    public enum Exchange_F
    {
        /// <summary>
        /// Stock venues take 1 to 3; futures and overseas venues start at 101 and count upward, so
        /// inserting a member mid-list shifts every later value, including any already stored.
        /// </summary>
        SZ = 1,
        SH,
        eUnknow,

        /// <summary>
        /// 中金所
        /// </summary>
        CFFEX = 101,

        /// <summary>
        /// 郑州商品交易所
        /// </summary>
        CZCE,

        /// <summary>
        /// 大连商品交易所 
        /// </summary>
        DCE,

        /// <summary>
        /// 上海期货交易所
        /// </summary>
        SHFE,

        /// <summary>
        /// LME期货交易所
        /// </summary>
        LME,

        /// <summary>
        /// 上海离岸期货交易所
        /// </summary>
        SGE,

        /// <summary>
        /// 广州期货交易所
        /// </summary>
        GZE,

        /// <summary>
        /// 香港期货交易所
        /// </summary>
        HKFE,

        /// <summary>
        /// 上海石油天然气交易中心
        /// </summary>
        SPGT,

        /// <summary>
        /// 上海联合产权交易所
        /// </summary>
        SUAEE,

        /// <summary>
        /// 上海票据交易所
        /// </summary>
        SBESE,

        /// <summary>
        /// 纽约证交所
        /// </summary>
        NYSE,

        /// <summary>
        /// 伦敦证券交易所
        /// </summary>
        LSE,

        /// <summary>
        /// 纽约商品交易所
        /// </summary>
        NYMEX,

        /// <summary>
        /// 芝加哥商品交易所
        /// </summary>
        CME,

        /// <summary>
        /// 芝加哥期货交易所
        /// </summary>
        CBOT,

        /// <summary>
        /// 芝加哥期权交易所
        /// </summary>
        CBOE,

        /// <summary>
        /// 纽约期货交易所
        /// </summary>
        NYBOT,

        /// <summary>
        /// 东京穀类交易所
        /// </summary>
        TGE,

        /// <summary>
        /// 东京工业品交易所
        /// </summary>
        TOCM,

        /// <summary>
        /// 富时交易所
        /// </summary>
        FTSE,

        /// <summary>
        /// 香港证券交易所
        /// </summary>
        HKEX,

        /// <summary>
        /// 大阪交易所
        /// </summary>
        OSE,

        /// <summary>
        /// 台湾期货交易所
        /// </summary>
        TAIFEX,

        /// <summary>
        /// 纳斯达克交易所
        /// </summary>
        NASDAQ,

        /// <summary>
        /// 多伦多交易所
        /// </summary>
        TSE,

        /// <summary>
        /// Interactive Brokers官网交易所
        /// </summary>
        SMART,
        /// <summary>
        /// DME
        /// </summary>
        DME,
        /// <summary>
        /// 柜台市场，如OTC，直接成交
        /// </summary>
        OTCM,
        // No second names: the adapters send a venue's name (ToString) to the counters, and an
        // enum value with two names gives either. Callers spell each venue by its one name.
        // No known values for these (values chosen here; a code without a venue; the energy and Guangzhou
        // exchanges and non-standard contracts):
        NONE = 0, INE = 130, GFEX = 131, NONSTD = 132,
    }

    /// <summary>
    /// 交易委托的填写类型
    /// </summary>
    public enum TradeOrderTakeType
    {
        /// <summary>
        /// Values follow declaration order from 1; inserting a member renumbers the rest.
        /// </summary>
        LimitOrder = 1,
        BestOrder,
        MarketOrder,
        PriceInput,
        PriceType,
        MatchOrder,
        FastOrder
    }

    /// <summary>
    /// 时间
    /// </summary>
    public enum TimeInForce
    {
        /// <summary>
        /// 当日
        /// </summary>
        Day = 1,

        /// <summary>
        /// 指定时间内
        /// </summary>
        Date,

        /// <summary>
        /// 本时段
        /// </summary>
        Session,

        /// <summary>
        /// 成立即取消
        /// </summary>
        Fill,

        /// <summary>
        /// 取消
        /// </summary>
        Cancel

    }
    /// <summary>
    /// 错单类型
    /// </summary>
    public enum ErrOrderType
    {
        /// <summary>
        /// 资金不足 [错误码AccountMoneyNotEnough=12005]
        /// </summary>
        AccountMoneyNotEnough = 80,

        /// <summary>
        /// 持仓不足 [错误码InsufficentPositions=12001]
        /// </summary>
        InsufficentPositions = 81,

        /// <summary>
        /// 未知原因拒绝的订单 [错误码AppRejected=40000]
        /// </summary>
        AppRejected = 85
    }

    public enum DCECombinationType
    {
        SPC,
        SPD,
        IPS
    }

    /// <summary>
    /// Only valid on fields, which here are the TradeGroupStrategy members; Name and Description
    /// are fixed by the constructor and read-only afterward.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class OrderStrategyAttribute : Attribute
    {
        public OrderStrategyAttribute(string name, string description)
        {
            this.Name = name;
            this.Description = description;
        }

        public string Name { get; private set; }

        public string Description { get; private set; }
    }

}

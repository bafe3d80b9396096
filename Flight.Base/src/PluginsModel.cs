using System.Collections.Generic;
using System.Security.AccessControl;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace  Flight.Base
{
    /// <summary>
    /// 公司基础信息
    /// </summary>
    public interface ICompany
    {
        string Category { get; set; }

        /// <summary>
        /// 公司ID
        /// </summary>
        string CompanyID { get; set; }
        /// <summary>
        /// 公司简称
        /// </summary>
        string CompanyName { get; set; }
        /// <summary>
        /// 柜台范围
        /// </summary>
        List<Flight.Base.Counter> CounterList { get; set; }

        /// <summary>
        /// 应用ID
        /// </summary>
        string AppID { get; set; }

        /// <summary>
        /// Members of CompanyType have fixed explicit values.
        /// </summary>
        CompanyType CompanyType { get; set; }

    }

    // 设置公司类型
    public enum CompanyType
    {
        Normal = 0,
        Crack = 1,
        Moni = 2,
        Simulator,
        IB
    }

    // 设置下单条件权限
    public enum OrderCommand
    {
        /// <summary>
        /// The first member carries the Description text GFD. Code that reads the Description gets
        /// GFD, while the member name is Default.
        /// </summary>
        [Description("GFD")]
        Default,
        [Description("FAK")]
        FAK,
        [Description("FOK")]
        FOK,
        // names the adapters spell differently
        [Description("GFD")] GFD = Default, [Description("GFD")] Submit = Default, [Description("FAK")] Fak = FAK, [Description("FOK")] Fok = FOK,
        Combine = 3, Cancel = 4, Modify = 5,
        [Description("开仓")] OPEN_INNER, [Description("先平后开")] CLOSE_THEN_OPEN, [Description("先开后平")] OPEN_THEN_CLOSE,
        // the open/close commands of Flight.Sdk's condition orders
        // (their own values: following OPEN they took 7 and 8, CLOSE_THEN_OPEN's and OPEN_THEN_CLOSE's, so a close-today order read as 先平后开)
        [Description("开仓")] OPEN = OPEN_INNER, CLOSE_TODAY = 12, CLOSE_YESTERDAY = 13,
        [Description("开仓")] Open = OPEN_INNER, Close = 9, // Flight's CondiConvert
        // the plain (GFD) command as the DIY-arbitrage state machine (Flight.BusinessModule) names it
        [Description("GFD")] Order = Default, [Description("GFD")] None = Default, [Description("GFD")] OpenMarket = Default, // and Flight.BusinessModule's mouse orders
        // the smart-trade panel's automatic open/close, and the DIY-arbitrage combined order
        [Description("自动开平")] Auto = 10, Arbitrage = Combine,
        // the mouse order board's GIS instruction; no known value (value chosen here)
        [Description("GIS")] GIS = 11,
    }

    /// <summary>
    /// Unknow is 0, so an unset or default OrderSource reads as unknown rather than local.
    /// </summary>
    public enum OrderSource
    {
        /// <summary>
        /// 未知  
        /// </summary>
        Unknow = 0,

        /// <summary>
        /// 本地下单  
        /// </summary>
        Local = 1,

        /// <summary>
        /// 其他地方下单  
        /// </summary>
        Other = 2,
        // names the adapters spell differently
        Unknown = Unknow, LocalOwn = Local, U = Local, LtpOrder = Local,
        Outside = Other, OutSide = Other, Traded = Other, BEFORE = Other, Others = Other, List = Local,
    }


    public enum TradeGroupStrategy
    {
        /// <summary>
        /// The first three strategies multiply the main account's lot count for each follower. From
        /// EqualShare to BalanceShare, a total lot count is split across all accounts. The explicit values stay
        /// fixed if members are reordered.
        /// </summary>
        [OrderStrategy("按自定义倍数跟单", @"下单时设定主账户的交易手数，其余账户自动跟单，以主账户手数为基准，乘以自定义的“下单倍数”得到相应下单手数。")]
        CustomMultiple = 0,
        [OrderStrategy("按自定义倍数跟单", @"下单时设定主账户的交易手数，其余账户自动跟单，以主账户手数为基准，乘以自定义的“下单倍数”得到相应下单手数。")]
        DupOrder = CustomMultiple, // the multi-account menu's name (its order-multiple column)
        [OrderStrategy("按账户权益倍数跟单", @"下单时设定主账户的交易手数，其余账户自动跟单，以主账户手数为基准，乘以【各账户权益/主账户权益】的倍数得到相应下单手数。")]
        CurrentBalance = 1,
        [OrderStrategy("按可用资金倍数跟单", @"下单时设定主账户的交易手数，其余账户自动跟单，以主账户手数为基准，乘以【各账户可用资金/主账户可用资金】的倍数得到相应下单手数。")]
        AvailableFund = 2,       
        [OrderStrategy("等额分仓", @"下单时设定所有账户的交易手数，平均分配到所有参与下单的账户中。")]
        EqualShare = 3,
        [OrderStrategy("自定义份额分仓", @"下单时设定所有账户的交易手数，根据自定义的份额占比分配到所有参与下单的账户中。")]
        CustomShare =4,
        [OrderStrategy("自定义份额分仓", @"下单时设定所有账户的交易手数，根据自定义的份额占比分配到所有参与下单的账户中。")]
        ShareOrder = CustomShare, // the multi-account menu's name (its share column)
        [OrderStrategy("按账户权益分仓", @"下单时设定所有账户的交易手数，根据各账户权益比例分配到所有参与下单的账户中。")]
        BalanceShare = 5,
        [OrderStrategy("并行出场", "首先下单的账户作为主账户，其它账户作为从账户并行提交委托")]
        ParallelOut,
        [OrderStrategy("等待出场", "主账户委托成交之后，从账户才提交委托")]
        WaitingOut,
        [OrderStrategy("亏损出场", "主账户成交之后，当前浮动盈亏为负，就往后的账户就下单，否则后面的账户不下单[该策略暂不做]")]
        LossOut,
        [OrderStrategy("亏损等待出场", "所有账户的委托并行提交，成交之后当前浮动盈亏为负，后续的账户才下单")]
        LossWaitingOut,
        [OrderStrategy("超价出场", "所有账户的委托并行提交，成交之后当前未平仓收益大于设定的值；后续账户才下单")]
        ExcessOut,
        [OrderStrategy("超价等待出场", "主账户成交之后，当前未平仓收益大于设定的值，后续账户才下单")]
        ExcessWaitingOut,
        [OrderStrategy("按时间并行出场", "首先下单的账户作为主账户，其它账户作为从账户, 并按照时间并行提交")]
        Appointment,
        [OrderStrategy("按时间等待出场", "按时间序列，需要前一个账户出场完成之后，下一个账户出场")]
        AppointmentWaiting,
        // the names Product.Data's group manager sizes orders by
        ByMultiple = CustomMultiple, ByConvertRatio = CurrentBalance, ByAmount = AvailableFund, Average = EqualShare, ByOrderShare = CustomShare, ByAmountRatio = BalanceShare,
        // Flight.Product's multi-account names: the window's six strategies (Share shows the order-multiple column, Clone the share columns),
        // the order board's total-lot strategies, and the strategy of the add-account window's "none" group (the window's "none" group takes Clone)
        [OrderStrategy("按自定义倍数跟单", @"下单时设定主账户的交易手数，其余账户自动跟单，以主账户手数为基准，乘以自定义的“下单倍数”得到相应下单手数。")]
        Share = CustomMultiple,
        [OrderStrategy("按账户权益倍数跟单", @"下单时设定主账户的交易手数，其余账户自动跟单，以主账户手数为基准，乘以【各账户权益/主账户权益】的倍数得到相应下单手数。")]
        Odds = CurrentBalance,
        [OrderStrategy("按可用资金倍数跟单", @"下单时设定主账户的交易手数，其余账户自动跟单，以主账户手数为基准，乘以【各账户可用资金/主账户可用资金】的倍数得到相应下单手数。")]
        Hedge = AvailableFund,
        [OrderStrategy("等额分仓", @"下单时设定所有账户的交易手数，平均分配到所有参与下单的账户中。")]
        BackHand = EqualShare,
        [OrderStrategy("自定义份额分仓", @"下单时设定所有账户的交易手数，根据自定义的份额占比分配到所有参与下单的账户中。")]
        Clone = CustomShare,
        [OrderStrategy("按账户权益分仓", @"下单时设定所有账户的交易手数，根据各账户权益比例分配到所有参与下单的账户中。")]
        HandBack = BalanceShare,
        [OrderStrategy("等额分仓", @"下单时设定所有账户的交易手数，平均分配到所有参与下单的账户中。")]
        Master = EqualShare,
        [OrderStrategy("自定义份额分仓", @"下单时设定所有账户的交易手数，根据自定义的份额占比分配到所有参与下单的账户中。")]
        Similar = CustomShare,
        [OrderStrategy("按账户权益分仓", @"下单时设定所有账户的交易手数，根据各账户权益比例分配到所有参与下单的账户中。")]
        And = BalanceShare,
        [OrderStrategy("自定义份额分仓", @"下单时设定所有账户的交易手数，根据自定义的份额占比分配到所有参与下单的账户中。")]
        OpenPriceOrder = CustomShare,

    }

    /// <summary>
    /// These numbers are explicit, so stored or exchanged values keep their meaning whatever order
    /// the members are listed in.
    /// </summary>
    public enum TransactionSourceType
    {
        SplitCombination = 0, //拆分合约 
        Common = 1, //普通成交 
        OptionsExecution = 2, //期权执行 
        OTC = 3, //OTC成交 
        EFPDerived = 4,  //期转现衍生成交 
        CombinationDerived = 5,  //组合衍生成交 
        BlockTrade = 6,  //大宗交易成交 
        Trader,
        TradeControl,
        System
    }
}

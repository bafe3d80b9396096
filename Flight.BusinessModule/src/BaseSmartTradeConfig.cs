using Flight.Base;

namespace Flight.BusinessModule
{
    /// <summary>
    /// These fields are shared by every split-order algorithm. SmartTradeFactory accepts only
    /// subclasses of this type.
    /// </summary>
    public class BaseSmartTradeConfig
    {
        /// <summary>
        /// 账户 
        /// </summary>
        public BrokerAccount BrokerAccount { get; set; }

        /// <summary>
        /// 交易所
        /// </summary>
        public Exchange_F Exchange { get; set; }

        /// <summary>
        /// 合约
        /// </summary>
        public string Symbol { get; set; }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double Price { get; set; }

        /// <summary>
        /// 总量
        /// </summary>
        public int TotalVolume { get; set; }

        /// <summary>
        /// 方向 买/卖
        /// </summary>
        public OrderSide OrderSide { get; set; }

        /// <summary>
        /// 多空 开平
        /// </summary>
        public Offset Offset { get; set; }

        /// <summary>
        /// 指令 如T0平仓、昨仓优先平等
        /// </summary>
        public OrderCommand OrderCommand { get; set; }

        /// <summary>
        /// 投保
        /// </summary>
        public HedgeFlag HedgeFlag { get; set; }

    }


    /// <summary>
    /// The config type must match SmartTradeType.ClassicIceberg exactly, or the factory throws.
    /// </summary>
    public class ClassicIcebergConfig : BaseSmartTradeConfig
    {
        /// <summary>
        /// 冰山区间
        /// </summary>
        public int Hands { get; set; }

        /// <summary>
        /// 报价+/-N跳
        /// </summary>
        public TransactionType TransactionType { get; set; }

        /// <summary>
        /// 数量允差 %
        /// </summary>
        public int Ratio { get; set; }

        /// <summary>
        /// 时间间隔 s
        /// </summary>
        public int TimeInterval { get; set; }
    }

    /// <summary>
    /// The type name is spelled with "Effcient" to match SmartTradeType.EffcientIceberg. Keep the
    /// two in step when renaming.
    /// </summary>
    public class EffcientIcebergConfig : BaseSmartTradeConfig
    {
        /// <summary>
        /// 最大撤单比例 %
        /// </summary>
        public int CPTRatio { get; set; }

        /// <summary>
        /// 报价+/-N跳
        /// </summary>
        public TransactionType TransactionType { get; set; }

        /// <summary>
        /// 最大单笔比例 %
        /// </summary>
        public int Ratio { get; set; }

        /// <summary>
        /// 时间间隔 s
        /// </summary>
        public int TimeInterval { get; set; }
    }

    /// <summary>
    /// Its HandsUpLimit caps each child order, and Ratio is the percentage tolerance on quantity.
    /// </summary>
    public class GhostOrderSplittingConfig : BaseSmartTradeConfig
    {
        /// <summary>
        /// 最大委托手数
        /// </summary>
        public int HandsUpLimit { get; set; }

        /// <summary>
        /// 对盘价/对盘价+/- N跳
        /// </summary>
        public TransactionType TransactionType { get; set; }

        /// <summary>
        /// 数量允差 %
        /// </summary>
        public int Ratio { get; set; }

        /// <summary>
        /// 时间间隔 s
        /// </summary>
        public int TimeInterval { get; set; }
    }

    /// <summary>
    /// HandsDownLimit and HandsUpLimit bound each child order's size. Nothing in this class checks
    /// that the lower bound is not above the upper one.
    /// </summary>
    public class RandomIcebergConfig : BaseSmartTradeConfig
    {
        /// <summary>
        /// 委托上限
        /// </summary>
        public int HandsUpLimit { get; set; }

        /// <summary>
        /// 委托下限
        /// </summary>
        public int HandsDownLimit { get; set; }

        /// <summary>
        /// 报价+/-N跳
        /// </summary>
        public TransactionType TransactionType { get; set; }

        /// <summary>
        /// 数量允差 %
        /// </summary>
        public int Ratio { get; set; }

        /// <summary>
        /// 时间间隔 s
        /// </summary>
        public int TimeInterval { get; set; }
    }
}

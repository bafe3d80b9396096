using Flight.Base;
using System;

namespace Flight.BusinessModule
{
    /// <summary>
    /// Describes a strategy record as listed, including status, times and progress. It is not a
    /// BaseSmartTradeConfig subclass, so the factory cannot take it.
    /// </summary>
    public class SmartTradeConfig
    {
        /// <summary>
        /// 账户
        /// </summary>
        public BrokerAccount BrokerAccount { get; set; }

        /// <summary>
        /// 策略状态类型 已结束-Finished、暂停-Paused、运行-Running
        /// </summary>
        public SmartTradeStrategyStatusType SmartTradeStrategyStatusType { get; set; }

        /// <summary>
        /// 策略Id
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 策略类型 上伸下缩自动止盈止损、开盘推进双向止盈损、股指期货结算线止盈损、开盘首推时间止盈损
        /// </summary>
        public StrategyType StrategyType { get; set; }

        /// <summary>
        /// 算法拆单类型
        /// </summary>
        public SmartTradeType SmartTradeType { get; set; }

        /// <summary>
        /// 算法名字 T0冰山/超级冰山等
        /// </summary>
        public string Method {  get; set; }

        /// <summary>
        /// 合约
        /// </summary>
        public string Symbol { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime BeginTime { get; set; }

        /// <summary>
        /// 结束时间  取消时间=EndTime  
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// 指令 如T0平仓、昨仓优先平等
        /// </summary>
        public OrderCommand OrderCommand { get; set; }

        /// <summary>
        /// 参数
        /// </summary>
        public string Param { get; set; }

        /// <summary>
        /// 匹配成功手数 和总数
        /// </summary>
        public string Progress { get; set; } 

        /// <summary>
        /// 投保
        /// </summary>
        public HedgeFlag HedgeFlag { get; set; }
    }


    /// <summary>
    /// TimeInterval is in seconds, as in the other configs. FollowUpPoints and FollowUpTimes only
    /// matter when IsFollowUp is true.
    /// </summary>
    public class TimeSlicingConfig : BaseSmartTradeConfig
    {
        /// <summary>
        /// 时间间隔
        /// </summary>
        public int TimeInterval { get; set; }
        /// <summary>
        /// 委托手数
        /// </summary>
        public int Hands { get; set; }

        /// <summary>
        /// 追盘
        /// </summary>
        public bool IsFollowUp { get; set; }

        /// <summary>
        /// 追盘点数
        /// </summary>
        public int FollowUpPoints { get; set; }
        /// <summary>
        /// 追盘次数
        /// </summary>
        public int FollowUpTimes { get; set; }
    }

    /// <summary>
    /// HandsUpLimit is used as the maximum size of each slice. Duration is in minutes while
    /// TimeInterval is in seconds.
    /// </summary>
    public class TWAPConfig : BaseSmartTradeConfig
    {
        /// <summary>
        /// 冰山区间
        /// </summary>
        public int HandsUpLimit { get; set; }
        /// <summary>
        /// 时间间隔(s)
        /// </summary>
        public int TimeInterval { get; set; }
        
        /// <summary>
        /// 分析时长(min)
        /// </summary>
        public int Duration { get; set; }

        /// <summary>
        /// 委托类型
        /// </summary>
        public OrderType OrderType { get; set; }

        /// <summary>
        /// 是否时间到自动撤单
        /// </summary>
        public bool IsAutoCancelOrderAfterTimeOver { get; set; }

    }
    /// <summary>
    /// FollowUpPoints and FollowUpTimes only apply when IsFollowUp is set.
    /// </summary>
    public class VWAPConfig : BaseSmartTradeConfig
    {
        /// <summary>
        /// 成交比例变化
        /// </summary>
        public int MarketDealing { get; set; }

        /// <summary>
        /// 委托手数
        /// </summary>
        public int Hands { get; set; }

        /// <summary>
        /// 委托类型
        /// </summary>
        public OrderType OrderType { get; set; }
        /// <summary>
        /// 是否追盘
        /// </summary>
        public bool IsFollowUp { get; set; }
        /// <summary>
        /// 追盘点数
        /// </summary>
        public int FollowUpPoints { get; set; }
        /// <summary>
        /// 追盘次数
        /// </summary>
        public int FollowUpTimes { get; set; }

    }

}

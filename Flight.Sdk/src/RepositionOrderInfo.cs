using Flight.Base;
using System;

namespace Flight.Sdk
{
    /// <summary>
    /// Client-side view of a reposition order that closes one contract and opens another. The enums
    /// here are converted from the server's integer and string codes by CondiConvert.
    /// </summary>
    public class RepositionOrderInfo
    {
        #region member
        /// <summary>
        /// 调仓单编号
        /// </summary>
        public string RepositionOrderNo { get; set; }
        /// <summary>
        /// 登录账号信息
        /// </summary>
        public BrokerAccount BrokerAccount { get; set; }
        /// <summary>
        /// 调仓类型
        /// </summary>
        public RepositionType RepositionType { get; set; }
        /// <summary>
        /// 固定价差
        /// </summary>
        public double FixedPriceSpread { get; set; }
        /// <summary>
        /// 时间间隔
        /// </summary>
        public int OrderInterval { get; set; }
        /// <summary>
        /// 调仓条件
        /// </summary>
        public RepositionConditionType RepositionConditionType { get; set; }
        /// <summary>
        /// 条件公式
        /// </summary>
        public string Condition { get; set; }
        /// <summary>
        /// 指定开始时间
        /// </summary>
        public string SpecifyStartDate { get; set; }
        /// <summary>
        /// 指定开始时间-具体时间点
        /// </summary>
        public string SpecifyStarttime { get; set; }
        /// <summary>
        /// 产品类型
        /// </summary>
        public ProductClass ProductClass { get; set; }
        /// <summary>
        /// 平仓合约
        /// </summary>
        public string InstrumentIdClose { get; set; } = string.Empty;
        /// <summary>
        /// 开仓合约
        /// </summary>
        public string InstrumentIdOpen { get; set; } = string.Empty;
        /// <summary>
        /// 平仓合约对应交易所
        /// </summary>
        public Exchange_F ExchangeClose { get; set; }
        /// <summary>
        /// 开仓合约对应交易所
        /// </summary>
        public Exchange_F ExchangeOpen { get; set; }
        /// <summary>
        /// 委托类型
        /// </summary>
        public OrderType OrderType { get; set; }
        /// <summary>
        /// 下单方向
        /// </summary>
        public OrderSide OrderSide { get; set; }
        /// <summary>
        /// 平仓合约开平类型
        /// </summary>
        public OrderCommand OrderCommandClose { get; set; }
        /// <summary>
        /// 开仓合约开平类型
        /// </summary>
        public OrderCommand OrderCommandOpen { get; set; }
        /// <summary>
        /// 平仓合约投保类型
        /// </summary>
        public HedgeFlag HedgeFlagClose { get; set; }
        /// <summary>
        /// 开仓合约投保类型
        /// </summary>
        public HedgeFlag HedgeFlagOpen { get; set; }
        /// <summary>
        /// 单次可执行总量
        /// </summary>
        public int VolumeTotalOriginal { get; set; }
        /// <summary>
        /// 最大委托量
        /// </summary>
        public int VolumeLimit { get; set; }
        /// <summary>
        /// 追价点数
        /// </summary>
        public int OrderChasePoints { get; set; }
        /// <summary>
        /// 追价次数
        /// </summary>
        public int OrderChaseCountLimit { get; set; }

        /// <summary>
        /// 已成交数量
        /// </summary>
        public int VolumeExecuted { get; set; }

        /// <summary>
        /// 已触发开仓数量
        /// </summary>
        public int VolumeRepositionOpen { get; set; }
        /// <summary>
        /// 插入时间
        /// </summary>
        public DateTime InsertTime { get; set; } = DateTime.MinValue;
        /// <summary>
        /// 委托开始时间
        /// </summary>
        public DateTime StartTime { get; set; } = DateTime.MinValue;
        /// <summary>
        /// 委托结束时间
        /// </summary>
        public DateTime EndTime { get; set; } = DateTime.MinValue;
        /// <summary>
        /// 调仓状态
        /// </summary>
        public RepositionStatus RepositionStatus { get; set; }

        /// <summary>
        /// 是否今调仓设置为新持仓
        /// </summary>
        public bool IsFirstDay { get; set; }

        /// <summary>
        /// 追价时间间隔
        /// </summary>
        public int OrderChaseInterval { get; set; }
        /// <summary>
        /// 描述信息
        /// </summary>
        public string Message { get; set; }

        #endregion
    }
}

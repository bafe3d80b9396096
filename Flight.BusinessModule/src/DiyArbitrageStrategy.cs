using System;
using System.Collections.Generic;
using System.Linq;

using Flight.Base;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;

namespace Flight.BusinessModule
{
    /// <summary>
    /// 自定义期权套利策略
    /// </summary>
    public class DiyArbitrageStrategy
    {
        #region 公共参数
        /// <summary>
        /// ID
        /// </summary>
        public String ID { get; set; }
        /// <summary>
        /// 交易合约
        /// </summary>
        public ArbitrageContract Contract { get; set; }
        /// <summary>
        /// 开平仓
        /// </summary>
        public DiyArbitrageOffset Offset { get; set; }
        /// <summary>
        /// 交易方向
        /// </summary>
        public OrderSide OrderSide { get; set; }
        /// <summary>
        /// 价差
        /// </summary>
        public Double PriceDiff { get; set; }
        /// <summary>
        /// 份数
        /// </summary>
        public Int32 Parts { get; set; }
        /// <summary>
        /// 是否吃够份数
        /// </summary>
        public Boolean IsTakeParts { get; set; }
        /// <summary>
        /// 开启强平
        /// </summary>
        public Boolean IsRiskAttach { get; set; }
        /// <summary>
        /// 主动腿标的
        /// </summary>       
        public Jalsavan.Sdk.Code_F InitiativeCode { get; set; }
        /// <summary>
        /// 策略报单通道
        /// </summary>
        public List<DiyArbitrageLegOrderArg> OrderList { get; set; }
        /// <summary>
        /// 策略账户
        /// </summary>
        public BrokerAccount BrokerAccount { get; set; }
        /// <summary>
        /// 策略状态
        /// </summary>
        public SmartTradeStrategyStatusType Status { get; set; }
        /// <summary>
        /// 策略创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 策略状态容器
        /// </summary>
        public StrategyStateContext Context { get; set; }
        #endregion

        public DiyArbitrageStrategy()
        {

        }

        /// <summary>
        /// Legs marked IsCalculate are dropped, and the initiative legs come first so that per-unit
        /// sizing can start from them. A null OrderList gives an empty list.
        /// </summary>
        public List<DiyArbitrageLegOrderArg> GetOrderedList()
        {
            if (OrderList != null)
            {
                // OrderByDescending on a bool puts true first, and the sort is stable, so the legs
                // otherwise keep their order.
                return OrderList.FindAll(r => !r.IsCalculate).OrderByDescending(r => r.IsInitiative).ToList();
            }
            return new List<DiyArbitrageLegOrderArg>();
        }
    }
}

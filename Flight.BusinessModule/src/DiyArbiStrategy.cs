/*
 * Holds one arbitrage strategy's settings, legs, account and status. It is serialized to JSON,
 * while the contract and the state context are excluded from serialization.
 */
using Flight.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using Jalsavan.Sdk;

namespace Flight.BusinessModule
{
    public class DiyArbiStrategy
    {
        public string ID { get; set; }
        [JsonIgnore]
        public ArbitrageContract Contract { get; set; }
        public DiyArbitrageOffset Offset { get; set; }
        public OrderSide OrderSide { get; set; }
        public double PriceDiff { get; set; }
        public int Parts { get; set; }
        // 一次性套利
        public bool IsTakeParts { get; set; }
        // 追价勾选
        public bool IsRiskAttach { get; set; }
        // 主动腿合约
        public Code_F InitiativeCode { get; set; }
        public List<DiyArbitrageLegOrderArg> OrderList { get; set; }
        public BrokerAccount BrokerAccount { get; set; }
        public SmartTradeStrategyStatusType Status { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime OrderTime { get; set; }

        // 状态管理器 生命周期中创建，序列化无视
        [JsonIgnore]
        public StrategyStateContext Context { get; set; }

        public DiyArbiStrategy()
        {

        }

        /// <summary>
        /// Drops legs flagged IsCalculate and puts initiative legs first, since descending order on
        /// a bool puts true ahead of false. A null leg list gives an empty list.
        /// </summary>
        public List<DiyArbitrageLegOrderArg> GetOrderedList()
        {
            return OrderList?.FindAll(r => !r.IsCalculate).OrderByDescending(r => r.IsInitiative).ToList() ?? new List<DiyArbitrageLegOrderArg>();
        }

        public string GetApmJson()
        {
            return Privotec.Util.JsonHelper.SerializeObjectByModel(this);
        }

    }
}

using Flight.Base;
using System;
using System.Text.Json.Serialization;
using Jalsavan.Sdk;

namespace Flight.BusinessModule
{
    /// <summary>
    /// 自建套利-单腿下单配置
    /// </summary>
    public class DiyArbitrageLegOrderArg
    {
        /// <summary>
        /// 主合约
        /// </summary>
        public Code_F OrderCode { get; set; }

        /// <summary>
        /// 下单方向
        /// </summary>
        public OrderSide OrderSide { get; set; }

        /// <summary>
        /// 下单数量
        /// </summary>
        public int Quantity { get; set; }

        /// <summary>
        /// 下开平
        /// </summary>
        public DiyArbitrageOffset Offset { get; set; }

        /// <summary>
        /// 下投保标记
        /// </summary>
        public HedgeFlag HedgeFlag { get; set; }

        /// <summary>
        /// 下单指令
        /// </summary>
        public OrderCommand OrderCommand { get; set; }

        /// <summary>
        /// 是否为计算腿,计算腿方向是系统经计算后选定的
        /// </summary>
        public bool IsCalculate { get; set; }

        /// <summary>
        /// 是否为主动腿
        /// </summary>
        public bool IsInitiative { get; set; }

        #region 结果

        /// <summary>
        /// 累计下单
        /// </summary>
        [JsonIgnore]
        public int TotalOrdered { get; set; }

        /// <summary>
        /// 累计成交数
        /// </summary>
        [JsonIgnore]
        public int TotalFilled { get; set; }

        /// <summary>
        /// 成交均价
        /// </summary>
        [JsonIgnore]
        public double FilledAvgPrice { get; set; }

        /// <summary>
        /// 下单时间
        /// </summary>
        [JsonIgnore]
        public DateTime OrderTime { get; set; }

        /// <summary>
        /// 下单时的最新价
        /// </summary>
        [JsonIgnore]
        public double OrderPrice { get; set; } = double.NaN;

        #endregion
    }
}

namespace Flight.Base
{
    /// <summary>
    /// Order parameters for one leg of an arbitrage contract.
    /// </summary>
    public class DiyArbitrageLegArg
    {
        /// <summary>
        /// 单腿
        /// </summary>
        public DiyLeg Leg { get; set; }

        /// <summary>
        /// 买卖类型 多空
        /// </summary>
        public OrderSide OrderSide { get; set; }

        /// <summary>
        /// 手数
        /// </summary>
        public int Quantity { get; set; }

        /// <summary>
        /// 投机套保标识
        /// </summary>
        public HedgeFlag HedgeFlag { get; set; }

        /// <summary>
        /// 开平方向
        /// </summary>
        public OrderCommand OrderCommand { get; set; }

        /// <summary>
        /// 是否为公式腿
        /// </summary>
        public bool IsCalculate { get; set; }

        /// <summary>
        /// 是否为主动腿
        /// </summary>
        public bool IsInitiative { get; set; }
    }
}

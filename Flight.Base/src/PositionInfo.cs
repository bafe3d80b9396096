namespace Flight.Base
{
    /// <summary>
    /// 持仓信息, one row per symbol, side and hedge flag.
    /// </summary>
    public class PositionInfo
    {
        public string Symbol { get; set; }

        public Exchange_F Exchange { get; set; }

        public PosSide PosSide { get; set; }

        public HedgeFlag HedgeFlag { get; set; }

        public ProductClass ProductClass { get; set; }

        /// <summary>
        /// 总持仓
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// 今仓
        /// </summary>
        public int TodayPositon { get; set; }

        /// <summary>
        /// 今可平
        /// </summary>
        public int TodayEnablePosition { get; set; }

        /// <summary>
        /// 冻结
        /// </summary>
        public int Frozen { get; set; }

        public double Margin { get; set; }

        /// <summary>
        /// 盯市盈亏
        /// </summary>
        public double DropIncome { get; set; }

        /// <summary>
        /// 浮动盈亏
        /// </summary>
        public double DropIncomeFloat { get; set; }

        public double OpenAvgPrice { get; set; }

        public double HoldAvgPrice { get; set; }

        public double MarketValue { get; set; }

        /// <summary>
        /// 上市前持仓 (TAS) and its cost
        /// </summary>
        public int TasPosition { get; set; }

        public double TasPositionCost { get; set; }

        public PositionInfoEx PositionInfoEx { get; set; } = new PositionInfoEx();

        public PositionArbitrageInfo PosArbiInfo { get; set; } = new PositionArbitrageInfo();

        /// <summary>
        /// An option position's premium (the Femas adapter sets Rolty) and greeks.
        /// </summary>
        public PositionOptionInfo OptionInfo { get; set; } = new PositionOptionInfo();

        // The spread fields the adapters set on the row itself are those of PosArbiInfo.
        public double PriceDiff { get => PosArbiInfo.PriceDiff; set => PosArbiInfo.PriceDiff = value; }

        public bool HasCombineLeg { get => PosArbiInfo.HasCombineLeg; set => PosArbiInfo.HasCombineLeg = value; }

        public int ArbitragePosition { get => PosArbiInfo.ArbitragePosition; set => PosArbiInfo.ArbitragePosition = value; }

        public BrokerAccount BrokerAccount { get; set; }

        /// <summary>
        /// PositionInfoEx and PosArbiInfo are copied too; BrokerAccount is shared with the source.
        /// </summary>
        public PositionInfo DeepCopy()
        {
            var copy = (PositionInfo)MemberwiseClone();
            copy.PositionInfoEx = (PositionInfoEx)PositionInfoEx?.Copy();
            copy.PosArbiInfo = (PositionArbitrageInfo)PosArbiInfo?.Copy();
            return copy;
        }
    }
}

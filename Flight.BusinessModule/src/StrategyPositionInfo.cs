/*
 * Extends a position record with the arbitrage contract and strategy direction it belongs to. It
 * builds a text key from those two values and can produce a field-by-field copy with new nested
 * info objects.
 */
using Flight.Base;
using System.Text.Json;
using Jalsavan.Sdk;

namespace Flight.BusinessModule
{
    /// <summary>
    /// 自建套利-持仓信息
    /// </summary>
    public class StrategyPositionInfo : PositionInfo
    {
        /// <summary>
        /// 持仓归属合约
        /// </summary>
        public ArbitrageContract Contract { get; set; }

        /// <summary>
        /// 持仓策略方向
        /// </summary>
        public OrderSide StrategyOrderSide { get; set; }

        public string GetUniqueKey()
        {
            // Joins the contract code and the enum name of StrategyOrderSide with "|", so the same
            // contract held in two directions gives two different keys. Contract must be non-null.
            return Contract.Code + "|" + StrategyOrderSide.ToString();
        }

        public StrategyPositionInfo DeepCopy()
        {
            // Every listed field is assigned to the new object. PositionInfoEx and PosArbiInfo are
            // rebuilt, so editing them on the copy leaves the source unchanged, while Contract and
            // BrokerAccount are assigned as they are. Both nested objects must be non-null on the
            // source.
            return new StrategyPositionInfo
            {
                Contract = this.Contract,
                StrategyOrderSide = this.StrategyOrderSide,
                BrokerAccount = this.BrokerAccount,
                Symbol = this.Symbol,
                Exchange = this.Exchange,
                PosSide = this.PosSide,
                Position = this.Position,
                Frozen = this.Frozen,
                TodayPositon = this.TodayPositon,
                TodayEnablePosition = this.TodayEnablePosition,
                TasPosition = this.TasPosition,
                Margin = this.Margin,
                MarketValue = this.MarketValue,
                OpenAvgPrice = this.OpenAvgPrice,
                HoldAvgPrice = this.HoldAvgPrice,
                DropIncomeFloat = this.DropIncomeFloat,
                DropIncome = this.DropIncome,
                TasPositionCost = this.TasPositionCost,
                ProductClass = this.ProductClass,
                PositionInfoEx = new PositionInfoEx
                {
                    ProfitUnit = this.PositionInfoEx.ProfitUnit,
                    ProfitRatio = this.PositionInfoEx.ProfitRatio,
                    FundRatio = this.PositionInfoEx.FundRatio,
                },
                HedgeFlag = this.HedgeFlag,
                PosArbiInfo = new PositionArbitrageInfo
                {
                    FirstLegAvgPrice = this.PosArbiInfo.FirstLegAvgPrice,
                    SecondLegAvgPrice = this.PosArbiInfo.SecondLegAvgPrice,
                    PriceDiff = this.PosArbiInfo.PriceDiff,
                    HasCombineLeg = this.PosArbiInfo.HasCombineLeg,
                    ArbitragePosition = this.PosArbiInfo.ArbitragePosition,
                },
            };
        }
    }
}

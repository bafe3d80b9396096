using Flight.Base;
using System.Collections.Generic;
using System.Linq;

namespace Flight.Product.Query
{
    /// <summary>
    /// Positions as the grids' summed ("collection") view shows them: one row per contract, side
    /// and hedge flag over all the accounts given.
    /// </summary>
    public static class QryPositionHelper
    {
        /// <summary>
        /// Sums the volumes, margin, profits and value of each contract, side and hedge flag; the
        /// average prices are weighted by position. A contract held by one account comes back as
        /// a copy of its position.
        /// </summary>
        public static List<PositionInfo> GetPositionCollection(List<PositionInfo> positions)
        {
            var result = new List<PositionInfo>();
            foreach (var group in positions.GroupBy(x => (x.Symbol, x.PosSide, x.HedgeFlag)))
            {
                var sum = group.First().DeepCopy();
                if (group.Count() > 1)
                {
                    sum.Position = group.Sum(x => x.Position);
                    sum.TodayPositon = group.Sum(x => x.TodayPositon);
                    sum.TodayEnablePosition = group.Sum(x => x.TodayEnablePosition);
                    sum.Frozen = group.Sum(x => x.Frozen);
                    sum.Margin = group.Sum(x => x.Margin);
                    sum.DropIncome = group.Sum(x => x.DropIncome);
                    sum.DropIncomeFloat = group.Sum(x => x.DropIncomeFloat);
                    sum.MarketValue = group.Sum(x => x.MarketValue);
                    sum.TasPosition = group.Sum(x => x.TasPosition);
                    sum.TasPositionCost = group.Sum(x => x.TasPositionCost);
                    if (sum.Position != 0)
                    {
                        sum.OpenAvgPrice = group.Sum(x => x.OpenAvgPrice * x.Position) / sum.Position;
                        sum.HoldAvgPrice = group.Sum(x => x.HoldAvgPrice * x.Position) / sum.Position;
                    }
                }
                result.Add(sum);
            }
            return result;
        }
    }
}

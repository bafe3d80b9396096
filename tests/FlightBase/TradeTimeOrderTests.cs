/*
 * Checks trading-day ordering of trades, orders and bare times. Times from 20:00 onward sort
 * before the morning and afternoon of the day session. Ties fall back to the execution or confirm
 * id. The DateTime comparer agrees with the list sorts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Flight.Base;
using Xunit;

public class TradeTimeOrderTests
{
    static DateTime T(int h, int m, int s = 0) => new DateTime(2024, 1, 2, h, m, s);
    static TransactionInfo Tr(DateTime t, string id = "") => new TransactionInfo { ExecutionTime = t, ExecutionID = id };

    [Fact]
    public void TradesAndOrdersSortNightSessionFirst()
    {
        var trades = new List<TransactionInfo> { Tr(T(14, 0)), Tr(T(21, 0)), Tr(T(9, 5)), Tr(T(23, 0)) };
        Assert.Equal(new[] { T(21, 0), T(23, 0), T(9, 5), T(14, 0) }, trades.OrderByTime().Select(x => x.ExecutionTime));
        Assert.Equal(new[] { T(14, 0), T(9, 5), T(23, 0), T(21, 0) }, trades.OrderByTimeDesc().Select(x => x.ExecutionTime));

        var tied = new List<TransactionInfo> { Tr(T(9, 0), "b"), Tr(T(21, 0), "z"), Tr(T(9, 0), "a") };
        // z at 21:00 leads. a and b share 09:00, so their ids decide, ascending.
        Assert.Equal(new[] { "z", "a", "b" }, tied.OrderByTimeThenID().Select(x => x.ExecutionID));

        var orders = new List<OrderInfo> { new OrderInfo { OrderTime = T(10, 0), ConfirmID = "1" }, new OrderInfo { OrderTime = T(22, 0), ConfirmID = "2" }, new OrderInfo { OrderTime = T(10, 0), ConfirmID = "3" } };
        Assert.Equal(new[] { "2", "1", "3" }, orders.OrderByTime().Select(x => x.ConfirmID));
        // The descending sort reverses the id tie-break as well. The two 10:00 orders come out 3
        // then 1. The 22:00 order, first in trading order, comes last.
        Assert.Equal(new[] { "3", "1", "2" }, orders.OrderByTimeDescThenID().Select(x => x.ConfirmID));
    }

    [Fact]
    public void ComparerPutsTwentyOClockWhereTheSortsDo()
    {
        var times = new List<DateTime> { T(15, 0), T(20, 0), T(9, 0), T(20, 30), T(20, 0, 1) };
        var sorted = times.Select(t => Tr(t)).ToList().OrderByTime().Select(x => x.ExecutionTime).ToList();
        times.Sort((a, b) => a.TradeTimeCompare(b));
        // 20:00 opens the trading day, so it comes before 20:00:01, 20:30, 09:00 and 15:00.
        Assert.Equal(new[] { T(20, 0), T(20, 0, 1), T(20, 30), T(9, 0), T(15, 0) }, sorted);
        Assert.Equal(sorted, times);
    }
}

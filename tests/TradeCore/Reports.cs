using System;
using System.Collections.Concurrent;

/// <summary>
/// Waits for the adapters' pushed reports (OnOrderChanged, OnTransactionChanged).
/// </summary>
public static class Reports
{
    /// <summary>Takes reports until one matches; fails when none comes within five seconds.</summary>
    public static T Next<T>(BlockingCollection<T> reports, Func<T, bool> match)
    {
        while (reports.TryTake(out var item, 5000))
            if (match(item))
                return item;
        throw new TimeoutException("no matching report");
    }
}

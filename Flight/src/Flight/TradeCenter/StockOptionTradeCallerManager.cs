/*
 * Keeps a process-wide registry of trade callers, one per broker account, plus a map from a main
 * account to a linked stock account, which is filled when an HLCStock caller is added while a main
 * caller is set. Adding a caller registers it with DataCenterManger and raises
 * StockOptionTraderChanged with true. Removing drops one usage tag and tears the caller down only
 * once no tags remain; it then stops the caller, disposes it now or after a delay, and raises the
 * event with false. Main holds the current main caller, and SetMainTrader sets it and then sends
 * its counter ID through ApiController.
 */
using Flight.API;
using Flight.Base;
using Flight.TradeCenter.DataCenter;
using Privotec.Util;

namespace Flight.TradeCenter;

public class StockOptionTradeCallerManager
{
    public static event Action<TradeCaller>? StockOptionTraderBeforeChanged;

    /// <summary>
    /// Held by Get, GetMainTradeCallers, AddTradeCaller and RemoveTradeCaller while they read or
    /// change TradeCallers.
    /// </summary>
    private static readonly object _objLock = new();
    private static TradeCaller? _current = null;

    public static TradeCaller? Main
    {
        get => _current;

        // A null value clears the main caller without unbinding events or raising
        // StockOptionMainTraderChanged, so RemoveTradeCaller calls ClearAllEvent itself before
        // assigning null.
        private set
        {
            if (value == null)
            {
                _current = null;
                return;
            }

            // Unbinding runs while _current still holds the old caller, and binding runs only
            // after _current holds the new one.
            StockOptionTradeCallerEventManager.RemoveAllTraderCallerEvent();

            _current = value;
            StockOptionTradeCallerEventManager.AddAllTraderCallerEvent();
            // A throwing subscriber is only logged, so the new main caller stays in place.
            try
            {
                StockOptionMainTraderChanged?.Invoke(_current.BrokerAccount);
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError($"MainTradeAccountChanged Exception:{ex.ToString()}");
            }
        }
    }

    public static event Action<BrokerAccount>? StockOptionMainTraderChanged;
    public static event Action<BrokerAccount, bool>? StockOptionTraderChanged;
    protected static List<TradeCaller> TradeCallers { get; private set; } = new List<TradeCaller>();
    /// <summary>
    /// The key is a main account and the value is its linked stock account; several keys can share
    /// one value, which HasMultipleStockAccountsMapped counts.
    /// </summary>
    private static Dictionary<BrokerAccount, BrokerAccount> _dicTradeCallers = new Dictionary<BrokerAccount, BrokerAccount>();

    /// <summary>
    /// Resolves in two steps, a map lookup and then Get on the mapped account, and returns null if
    /// either step finds nothing.
    /// </summary>
    public static TradeCaller? GetStockTradeCaller(BrokerAccount brokerAccount)
    {
        if (brokerAccount == null) { return null; }

        if (_dicTradeCallers.ContainsKey(brokerAccount))
        {
            return Get(_dicTradeCallers[brokerAccount]);
        }
        return null;
    }

    public static BrokerAccount? GetStockBrokerAccount(BrokerAccount brokerAccount)
    {
        if (brokerAccount == null) { return null; }
        if (_dicTradeCallers.ContainsKey(brokerAccount))
        {
            return _dicTradeCallers[brokerAccount];
        }
        return null;
    }

    /// <summary>
    /// Main must be assigned before the counter step, because GetCurrentCounter reads
    /// Main.BrokerAccount.
    /// </summary>
    public static void SetMainTrader(TradeCaller tradeCaller, bool isRefreshData = false)
    {
        LogHelper.Trade.LogInfo("SetMainTrader :" + tradeCaller.BrokerAccount?.ToString());
        Main = tradeCaller;
        if (isRefreshData) { DataCenterManger.RefreshData(tradeCaller, "TradeAccountChanged"); }

        // For accounts that CompanyCollection.IsMoNi accepts, a fixed counter ID is sent;
        // otherwise the ID comes from GetCurrentCounter, and nothing is sent when it finds no
        // counter.
        if (CompanyCollection.IsMoNi(Main.BrokerAccount))
        {
            ApiController.Instance.SendAsync(MsgType.CounterID, "100");
        }
        else
        {
            var ctr = GetCurrentCounter();
            if (ctr != null)
            {
                ApiController.Instance.SendAsync(MsgType.CounterID, ctr.CounterID.ToString());
            }
        }
    }

    public static int GetTradeCallersCount()
    {
        return TradeCallers.Count;
    }

    /// <summary>
    /// Finds the company whose CompanyID matches Main's account, then the counter in that company's
    /// CounterList with the same CounterID; returns null when there is no main caller or no company
    /// matches.
    /// </summary>
    public static Counter? GetCurrentCounter()
    {
        var cpy = CompanyCollection.Companies.Find(x => x.CompanyID == Main?.BrokerAccount.CompanyID);
        if (cpy != null)
        {
            return cpy.CounterList.Find(x => x.CounterID == Main.BrokerAccount.CounterID);
        }
        return null;
    }

    public static List<TradeCaller> GetMainTradeCallers()
    {
        lock (_objLock)
        {
            return TradeCallers.FindAll(x => x.UseMembers.Contains(UseTraderMember.StockOptionMainTrade));
        }
    }

    /// <summary>
    /// UseTraderMember.All matches the account's caller whatever its usage tags are.
    /// </summary>
    public static TradeCaller? Get(BrokerAccount account, UseTraderMember useTraderMember)
    {
        lock (_objLock)
        {
            return TradeCallers.Find(x =>
                   (x.BrokerAccount == account) &&
                   (useTraderMember == UseTraderMember.All || x.UseMembers.Contains(useTraderMember))
            );
        }
    }

    public static TradeCaller? Get(BrokerAccount account)
    {
        lock (_objLock)
        {
            return TradeCallers.Find(x => x.BrokerAccount == account);
        }
    }

    /// <summary>
    /// 新增交易链接
    /// </summary>
    /// <param name="trade"></param>
    public static ResultInfo AddTradeCaller(TradeCaller trade)
    {
        lock (_objLock)
        {
            // The link is recorded before the duplicate check, so an HLCStock caller whose account
            // already exists still becomes the current main account's stock link.
            if (trade.CounterType == CounterType.HLCStock && Main != null)
            {
                _dicTradeCallers[Main.BrokerAccount] = trade.BrokerAccount;
            }
            if (TradeCallers.FindIndex(x => x.BrokerAccount == trade.BrokerAccount) >= 0)
            {
                return new ResultInfo(-1, "链接已存在");
            }
            TradeCallers.Add(trade);
            DataCenterManger.Register(trade);
        }
        // Raised after the lock is released, so handlers run without _objLock held.
        StockOptionTraderChanged?.Invoke(trade.BrokerAccount, true);
        return new ResultInfo();
    }

    /// <summary>
    /// Iterates over a copy because RemoveTradeCaller removes entries from TradeCallers. Each
    /// caller loses one tag, the main tag if it has one and otherwise the Stock tag, and is torn
    /// down only if that was its last tag.
    /// </summary>
    public static void RemoveAllMainTradeCaller()
    {
        List<TradeCaller> TradeCallersCopy = new List<TradeCaller>();
        TradeCallers?.ForEach(o =>
        {
            TradeCallersCopy.Add(o);
        });
        TradeCallersCopy?.ForEach(o =>
        {
            if (o.UseMembers.Contains(UseTraderMember.StockOptionMainTrade))
            {
                RemoveTradeCaller(o.BrokerAccount, UseTraderMember.StockOptionMainTrade);
            }
            else if (o.UseMembers.Contains(UseTraderMember.Stock))
            {
                RemoveTradeCaller(o.BrokerAccount, UseTraderMember.Stock);
            }
        });
    }

    /// <summary>
    /// Keys are collected first because a Dictionary cannot be changed while it is being
    /// enumerated.
    /// </summary>
    public static void RemoveStockLink(BrokerAccount account)
    {
        if (_dicTradeCallers == null) return;
        List<BrokerAccount> stockAccs = new List<BrokerAccount>();
        foreach (var item in _dicTradeCallers)
        {
            if (item.Value == account)
            {
                stockAccs.Add(item.Key);
            }
        }
        foreach (var acc in stockAccs)
        {
            _dicTradeCallers.Remove(acc);
        }
    }

    /// <summary>
    /// 移除链接
    /// </summary>
    /// <param name="account"></param>
    /// <param name="member">如果是主账户也使用订单成交回调，则依次移除</param>
    /// <param name="disposeImmediately">
    /// 立即将交易链接删除，默认为false。
    /// 该参数为了处理:解绑某个交易账户后，立即添加同一交易账户,在适配回调函数数量的情况下，
    /// 避免建立两套回调函数.甲骨文的适配接口，频繁解绑并添加同一账户，会导致回调函数持续增加
    /// </param>
    public static bool RemoveTradeCaller(BrokerAccount account, UseTraderMember member, bool disposeImmediately = false)
    {
        TradeCaller? trader = null;
        lock (_objLock)
        {
            trader = TradeCallers.Find(x => x.BrokerAccount == account);
            if (trader == null) return false;

            // For example, a caller tagged StockOptionMainTrade and Stock that is removed with
            // StockOptionMainTrade keeps its Stock tag, and the method returns false without
            // stopping it.
            if (member != UseTraderMember.All)
            {
                trader.UseMembers.Remove(member);
                //主账户
                if (member == UseTraderMember.StockOptionMainTrade)
                {
                    // Main is cleared only when no caller still carries the main tag.
                    if (TradeCallers.Find(o => o.UseMembers.Contains(UseTraderMember.StockOptionMainTrade)) == null)
                    {
                        StockOptionTradeCallerEventManager.ClearAllEvent();
                        Main = null;
                    }
                }
                if (trader.UseMembers.Count > 0) return false;
            }


            // Reached with All, or after the caller's last tag was removed.
            if (Main == trader)
            {
                StockOptionTradeCallerEventManager.ClearAllEvent();
                Main = null;
            }
            DataCenterManger.UnRegister(trader);
            TradeCallers.Remove(trader);
            RemoveStockTradeCaller(account);
        }
        // Stop runs outside the lock.
        trader.Stop();

        //立即将交易链接删除
        if (disposeImmediately)
        {
            trader.Dispose();
            trader = null;
        }
        else
        {
            //至少2000(API资源回收毫秒数)，cms(港股:1000,股期:5000)
            int sleepSpan = trader.CounterType == CounterType.HLC ? 1000 : 5000;
            // For example, an HLC caller is disposed after 1000 ms and any other counter type
            // after 5000 ms, on a pool thread, while this method returns at once.
            Task.Run(() =>
            {
                Thread.Sleep(sleepSpan);
                trader.Dispose();
                trader = null;
            });
        }

        StockOptionTraderChanged?.Invoke(account, false);
        return true;
    }

    /// <summary>
    /// Runs under _objLock from RemoveTradeCaller. It tears down the linked stock caller only if no
    /// other main account still maps to it, then deletes this account's map entry.
    /// </summary>
    private static void RemoveStockTradeCaller(BrokerAccount account)
    {
        if (GetStockBrokerAccount(account) == null)
        {
            return;
        }
        var stockTrader = GetStockTradeCaller(account);
        if (stockTrader == null) { return; }

        // For example, if main accounts A and B both map to stock account S, removing A leaves S's
        // caller running and deletes only A's entry.
        if (!HasMultipleStockAccountsMapped(account))
        {
            DataCenterManger.UnRegister(stockTrader);
            TradeCallers.Remove(stockTrader);
            stockTrader.Stop();
            stockTrader.Dispose();
            stockTrader = null;
        }

        if (_dicTradeCallers.Keys.Contains(account))
        {
            _dicTradeCallers.Remove(account);
        }
    }

    /// <summary>
    /// Looks up this account's linked stock account, then counts every map value equal to it; the
    /// result is true when at least two main accounts, this one included, share it.
    /// </summary>
    public static bool HasMultipleStockAccountsMapped(BrokerAccount brokerAccount)
    {
        if (brokerAccount == null) { return false; }
        if (!_dicTradeCallers.TryGetValue(brokerAccount, out var targetStockAccount))
        {
            return false;
        }

        return _dicTradeCallers.Values.Count(v => v.Equals(targetStockAccount)) >= 2;
    }
}

/*
 * Keeps a lock-guarded list of trade connections keyed by broker account, each tagged with the
 * uses (UseMembers) it serves, and tracks one of them as the main trader. Lookups for stock and
 * stock-option accounts go to a separate service, and other accounts are looked up in the local
 * list. Adding a connection registers it with the data center and the trade caller service, then
 * raises TraderChanged with true. Removing a use drops only that tag until no tags remain; the
 * connection is then unregistered, stopped and disposed, later unless asked to do it immediately,
 * and TraderChanged is raised with false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flight.Base;
using Privotec.Interface;
using Privotec.Util;
using Flight.TradeCenter.DataCenter;
using Jalsavan.Sdk;
using System.Linq.Expressions;

namespace Product.Data
{
    class TradeCallerManager : ITradeCallerManagerService
    {
        /// <summary>
        /// 当前主交易员
        /// </summary>
        private ITradeCaller Main
        {
            // Assigning null clears the main trader silently. Any non-null assignment raises
            // MainTraderChanged, even when the same trader is set again, and a handler's exception
            // is logged here instead of reaching whoever set the trader.
            set
            {
                if (value == null)
                {
                    _current = null;
                    return;
                }
                _current = value;
                try
                {
                    MainTraderChanged?.Invoke(_current.BrokerAccount);
                }
                catch (Exception e)
                {
                    LogHelper.Trade.LogError($"MainTradeAccountChanged Exception:{e}");
                }
            }
            get { return _current; }
        }
        private ITradeCaller _current;

        /// <summary>
        ///     主账户分离变量，解决由于预加载问题，导致交易时订单没有携带交易所要求的交易账号数据
        /// </summary>
        public event Action<BrokerAccount> MainTraderChanged;

        /// <summary>
        /// The flag is true after a connection is added and false after one is fully removed.
        /// </summary>
        public event Action<BrokerAccount, bool> TraderChanged;

        public void SetMainTrader(ITradeCaller tradeCaller, bool isRefreshData = false)
        {
            // tradeCaller may be null here; SetMainAccount passes null on to this when the account
            // is not found, which clears the main trader.
            LogHelper.Trade.LogInfo($"SetMainTrader :{tradeCaller?.BrokerAccount}");
            Main = tradeCaller;
            // A data refresh runs only when requested and a trader was actually set, so clearing
            // the main trader never refreshes.
            if (isRefreshData && tradeCaller != null)
            {
                DataCenterManger.RefreshData(tradeCaller, "TradeAccountChanged");
            }
        }

        public int GetTradeCallersCount()
        {
            return TradeCallers.Count;
        }

        /// <summary>
        /// FindAll builds a new list under the lock, so the caller can iterate it while connections
        /// are added or removed.
        /// </summary>
        public List<ITradeCaller> GetMainTradeCallers()
        {
            lock (_objLock)
            {
                return TradeCallers.FindAll(x => x.UseMembers.Contains(UseTraderMember.Show));
            }
        }

        /// <summary>
        /// UseTraderMember.All matches the account's connection whatever its tags; any other value
        /// also requires that tag, e.g. a caller tagged only Show is not found when asked for a
        /// different member.
        /// </summary>
        public ITradeCaller Get(BrokerAccount account, UseTraderMember useTraderMember)
        {
            var brokerAccount = account;
            // Stock and stock-option accounts never reach the local list; the answer comes
            // entirely from the stock-option manager service.
            if (CompanyCollection.IsStockOptionAccount(brokerAccount) || CompanyCollection.IsStockAccount(brokerAccount))
            {
                var stockTradeCallerManagerService = AppService.GetService<IStockOptionTradeCallerManagerService>();
                return stockTradeCallerManagerService.Get(account, useTraderMember);
            }

            lock (_objLock)
            {
                return TradeCallers.Find(x => x.BrokerAccount == account && ( useTraderMember == UseTraderMember.All ||  x.UseMembers.Contains(useTraderMember)));
            }
        }

        /// <summary>
        /// Unlike the overload above, no use tag is checked, so any connection for the account is
        /// returned.
        /// </summary>
        public ITradeCaller Get(BrokerAccount brokerAccount)
        {
            if (CompanyCollection.IsStockOptionAccount(brokerAccount) || CompanyCollection.IsStockAccount(brokerAccount))
            {
                var stockTradeCallerManagerService = AppService.GetService<IStockOptionTradeCallerManagerService>();
                return stockTradeCallerManagerService.Get(brokerAccount);
            }

            lock (_objLock)
            {
                return TradeCallers.Find(x => x.BrokerAccount == brokerAccount);
            }
        }

        public ResultInfo AddTradeCaller(ITradeCaller trade)
        {
            lock (_objLock)
            {
                // Only one connection per account is allowed; a second add is rejected with -1 and
                // the existing caller's tags are left untouched.
                var index = TradeCallers.FindIndex(x => x.BrokerAccount == trade.BrokerAccount);
                if (index >= 0)
                {
                    return new ResultInfo(-1, "链接已存在");
                }

                TradeCallers.Add(trade);
                DataCenterManger.Register(trade);
                AppService.GetService<ITradeCallerService>().Register(trade);
            }
            // Raised after the lock is released so handlers don't run while the list is held.
            TraderChanged?.Invoke(trade.BrokerAccount, true);
            return new ResultInfo();
        }
        public void RemoveAllMainTradeCaller()
        {
            // The copy is iterated because RemoveTradeCaller removes entries from TradeCallers,
            // and changing a List during ForEach throws.
            var TradeCallersCopy = new List<ITradeCaller>();
            TradeCallers?.ForEach(o => { TradeCallersCopy.Add(o); });
            TradeCallersCopy?.ForEach(o =>
            {
                if (o.UseMembers.Contains(UseTraderMember.Show))
                {
                    // A caller that also carries other tags only loses Show and stays registered;
                    // a caller tagged only Show is fully removed.
                    RemoveTradeCaller(o.BrokerAccount, UseTraderMember.Show);
                }
            });
        }

        /// <summary>
        /// Returns true only when the connection is fully removed. For a caller tagged {Show, X},
        /// removing Show leaves {X} and returns false, and a later removal of X empties the tags
        /// and removes it.
        /// </summary>
        public bool RemoveTradeCaller(BrokerAccount account, UseTraderMember member, bool disposeImmediately = false)
        {
            BrokerAccount removeded = account;
            ITradeCaller trader = null;
            lock (_objLock)
            {
                trader = TradeCallers.Find(x => x.BrokerAccount == account);
                if (trader == null)
                {
                    return false;
                }

                // With All the tags are ignored and the whole connection is removed.
                if (member != UseTraderMember.All)
                {
                    trader.UseMembers.Remove(member);
                    if (member == UseTraderMember.Show)
                    {
                        // Clearing the main trader happens when no remaining connection still
                        // carries Show, or when this caller was the main trader; the setter then
                        // skips MainTraderChanged.
                        var traderOther = TradeCallers.Find(o => o.UseMembers.Contains(UseTraderMember.Show));
                        if (traderOther == null || Main == trader)
                        {
                            Main = null;
                        }
                    }

                    if (trader.UseMembers.Count > 0)
                    {
                        return false;
                    }
                }

                // Covers removal with All and the removal of a last non-Show tag, where the main
                // trader has not been cleared yet.
                if (Main == trader)
                {
                    Main = null;
                }

                DataCenterManger.UnRegister(trader);
                AppService.GetService<ITradeCallerService>().UnRegister(trader);
                TradeCallers.Remove(trader);

                // Condition-request resources tied to this account are released while still under
                // the lock.
                AppService.GetService<IConditionRequestService>().Dispose(removeded);
            }

            // Stop runs synchronously outside the lock, before either dispose path.
            trader.Stop();

            if (disposeImmediately)
            {
                trader.Dispose();
                trader = null;
            }
            else
            {
                // Connections to the Jalsavan counter are released after one second, all others after
                // five seconds; the delay only postpones Dispose and never blocks the caller.
                var sleepSpan = TradeExtension.GetCounterType(trader.BrokerAccount) == CounterType.Jalsavan ? 1000 : 5000;
                Task.Run(() =>
                {
                    //异步释放资源，不然导致进入交易页面卡一下
                    System.Threading.Thread.Sleep(sleepSpan);
                    trader.Dispose();
                    // Setting trader to null here clears only the variable captured by the lambda.
                    trader = null;
                });
            }

            // Handlers run before a delayed Dispose has happened, when the connection is already
            // out of the list but not yet disposed.
            TraderChanged?.Invoke(removeded, false);
            return true;
        }

        public BrokerAccount GetMainBrokerAccount()
        {
            // Null when no main trader is set.
            return Main?.BrokerAccount;
        }

        public BrokerAccount GetMainBrokerAccount(BrokerAccount brokerAccount)
        {
            // Returns the account back only when a connection exists for it (stock accounts via
            // the stock-option service), otherwise null.
            return Get(brokerAccount)?.BrokerAccount;
        }

        public void SetMainAccount(BrokerAccount account, bool isRefreshData = false)
        {
            var trader = Get(account);
            SetMainTrader(trader, isRefreshData);
        }

        public List<BrokerAccount> GetMainBrokerAccounts()
        {
            return GetMainTradeCallers().Select(r => r.BrokerAccount).ToList();
        }

        public bool ExistTradeCallers(BrokerAccount account, UseTraderMember useTraderMember = UseTraderMember.All)
        {
            // With the default All, any connection for the account counts, whatever its tags.
            return Get(account, useTraderMember) != null;
        }

        private readonly object _objLock = new object();
        public TradeCallerManager()
        {
        }

        /// <summary>
        /// Holds every non-stock connection; reads and writes here take _objLock.
        /// </summary>
        List<ITradeCaller> TradeCallers { get; set; } = new List<ITradeCaller>();
        
    }
}

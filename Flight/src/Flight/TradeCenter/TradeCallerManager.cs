/*
 * Keeps a process-wide list of trade callers keyed by broker account, plus a main caller whose
 * changes are announced by account. Adding a caller registers it with the data centre manager and
 * raises the private change delegate with true. Removing drops one using member and tears the
 * caller down only when no members remain or All is passed: it is unregistered, stopped and
 * disposed either at once or after a delay, then false is raised. Lookups and removals that miss
 * the local list fall through to a service from the app service locator. List access is guarded by
 * _objLock, and events fire outside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flight.Base;
using Flight.Sdk.Condition;
using System.Threading;
using Flight.TradeCenter.DataCenter;

namespace Flight.TradeCenter
{
    public class TradeCallerManager
    {
        public static event Action<TradeCaller> TraderBeforeChanged;
        /// <summary>
        /// The setter ignores null, so SetMainTrader(null) keeps the current caller; removal clears
        /// _current directly and raises no MainTraderChanged.
        /// </summary>
        public static TradeCaller Main { get { return _current; }
            private set
            {
                if (value == null) return;
                _current = value;
                // Handlers receive the broker account from AdapterCfg, not the caller itself.
                MainTraderChanged?.Invoke(_current.AdapterCfg.BrokerAccount);
            }
        }
        /// <summary>
        /// 当前交易员被动修改
        /// </summary>
        public static event Action<string> MainTraderChanged;

        /// <summary>
        /// Backing delegate for TraderChanged; the accessors update it under _objLock so concurrent
        /// subscribes and unsubscribes don't overwrite each other.
        /// </summary>
        private static Action<BrokerAccount, bool> _traderChanged;
        // A listener also hears the data process's trade caller manager (Product.Data's), where Get finds its
        // callers and RemoveTradeCaller releases them: the accounts it adds and drops are told there.
        public static event Action<BrokerAccount, bool> TraderChanged
        {
            add
            {
                lock (_objLock) _traderChanged += value;
                // The service is looked up on each add and remove; if none is registered at that
                // moment, the handler hears only this manager's changes.
                var service = Jalsavan.Sdk.AppService.GetService<Privotec.Interface.ITradeCallerManagerService>();
                if (service != null) service.TraderChanged += value;
            }
            remove
            {
                lock (_objLock) _traderChanged -= value;
                var service = Jalsavan.Sdk.AppService.GetService<Privotec.Interface.ITradeCallerManagerService>();
                if (service != null) service.TraderChanged -= value;
            }
        }

        /// <summary>
        /// Guards both TradeCallers and _traderChanged.
        /// </summary>
        private static readonly object _objLock = new object();
        private static TradeCaller _current = null;
        /// <summary>
        /// 交易员集合
        /// </summary>
        protected static List<TradeCaller> TradeCallers { get; private set; } = new List<TradeCaller>();


        public static void SetMainTrader(TradeCaller tradeCaller)
        {
            Main = tradeCaller;
        }

        public static int GetTradeCallersCount()
        {
            return TradeCallers.Count;
        }

        /// <summary>
        /// 获得交易者
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public static TradeCaller Get(BrokerAccount account)
        {
            lock (_objLock)
            {
                var caller = TradeCallers.Find(x => x.BrokerAccount == account);
                if (caller != null)
                    return caller;
            }
            // A caller the data process's trade caller manager (Product.Data's) holds is found there, outside
            // this lock: it registers its callers with these data centres.
            return Jalsavan.Sdk.AppService.GetService<Privotec.Interface.ITradeCallerManagerService>()?.Get(account) as TradeCaller;
        }
        /// <summary>
        /// 添加交易员
        /// </summary>
        /// <param name="trade"></param>
        public static ResultInfo AddTradeCaller(TradeCaller trade)
        {
            lock (_objLock)
            {
                // A duplicate account is rejected with code -1; the list is unchanged and no event
                // fires.
                if (TradeCallers.FindIndex(x => x.BrokerAccount == trade.BrokerAccount) >= 0)
                    return new ResultInfo(-1, "链接已存在");

                TradeCallers.Add(trade);

                // Registering inside the lock means Get, which also takes it, cannot return the
                // caller before it is registered.
                DataCenterManger.Register(trade);
            }
            // Raised after the lock is released so handlers don't run while holding it.
            _traderChanged?.Invoke(trade.BrokerAccount, true);
            return new ResultInfo();
        }

        /// <summary>
        /// 移除交易员
        /// </summary>
        /// <param name="account">账户</param>
        public static bool RemoveTradeCaller(BrokerAccount account, UseTraderMember member, bool disposeImmediately = false)
        {
            var broker = account;
            TradeCaller trader = null;
            // A caller the data process's trade caller manager (Product.Data's) holds, where Get finds it, is
            // released there, outside this lock.
            lock (_objLock)
                trader = TradeCallers.Find(x => x.BrokerAccount == broker);
            // Not held here, so the request is delegated; false when no service exists.
            if (trader == null)
                return Jalsavan.Sdk.AppService.GetService<Privotec.Interface.ITradeCallerManagerService>()?.RemoveTradeCaller(account, member, disposeImmediately) ?? false;
            lock (_objLock)
            {
                // Looked up again because another thread may have removed it between the two
                // locks.
                trader = TradeCallers.Find(x => x.BrokerAccount == broker);
                if (trader == null)
                    return false;
                // Example: a caller used by two members loses MethodModule, the main caller is
                // cleared whatever it was, one member remains, and false is returned with the
                // caller kept.
                if(member != UseTraderMember.All)
                {
                    trader.UseMembers.Remove(member);
                    if (member == UseTraderMember.MethodModule)
                        _current = null;
                    if (trader.UseMembers.Count > 0)
                        return false;
                }
                    
                
                // Teardown mirrors AddTradeCaller in reverse: unregister, then drop from the list.
                DataCenterManger.UnRegister(trader);
                TradeCallers.Remove(trader);
                if (_current == trader)
                    _current = null;
                CondiRequest.Dispose(broker);

            }
            trader.Stop();

            if (disposeImmediately)
            {//区分帐户主要是期权省去睡眠节省时间.0.1毫秒也算耗费时间.
                trader.Dispose();
                trader = null;
            }
            else
            {
                // Option counters wait 1000 ms, others 5000 ms, on a thread-pool task; this method
                // returns without waiting.
                int sleepSpan = trader.CounterType == CounterType.Option ? 1000 : 5000;//由于需要下单结束后取委托状态等问题，睡眠5秒后关闭
                Task.Run(() =>
               {
                   Thread.Sleep(sleepSpan); trader.Dispose(); trader = null;
               });

            }
            // Fires after Stop, possibly before the delayed Dispose has run.
            _traderChanged?.Invoke(account, false);
            return true;
        }
    }
}

/*
 * Tracks the open trade callers, which one is the main trading caller, and a map from each main
 * account to the stock option account linked to it. AddTradeCaller records that link and registers
 * a new caller with the data center and the trade caller service. RemoveTradeCaller strips one
 * purpose at a time. It only unregisters, stops and disposes a caller once no purpose is left, and
 * it also tears down the linked option caller unless another main account still points at it. The
 * caller list is read and changed mostly under one lock, and the changed events are raised after
 * that lock is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Flight.Base;
using Flight.TradeCenter;
using ITradeCaller = Privotec.Interface.ITradeCaller;
using DataCenter = Flight.TradeCenter.DataCenter;
using Privotec.Interface;
using Privotec.Util;
using Jalsavan.Sdk;

namespace Product.Data
{
    /// <summary>
    /// 期权
    /// </summary>
    public class StockOptionTradeCallerManager
        : IStockOptionTradeCallerManagerService
    {
        /// <summary>
        /// Guards TradeCallers; C# monitors are reentrant, so Get can take it again while
        /// RemoveTradeCaller already holds it and calls RemoveStockTradeCaller.
        /// </summary>
        private readonly object _objLock = new object();

        public event Action<BrokerAccount> StockOptionMainTraderChanged;

        public event Action<BrokerAccount, bool> StockOptionTraderChanged;

        /// <summary>
        /// Key is a main trading account, value is the stock option account linked to it when that
        /// option caller was added; several keys can point to the same value.
        /// </summary>
        private Dictionary<BrokerAccount, BrokerAccount> _dicTradeCallers = new Dictionary<BrokerAccount, BrokerAccount>();

        /// <summary>
        /// Two steps: map the given main account to its linked option account, then find the caller
        /// registered for that option account; null when either step finds nothing.
        /// </summary>
        public ITradeCaller GetStockTradeCaller(BrokerAccount brokerAccount)
        {
            if (brokerAccount == null)
                return null;
            if (_dicTradeCallers.ContainsKey(brokerAccount))
            {
                return Get(_dicTradeCallers[brokerAccount]);
            }

            return null;
        }

        public BrokerAccount GetStockBrokerAccount(BrokerAccount brokerAccount)
        {
            if (brokerAccount == null)
                return null;
            if (_dicTradeCallers.ContainsKey(brokerAccount))
            {
                return _dicTradeCallers[brokerAccount];
            }

            return null;
        }

        protected List<ITradeCaller> TradeCallers { get; private set; } = new List<ITradeCaller>();

        private ITradeCaller _current;

        public ITradeCaller Main
        {
            get => _current;
            // A null value clears the main caller without raising StockOptionMainTraderChanged; a
            // non-null value raises it, and a handler's exception is logged instead of reaching
            // the caller.
            private set
            {
                if (value == null)
                {
                    _current = null;
                    return;
                }

                _current = value;
                try
                {
                    StockOptionMainTraderChanged?.Invoke(_current.BrokerAccount);
                }
                catch (Exception ex)
                {
                    LogHelper.Trade.LogError("MainTradeAccountChanged Exception:" + ex.ToString());
                }
            }
        }

        private void SetMainTrader(ITradeCaller tradeCaller, bool isRefreshData = false)
        {
            
            LogHelper.Trade.LogInfo("SetMainTrader :" + tradeCaller.BrokerAccount);
            this.Main = tradeCaller;
            // The refresh is optional and runs only after Main has been replaced, so the data
            // center reloads for the new main caller.
            if(isRefreshData)
                DataCenter.DataCenterManger.RefreshData(tradeCaller, "TradeAccountChanged");
        }

        #region Repository

        public int GetTradeCallersCount()
        {
            return TradeCallers.Count;
        }

        public Counter GetCurrentCounter() {
            // Finds the company of the main account first, then the counter with the main
            // account's CounterID inside that company; null when the company is not found.
            var company = CompanyCollection.Companies.Find(x => x.CompanyID == this.Main?.BrokerAccount.CompanyID);
            return company?.CounterList.Find(x => x.CounterID == this.Main?.BrokerAccount.CounterID);
        }

        public List<ITradeCaller> GetMainTradeCallers()
        {
            lock (_objLock)
            {
                return TradeCallers.FindAll(x => x.UseMembers.Contains(UseTraderMember.Trade));
            }
        }


        public ITradeCaller Get(BrokerAccount account, UseTraderMember useTraderMember)
        {
            lock (_objLock)
            {
                // TradeAndStockOption acts as a wildcard, so any caller with the account matches
                // whatever its purposes are; any other value needs that purpose in UseMembers.
                return TradeCallers.Find(x => x.BrokerAccount == account && (useTraderMember == UseTraderMember.TradeAndStockOption || x.UseMembers.Contains(useTraderMember)));
            }
        }

        public ITradeCaller Get(BrokerAccount account)
        {
            lock (_objLock)
            {
                return TradeCallers.Find(x => x.BrokerAccount == account);
            }
        }

        #endregion

        #region Service Method


        public ResultInfo AddTradeCaller(ITradeCaller trade)
        {
            lock (_objLock)
            {
                // The link is recorded before the duplicate check, so adding an option caller that
                // already exists still points the current main account at it; with no main caller,
                // no link is made.
                if (TradeExtension.GetCounterType(trade.BrokerAccount) == CounterType.StockOption && Main != null)
                {
                    _dicTradeCallers[Main.BrokerAccount] = trade.BrokerAccount;
                }

                if (TradeCallers.FindIndex(x => x.BrokerAccount == trade.BrokerAccount) >= 0)
                {
                    return new ResultInfo(-1, "链接已存在");
                }

                TradeCallers.Add(trade);
                DataCenter.DataCenterManger.Register(trade);
                AppService.GetService<ITradeCallerService>().Register(trade);
            }
            // Raised after the lock is released, and only when the caller was actually added.
            StockOptionTraderChanged?.Invoke(trade.BrokerAccount, true);
            return new ResultInfo();
        }

        /// <summary>
        /// 清除之前正常账户
        /// </summary>
        public void RemoveAllMainTradeCaller()
        {
            // Snapshot first, because RemoveTradeCaller removes items from TradeCallers and a list
            // can't be changed while ForEach walks it.
            List<ITradeCaller> TradeCallersCopy = new List<ITradeCaller>();
            TradeCallers?.ForEach(x => {
                TradeCallersCopy.Add(x);
            });
            TradeCallersCopy?.ForEach(o =>
            {
                // Only one purpose is removed per caller: a caller holding both Trade and
                // StockOption loses Trade and, since StockOption remains, stays registered.
                if (o.UseMembers.Contains(UseTraderMember.Trade))
                {
                    RemoveTradeCaller(o.BrokerAccount, UseTraderMember.Trade, false);
                }
                else if (o.UseMembers.Contains(UseTraderMember.StockOption))
                {
                    RemoveTradeCaller(o.BrokerAccount, UseTraderMember.StockOption, false);
                }

            });
        }

        /// <summary>
        /// 移除掉报撤单账户
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public void RemoveStockLink(BrokerAccount account)
        {
            if (_dicTradeCallers == null)
            {
                return;
            }

            //期权
            List<BrokerAccount> needRemovedStockAccount = new List<BrokerAccount>();
            // Matching keys are collected first and removed in a second loop, since a Dictionary
            // can't be changed while it is being enumerated.
            foreach (var item in _dicTradeCallers)
            {
                if (item.Value == account)
                {
                    needRemovedStockAccount.Add(item.Key);
                }
            }

            foreach (BrokerAccount item in needRemovedStockAccount)
            {
                _dicTradeCallers.Remove(item);
            }
        }

        /// <summary>
        /// 多种用途的客户端，关闭按钮将传入多个参数进行判断
        /// </summary>
        /// <param name="account"></param>
        /// <param name="member"></param>
        /// <returns></returns>
        public bool RemoveTradeCaller(BrokerAccount account, UseTraderMember member, bool disposeImmediately = false)
        {
            ITradeCaller trader = null;
            lock (_objLock)
            {
                trader = TradeCallers.Find(x => x.BrokerAccount == account);
                if (trader == null)
                    return false;

                // TradeAndStockOption skips the per-purpose bookkeeping and removes the caller
                // outright.
                if (member != UseTraderMember.TradeAndStockOption)
                {
                    trader.UseMembers.Remove(member);
                    if (member == UseTraderMember.Trade)
                    {
                        // Main is cleared when it is the caller losing the Trade purpose, or when
                        // no caller with the Trade purpose remains.
                        if (Main == trader || TradeCallers.Find(o => o.UseMembers.Contains(UseTraderMember.Trade)) == null)
                        {
                            Main = null;
                        }
                    }
                    // Still used for another purpose, so it stays registered and false is
                    // reported.
                    if (trader.UseMembers.Count > 0)
                        return false;
                }
                DataCenter.DataCenterManger.UnRegister(trader);
                AppService.GetService<ITradeCallerService>().UnRegister(trader);
                TradeCallers.Remove(trader);

                //期权
                RemoveStockTradeCaller(account);
            }
            // Stop and dispose run outside the lock. Without immediate disposal the caller is
            // disposed on a background task after 5000 ms, or 1000 ms for SimNow counters; it has
            // already left TradeCallers, so Get no longer finds it in the meantime.
            trader.Stop();
            if (disposeImmediately)
            {
                trader.Dispose();
                trader = null;
            }
            else
            {
                //解决UFT button事件未完成时提示error 问题
                var sleepSpan = 5000;
                if (TradeExtension.GetCounterType(trader.BrokerAccount) == CounterType.SimNow)
                    sleepSpan = 1000;
                System.Threading.Tasks.Task.Run(() =>
                {
                    System.Threading.Thread.Sleep(sleepSpan);
                    trader.Dispose();
                    trader = null;
                });

            }

            //期货UI关掉这个StockOptionTraderChanged
            StockOptionTraderChanged?.Invoke(account, false);
            return true;
        }

        private void RemoveStockTradeCaller(BrokerAccount account)
        {
            if (GetStockBrokerAccount(account) == null)
            {
                return;
            }

            ITradeCaller tradeCaller = GetStockTradeCaller(account);
            if (tradeCaller == null)
            {
                return;
            }

            // The option caller is torn down only when this account is its sole link: with A→S and
            // B→S, removing A keeps S and drops only A's link; removing B later finds a single
            // link and disposes S.
            if (!this.HasMultipleStockAccountsMapped(account))
            {
                DataCenter.DataCenterManger.UnRegister(tradeCaller);
                AppService.GetService<ITradeCallerService>().UnRegister(tradeCaller);
                this.TradeCallers.Remove(tradeCaller);
                tradeCaller.Stop();
                tradeCaller.Dispose();
                tradeCaller = null;
            }

            if (_dicTradeCallers.Keys.Contains(account))
            {
                _dicTradeCallers.Remove(account);
            }
        }

        private bool HasMultipleStockAccountsMapped(BrokerAccount brokerAccount)
        {
            if(brokerAccount == null)
            {
                return false;
            }

            BrokerAccount targetStockAccount;

            if(!this._dicTradeCallers.TryGetValue(brokerAccount, out targetStockAccount))
            {
                return false;
            }

            // Counts how many keys map to the same option account as the given key, including the
            // given key itself, which is why the threshold is two.
            int matchCount= this._dicTradeCallers.Values.Count(v => v.Equals(targetStockAccount));

            return matchCount >= 2;
        }

        public BrokerAccount GetMainBrokerAccount()
        {
            return Main?.BrokerAccount;
        }

        /// <summary>
        /// 设置交易主账户
        /// </summary>
        /// <param name="account"></param>
        public void SetMainAccount(BrokerAccount account, bool isRefreshData=false)
        {
            ITradeCaller tradeCaller = Get(account);
            SetMainTrader(tradeCaller, isRefreshData);
        }

        /// <summary>
        /// 是否存在
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public bool ExistTradeCallers(BrokerAccount account, UseTraderMember useTraderMember = UseTraderMember.TradeAndStockOption)
        {
            // By default any purpose matches, through the wildcard in Get.
            return Get(account, useTraderMember) != null;
        }

        #endregion
    }
}

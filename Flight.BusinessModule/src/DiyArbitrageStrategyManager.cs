/*
 * Keeps each broker account's arbitrage strategies in a concurrent map and drives each strategy's
 * state machine through start, pause and end. CreateStartStrategy gives a strategy an ID and
 * stores it. It then builds a StrategyStateContext with four registered states, wires the context
 * events and starts the strategy. Every status change goes through SetStrategyStatus, which
 * updates both the strategy and its context and then calls AddOrUpdate to raise the list or status
 * events. Context errors and successes end the strategy, as do contract-list or contract-code
 * changes raised by DiyArbitrageContractManager, which the single instance subscribes to when it
 * is built.
 */
using Jalsavan.Sdk.DiyArbitrage;
using Flight.Base;
using Privotec.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Flight.BusinessModule
{
    public class DiyArbitrageStrategyManager
    {
        /// <summary>
        /// Shared suffix counter for GetUniqueID, incremented with Interlocked so that calls within
        /// the same second still get different IDs.
        /// </summary>
        static int _id = 0;


        /// <summary>
        /// Keyed by account. GetStrategyList hands out copies of these lists, while
        /// StrategyListUpdated passes the stored list itself.
        /// </summary>
        private ConcurrentDictionary<BrokerAccount, List<DiyArbitrageStrategy>> _dicStrategy = new ConcurrentDictionary<BrokerAccount, List<DiyArbitrageStrategy>>();

        /// <summary>
        /// Raised by AddOrUpdate when a strategy already in the list is saved again.
        /// </summary>
        public event Action<DiyArbitrageStrategy> StrategyStatusChanged;        
        /// <summary>
        /// Raised with the account's stored list after a strategy is added or removed.
        /// </summary>
        public event Action<BrokerAccount, List<DiyArbitrageStrategy>> StrategyListUpdated;
        public event Action<DiyArbitrageStrategy> StrategyStarted;
        public event Action<DiyArbitrageStrategy, string> StrategyError;
        public event Action<DiyArbitrageStrategy> StrategySuccessed;

        private DiyArbitrageStrategyManager()
        {
            // Subscribed once here, since the private constructor only runs for the single
            // instance.
            DiyArbitrageContractManager.DiyArbitrageCodeChanged += DiyArbitrageContractManager_DiyArbitrageCodeChanged;
            DiyArbitrageContractManager.DiyArbitrageListChanged += DiyArbitrageContractManager_DiyArbitrageListChanged;
        }

        private static object _lockObject = new object();
        private static DiyArbitrageStrategyManager _instance;
        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops two threads that both passed the outer test from building two
        /// instances.
        /// </summary>
        public static DiyArbitrageStrategyManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new DiyArbitrageStrategyManager();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// 激活/暂停全部策略
        /// </summary>
        public void SetAllStrategyStatus(BrokerAccount brokerAccount, SmartTradeBtnType btnType)
        {
            if (brokerAccount == null)
            {
                return;
            }

            // An account with no stored list is ignored. Each strategy goes through the
            // single-strategy overload, so its End guard applies per strategy.
            if (_dicStrategy.TryGetValue(brokerAccount, out var list))
            {
                foreach (DiyArbitrageStrategy strategy in list)
                {
                    SetStrategyStatus(strategy, btnType);
                }
            }
        }

        /// <summary>
        /// 激活/暂停策略
        /// </summary>
        public void SetStrategyStatus(BrokerAccount brokerAccount, string strategyID, SmartTradeBtnType btnType)
        {
            if (brokerAccount == null || string.IsNullOrEmpty(strategyID))
            {
                return;
            }

            if (_dicStrategy.TryGetValue(brokerAccount, out var list))
            {
                // Find gives null for an unknown ID, and the overload below returns at once on
                // null.
                DiyArbitrageStrategy strategy = list.Find(r => r.ID == strategyID);
                SetStrategyStatus(strategy, btnType);
            }
        }

        public void SetStrategyStatus(DiyArbitrageStrategy stg, SmartTradeBtnType btnType)
        {
            if (stg == null)
            {
                return;
            }

            // Start and StartAll act the same, as do Pause and StopAll, and End and EndAll. Any
            // other button only re-saves the strategy.
            switch (btnType)
            {
                case SmartTradeBtnType.Start:
                case SmartTradeBtnType.StartAll:
                    // An ended strategy cannot be started or paused again.
                    if (stg.Status == SmartTradeStrategyStatusType.End)
                    {
                        return;
                    }

                    // A strategy that is already running keeps its current stage.
                    if (stg.Status == SmartTradeStrategyStatusType.IsRunning && stg.Context.Status == StateMachineStatus.Running)
                    {
                        return;
                    }

                    stg.Status = SmartTradeStrategyStatusType.IsRunning;

                    DiyArbitrageOrderManager.Instance.Register(stg.BrokerAccount, stg.ID);
                    stg.Context.Status = StateMachineStatus.Running;
                    // A paused strategy resumes from TriggerCondition, not from the stage it had
                    // reached.
                    stg.Context.ChangeState(StrategyStateType.TriggerCondition);
                    stg.Context.ExecuteForward();
                    break;
                case SmartTradeBtnType.Pause:
                case SmartTradeBtnType.StopAll:
                    if (stg.Status == SmartTradeStrategyStatusType.End)
                    {
                        return;
                    }
                    stg.Status = SmartTradeStrategyStatusType.Pause;
                    stg.Context.Status = StateMachineStatus.Pause;
                    break;
                case SmartTradeBtnType.End:
                case SmartTradeBtnType.EndAll:
                    // End has no guard, so ending an ended strategy calls EndStateMachine again.
                    stg.Status = SmartTradeStrategyStatusType.End;
                    stg.Context.EndStateMachine();
                    break;
                default:
                    break;
            }

            // For a strategy already in the list this copies only Status and raises
            // StrategyStatusChanged. It never adds to or removes from the list here, because the
            // strategy is already stored.
            Instance.AddOrUpdate(stg);
        }

        public void CreateStartStrategy(DiyArbitrageStrategy strategy)
        {
            // The ID must be set before AddOrUpdate, which matches strategies by ID.
            strategy.ID = GetUniqueID();            

            // Stored before its Context exists, so StrategyListUpdated listeners see it with no
            // context yet. The Start at the end finds it by account and ID.
            AddOrUpdate(strategy);
            StrategyStateContext strategyStateContext = new StrategyStateContext(strategy);            
            // A new machine is not running yet, so the Start below is not taken for a running one.
            strategyStateContext.Status = StateMachineStatus.Pause;

            // All four states share this strategy and this context.
            IStrategyState triggerConditionState = new TriggerConditionState() { Strategy = strategy, Context = strategyStateContext };
            IStrategyState InitiativeSendOrderState = new InitiativeSendOrderState() { Strategy = strategy, Context = strategyStateContext };
            IStrategyState unInitiativeSendOrderState = new UnInitiativeSendOrderState() { Strategy = strategy, Context = strategyStateContext };
            IStrategyState cleanState = new CleanState() { Strategy = strategy, Context = strategyStateContext };

            strategyStateContext.RegisterState(StrategyStateType.TriggerCondition, triggerConditionState);
            strategyStateContext.RegisterState(StrategyStateType.InitiativeSendOrder, InitiativeSendOrderState);
            strategyStateContext.RegisterState(StrategyStateType.UnInitiativeSendOrder, unInitiativeSendOrderState);
            strategyStateContext.RegisterState(StrategyStateType.Clean, cleanState);

            strategy.Context = strategyStateContext;

            // OnStarted is passed on as StrategyStarted. OnError and OnSuccessed both end the
            // strategy.
            strategy.Context.OnStarted += Context_StrategyStatusChanged;
            strategy.Context.OnError += Context_OnError;
            strategy.Context.OnSuccessed += Context_OnSuccessed;

            SetStrategyStatus(strategy.BrokerAccount, strategy.ID, SmartTradeBtnType.Start);
        }

        private void Context_OnError(DiyArbitrageStrategy strategy, string errMsg)
        {
            // Listeners get the error message before the strategy is ended.
            StrategyError?.Invoke(strategy, errMsg);
            //通知要约结束
            SetStrategyStatus(strategy.BrokerAccount, strategy.ID, SmartTradeBtnType.End);
        }

        private void Context_OnSuccessed(DiyArbitrageStrategy strategy)
        {
            //通知要约结束
            SetStrategyStatus(strategy.BrokerAccount, strategy.ID, SmartTradeBtnType.End);
        }

        private void Context_StrategyStatusChanged(DiyArbitrageStrategy strategy)
        {
            StrategyStarted?.Invoke(strategy);
        }

        public List<DiyArbitrageStrategy> GetStrategyList(BrokerAccount account)
        {
            // Returns a copy, so callers can iterate it while the stored list changes. It is empty
            // for a null or unknown account.
            List<DiyArbitrageStrategy> strategyList = new List<DiyArbitrageStrategy>();

            if (account != null)
            {
                if (_dicStrategy.TryGetValue(account, out List<DiyArbitrageStrategy> list))
                {
                    strategyList.AddRange(list);
                }
            }

            return strategyList;
        }

        public DiyArbitrageStrategy GetStrategy(BrokerAccount account, string strategyID)
        {
            if (account != null && _dicStrategy.TryGetValue(account, out List<DiyArbitrageStrategy> list))
            {
                return list.Find(r => r.ID == strategyID);
            }

            return null;
        }

        public void DeleteAllStrategy(BrokerAccount account)
        {
            if (account == null)
            {
                return;
            }

            if (_dicStrategy.TryGetValue(account, out List<DiyArbitrageStrategy> list))
            {
                // Copied first because DeleteStrategy removes from the same list, which a foreach
                // over it would reject.
                var tmpList = new List<DiyArbitrageStrategy>();
                foreach (var item in list)
                {
                    tmpList.Add(item);
                }

                foreach (var item in tmpList)
                {
                    DeleteStrategy(account, item.ID);
                }
            }
        }

        public void DeleteStrategy(BrokerAccount account, string strategyID)
        {
            if (account == null || string.IsNullOrEmpty(strategyID))
            {
                return;
            }

            if (_dicStrategy.TryGetValue(account, out List<DiyArbitrageStrategy> list))
            {
                DiyArbitrageStrategy strategy = list.Find(r => r.ID == strategyID);
                if (strategy != null)
                {
                    // Only removes the entry. The strategy's status and state machine are left as
                    // they are.
                    list.Remove(strategy);
                    StrategyListUpdated?.Invoke(account, list);
                }
            }
        }

        private void AddOrUpdate(DiyArbitrageStrategy strategy)
        {
            // The first strategy saved for an account creates its list.
            if (!_dicStrategy.TryGetValue(strategy.BrokerAccount, out List<DiyArbitrageStrategy> list))
            {
                list = new List<DiyArbitrageStrategy>();
                _dicStrategy[strategy.BrokerAccount] = list;
            }

            DiyArbitrageStrategy findStg = list.Find(r => r.ID == strategy.ID);

            if (findStg != null)
            {
                // When called from SetStrategyStatus the found object is the same instance, so
                // this copy changes nothing. Listeners still get the event.
                findStg.Status = strategy.Status;
                StrategyStatusChanged?.Invoke(strategy);
            }
            else
            {
                list.Add(strategy);
                StrategyListUpdated?.Invoke(strategy.BrokerAccount, list);
            }
        }

        private static string GetUniqueID()
        {
            // The ID is the server time to the second with the counter appended. The counter is
            // never reset, so two IDs in the same second differ in their suffix.
            string uniqueID = Privotec.Util.DateTimeService.ServerTime.ToString("yyyyMMddHHmmss");
            uniqueID += System.Threading.Interlocked.Increment(ref _id).ToString();
            return uniqueID;
        }

        private void DiyArbitrageContractManager_DiyArbitrageListChanged(List<Privotec.Core.Security> list)
        {
            // A null list leaves contracts null, which ends every strategy below.
            var contracts = list?.Select(r => (r.Code).ToString()).ToList();
            foreach (var item in _dicStrategy)
            {
                BrokerAccount brokerAccount = item.Key;
                var strategyList = item.Value;

                foreach (var stg in strategyList)
                {
                    // Contract codes are compared as strings. Ending a strategy goes through
                    // AddOrUpdate's update branch, so the list being iterated is not changed.
                    if (contracts == null || !contracts.Contains(stg.Contract.Code))
                    {
                        SetStrategyStatus(brokerAccount, stg.ID, SmartTradeBtnType.End);
                    }
                }
            }
        }

        private void DiyArbitrageContractManager_DiyArbitrageCodeChanged(Privotec.Core.Security oldSecurity, Privotec.Core.Security newSecurity)
        {
            foreach (var item in _dicStrategy)
            {
                BrokerAccount brokerAccount = item.Key;
                var strategyList = item.Value;

                foreach (var stg in strategyList)
                {
                    // Strategies on the old code are only ended. None is moved to newSecurity.
                    if (stg.Contract.Code == oldSecurity.Code.ToString())
                    {
                        SetStrategyStatus(brokerAccount, stg.ID, SmartTradeBtnType.End);
                    }
                }
            }
        }
    }
}

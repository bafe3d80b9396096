/*
 * Keeps the in-memory set of user-built arbitrage strategies for each broker account, runs their
 * state machines and mirrors changes to the database manager. On first use, the singleton
 * subscribes to two contract-manager events and loads stored strategies as ended history, kept
 * apart from the live dictionary. CreateStartStrategy validates, stores and persists a strategy,
 * wires a state context with five states and starts it. Start, pause, end and delete commands from
 * this class go through the private SetStrategyStatus, which changes Status and the context and
 * then calls AddOrUpdate to raise events. Context callbacks are passed on as this class's events,
 * and a finish also marks the strategy ended.
 */
using Flight.Base;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using static Jalsavan.Sdk.AppService;
using Jalsavan.Sdk.DiyArbitrage;

namespace Flight.BusinessModule
{
    /// <summary>
    /// 套利自建策略管理器 
    /// </summary>
    public class DiyArbiStrategyManager
    {
        /// <summary>
        /// Created lazily by Instance under _lockObject, which is declared in the helper region.
        /// </summary>
        private static DiyArbiStrategyManager _instance;
        public static DiyArbiStrategyManager Instance
        {
            get
            {
                // Outer check skips the lock once the instance exists; the inner check stops a
                // thread that waited on the lock from building a second manager.
                if (_instance == null)
                {
                    lock (_lockObject)
                    {
                        if (_instance == null)
                        {
                            // The constructor subscribes to events and loads history, so the first
                            // access also reads the database.
                            _instance = new DiyArbiStrategyManager();
                        }
                    }
                }
                return _instance;
            }
        }

        #region 事件

        /// <summary>
        /// 策略状态更新
        /// </summary>
        public event Action<DiyArbiStrategy> StrategyStatusChanged;

        /// <summary>
        /// 策略列表刷新
        /// </summary>
        public event Action<BrokerAccount, List<DiyArbiStrategy>> StrategyListUpdated;

        /// <summary>
        /// 策略开始
        /// </summary>
        public event Action<DiyArbiStrategy> StrategyStarted;

        /// <summary>
        /// 策略完结
        /// </summary>
        public event Action<DiyArbiStrategy, StrategyFinishedType, string> StrategyFinished;

        /// <summary>
        /// 策略运行中
        /// </summary>
        public event Action<DiyArbiStrategy> StrategyRunning;

        #endregion
        /// <summary>
        /// 账户-策略列表字典
        /// </summary>
        private ConcurrentDictionary<BrokerAccount, List<DiyArbiStrategy>> _dicStrategy = new();
        /// <summary>
        /// 账户-历史策略列表字典
        /// </summary>
        private ConcurrentDictionary<BrokerAccount, List<DiyArbiStrategy>> _dicHistoryStrategy = new();

        private DiyArbiStrategyManager()
        {
            // The constructor runs once through Instance, so each handler is attached once.
            DiyArbitrageContractManager.DiyArbitrageListChanged += DiyArbitrageContractManager_DiyArbitrageListChanged;
            DiyArbitrageContractManager.IsStrategyRunning += DiyArbitrageContractManager_IsStrategyRunning;
            InitData();
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void InitData()
        {
            // Query() returns an empty list on failure, so Any is safe to call here.
            var strategyDbList = DiyArbiStrategyDbManager.Instance.Query();
            if (!strategyDbList.Any())
            {
                return;
            }
            foreach (var strategyDb in strategyDbList)
            {
                // Rows whose contract no longer resolves come back as null and are dropped.
                var strategy = strategyDb.ConvertToStrategy();
                if (strategy != null)
                {
                    // Restored strategies have no Context and are marked End. They live only in
                    // _dicHistoryStrategy, so of the methods here only GetStrategy can reach them.
                    strategy.Status = SmartTradeStrategyStatusType.End;

                    // Groups strategies by account; the first strategy seen for an account creates
                    // that account's list.
                    if (!_dicHistoryStrategy.TryGetValue(strategy.BrokerAccount, out var strategyList))
                    {
                        strategyList = new List<DiyArbiStrategy>();
                        _dicHistoryStrategy[strategy.BrokerAccount] = strategyList;
                    }
                    strategyList.Add(strategy);
                }
            }
        }

        #region 计算

        /// <summary>
        /// 设置账户下所有策略的状态
        /// </summary>
        /// <param name="brokerAccount">账户</param>
        /// <param name="btnType"></param>
        public void SetAllStrategyStatus(BrokerAccount brokerAccount, SmartTradeBtnType btnType)
        {
            if (brokerAccount == null)
            {
                return;
            }
            // Applies one command to each live strategy of the account; history is not touched.
            // Each step ends in AddOrUpdate, which only updates an existing entry in place, so the
            // list being iterated is not changed.
            if (_dicStrategy.TryGetValue(brokerAccount, out var strategyList))
            {
                foreach (var strategy in strategyList)
                {
                    SetStrategyStatus(strategy, btnType);
                }
            }
        }

        /// <summary>
        /// 设置账户下指定策略的状态
        /// </summary>
        public void SetStrategyStatus(BrokerAccount brokerAccount, string strategyID, SmartTradeBtnType btnType)
        {
            if (brokerAccount == null || string.IsNullOrEmpty(strategyID))
            {
                return;
            }
            if (_dicStrategy.TryGetValue(brokerAccount, out var strategyList))
            {
                // Find returns null for an unknown ID, and the private overload ignores null.
                SetStrategyStatus(strategyList.Find(r => r.ID == strategyID), btnType);
            }
        }

        /// <summary>
        /// 设置策略状态
        /// </summary>
        /// <param name="stg"></param>
        /// <param name="btnType"></param>
        private static void SetStrategyStatus(DiyArbiStrategy stg, SmartTradeBtnType btnType)
        {
            if (stg != null)
            {
                switch (btnType)
                {
                    case SmartTradeBtnType.Start:
                    case SmartTradeBtnType.StartAll:
                        // End is final for Start: an ended strategy returns here, which also skips
                        // AddOrUpdate, so no event fires.
                        if (stg.Status == SmartTradeStrategyStatusType.End)
                        {
                            return;
                        }
                        // A strategy that is already running keeps its current stage.
                        if (stg.Status == SmartTradeStrategyStatusType.IsRunning && stg.Context?.CanForward == true)
                        {
                            return;
                        }
                        // Any other status (paused, or running but unable to move forward) becomes
                        // IsRunning. The context is moved to TriggerCondition, and ExecuteForward
                        // runs the machine from there.
                        stg.Status = SmartTradeStrategyStatusType.IsRunning;
                        stg.Context?.ChangeState("StartManually", StrategyStateType.TriggerCondition);
                        stg.Context?.ExecuteForward();
                        break;
                    case SmartTradeBtnType.Pause:
                    case SmartTradeBtnType.StopAll:
                        // Pause likewise ignores an ended strategy and fires no event for it.
                        if (stg.Status == SmartTradeStrategyStatusType.End)
                        {
                            return;
                        }
                        stg.Status = SmartTradeStrategyStatusType.Pause;
                        stg.Context?.ChangeState("PauseManually", StrategyStateType.Pause);
                        break;
                    case SmartTradeBtnType.End:
                    case SmartTradeBtnType.EndAll:
                        // End and Delete set End even when the strategy is already ended, and both
                        // stop the state machine, differing only in reason and finish type.
                        // Neither removes the strategy from the list; DeleteStrategy does that.
                        stg.Status = SmartTradeStrategyStatusType.End;
                        stg.Context?.EndStateMachine("EndManually", StrategyFinishedType.Ended);
                        break;
                    case SmartTradeBtnType.Delete:
                    case SmartTradeBtnType.DeleteAll:
                        stg.Status = SmartTradeStrategyStatusType.End;
                        stg.Context?.EndStateMachine("DeleteManually", StrategyFinishedType.Deleted);
                        break;
                }
                // Reached only when no early return happened. Every caller passes a strategy taken
                // from its account's list, so AddOrUpdate raises StrategyStatusChanged instead of
                // adding.
                Instance.AddOrUpdate(stg);
            }
        }

        #endregion

        #region 主要方法

        /// <summary>
        /// 创建策略并启动
        /// </summary>
        public async Task<ResultInfo> CreateStartStrategy(DiyArbiStrategy strategy)
        {
            // Validation runs first; on error nothing is stored or started.
            var result = CheckStrategy(strategy);
            if (result.IsError)
            {
                return result;
            }
            // The ID is assigned here, replacing any ID the caller set, before the strategy is
            // stored under it.
            strategy.ID = GetUniqueID();
            // The ID is new, so this adds: the strategy joins the account's live list,
            // StrategyListUpdated fires, and a row is inserted, all before the strategy has a
            // Context.
            AddOrUpdate(strategy);

            //策略内状态机
            var strategyState = new StrategyStateContext(strategy);
            var triggerConditionState = new TriggerConditionState() { Strategy = strategy, Context = strategyState, };
            var initiativeSendOrderState = new InitiativeSendOrderState() { Strategy = strategy, Context = strategyState, };
            var unInitiativeSendOrderState = new UnInitiativeSendOrderState() { Strategy = strategy, Context = strategyState, };
            var cleanState = new CleanState() { Strategy = strategy, Context = strategyState, };
            var pauseState = new PauseState() { Strategy = strategy, Context = strategyState, };
            // States are registered by StrategyStateType, which is the key ChangeState uses to
            // switch between them.
            strategyState.RegisterState(StrategyStateType.TriggerCondition, triggerConditionState);
            strategyState.RegisterState(StrategyStateType.InitiativeSendOrder, initiativeSendOrderState);
            strategyState.RegisterState(StrategyStateType.UnInitiativeSendOrder, unInitiativeSendOrderState);
            strategyState.RegisterState(StrategyStateType.Clean, cleanState);
            strategyState.RegisterState(StrategyStateType.Pause, pauseState);

            // Each strategy gets its own copy of the settings, so later edits to the shared config
            // do not reach a strategy that is already running.
            strategyState.SettingConfig = GetConfigCopy();
            strategy.Context = strategyState;
            // Handlers are attached before the Start command below, so events raised while
            // starting are not missed.
            strategy.Context.OnStarted += Context_StrategyStatusChanged;
            strategy.Context.OnFinished += Context_OnFinished;
            strategy.Context.OnRunning += Context_OnRunning;
            // Goes through the public overload, which finds the strategy by account and ID, sets
            // IsRunning, moves the context to TriggerCondition and raises StrategyStatusChanged.
            this.SetStrategyStatus(strategy.BrokerAccount, strategy.ID, SmartTradeBtnType.Start);
            // "ok" means the strategy started; its later outcome arrives through the events.
            return new ResultInfo(0, "ok");
        }

        /// <summary>
        /// 检查策略参数能否创建策略
        /// </summary>
        private static ResultInfo CheckStrategy(DiyArbiStrategy strategy)
        {
            // First gate: only simulated accounts are accepted, unless the user is inner.
            if (!CompanyCollection.IsMoNi(strategy.BrokerAccount) && !InnerUser.IsInner())
            {
                return new ResultInfo(-1, "仅支持模拟交易");
            }
            if (strategy?.OrderList == null)
            {
                return new ResultInfo(-1, "请先设置各腿下单参数");
            }
            // Calculated legs are not counted. For example, three legs with one IsCalculate leaves
            // 2 and passes; two legs with one IsCalculate leaves 1 and fails.
            var orderList = strategy.OrderList.FindAll(r => !r.IsCalculate);
            if (orderList.Count < 2)
            {
                return new ResultInfo(-1, "下单腿至少设置两腿");
            }
            // Inner users skip the variety and trading-time checks.
            if (!InnerUser.IsInner())
            {
                foreach (var legOrder in orderList)
                {
                    // Each leg's variety must be known. The first leg that fails stops the check
                    // with its own message.
                    if (!VarietyManager.VarietyInfos.TryGetValue(legOrder.OrderCode.GetVarietyCode(), out var varieytInfo))
                    {
                        return new ResultInfo(-1, $"{legOrder.OrderCode} 无法获取品种信息");
                    }
                    if (TradeTimeServer.IsClosedTime(varieytInfo, 10))
                    {
                        return new ResultInfo(-1, "闭市过程中无法创建策略");
                    }
                }
            }
            return new ResultInfo(0, "ok");
        }

        private void Context_OnFinished(DiyArbiStrategy strategy, StrategyFinishedType finishedType, string errorMsg)
        {
            // Raises StrategyFinished first, then sends End, which marks the strategy ended and
            // calls EndStateMachine on its context.
            StrategyFinished?.Invoke(strategy, finishedType, errorMsg);
            this.SetStrategyStatus(strategy.BrokerAccount, strategy.ID, SmartTradeBtnType.End);
        }

        private void Context_OnRunning(DiyArbiStrategy strategy)
        {
            StrategyRunning?.Invoke(strategy);
        }

        private void Context_StrategyStatusChanged(DiyArbiStrategy strategy)
        {
            // Raises StrategyStarted, not StrategyStatusChanged, for the context's OnStarted
            // callback.
            StrategyStarted?.Invoke(strategy);
        }

        /// <summary>
        /// 获取策略
        /// </summary>
        public List<DiyArbiStrategy> GetStrategyList(BrokerAccount account)
        {
            // Returns a new list, so changes made by the caller do not affect the stored list. It
            // holds only live strategies and is empty for a null or unknown account.
            List<DiyArbiStrategy> list = new();
            if (account != null && _dicStrategy.TryGetValue(account, out var strategyList))
            {
                list.AddRange(strategyList);
            }
            return list;
        }

        /// <summary>
        /// 获取策略
        /// </summary>
        public DiyArbiStrategy GetStrategy(BrokerAccount account, string strategyID)
        {
            DiyArbiStrategy stg = null;

            // account must be non-null, because ConcurrentDictionary.TryGetValue throws
            // ArgumentNullException on a null key. The live list is searched first and history
            // second; the result is null if neither has the ID.
            if (_dicStrategy.TryGetValue(account, out var strategyList))
            {
                stg = strategyList.Find(r => r.ID == strategyID);
            }

            if (stg == null && _dicHistoryStrategy.TryGetValue(account, out var hsoryList))
            {
                stg = hsoryList.Find(r => r.ID == strategyID);
            }

            return stg;
        }

        /// <summary>
        /// 删除策略
        /// </summary>
        public void DeleteAllStrategy(BrokerAccount account)
        {
            if (account == null)
            {
                return;
            }

            if (_dicStrategy.TryGetValue(account, out var strategyList))
            {              
                // Copies the list first because DeleteStrategy removes from this same list, and
                // removing from a List while foreach enumerates it throws
                // InvalidOperationException.
                var copyStrateList = new List<DiyArbiStrategy>();
                foreach (var stg in strategyList)
                {
                    copyStrateList.Add(stg);
                }
                foreach (var stg in copyStrateList)
                {
                    // Each delete raises StrategyListUpdated once, so deleting n strategies raises
                    // n events.
                    DeleteStrategy(account, stg.ID);
                }
            }
        }

        /// <summary>
        /// 删除策略
        /// </summary>
        public void DeleteStrategy(BrokerAccount account, string strategyID)
        {
            if (account == null || string.IsNullOrEmpty(strategyID))
            {
                return;
            }

            if (_dicStrategy.TryGetValue(account, out var strategyList))
            {
                var stg = strategyList.Find(r => r.ID == strategyID);
                if (stg != null)
                {
                    // Removes the strategy from memory and from the database only; its Status and
                    // Context are left unchanged.
                    strategyList.Remove(stg);
                    // Handlers receive the live list itself, not a copy.
                    StrategyListUpdated?.Invoke(account, strategyList);
                    DiyArbiStrategyDbManager.Instance.Delete(strategyID);
                }
            }
        }

        /// <summary>
        /// 增加或者更新
        /// </summary>
        /// <param name="strategy"></param>
        private void AddOrUpdate(DiyArbiStrategy strategy)
        {
            if (!_dicStrategy.TryGetValue(strategy.BrokerAccount, out var strategyList))
            {
                strategyList = new List<DiyArbiStrategy>();
                _dicStrategy[strategy.BrokerAccount] = strategyList;
            }

            // Entries are matched by ID within the account's list.
            var diyArbiStrategy = strategyList.Find(r => r.ID == strategy.ID);
            if (diyArbiStrategy != null)
            {
                // For an existing entry only Status is copied. When the same object is passed in,
                // as every call here does after creation, this copy changes nothing and only the
                // event matters.
                diyArbiStrategy.Status = strategy.Status;
                StrategyStatusChanged?.Invoke(strategy);
            }
            else
            {                
                strategyList.Add(strategy);           
                StrategyListUpdated?.Invoke(strategy.BrokerAccount, strategyList);
                // Insert works as an upsert, so a row left over with the same ID is overwritten
                // rather than duplicated.
                DiyArbiStrategyDbManager.Instance.Insert(strategy);
            }
        }

        #endregion

        #region helper

        private static int _id = 0;
        private static object _lockObject = new object();
        /// <summary>
        /// 获取唯一ID
        /// </summary>
        /// <returns></returns>
        private static string GetUniqueID()
        {
            // Example: with the counter at 6, the ID is the 14-digit server-time stamp followed by
            // "7". The counter is static and never reset, so IDs made within the same second still
            // differ.
            return DateTimeService.ServerTime.ToString("yyyyMMddHHmmss") + Interlocked.Increment(ref _id).ToString();
        }

        /// <summary>
        /// 发布合约变化时直接把策略结束
        /// </summary>
        /// <param name="list"></param>
        private void DiyArbitrageContractManager_DiyArbitrageListChanged(List<Privotec.Core.Security> list)
        {
            // A null list ends every live strategy. Otherwise only strategies whose contract code
            // is missing from the new list end; for example, with codes {A, B}, a strategy on C is
            // ended. Ending updates status in place without adding, so enumerating pair.Value is
            // not disturbed.
            var diyCodeList = list?.Select(r => r.Code.ToString()).ToList();
            foreach (var pair in _dicStrategy)
            {
                var account = pair.Key;
                foreach (var strategy in pair.Value)
                {
                    if (diyCodeList == null || !diyCodeList.Contains(strategy.Contract.Code))
                    {
                        this.SetStrategyStatus(account, strategy.ID, SmartTradeBtnType.End);
                    }
                }
            }
        }

        private bool DiyArbitrageContractManager_IsStrategyRunning(Privotec.Core.Security security)
        {
            bool isRunning = false;
            foreach (var pair in _dicStrategy)
            {
                // Becomes true as soon as any live strategy on this security's code is not End, so
                // a paused strategy counts as running. History is not searched.
                isRunning = pair.Value.Exists(r => r.Contract.Code == security.Code.ToString() && r.Status != SmartTradeStrategyStatusType.End);
                if (isRunning)
                {
                    break;
                }
            }
            return isRunning;
        }

        /// <summary>
        /// 获取配置深拷贝
        /// </summary>
        private DiyArbitrageSettingConfig GetConfigCopy()
        {
            // Serializing and then deserializing produces an independent deep copy of the shared
            // config.
            return ConfigAccessor.Get<DiyArbitrageSettingConfig>().SerializeObjectByModel().DeserializeObjectByString<DiyArbitrageSettingConfig>();
        }
        #endregion
    }
}

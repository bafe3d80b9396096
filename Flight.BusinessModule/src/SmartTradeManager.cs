/*
 * Keeps one shared registry of smart trade strategies keyed by ID. It validates settings and
 * builds new strategies through SmartTradeFactory, then drives the running ones from a 500 ms
 * timer. A strategy enters the registry through AddOrUpdateSmartTrades, which starts the timer on
 * first use and subscribes to trader connection changes. Each tick runs every running, executable
 * strategy, and about once a second sends a SmartTradeConfig snapshot of each one to
 * UpdateSmartTrade subscribers. Start, pause and end requests check the current status before
 * calling the strategy. Each change notification also saves the accounts with running strategies
 * into the trade settings, which GetLastStrategyStatus reads once and then clears.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Threading.Tasks;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.UI.StandardWindows;
using Privotec.Util;
using Application = System.Windows.Application;
using Window = System.Windows.Window;
using Privotec.UI.Controls;

namespace Flight.BusinessModule
{
    /// <summary>
    /// Single shared instance: the constructor is private, so callers obtain it through
    /// GetInstance.
    /// </summary>
    public class SmartTradeManager
    {
       
        /// <summary>
        /// Guards only the creation step in GetInstance.
        /// </summary>
        private static readonly object lockhelper = new object();

        #region 全局设置变量
        public ISmartTradeControl TradeConfig { get; set; }
        #endregion

        #region 字段
        /// <summary>
        /// Created lazily by GetInstance and kept for the life of the process.
        /// </summary>
        private static SmartTradeManager _smartTradeManager;
        /// <summary>
        /// Registry of strategies keyed by ID. It is a concurrent dictionary because the timer's
        /// thread-pool callbacks, the Parallel.ForEach loops and the calls from the UI read and
        /// write it at the same time.
        /// </summary>
        private ConcurrentDictionary<int, ISmartTrade> _smartTradeStrategys = new ConcurrentDictionary<int, ISmartTrade>();
        /// <summary>
        /// Strategies whose Progress has reached 1. The throttled UI loop adds a finished strategy
        /// on its first pass and skips it on later passes, so subscribers get one final update for
        /// it instead of one every second.
        /// </summary>
        private ConcurrentBag<ISmartTrade> _smartTradeCompleteStrategys = new ConcurrentBag<ISmartTrade>();
        /// <summary>
        /// Time of the last push to the UI. Timer_Elapsed compares against it so snapshots go out
        /// at most about once per second, not on every 500 ms tick.
        /// </summary>
        DateTime dateTime = DateTime.Now;
        /// <summary>
        ///  //智能交易Id，用于记录智能交易的Id编号
        /// </summary>
        public int SmartTradeID;

        /// <summary>
        /// Stays null until the first strategy is added; AddOrUpdateSmartTrades uses that null to
        /// decide whether to create it.
        /// </summary>
        private System.Timers.Timer _timer;

        /// <summary>
        /// //智能交易状态显示
        /// </summary>
        public ISmartTradeOpen SmartTradeStatus = null;

        /// <summary>
        /// //智能交易状态显示(鼠标下单)
        /// </summary>
        public ISmartTradeOpen MouseOrderSmartTradeStatus = null;
        #endregion


        #region 属性
        /// <summary>
        /// True when either status display reports open. &amp;&amp; binds tighter than ||, so each
        /// null check protects only its own IsOpen read.
        /// </summary>
        public bool IsOpenSmartTrade
        {
            get
            {
                if (SmartTradeStatus != null && SmartTradeStatus.IsOpen || MouseOrderSmartTradeStatus != null && MouseOrderSmartTradeStatus.IsOpen)
                {
                    return true;
                }

                return false;
            }
        }

        public bool Ispay { get; set; }
        #endregion

        #region 事件
        /// <summary>
        /// Static event fed with a fresh snapshot from GetSmartTradeConfig. It is raised by
        /// SetSmartTradeChangeEvent and by the throttled loop in Timer_Elapsed; the second runs on
        /// a thread-pool thread, so handlers that touch WPF controls must marshal to the UI thread.
        /// </summary>
        public static event Action<SmartTradeConfig> UpdateSmartTrade;
        #endregion
        /// <summary>
        /// 构造函数
        /// </summary>
        private SmartTradeManager()
        {
            
        }

        #region 创建Timer
        private void CreateSmartTradeTimer()
        {
            // The null check makes sure the timer is created and the TraderChanged handler is
            // subscribed just once, however many strategies are added.
            if (_timer == null)
            {
                // Elapsed fires on thread-pool threads every 500 ms. With AutoReset true it keeps
                // firing, and a tick can start before the previous one has finished.
                _timer = new System.Timers.Timer(500);
                _timer.Elapsed += Timer_Elapsed;
                _timer.Enabled = true;
                _timer.AutoReset = true;

                //掉线判断
                AppService.GetService<ITradeCallerManagerService>().TraderChanged += TradeCallerManager_TraderChanged;
            }
        }

        /// <summary>
        /// Reacts only to disconnects. Every running or paused strategy on the affected account is
        /// ended; a null account means all accounts. A single error tip is shown afterwards, and
        /// only if at least one strategy was ended.
        /// </summary>
        private void TradeCallerManager_TraderChanged(BrokerAccount brokerAccount, bool isConnect)
        {
            // 连接失败，停止所有策略
            bool isShow = false;
            if (!isConnect)
            {
                foreach (var item in _smartTradeStrategys)
                {
                    // Strategies that are already ended are left alone, so ending them again
                    // cannot trigger the tip.
                    if (item.Value?.Status == SmartTradeStrategyStatusType.IsRunning || item.Value?.Status == SmartTradeStrategyStatusType.Pause)
                    {
                        if (brokerAccount == null || item.Value?.BrokerAccount == brokerAccount)
                        {
                            isShow = true;
                            item.Value.End();
                        }
                    }
                }
            }

            if (isShow)
            {
                MessageTip.SetError("SmartTrade Exception", "Connect Failed", brokerAccount);
            }
        }
        #endregion

        #region 从Config获取上一次智能交易状态
        /// <summary>
        /// Returns the comma-separated account IDs that SetSmartTradeChangeEvent saved, for example
        /// "A1,B2", and clears the setting. A second call therefore returns an empty string until
        /// the running set is saved again.
        /// </summary>
        public static string GetLastStrategyStatus()
        {
            string lastStrategyStatus = AppService.ConfigAccessor.GetProperty<TradeSettings, string>(s => s.Common.SmartTradeRunningState);
            if (!string.IsNullOrEmpty(lastStrategyStatus))
            {
                // 读完清除
                AppService.ConfigAccessor.SetProperty<TradeSettings, string>(s => s.Common.SmartTradeRunningState, string.Empty);
            }
            return lastStrategyStatus;
        }
        #endregion

        #region 是否有正在运行的智能策略
        /// <summary>
        /// Only IsRunning counts here; paused strategies do not. A null account matches a running
        /// strategy on any account.
        /// </summary>
        public bool IsHaveRunningSmartTradeStrategy(BrokerAccount brokerAccount = null)
        {
            if (_smartTradeStrategys == null)
            {
                return false;
            }

            foreach (var item in _smartTradeStrategys)
            {
                if (item.Value?.Status == SmartTradeStrategyStatusType.IsRunning)
                {
                    if (brokerAccount == null || item.Value?.BrokerAccount == brokerAccount)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion

        #region 终止所有正在运行的算法策略
        /// <summary>
        /// A null account returns without doing anything, unlike the disconnect handler, where null
        /// means every account. Matching strategies are ended through SetSmartTradeStatus, up to
        /// three at a time. Each failure is logged on its own, so one exception does not stop the
        /// others.
        /// </summary>
        public void StopRunningSmartTradeStrategy(BrokerAccount brokerAccount)
        {
            if (brokerAccount == null)
            {
                return;
            }

            ParallelOptions options = new ParallelOptions
            {
                MaxDegreeOfParallelism = 3
            };
            Parallel.ForEach(_smartTradeStrategys, options, strategy =>
            {
                try
                {
                    if (strategy.Value?.BrokerAccount == brokerAccount)
                    {
                        this.SetSmartTradeStatus(strategy.Value.ID, SmartTradeBtnType.End);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Trade.LogError("SmartTrade Stop All Exception:" + ex.Message);
                }
            });
        }
        #endregion

        #region 创建智能交易策略
        

        /// <summary>
        /// Checks run in this order: licence (normal trades are exempt), user agreement, the
        /// exchange/order-command combination, then volume rules for the chosen type. A failed rule
        /// returns null with errorMessage set. Declining the agreement, an exception, or a type
        /// with no case such as NormalTrade returns null with errorMessage left empty.
        /// </summary>
        public ISmartTrade CreateSmartTrade(SmartTradeType smartTradeType, BaseSmartTradeConfig tradeConfig, out string errorMessage)
        {
            errorMessage = string.Empty;

            //授权限制, 普通交易无所谓, 智能交易都要开启授权
            if (!ActivityManager.IsSupportSmartTrade && smartTradeType != SmartTradeType.NormalTrade)
            {
                errorMessage = "该算法尚未解锁";
                return null;
            }

            //判断协议是否通过
            if (AppService.ConfigAccessor.GetProperty<TradeSettings, int>(s => s.Common.SmartTradeAgreement) != 1)
            {
                // Shown modally over the main window. Accepting stores 1 in the settings, so the
                // dialog does not appear again; cancelling aborts creation with no message.
                SmartTradeAgreementWindow window = new SmartTradeAgreementWindow(true, Application.Current.MainWindow);

                if (window.ShowDialog() == true)
                {
                    AppService.ConfigAccessor.SetProperty<TradeSettings, int>(s => s.Common.SmartTradeAgreement, 1);
                }
                else
                {
                    return null;
                }
            }

            //判断交易所支持类型
            if (tradeConfig.Exchange == Exchange_F.CZCE && tradeConfig.OrderCommand == OrderCommand.FOK)
            {
                errorMessage = "郑商所不支持FOK,请修改设置参数";
                return null;
            }

            ISmartTrade smartTrade = null;

            try
            {
                if (tradeConfig != null)
                {
                    switch (smartTradeType)
                    {
                        case SmartTradeType.TimeSlicing:
                            // The "as" cast yields null when the config has another runtime type.
                            // The property read then throws, the catch below logs it, and the
                            // method returns null with an empty message.
                            TimeSlicingConfig timeSlicing = tradeConfig as TimeSlicingConfig;
                            if (timeSlicing.TotalVolume < timeSlicing.Hands)
                            {
                                errorMessage = "委托手数小于拆单手数下限";
                                return null;
                            }
                            smartTrade = SmartTradeFactory.GetSmartTradeStrategy<TimeSlicingConfig>(smartTradeType, timeSlicing);
                            break;
                        case SmartTradeType.ClassicIceberg:
                            ClassicIcebergConfig classicIceberg = tradeConfig as ClassicIcebergConfig;
                            if (classicIceberg.TotalVolume < classicIceberg.Hands)
                            {
                                errorMessage = "委托手数小于子单手数";
                                return null;
                            }
                            smartTrade = SmartTradeFactory.GetSmartTradeStrategy<ClassicIcebergConfig>(smartTradeType, classicIceberg);
                            break;
                        case SmartTradeType.RandomIceberg:
                            RandomIcebergConfig randomIceberg = tradeConfig as RandomIcebergConfig;
                            if (randomIceberg.TotalVolume < randomIceberg.HandsDownLimit)
                            {
                                errorMessage = "委托手数小于拆单手数下限";
                                return null;
                            }
                            smartTrade = SmartTradeFactory.GetSmartTradeStrategy<RandomIcebergConfig>(smartTradeType, randomIceberg);
                            break;
                        case SmartTradeType.EffcientIceberg:
                            smartTrade = SmartTradeFactory.GetSmartTradeStrategy<EffcientIcebergConfig>(smartTradeType, tradeConfig as EffcientIcebergConfig);
                            break;
                        case SmartTradeType.GhostOrderSplitting:
                            smartTrade = SmartTradeFactory.GetSmartTradeStrategy<GhostOrderSplittingConfig>(smartTradeType, tradeConfig as GhostOrderSplittingConfig);
                            break;
                        case SmartTradeType.TWAP:
                            TWAPConfig twapConfig = tradeConfig as TWAPConfig;
                            // Integer division plus one gives the fewest slices. For example,
                            // Duration 60 and TimeInterval 10 give 7. With HandsUpLimit 5,
                            // TotalVolume must then lie between 7 and 35: 40 fails the upper-limit
                            // rule and 5 fails the total rule. A TimeInterval of 0 throws, and the
                            // catch logs it.
                            int minSplitNum = twapConfig.Duration / twapConfig.TimeInterval + 1;   //最小拆单数
                            if (twapConfig.TotalVolume > minSplitNum * twapConfig.HandsUpLimit)
                            {
                                errorMessage = "子单手数上限数值过小";
                                return null;//最大拆单数大于最少拆单数
                            }
                            if (twapConfig.TotalVolume < minSplitNum)
                            {
                                errorMessage = "委托手数总数太小";
                                return null;
                            }
                            smartTrade = SmartTradeFactory.GetSmartTradeStrategy<TWAPConfig>(smartTradeType, twapConfig);
                            break;
                        case SmartTradeType.VWAP:
                            VWAPConfig vwapConfig = tradeConfig as VWAPConfig;
                            if (vwapConfig.TotalVolume < vwapConfig.Hands)
                            {
                                errorMessage = "委托手数小于子单手数";
                                return null;
                            }
                            smartTrade = SmartTradeFactory.GetSmartTradeStrategy<VWAPConfig>(smartTradeType, vwapConfig);

                            break;
                    }

                    //创建智能策略
                    LogHelper.Trade.LogInfo($" {tradeConfig.BrokerAccount.AccountID} Create SmartTrade: {EnumExtension.GetDescription(smartTradeType)} ");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(EnumExtension.GetDescription(smartTradeType) + " Create Exception:" + ex.Message);
            }
           
            return smartTrade;
        }

        /// <summary>
        /// Offers to continue as a normal order; returns true only when the user picks the continue
        /// button. Without errMessage, a default "parameters missing" text is used.
        /// </summary>
        public bool ShowConfigErrorWindow(SmartTradeType smartTradeType, string errMessage = null)
        {
            return DialogWindowShow.Show(string.IsNullOrEmpty(errMessage) ? "智能交易参数缺失，是否继续下单并转化为普通下单" : $"{errMessage}，是否继续下单并转化为普通下单", $"{smartTradeType.GetEnumDescription()}算法参数不合理", "继续下单", "取消") == StandardDialogResult.Ok;
        }
        #endregion

        /// <summary>
        /// 获取智能交易
        /// </summary>
        /// <returns></returns>
        public static SmartTradeManager GetInstance()
        {
            // Double-checked locking. The outer check skips the lock once the instance exists; the
            // inner check stops two threads that both passed the outer check from each creating an
            // instance.
            if (_smartTradeManager == null)
            {
                lock (lockhelper)
                {
                    if (_smartTradeManager == null)
                    {
                        _smartTradeManager = new SmartTradeManager();
                    }
                }
            }
            return _smartTradeManager;
        }

        /// <summary>
        /// 从缓存获取智能交易品种列表
        /// </summary>
        /// <returns></returns>
        public List<string> GetSymbolList(BrokerAccount account)
        {
            ConcurrentDictionary<int, ISmartTrade> config = _smartTradeStrategys;
            // Each matching strategy contributes its symbol and Distinct merges repeats. For
            // example, two strategies on one symbol plus one on another give a two-item list.
            return config?.AsEnumerable().Where(k => this._smartTradeStrategys[k.Key].BrokerAccount == account).Select(o => this._smartTradeStrategys[o.Key].BaseSmartTradeConfig.Symbol).Distinct().ToList() ?? null;
        }


        /// <summary>
        /// A null account gives null rather than an empty list. Otherwise the result is one
        /// snapshot per strategy whose config holds that account, in dictionary key order.
        /// </summary>
        public List<SmartTradeConfig> GetTradeStrategys(BrokerAccount brokerAccount)
        {
            if (brokerAccount == null)
            {
                return null;
            }

            List<SmartTradeConfig> configs = new List<SmartTradeConfig>();

            foreach (var id in _smartTradeStrategys.Keys)
            {
                if (_smartTradeStrategys[id].BaseSmartTradeConfig.BrokerAccount == brokerAccount)
                {
                    configs.Add(GetSmartTradeConfig(_smartTradeStrategys[id]));
                }
            }
            return configs;
        }

        /// <summary>
        /// Builds a detached snapshot for display. Progress is treated as a fraction, so 0.25
        /// becomes "25%" and 1 becomes "100%".
        /// </summary>
        private SmartTradeConfig GetSmartTradeConfig(ISmartTrade smartTrade)
        {
            SmartTradeConfig smartTradeConfig = new SmartTradeConfig();

            smartTradeConfig.BrokerAccount = smartTrade.BrokerAccount;
            smartTradeConfig.SmartTradeStrategyStatusType = smartTrade.Status;
            smartTradeConfig.ID = smartTrade.ID;
            smartTradeConfig.Progress = (smartTrade.Progress * 100).ToString() + "%";
            smartTradeConfig.SmartTradeType = smartTrade.SmartTradeType;
            smartTradeConfig.Symbol = smartTrade.BaseSmartTradeConfig.Symbol;
            smartTradeConfig.CreateTime = smartTrade.CreateTime;
            smartTradeConfig.BeginTime = smartTrade.BeginTime;
            smartTradeConfig.EndTime = smartTrade.EndTime;
            smartTradeConfig.SmartTradeType = smartTrade.SmartTradeType;
            smartTradeConfig.Param = smartTrade.GetConfigString();
            smartTradeConfig.OrderCommand = smartTrade.BaseSmartTradeConfig.OrderCommand;
            smartTradeConfig.HedgeFlag = smartTrade.HedgeFlag;
            return smartTradeConfig;
        }
        #region 操作栏确认对话
        /// <param name="code">商品代码</param>
        /// <param name="offset">OpenOrClose</param>
        public static bool ConfirmOrderAction(ProductClass productClass, SmartTradeType smartTradeType, OrderSide orderSide, string code, Offset offset, int volume, string actionName = null, Window ownerWindow = null)
        {
            if (string.IsNullOrEmpty(actionName))
            {
                if (offset == Offset.Open)
                {
                    actionName = orderSide == OrderSide.Buy ? "买多" : "卖空";
                }
                else
                {
                    actionName = orderSide == OrderSide.Buy ? "平空" : "平多";
                }
            }
            string oriente = offset == Offset.Open ? "开仓" : "平仓";
            string actName = $"{volume}手";
            List<string> contents = new List<string>() { code.ToString(), actionName, oriente, actName, $"{smartTradeType.GetEnumDescription()}算法" };

            bool result;
            // The method returns the opposite of what QuestionAction returns.
            if (DialogWindowShow.QuestionAction(productClass, actionName, contents, ownerWindow: ownerWindow != null ? ownerWindow : Application.Current.MainWindow))
            {
                result = false;
            }
            else
            {
                result = true;
            }
            return result;
        }
        #endregion
        /// <summary>
        /// 主动触发SmartTradeManager UpdateSmartTrade事件
        /// </summary>
        /// <param name="smartTrade"></param>
        public void SetSmartTradeChangeEvent(ISmartTrade smartTrade)
        {
            // Subscribers are notified first. The account list of running strategies is then
            // rebuilt, joined with commas and trimmed; an empty setting is written when nothing is
            // running. GetLastStrategyStatus reads that setting.
            UpdateSmartTrade?.Invoke(GetSmartTradeConfig(smartTrade));
            //持久化正在运行的智能策略账户
            string accountID = "";
            foreach (var item in _smartTradeStrategys)
            {
                // The Contains check on the joined string keeps an account from being listed twice
                // when it has several running strategies.
                if (item.Value?.Status == SmartTradeStrategyStatusType.IsRunning && !accountID.Contains(item.Value.BrokerAccount.AccountID))
                {
                    accountID += item.Value.BrokerAccount.AccountID + ",";
                }
            }

            if (string.IsNullOrEmpty(accountID))
            {
                AppService.ConfigAccessor.SetProperty<TradeSettings, string>(s => s.Common.SmartTradeRunningState, string.Empty);
            }
            else
            {
                AppService.ConfigAccessor.SetProperty<TradeSettings, string>(s => s.Common.SmartTradeRunningState, accountID.Trim(','));
            }
        }

        /// <summary>
        /// 更改智能交易状态
        /// </summary>
        /// <param name="id"></param>
        /// <param name="smartTradeBtnType"></param>
        public void SetSmartTradeStatus(int id, SmartTradeBtnType smartTradeBtnType)
        {
            // Unknown IDs are ignored. Start acts only on a paused strategy, Pause only on a
            // running one, and End on any strategy not already ended. The *All button types do
            // nothing here.
            if (_smartTradeStrategys.Keys.Contains(id))
            {
                var smartTrade = _smartTradeStrategys[id];
                switch (smartTradeBtnType)
                {
                    case SmartTradeBtnType.Start:
                        if (smartTrade.Status == SmartTradeStrategyStatusType.Pause)
                        {
                            smartTrade.Start();
                        }
                        break;
                    case SmartTradeBtnType.Pause:
                        if (smartTrade.Status == SmartTradeStrategyStatusType.IsRunning)
                        {
                            smartTrade.Stop();
                        }
                        break;
                    case SmartTradeBtnType.End:
                        if (smartTrade.Status != SmartTradeStrategyStatusType.End)
                        {
                            smartTrade.End();
                        }
                        break;
                }

            }
        }


        /// <summary>
        /// Applies the same status guards as SetSmartTradeStatus to each listed ID, up to three at
        /// a time. An ID missing from the registry makes the indexer throw; that is caught and
        /// logged for that ID alone. Single-item button types do nothing.
        /// </summary>
        public void SetAllSmartTradeStatus(List<int> ids, SmartTradeBtnType smartTradeBtnType)
        {
            switch (smartTradeBtnType)
            {
                case SmartTradeBtnType.StartAll:
                    ParallelOptions optionsStart = new ParallelOptions
                    {
                        MaxDegreeOfParallelism = 3
                    };
                    Parallel.ForEach(ids, optionsStart, id =>
                    {
                        try
                        {
                            var smartTrade = _smartTradeStrategys[id];
                            if (smartTrade != null && smartTrade.Status == SmartTradeStrategyStatusType.Pause)
                            {
                                smartTrade.Start();
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Trade.LogError("SmartTradeStrategy StartAll Exception:" + ex.Message);
                        }
                    });

                    break;
                case SmartTradeBtnType.StopAll:
                    ParallelOptions optionsStop = new ParallelOptions
                    {
                        MaxDegreeOfParallelism = 3
                    };
                    Parallel.ForEach(ids, optionsStop, id =>
                    {
                        try
                        {
                            var smartTrade = _smartTradeStrategys[id];
                            if (smartTrade != null && smartTrade.Status == SmartTradeStrategyStatusType.IsRunning)
                            {
                                smartTrade.Stop();
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Trade.LogError("SmartTradeStrategy StopAll Exception:" + ex.Message);
                        }
                    });
                    break;

                case SmartTradeBtnType.EndAll:
                    ParallelOptions optionsEnd = new ParallelOptions
                    {
                        MaxDegreeOfParallelism = 3
                    };
                    Parallel.ForEach(ids, optionsEnd, id =>
                    {
                        try
                        {
                            var smartTrade = _smartTradeStrategys[id];
                            if (smartTrade != null && smartTrade.Status != SmartTradeStrategyStatusType.End)
                            {
                                smartTrade.End();
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Trade.LogError("SmartTradeStrategy EndAll Exception:" + ex.Message);
                        }
                    });

                    break;

            }
        }
        #region Timer执行智能单
        /// <summary>
        /// The first call creates the timer, so nothing is scheduled until a strategy exists. An
        /// existing ID is replaced and a new ID is added; the change is then announced and the
        /// running-account setting is refreshed.
        /// </summary>
        public void AddOrUpdateSmartTrades(ISmartTrade smartTrade)
        {
            if (_timer == null)
            {
                this.CreateSmartTradeTimer();
            }

            if (_smartTradeStrategys.Keys.Contains(smartTrade.ID))
            {
                _smartTradeStrategys[smartTrade.ID] = smartTrade;
            }
            else
            {
                _smartTradeStrategys.TryAdd(smartTrade.ID, smartTrade);
            }

            this.SetSmartTradeChangeEvent(smartTrade);
        }

        /// <summary>
        /// An empty registry ends the tick at once. Otherwise running strategies whose IsCanExecute
        /// is true are executed, up to three in parallel, and the snapshot push is throttled.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (_smartTradeStrategys.Count == 0)
            {
                return;
            }

            ParallelOptions options = new ParallelOptions
            {
                MaxDegreeOfParallelism = 3
            };

            try
            {
                // The lambda is async, so ForEach moves on once each call reaches its await and
                // does not wait for Excute to complete. Exceptions thrown by Excute land in the
                // inner catch, not in the AggregateException handler.
                Parallel.ForEach(_smartTradeStrategys.Keys, options, async key =>
               {
                   try
                   {
                       var smartTrade = _smartTradeStrategys[key];
                       if (smartTrade.Status == SmartTradeStrategyStatusType.IsRunning)
                       {
                           if (smartTrade.IsCanExecute)
                           {
                               await smartTrade.Excute();
                           }
                       }
                   }
                   catch (Exception ex)
                   {
                       LogHelper.Trade.LogError("SmartTradeStrategy Exception:" + ex.Message);
                   }
               });

            }
            catch (AggregateException ex)
            {
                LogHelper.Trade.LogError("SmartTrade Run Parallel AggregateException:" + ex.Message);
            }


            // UI显示优化
            if (DateTime.Now - dateTime > new TimeSpan(0, 0, 1))
            {
                // The timestamp is reset before the background push starts, so later ticks inside
                // the next second skip it. For example, after a push at t=0.2 s, ticks at 0.7 s
                // and 1.2 s skip (1.0 s is not more than one second), and the tick at 1.7 s
                // pushes.
                dateTime = DateTime.Now;
                Task.Run(() =>
                {
                    foreach (var id in _smartTradeStrategys.Keys)
                    {
                        var smartTrade = _smartTradeStrategys[id];

                        // A finished strategy is recorded on its first pass and falls through to
                        // one last update; on later passes it is skipped.
                        if (smartTrade.Progress == 1)
                        {
                            if (_smartTradeCompleteStrategys.Contains(smartTrade))
                            {
                                continue;
                            }

                            _smartTradeCompleteStrategys.Add(smartTrade);
                        }

                        // 非交易时间或临近收盘时不更新智能交易状态
                        _ = VarietyManager.VarietyInfos.TryGetValue(smartTrade.BaseSmartTradeConfig.Symbol, out VarietyInfo varietyInfo);
                        // No update is sent while the exchange is outside trading time or when
                        // IsClosedTime reports true for this variety with the argument 10. The
                        // lookup result is passed on even if the symbol was not found.
                        if (TradeTimeServer.IsNoTrading(smartTrade.BaseSmartTradeConfig.Exchange, DateTimeService.ServerTime) || TradeTimeServer.IsClosedTime(varietyInfo,10))
                        {
                            continue;
                        }

                        // Raised on a thread-pool thread with a fresh snapshot per strategy.
                        UpdateSmartTrade?.Invoke(GetSmartTradeConfig(smartTrade));
                    }
                });
            }

        }
        #endregion
    }
}

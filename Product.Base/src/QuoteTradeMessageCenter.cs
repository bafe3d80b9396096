/*
 * Routes trading-side messages and function-key shortcuts into the quote application's windows and
 * services. A lazily created singleton subscribes in Init to the order-helper message event and
 * the flight state event. InitLocalDllCallback adds a second source that feeds integer message
 * codes from ApiController into the same handler. Every message is queued on the WPF dispatcher.
 * Company notices become notifications, and HandleFlightMsg hands every other type to the
 * order-helper, console-event or trade-entry services. State changes and network messages go to
 * ReConnect, which tracks the trade connection and shows the network window.
 */
using Flight.API;
using Flight.Base;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.Util;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;

using System.Linq;
using System.Windows.Controls;

namespace Product.Base
{
    public class QuoteTradeMessageCenter : IDisposable
    {
        /// <summary>
        /// Guards only the first creation of _instance; once the instance exists the lock is never
        /// taken again.
        /// </summary>
        private static object lockObj = new object();
        private bool disposedValue;
        private static QuoteTradeMessageCenter _instance = null;

        #region 业务
        public static QuoteTradeMessageCenter Instance
        {
            get
            {
                // Double-checked locking: the unlocked test skips the lock on every later call.
                // The second test inside the lock stops two threads that both saw null from each
                // creating an instance.
                if (_instance == null)
                {
                    lock (lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new QuoteTradeMessageCenter();
                        }
                    }
                }
                return _instance;
            }
        }

        #endregion
        #region 业务构造函数


        /// <summary>
        /// Private, so Instance is the only way to obtain an object. The constructor wires nothing
        /// up, so Init must be called before any trade message or state change can reach this
        /// class.
        /// </summary>
        private QuoteTradeMessageCenter()
        {
        }

        #endregion

        public void Init()
        {
            // Both subscriptions use +=, so each call to Init adds another handler; calling it
            // twice would route every message and state change twice.
            AppService.GetService<IFutureOrderHelperService>().ReciveFlightMsgAction += OnReceiveFlightMsg;
            AppService.GetService<IFlightCacheService>().FlightStateChanged += ConsoleEvent_FlightStateChanged;
        }

        public void InitLocalDllCallback()
        {
            ApiController.Instance.Initcommunication();
            // Communication is started before the handler is attached. The handler is set by plain
            // assignment, so it replaces whatever ReceiveDllMsgAction held before instead of
            // adding to it.
            ApiController.Instance.ReceiveDllMsgAction = OnReceiveDllMsg;
        }
        /// <summary>
        /// 快捷键的处理
        /// </summary>
        /// <param name="cutType"></param>
        public void HandleFuturesTradeShortCutFromQuote(HotkeyEnum cutType)
        {
            // Each branch opens one trade-entry window and then reports the click through
            // CbasControl with an action id, a module name and a label path. F10 and F12 open
            // their windows without reporting, and any other key, F11 included, does nothing.
            if (cutType == HotkeyEnum.F1)//快速打开期货下单界面
            {
                AppService.GetService<ITradeEntryService>().ShowFuturewMainWindow(Flight.Base.StartType.WithPositionOrder, null);
                CbasControl.SendActionAnywhere(25097, "Product.FutureTrade",
                        CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.None, null,
                        new string[] { "期货交易主界面", "菜单", "行情标题栏" });
            }
            else if (cutType == HotkeyEnum.F2)//快速打开期权下单界面
            {
                AppService.GetService<ITradeEntryService>().OpenStockOptionFuncMenu(Flight.Base.StartType.StockOptionTradeNot, WindowType.StockOrder);
                CbasControl.SendActionAnywhere(25097, "Product.StockOptionTrade",
                        CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.None, null,
                        new string[] { "股票期权交易", "下单板", "菜单", "行情标题栏" });
            }
            else if (cutType == HotkeyEnum.F3)//快速打开账户密码修改界面
            {
                AppService.GetService<ITradeEntryService>().OpenFutureFuncMenu(StartType.FutureAccountPasswordChg, WindowType.SettleQryAndMfyPwd);
                CbasControl.SendActionAnywhere(25104, "Product.FutureTrade",
                        CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.None, null,
                        new string[] { "下单工具条", "菜单", "行情标题栏" });
            }
            else if (cutType == HotkeyEnum.F4)//快速账户查询
            {
                AppService.GetService<ITradeEntryService>().OpenFutureFuncMenu(StartType.FutureAccountQuery, WindowType.AccountSearch);
                CbasControl.SendActionAnywhere(25105, "Product.FutureTrade",
                        CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.None, null,
                        new string[] { "账户查询与密码修改", "菜单", "行情标题栏" });
            }
            else if (cutType == HotkeyEnum.F5)//快速保证金监控
            {
                AppService.GetService<ITradeEntryService>().OpenFutureFuncMenu(StartType.FutureMarginMonitoring, WindowType.MarginMonitoring);
                CbasControl.SendActionAnywhere(25106, "Product.FutureTrade",
                        CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.None, null,
                        new string[] { "保证金监控中心", "菜单", "行情标题栏" });
            }
            else if (cutType == HotkeyEnum.F6)//快速银期转账
            {
                AppService.GetService<ITradeEntryService>().OpenFutureFuncMenu(StartType.FutureTransfer, WindowType.Transfer);
                CbasControl.SendActionAnywhere(25107, "Product.FutureTrade",
                        CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.None, null,
                        new string[] { "银期转账", "菜单", "行情标题栏" });
            }
            else if (cutType == HotkeyEnum.F7)//快速账户查询
            {
                // F7 to F9 open the stock-option counterparts of the F4 to F6 screens, but they
                // report the same action ids, module name and labels as F4 to F6.
                AppService.GetService<ITradeEntryService>().OpenStockOptionFuncMenu(StartType.StockOptionAccountQuery, WindowType.StockOptionSettleQryAndMfyPwd);
                CbasControl.SendActionAnywhere(25105, "Product.FutureTrade",
                        CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.None, null,
                        new string[] { "账户查询与密码修改", "菜单", "行情标题栏" });
            }
            else if (cutType == HotkeyEnum.F8)//快速保证金监控
            {
                AppService.GetService<ITradeEntryService>().OpenStockOptionFuncMenu(StartType.StockOptionMarginMonitoring, WindowType.StockOptionCFMMC);
                CbasControl.SendActionAnywhere(25106, "Product.FutureTrade",
                        CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.None, null,
                        new string[] { "保证金监控中心", "菜单", "行情标题栏" });
            }
            else if (cutType == HotkeyEnum.F9)//快速银期转账
            {
                AppService.GetService<ITradeEntryService>().OpenStockOptionFuncMenu(StartType.StockOptionTransfer, WindowType.StockOptionTranferAccount);
                CbasControl.SendActionAnywhere(25107, "Product.FutureTrade",
                        CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.None, null,
                        new string[] { "银期转账", "菜单", "行情标题栏" });
            }
            else if (cutType == HotkeyEnum.F10)//快速打开期权套利下单界面
            {
                AppService.GetService<ITradeEntryService>().ShowArbitrageOrderWindow(null);
                return;
            }
            else if (cutType == HotkeyEnum.F12)
            {
                AppService.GetService<ITradeEntryService>().ShowStrategyManagementWindow(TabPage.StrategyManageMe);
            }
        }

        private void OnReceiveFlightMsg(MsgType msgType, string msg)
        {
            // The try covers only queuing the work. An exception thrown later inside
            // HandleCompanyReply or HandleFlightMsg runs on the dispatcher and is not caught or
            // logged here.
            try
            {
                // Company replies take their own path and never reach HandleFlightMsg;
                // HandleFlightMsg has no branch for that type anyway.
                if (msgType.Equals(MsgType.MsgTypeCompanyReply))
                {
                    System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        HandleCompanyReply(msg);
                    });
                }
                else
                {
                    // Neither InvokeAsync nor BeginInvoke waits, so this method returns before the
                    // message is handled. Both queue at normal priority, so messages are handled
                    // in arrival order.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action<MsgType, string>(HandleFlightMsg), msgType, msg);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "QuoteTradeMessageCenter.OnReceiveFlightMsg", $"msgType:{msgType},msg:{msg}");
            }
        }

        private void OnReceiveDllMsg(int msgType, string msg)
        {
            // The integer is cast straight to MsgType. A value that matches no branch passes
            // through HandleFlightMsg without effect.
            OnReceiveFlightMsg((MsgType)msgType, msg);
        }

        private void ConsoleEvent_FlightStateChanged(FlightState flightState)
        {
            // Runs for every state change and before the logout cleanup, so chart trade settings
            // are refreshed even when the state is not NotLogin.
            AppService.ConsoleEvent.InvokeSetChartTradeSettingEnable();
            if (flightState == FlightState.NotLogin)//退出服务器
            {
                ((System.Windows.Window)Privotec.Sdk.LayoutWindowManager.PrimaryWindow)?.Activate();

                AppService.GetService<IFutureOrderHelperService>().RecivePosition("");//清除持仓
                AppService.GetService<IFutureOrderHelperService>().ReciveOpenOrder("");//清除委托
                // The extra true is passed only on this logout path; the stop-loss branch of
                // HandleFlightMsg uses the one-argument form.
                AppService.GetService<IFutureOrderHelperService>().ReciveStopOrder("", true);//清除止损单
                AppService.GetService<IFutureOrderHelperService>().ClearAllConditionLines();//先触发工具条、悬浮窗的退出逻辑，再触发条件单的退出逻辑，防止退出时卡死
                AppService.ConsoleEvent.InvokePositionNotify(flightState.ToString());//控制页面
            }
            // Runs for every state, not only logout. In ReConnect, Login marks the trade
            // connection as up, and any other state resets it to null.
            ReConnect.ChangeTradeState(flightState);
        }

        // 公司信息
        private void HandleCompanyReply(string str)
        {
            // A null or empty string, or JSON that yields null or an empty list, produces no
            // notification at all.
            if (!string.IsNullOrEmpty(str))
            {
                var infos = JsonHelper.DeserializeObjectByString<List<CompanyNotice>>(str);
                if (infos != null && infos.Count > 0)
                {
                    // 获取最大公告编号
                    var maxId = infos.Select(dr => dr.Id).Max();

                    foreach (var item in infos)
                    {
                        // Each notice is stamped with the current server time, not with a time
                        // taken from the reply.
                        NotifyData data = new NotifyData(NoticeType.CompanyNotice, item.Title, item.Content, "", DateTimeService.ServerTime, "none", "","", "", "", false);
                        // 当编号为最大编号时，弹窗
                        bool IsPopu = false;
                        // Every notice is delivered, but only those whose Id equals the largest Id
                        // pop up. If several notices share the largest Id, each of them pops up.
                        if (string.Equals(item.Id, maxId))
                        {
                            IsPopu = true;
                        }
                        // With no subscriber on NotifyIncomeFirst, the notices are dropped without
                        // error.
                        NotificationManager.NotifyIncomeFirst?.Invoke(this, new NotifyIncomeArgs() { data = data, IsPopu = IsPopu });
                    }
                }
            }
        }


        //处理返回下来的消息
        public void HandleFlightMsg(MsgType msgType, string msg)
        {
            // Through OnReceiveFlightMsg this runs on the UI thread. Message types with no branch
            // are ignored.
            if (msgType == MsgType.MsgTypeSetPosition)
            {
                AppService.GetService<IFutureOrderHelperService>().RecivePosition(msg); //刷新持仓
            }
            else if (msgType == MsgType.MsgTypeOpenOrders)
            {
                AppService.GetService<IFutureOrderHelperService>().ReciveOpenOrder(msg); //刷新委托
            }
            else if (msgType == MsgType.CHANGE_ACCOUNT)//账户切换
            {
                AppService.GetService<IConsoleEventService>().InvokeChangeAccout();
            }
            else if (msgType == MsgType.MsgTypeFlightLogout)//退出账户
            {
                Flight.Base.StartType ftid = Flight.Base.StartType.QuoteTradeConditionOrder;
                StartType temp;
                // msg should name a StartType; if parsing fails, the logout falls back to
                // QuoteTradeConditionOrder. Enum.TryParse also accepts numeric text, so a number
                // that is not a defined StartType is passed on as is.
                if (Enum.TryParse(msg, out temp))
                {
                    ftid = temp;
                }
                AppService.GetService<ITradeEntryService>().ExitAccount(ftid);
            }
            else if (msgType == MsgType.MsgStockOptionFlightLogout)//退出账户
            {
                Flight.Base.StartType ftid = Flight.Base.StartType.QuoteTradeConditionOrder;
                Flight.Base.StartType temp;
                if (Enum.TryParse(msg, out temp))
                {
                    ftid = temp;
                }
                AppService.GetService<ITradeEntryService>().StockOptionExitAccount(ftid);
            }
            else if (msgType == MsgType.MsgConnectNetwork)//链接
            {
                // Network messages pass only the trade flag. Process stores it as the current
                // trade state and shows the window unless the main window is minimized.
                ReConnect.Process(true);
            }
            else if (msgType == MsgType.MsgDisConnectNetwork)//断开链接
            {
                ReConnect.Process(false);
            }
            else if (msgType == MsgType.MsgTypeConditionOrder)//预埋单
            {
                AppService.GetService<IFutureOrderHelperService>().ReciveConditionOrder(msg);
            }
            else if (msgType == MsgType.MsgTypeConditionSetted)//预埋单设置
            {
                AppService.GetService<IFutureOrderHelperService>().ReciveConditionSet(msg);
            }
            else if (msgType == MsgType.MsgTypeConditionEraser)//预埋单清除
            {
                AppService.GetService<IFutureOrderHelperService>().ReciveConditionEraser();
            }
            else if (msgType == MsgType.MsgTypeFutureWarning)
            {
                AppService.GetService<IFutureOrderHelperService>().CancelConditionLineStatus();
            }
            else if (msgType == MsgType.MsgTypeStopLoss)//止损单
            {
                AppService.GetService<IFutureOrderHelperService>().ReciveStopOrder(msg);
            }
            else if (msgType == MsgType.MsgTradeAccountConnectStatus)
            {
                AppService.ConsoleEvent.InvokePositionNotify(msg);
            }
            else if (msgType == MsgType.MsgShortCutTradeEntry)    //快速入口
            {
                HotkeyEnum handleType;
                // A payload that does not parse as a HotkeyEnum name or number is dropped, and no
                // window opens.
                if (!Enum.TryParse<HotkeyEnum>(msg, out handleType))
                {
                    return;
                }
                HandleFuturesTradeShortCutFromQuote(handleType);
            }
        }

        #region IDisposable
        protected virtual void Dispose(bool disposing)
        {
            // Only marks the instance as disposed; later calls do nothing more, and the
            // subscriptions made in Init stay in place.
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}

/*
 * Relays console notifications to in-process subscribers on the WPF UI thread. Each public Invoke
 * method, and PublishEvent, wraps the raise of one event in a closure and hands it to the private
 * Dispatch helper, which queues it on the current Application's dispatcher and returns at once.
 * The event field is read only when the closure runs, so the subscribers present at that moment
 * are the ones that are called. The class keeps no state besides the event delegates, and the
 * dispatcher queue runs raises in the order they were made.
 */
using System.Diagnostics;
using System;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using System.Collections.Generic;
using Flight.Base;
using Privotec.Core;
using Privotec.Util;
using System.Windows;
using Jalsavan.Sdk;
using System.Windows.Threading;
using Privotec.Sdk;

namespace Product.Data
{
    /// <summary>
    /// Every Invoke method returns before any handler has run, so a caller cannot rely on a
    /// handler's side effects being visible when its call returns.
    /// </summary>
    internal class DpConsoleEventServiceHandler : IConsoleEventService
    {


        #region 无参事件
        public event Action ClearBusinessLineStatus;
        /// <summary>
        /// Because the null check sits inside the queued closure, a handler subscribed after this
        /// call but before the dispatcher runs the closure still gets the raise. A handler removed
        /// in that window does not.
        /// </summary>
        public void InvokeClearBusinessLineStatus()
            => Dispatch(() => ClearBusinessLineStatus?.Invoke());

        public event Action FutureConditionEnable;
        public void InvokeFutureConditionEnable()
            => Dispatch(() => FutureConditionEnable?.Invoke());

        public event Action SetStopLossLock;
        public void InvokeSetStopLossLock()
            => Dispatch(() => SetStopLossLock?.Invoke());

        public event Action SetBuyLongConditionLine;
        /// <summary>
        /// The method name drops the Set prefix of the event it raises, so
        /// InvokeBuyLongConditionLine is the way to reach SetBuyLongConditionLine subscribers.
        /// </summary>
        public void InvokeBuyLongConditionLine()
            => Dispatch(() => SetBuyLongConditionLine?.Invoke());

        public event Action SetKLineMode;
        public void InvokeSetKLineMode()
            => Dispatch(() => SetKLineMode?.Invoke());

        public event Action SetChartTradeSettingEnable;
        public void InvokeSetChartTradeSettingEnable()
            => Dispatch(() => SetChartTradeSettingEnable?.Invoke());

        public event Action ShowChartConfigWindowToAxisSetting;
        public void InvokeShowChartConfigWindowToAxisSetting()
            => Dispatch(() => ShowChartConfigWindowToAxisSetting?.Invoke());

        public event Action MainCodeLoaded;
        public void InvokeMainCodeLoaded()
            => Dispatch(() => MainCodeLoaded?.Invoke());

        public event Action NotifyDrawWarnLine;
        public void InvokeNotifyDrawWarnLine()
            => Dispatch(() => NotifyDrawWarnLine?.Invoke());
        #endregion

        #region 简单参数事件
        public event Action<bool> NotifyTradeLine;
        /// <summary>
        /// The bool is a value type, so it is copied into the closure when this method runs, and
        /// later changes at the call site do not affect what handlers receive.
        /// </summary>
        public void InvokeNotifyTradeLine(bool isOpen)
            => Dispatch(() => NotifyTradeLine?.Invoke(isOpen));

        public event Action<string> PositionNotify;
        public void InvokePositionNotify(string arg)
            => Dispatch(() => PositionNotify?.Invoke(arg));

        public event Action<bool> ScalableDockContextMenuOpenStatus;
        public void InvokeScalableDockContextMenuOpenStatus(bool arg)
            => Dispatch(() => ScalableDockContextMenuOpenStatus?.Invoke(arg));

        public event Action SmallWindowAwakeMainWindow;
        public void InvokeSmallWindowAwakeMainWindow()
            => Dispatch(() => SmallWindowAwakeMainWindow?.Invoke());

        public event Action<StartType> ShowFuturesMainWindow;
        public void InvokeShowFuturesMainWindow(StartType startType)
            => Dispatch(() => ShowFuturesMainWindow?.Invoke(startType));

        public event Action<string> LayoutWindowClosed;
        public void InvokeLayoutWindowClosed(string windowID)
            => Dispatch(() => LayoutWindowClosed?.Invoke(windowID));

        public event Action<bool> NotifyIncome;
        public void InvokeNotifyIncome(bool isUnRead)
            => Dispatch(() => NotifyIncome?.Invoke(isUnRead));

        public event Action SettingsApplied;
        /// <summary>
        /// This raises SettingsApplied, not an event named after the method, so subscribers must
        /// attach to SettingsApplied.
        /// </summary>
        public void InvokeApplySettings()
            => Dispatch(() => SettingsApplied?.Invoke());

        public event Action ApplyPeriod;
        public void InvokeApplyPeriod()
            => Dispatch(() => ApplyPeriod?.Invoke());

        public event Action<HotkeyEnum> ChangeHotKeyExplain;
        public void InvokeChangeHotKeyExplain(HotkeyEnum hotkeyEnum)
            => Dispatch(() => ChangeHotKeyExplain?.Invoke(hotkeyEnum));

        public event Action ChangeColorUI;
        public void InvokeChangeColorUI()
            => Dispatch(() => ChangeColorUI?.Invoke());

        public event Action<string, string> ChangeOverLapSecurity;
        /// <summary>
        /// Market and code reach handlers in that order. Both are strings, so swapping them at a
        /// call site is not caught by the compiler.
        /// </summary>
        public void InvokeChangeOverLapSecurity(string market, string code)
            => Dispatch(() => ChangeOverLapSecurity?.Invoke(market, code));

        public event Action ChangeAccout;
        public void InvokeChangeAccout()
        {
            // Logged before dispatch so a missing subscriber is visible even if the queued raise
            // never runs. The log line records the process ids and whether anyone is subscribed.
            LogHelper.Quote.LogInfo($"[ChangeAccountRestart] Dp InvokeChangeAccout dispatch, pid:{Process.GetCurrentProcess().Id}, dataPid:{Privotec.Util.IPC.IPCMessageDispatcher.DataAppPID}, subscriberExists:{ChangeAccout != null}");
            Dispatch(() =>
            {
                // Logged again on the UI thread, so the gap between the two log lines shows how
                // long the raise waited in the dispatcher queue.
                LogHelper.Quote.LogInfo($"[ChangeAccountRestart] Dp ChangeAccout event firing, pid:{Process.GetCurrentProcess().Id}");
                ChangeAccout?.Invoke();
            });
        }

        public event Action<bool, string, string> OpenCommunityTabEvent;
        /// <summary>
        /// The three values are forwarded unchanged in declaration order: the drawline-tab flag,
        /// then market, then code.
        /// </summary>
        public void InvokeOpenCommunityTabEvent(bool isOpenDrawlineTab, string market, string code)
            => Dispatch(() => OpenCommunityTabEvent?.Invoke(isOpenDrawlineTab, market, code));

        public event Action OpenCheckVersionUpdateEvent;
        public void InvokeOpenCheckVersionUpdateEvent()
            => Dispatch(() => OpenCheckVersionUpdateEvent?.Invoke());

        public event Action ActivateIndexL2Event;
        public void InvokeActivateIndexL2Event()
            => Dispatch(() => ActivateIndexL2Event?.Invoke());

        /// <summary>
        /// Handlers receive five arguments in declaration order: whether drawing starts, the price
        /// type, the price, then market and code.
        /// </summary>
        public event Action<bool, OrderPriceType, double, string, string> DrawOrderLineEvent;
        /// <summary>
        /// The optional market and code default to null and are passed to handlers as null.
        /// </summary>
        public void InvokeDrawOrderLineEvent(bool startDrawing, OrderPriceType orderPriceType, double price, string market = null, string code = null)
            => Dispatch(() => DrawOrderLineEvent?.Invoke(startDrawing, orderPriceType, price, market, code));
        #endregion

        #region 复杂参数事件
        public event Action<double> AccountAnalyzing;
        /// <summary>
        /// The progress value is forwarded as given. Nothing here checks its range, so handlers see
        /// whatever scale the caller uses.
        /// </summary>
        public void InvokeAccountAnalyzing(double progress)
            => Dispatch(() => AccountAnalyzing?.Invoke(progress));

        public event Action AccountAnalyzeError;
        public void InvokeAccountAnalyzeError()
            => Dispatch(() => AccountAnalyzeError?.Invoke());

        public event Action AccountAnalyzeSuccess;
        /// <summary>
        /// When a caller raises progress and then an outcome from the same thread, the dispatcher
        /// queue keeps that order, so handlers see the last progress value before the success or
        /// error raise.
        /// </summary>
        public void InvokeAccountAnalyzeSuccess()
            => Dispatch(() => AccountAnalyzeSuccess?.Invoke());

        public event Action OpenUserCenter;
        public void InvokeOpenUserCenter()
            => Dispatch(() => OpenUserCenter?.Invoke());

        public event Action OpenLevel2Html;
        public void InvokeOpenLevel2Html()
            => Dispatch(() => OpenLevel2Html?.Invoke());

        public event Action<ReplotIndicatorArg> ReplotIndicatorHandler;
        /// <summary>
        /// The argument object is captured by reference, so handlers see its state at the time they
        /// run, not at the time of the call.
        /// </summary>
        public void InvokeReplotIndicator(ReplotIndicatorArg args)
            => Dispatch(() => ReplotIndicatorHandler?.Invoke(args));

        public event Action<HashSet<string>, string> RestoreIndicatorPanelHandler;
        /// <summary>
        /// The set is captured by reference. Handlers see its contents at the time they run, not at
        /// the time of this call, so any change the caller makes in between is visible to them.
        /// </summary>
        public void InvokeRestoreIndicatorPanel(HashSet<string> indicators, string indicatorGroupName)
            => Dispatch(() => RestoreIndicatorPanelHandler?.Invoke(indicators, indicatorGroupName));

        public event Action ShowCandleTimeDeltHandler;
        public void InvokeShowCandleTimeDelt()
            => Dispatch(() => ShowCandleTimeDeltHandler?.Invoke());

        public event Action ReloadLeftItemTagHandler;
        public void InvokeReloadLeftItemTag()
            => Dispatch(() => ReloadLeftItemTagHandler?.Invoke());

        public event Action<string> IndicatorCustomPushEvent;
        public void InvokeIndicatorCustomPushEvent(string indicatorCustomData)
            => Dispatch(() => IndicatorCustomPushEvent?.Invoke(indicatorCustomData));

        public event Action<string> IndicatorExtrasPushEvent;
        public void InvokeIndicatorExtrasPushEvent(string indicatorExtrasData)
            => Dispatch(() => IndicatorExtrasPushEvent?.Invoke(indicatorExtrasData));

        public event Action<string> IndicatorSquareInstallChangeEvent;
        /// <summary>
        /// The method name puts Square first while the event puts Indicator first, so subscribers
        /// attach to IndicatorSquareInstallChangeEvent.
        /// </summary>
        public void InvokeSquareIndicatorInstallChangeEvent(string msgData)
           => Dispatch(() => IndicatorSquareInstallChangeEvent?.Invoke(msgData));

        public event Action<string> DiyArbitragePushEvent;
        public void InvokeDiyArbitragePushEvent(string data)
            => Dispatch(() => DiyArbitragePushEvent?.Invoke(data));

        public event Action<string> CodeUpdatePushEvent;
        public void InvokeCodeUpdatePushEvent(string data)
            => Dispatch(() => CodeUpdatePushEvent?.Invoke(data));

        /// <summary>
        /// This is raised by InvokeIndicatorParameterForceUpdateEvent further down, whose name
        /// differs from the event's. The indicator id is passed through unchanged.
        /// </summary>
        public event Action<string> IndicatorParameterUpdateEvent;

        /// <summary>
        /// This is raised by InvokeQuoteSecurityChanged, with market first and code second, in the
        /// same order as ChangeOverLapSecurity.
        /// </summary>
        public event Action<string, string> QuoteSecurityChanged;

        /// <summary>
        /// This is raised by InvokeNoticeSystemSettingRefreshEvent with the setting key it was
        /// given.
        /// </summary>
        public event Action<string> NoticeSystemSettingRefreshEvent;

        /// <summary>
        /// This is raised by InvokeOpenSmallWindow, with the tab id as its only argument.
        /// </summary>
        public event Action<int> OpenSmallWindowEvent;

        /// <summary>
        /// This is raised by InvokeGmsPushEvent, which passes the message string through unchanged.
        /// </summary>
        public event Action<string> GmsPushMessageEvent;

        /// <summary>
        /// This is raised by InvokeDrawLinePushEvent, the last typed raise method in the class.
        /// </summary>
        public event Action<string> DrawLinePushEvent;
        #endregion

        #region 简单通知消息   
        public event Action OnTextChangedLostFocus;

        /// <summary>
        /// This is raised by InvokeMainCodeChanged. Handlers get the same argument instance the
        /// caller passed, so any change the caller makes to it before the raise runs is visible to
        /// them.
        /// </summary>
        public event Action<MainCodeChangedArg> MainCodeChanged;

        public event Action OnSetPositionDissection;

        /// <summary>
        /// This is raised by InvokeOnOperationPriceChanged. The price is copied when that call is
        /// made.
        /// </summary>
        public event Action<double> OnOperationPriceChanged;

        public event Action<bool> OnLockCodeEvent;

        /// <summary>
        /// The four Qry...ToParent events take no arguments, and each has its own Invoke method
        /// below. No order among them is enforced beyond the order in which the calls reach the
        /// dispatcher.
        /// </summary>
        public event Action QryPositionInfoToParent;

        public event Action QryOpenInfoToParent;

        public event Action QryStopInfoToParent;

        public event Action QryConditionInfoToParent;

        public event Action OnStopOrderCreated;

        public event Action OnCondiOrderCreated;
        #endregion

        #region 交易事件
        /// <summary>
        /// This is raised by InvokeTradeShortCut with the hotkey value copied at call time.
        /// </summary>
        public event Action<HotkeyEnum> TradeShortCut;

        public event Action<ProductClass> ProductClassChanged;

        /// <summary>
        /// The event is declared with the account first and the message second, the reverse of the
        /// InvokePrintLogMessage parameter order.
        /// </summary>
        public event Action<BrokerAccount, string> PrintLogMessage;

        public event Action<bool> PositionUpdatedToTradetoolbar;

        public event Action OpenOrderUpdatedToTradetoolbar;

        public event Action SettingsUpdateToTradetoolBar;

        /// <summary>
        /// The second argument defaults to false in InvokeTradeTypeChanged, so callers that omit it
        /// send false to every handler.
        /// </summary>
        public event Action<TradeType, bool> TradeTypeChanged;

        public event Action PositionToSmallWindow;

        /// <summary>
        /// This is raised by InvokeRiskRateChanged with the tip flag first and the risk value as a
        /// string second. The string is not parsed here.
        /// </summary>
        public event Action<bool, string> RiskRateChanged;

        public event Action<string> SystemSettingsChanged;

        /// <summary>
        /// The stock-option lock and product-class events are separate from OnLockCodeEvent and
        /// ProductClassChanged, so raising one never reaches subscribers of the other.
        /// </summary>
        public event Action<bool> OnStockOptionLockCodeEvent;

        public event Action<ProductClass> StockOptionProductClassChanged;
        #endregion

        #region 信息发布
        /// <summary>
        /// The last argument is an int hash code passed through unchanged. This class does not
        /// interpret it.
        /// </summary>
        public event Action<string, string, bool, int> NoticeProductChainsTrendWindow;

        /// <summary>
        /// This event takes a board type string and a frozen column count and is raised by
        /// InvokeUpdateGridHeaderEvent. GridHeaderPushEvent takes one string and is raised by
        /// InvokeUpdateGridHeader. The two method names differ only by the Event suffix.
        /// </summary>
        public event Action<string, int> GridHeaderUpdateEvent;

        public event Action<string> GridHeaderPushEvent;

        public event Action WarningLineChanged;

        public event Action ThresholdValueChanged;

        /// <summary>
        /// This is raised by InvokeNotifyBuAppShutDown without arguments. Like every raise here, it
        /// runs after the caller's call has returned.
        /// </summary>
        public event Action NotifyBuAppShutDown;
        #endregion

        #region 发布/订阅事件
        /// <summary>
        /// This is a generic topic and payload channel raised by PublishEvent, alongside the typed
        /// events above.
        /// </summary>
        public event Action<string, string> OnEventReceived;

        /// <summary>
        /// The arguments are reordered to match the event's account-then-message signature. The
        /// account defaults to null when omitted, and handlers then receive null.
        /// </summary>
        public void InvokePrintLogMessage(string msg, BrokerAccount account = null)
            => Dispatch(()=> PrintLogMessage?.Invoke(account,msg));

        /// <summary>
        /// isUpdate defaults to false, so a call without an argument delivers false to handlers.
        /// </summary>
        public void InvokePositionUpdatedToTradetoolbar(bool isUpdate = false)
            => Dispatch(() => PositionUpdatedToTradetoolbar?.Invoke(isUpdate));

        public void InvokeOpenOrderUpdatedToTradetoolbar()
            => Dispatch(() => OpenOrderUpdatedToTradetoolbar?.Invoke());

        public void InvokeSettingsUpdateToTradetoolBar()
            => Dispatch(() => SettingsUpdateToTradetoolBar?.Invoke());

        public void InvokeOnTextChangedLostFocus()
            => Dispatch(() => OnTextChangedLostFocus?.Invoke());

        public void InvokeMainCodeChanged(MainCodeChangedArg mainCodeArgs)
            => Dispatch(() => MainCodeChanged?.Invoke(mainCodeArgs));

        public void InvokeOnSetPositionDissection()
            => Dispatch(() => OnSetPositionDissection?.Invoke());

        public void InvokeOnOperationPriceChanged(double price)
            => Dispatch(() => OnOperationPriceChanged?.Invoke(price));

        /// <summary>
        /// tradeType and fromSelf are both value types, so they are copied when the call is made.
        /// </summary>
        public void InvokeTradeTypeChanged(TradeType tradeType, bool fromSelf = false)
            => Dispatch(() => TradeTypeChanged?.Invoke(tradeType, fromSelf));

        public void InvokeOnLockCodeEvent(bool value)
            => Dispatch(() => OnLockCodeEvent?.Invoke(value));

        public void InvokeQryPositionInfoToParent()
            => Dispatch(() => QryPositionInfoToParent?.Invoke());

        public void InvokeQryOpenInfoToParent()
            => Dispatch(() => QryOpenInfoToParent?.Invoke());

        public void InvokeQryStopInfoToParent()
            => Dispatch(() => QryStopInfoToParent?.Invoke());

        public void InvokeQryConditionInfoToParent()
            => Dispatch(() => QryConditionInfoToParent?.Invoke());

        public void InvokeOnStopOrderCreated()
            => Dispatch(() => OnStopOrderCreated?.Invoke());

        public void InvokeOnCondiOrderCreated()
            => Dispatch(() => OnCondiOrderCreated?.Invoke());

        public void InvokePositionToSmallWindow()
            => Dispatch(() => PositionToSmallWindow?.Invoke());

        public void InvokeRiskRateChanged(bool tipRiskRate, string riskvalue)
            => Dispatch(() => RiskRateChanged?.Invoke(tipRiskRate, riskvalue));

        public void InvokeTradeShortCut(HotkeyEnum value)
            => Dispatch(() => TradeShortCut?.Invoke(value));

        public void InvokeProductClassChanged(ProductClass productClass)
            => Dispatch(() => ProductClassChanged?.Invoke(productClass));

        /// <summary>
        /// This raises the QuoteSecurityChanged event declared in the region above. That region's
        /// events have no Invoke method beside them, so their raise methods all sit in this region.
        /// </summary>
        public void InvokeQuoteSecurityChanged(string market, string code)
            => Dispatch(() => QuoteSecurityChanged?.Invoke(market, code));

        public void InvokeSystemSettingsChanged(string key)
        {
            // The key is copied into a local before the closure captures it. The handler later
            // receives that value.
            var localKey = key;
            Dispatch(() => SystemSettingsChanged?.Invoke(localKey));
        }

        public void InvokeNoticeSystemSettingRefreshEvent(string settingKey)
            => Dispatch(() => NoticeSystemSettingRefreshEvent?.Invoke(settingKey));

        public void InvokeOpenSmallWindow(int tabId)
            => Dispatch(() => OpenSmallWindowEvent?.Invoke(tabId));

        public void InvokeStockOptionOnLockCodeEvent(bool value)
            => Dispatch(() => OnStockOptionLockCodeEvent?.Invoke(value));

        public void InvokeStockOptionProductClassChanged(ProductClass productClass)
            => Dispatch(() => StockOptionProductClassChanged?.Invoke(productClass));

        public void InvokeNoticeProductChainsTrendWindow(string marketStr, string codeStr, bool isShow, int cefInstanceHashCode)
            => Dispatch(() => NoticeProductChainsTrendWindow?.Invoke(marketStr, codeStr, isShow, cefInstanceHashCode));

        /// <summary>
        /// The board type string and frozen column count are forwarded unchanged to
        /// GridHeaderUpdateEvent handlers.
        /// </summary>
        public void InvokeUpdateGridHeaderEvent(string boardTypeStr, int frozenColumnCount)
            => Dispatch(() => GridHeaderUpdateEvent?.Invoke(boardTypeStr, frozenColumnCount));

        public void InvokeUpdateGridHeader(string xmlUgcData)
            => Dispatch(() => GridHeaderPushEvent?.Invoke(xmlUgcData));

        public void InvokeWarningLineChanged()
            => Dispatch(() => WarningLineChanged?.Invoke());

        public void InvokeThresholdValueChanged()
            => Dispatch(() => ThresholdValueChanged?.Invoke());

        public void InvokeNotifyBuAppShutDown()
            => Dispatch(() => NotifyBuAppShutDown?.Invoke());

        /// <summary>
        /// The method name includes ForceUpdate, but the event it raises is
        /// IndicatorParameterUpdateEvent, so subscribers attach to that name.
        /// </summary>
        public void InvokeIndicatorParameterForceUpdateEvent(string indicatorId)
            => Dispatch(() => IndicatorParameterUpdateEvent?.Invoke(indicatorId));

        public void InvokeGmsPushEvent(string msgData)
            => Dispatch(() => GmsPushMessageEvent?.Invoke(msgData));

        /// <summary>
        /// The message string is captured and delivered unchanged, queued behind any raises made
        /// earlier.
        /// </summary>
        public void InvokeDrawLinePushEvent(string msgData)
            => Dispatch(() => DrawLinePushEvent?.Invoke(msgData));

        /// <summary>
        /// The topic and payload are passed through unchanged. Interpreting them is left to
        /// OnEventReceived subscribers.
        /// </summary>
        public void PublishEvent(string topic, string payload)
            => Dispatch(() => OnEventReceived?.Invoke(topic, payload));

        /// <summary>
        /// Runs the raise on the WPF UI thread and returns before any handler has run. Handlers run
        /// later, in the order their raises were queued.
        /// </summary>
        private static void Dispatch(Action raise)
        {
            // If there is no Application or no Dispatcher, InvokeAsync is never called and the
            // event is dropped without any error.
            if (raise == null) return;
            // 通过 RPC 回来的事件可能在任意线程被触发，若订阅者直接访问 UI，
            // 必须切到 UI 线程。
            Application.Current?.Dispatcher?.InvokeAsync(() => raise());
        }
        #endregion
    }
}

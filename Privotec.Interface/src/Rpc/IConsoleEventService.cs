/*
 * Declares an application-wide notification hub in which most notifications are an event paired
 * with a method named after it with an Invoke prefix. The method's parameters match the event's
 * delegate arguments in type and order. Some pairs break the naming or argument order, as noted
 * below, so pair them by signature rather than by name. PublishEvent with OnEventReceived offers a
 * generic topic and payload channel beside the typed ones.
 */
using Flight.Base;
using System.Collections.Generic;

namespace Privotec.Interface.Rpc
{
    public interface IConsoleEventService
    {
        /// <summary>
        /// Events declared as plain System.Action carry no data, so subscribers learn only that the
        /// notification happened.
        /// </summary>
        event System.Action ClearBusinessLineStatus;

        void InvokeClearBusinessLineStatus();

        /// <summary>
        /// Its counterpart is InvokeBuyLongConditionLine, whose name drops the Set prefix.
        /// </summary>
        event System.Action SetBuyLongConditionLine;

        void InvokeBuyLongConditionLine();

        event System.Action SetStopLossLock;

        void InvokeSetStopLossLock();

        event System.Action SetKLineMode;
        void InvokeSetKLineMode();

        event System.Action SetChartTradeSettingEnable;
        void InvokeSetChartTradeSettingEnable();

        event System.Action ShowChartConfigWindowToAxisSetting;
        void InvokeShowChartConfigWindowToAxisSetting();

        event System.Action MainCodeLoaded;
        void InvokeMainCodeLoaded();

        event System.Action NotifyDrawWarnLine;
        void InvokeNotifyDrawWarnLine();

        /// <summary>
        /// The event's single bool matches the isOpen parameter of InvokeNotifyTradeLine.
        /// </summary>
        event System.Action<bool> NotifyTradeLine;
        void InvokeNotifyTradeLine(bool isOpen);

        event System.Action<string> PositionNotify;
        void InvokePositionNotify(string arg);

        event System.Action<bool> ScalableDockContextMenuOpenStatus;
        void InvokeScalableDockContextMenuOpenStatus(bool arg);

        event System.Action SmallWindowAwakeMainWindow;
        void InvokeSmallWindowAwakeMainWindow();

        event System.Action<string> LayoutWindowClosed;
        void InvokeLayoutWindowClosed(string windowID);

        /// <summary>
        /// The bool matches InvokeNotifyIncome's isUnRead parameter.
        /// </summary>
        event System.Action<bool> NotifyIncome;
        void InvokeNotifyIncome(bool isUnRead);

        /// <summary>
        /// 用户中心快捷设置后应用设置的事件
        /// </summary>
        event System.Action SettingsApplied;

        /// <summary>
        /// 执行用户中心设置
        /// </summary>
        void InvokeApplySettings();

        event System.Action ApplyPeriod;

        void InvokeApplyPeriod();

        event System.Action<HotkeyEnum> ChangeHotKeyExplain;

        void InvokeChangeHotKeyExplain(HotkeyEnum hotkeyEnum);

        event System.Action ChangeColorUI;

        void InvokeChangeColorUI();

        /// <summary>
        /// The two strings line up with InvokeChangeOverLapSecurity's market, then code.
        /// </summary>
        event System.Action<string, string> ChangeOverLapSecurity;

        void InvokeChangeOverLapSecurity(string market, string code);

        event System.Action ChangeAccout;

        void InvokeChangeAccout();

        /// <summary>
        /// Arguments in order are the drawline tab flag, then market and code, as
        /// InvokeOpenCommunityTabEvent names them.
        /// </summary>
        event System.Action<bool, string, string> OpenCommunityTabEvent;

        void InvokeOpenCommunityTabEvent(bool isOpenDrawlineTab, string market, string code);

        event System.Action OpenCheckVersionUpdateEvent;

        void InvokeOpenCheckVersionUpdateEvent();

        event System.Action ActivateIndexL2Event;

        void InvokeActivateIndexL2Event();

        /// <summary>
        /// The argument order is startDrawing, orderPriceType, price, market, code; on the invoke
        /// side market and code default to null, so callers may leave them out.
        /// </summary>
        event System.Action<bool, OrderPriceType, double, string, string> DrawOrderLineEvent;
        void InvokeDrawOrderLineEvent(bool startDrawing, OrderPriceType orderPriceType, double price, string market = null, string code = null);

        /// <summary>
        /// The double is named progress on the invoke side, while AccountAnalyzeError and
        /// AccountAnalyzeSuccess below carry nothing.
        /// </summary>
        event System.Action<double> AccountAnalyzing;
        void InvokeAccountAnalyzing(double progress);

        event System.Action AccountAnalyzeError;
        void InvokeAccountAnalyzeError();

        event System.Action AccountAnalyzeSuccess;
        void InvokeAccountAnalyzeSuccess();

        event System.Action OpenUserCenter;
        void InvokeOpenUserCenter();

        event System.Action OpenLevel2Html;
        void InvokeOpenLevel2Html();

        /// <summary>
        /// The event is named ReplotIndicatorHandler and its counterpart InvokeReplotIndicator;
        /// both use ReplotIndicatorArg.
        /// </summary>
        event System.Action<ReplotIndicatorArg> ReplotIndicatorHandler;
        void InvokeReplotIndicator(ReplotIndicatorArg args);

        /// <summary>
        /// The indicator set comes first and the group name second, in both the event and
        /// InvokeRestoreIndicatorPanel.
        /// </summary>
        event System.Action<HashSet<string>,string> RestoreIndicatorPanelHandler;
        void InvokeRestoreIndicatorPanel(HashSet<string> indicators, string indicatorGroupName);

        event System.Action ShowCandleTimeDeltHandler;
        void InvokeShowCandleTimeDelt();

        event System.Action ReloadLeftItemTagHandler;
        void InvokeReloadLeftItemTag();

        event System.Action<string> IndicatorCustomPushEvent;
        void InvokeIndicatorCustomPushEvent(string indicatorCustomData);

        event System.Action<string> IndicatorExtrasPushEvent;
        void InvokeIndicatorExtrasPushEvent(string indicatorExtrasData);

        /// <summary>
        /// Its counterpart is InvokeSquareIndicatorInstallChangeEvent, declared further down with
        /// the words in a different order.
        /// </summary>
        event System.Action<string> IndicatorSquareInstallChangeEvent;


        /// <summary>
        /// DIY套利快捷交易推送统一入口
        /// </summary>
        event System.Action<string> DiyArbitragePushEvent;
        void InvokeDiyArbitragePushEvent(string data);

        event System.Action<string> CodeUpdatePushEvent;
        void InvokeCodeUpdatePushEvent(string data);

        event System.Action<string> IndicatorParameterUpdateEvent;
        /// <summary>
        /// Counterpart of IndicatorParameterUpdateEvent despite the extra Force in its name;
        /// indicatorId is the event's single string.
        /// </summary>
        void InvokeIndicatorParameterForceUpdateEvent(string indicatorId);

        /// <summary>
        /// The two strings are market, then code, as InvokeQuoteSecurityChanged names them.
        /// </summary>
        event System.Action<string, string> QuoteSecurityChanged;
        void InvokeQuoteSecurityChanged(string market, string code);

        event System.Action<string> NoticeSystemSettingRefreshEvent;
        void InvokeNoticeSystemSettingRefreshEvent(string settingKey);

        void InvokeSquareIndicatorInstallChangeEvent(string msgData);

        /// <summary>
        /// The int is the tabId passed to InvokeOpenSmallWindow.
        /// </summary>
        event System.Action<int> OpenSmallWindowEvent;
        void InvokeOpenSmallWindow(int tabId);

        event System.Action<string> GmsPushMessageEvent;

        void InvokeGmsPushEvent(string msgData);

        /// <summary>
        /// Declared before its event, DrawLinePushEvent, which reverses the order used by the other
        /// pairs.
        /// </summary>
        void InvokeDrawLinePushEvent(string msgData);
        event System.Action<string> DrawLinePushEvent;

        event System.Action OnTextChangedLostFocus;
        void InvokeOnTextChangedLostFocus();

        event System.Action<MainCodeChangedArg> MainCodeChanged;
        void InvokeMainCodeChanged(MainCodeChangedArg mainCodeArgs);

        event System.Action OnSetPositionDissection;
        void InvokeOnSetPositionDissection();

        /// <summary>
        /// The double is the price handed to InvokeOnOperationPriceChanged.
        /// </summary>
        event System.Action<double> OnOperationPriceChanged;
        void InvokeOnOperationPriceChanged(double price);

        event System.Action<bool> OnLockCodeEvent;
        void InvokeOnLockCodeEvent(bool value);

        /// <summary>
        /// These four query notifications carry no data, so the invoke methods take no arguments.
        /// </summary>
        event System.Action QryPositionInfoToParent;
        void InvokeQryPositionInfoToParent();

        event System.Action QryOpenInfoToParent;
        void InvokeQryOpenInfoToParent();

        event System.Action QryStopInfoToParent;
        void InvokeQryStopInfoToParent();

        event System.Action QryConditionInfoToParent;
        void InvokeQryConditionInfoToParent();

        /// <summary>
        /// 止盈止损订单创建，成功通知
        /// </summary>
        event System.Action OnStopOrderCreated;

        void InvokeOnStopOrderCreated();

        /// <summary>
        /// 条件单创建，成功通知
        /// </summary>
        event System.Action OnCondiOrderCreated;

        void InvokeOnCondiOrderCreated();

        /// <summary>
        /// Uses HotkeyEnum, the same argument type as ChangeHotKeyExplain.
        /// </summary>
        event System.Action<HotkeyEnum> TradeShortCut;
        void InvokeTradeShortCut(HotkeyEnum value);

        event System.Action<ProductClass> ProductClassChanged;

        void InvokeProductClassChanged(ProductClass productClass);

        /// <summary>
        /// The delegate lists BrokerAccount first, while InvokePrintLogMessage takes the message
        /// first and an optional account that defaults to null.
        /// </summary>
        event System.Action<BrokerAccount, string> PrintLogMessage;

        void InvokePrintLogMessage(string msg, BrokerAccount account = null);
        event System.Action<bool> PositionUpdatedToTradetoolbar;

        /// <summary>
        /// isUpdate defaults to false, so a bare call passes false.
        /// </summary>
        void InvokePositionUpdatedToTradetoolbar(bool isUpdate = false);

        event System.Action OpenOrderUpdatedToTradetoolbar;
        void InvokeOpenOrderUpdatedToTradetoolbar();

        event System.Action SettingsUpdateToTradetoolBar;
        void InvokeSettingsUpdateToTradetoolBar();

        event System.Action<TradeType, bool> TradeTypeChanged;
        /// <summary>
        /// fromSelf defaults to false, so plain calls pass only the TradeType.
        /// </summary>
        void InvokeTradeTypeChanged(TradeType tradeType, bool fromSelf = false);

        event System.Action PositionToSmallWindow;
        void InvokePositionToSmallWindow();

        /// <summary>
        /// The flag comes first and the risk value second, and the risk value travels as a string,
        /// not a number.
        /// </summary>
        event System.Action<bool, string> RiskRateChanged;
        void InvokeRiskRateChanged(bool tipRiskRate, string riskvalue);

        /// <summary>
        /// 回报专业版设置项变更，需要更新内存中的配置项
        /// </summary>
        event System.Action<string> SystemSettingsChanged;
        void InvokeSystemSettingsChanged(string key);

        event System.Action<bool> OnStockOptionLockCodeEvent;
        /// <summary>
        /// Stock option counterpart of InvokeOnLockCodeEvent; the StockOption prefix sits before On
        /// here, while the event puts it after.
        /// </summary>
        void InvokeStockOptionOnLockCodeEvent(bool value);

        event System.Action<ProductClass> StockOptionProductClassChanged;
        void InvokeStockOptionProductClassChanged(ProductClass productClass);

        /// <summary>
        /// 联动通知产业链透视窗口更新，isShow为false则隐藏窗口，cefInstanceHashCode为通知次数，为区分CEF标题不同的缓存问题使用
        /// </summary>
        event System.Action<string, string, bool, int> NoticeProductChainsTrendWindow;
        /// <summary>
        /// marketStr and codeStr are the event's two strings in that order, followed by isShow and
        /// the int.
        /// </summary>
        void InvokeNoticeProductChainsTrendWindow(string marketStr, string codeStr, bool isShow, int cefInstanceHashCode);

        /// <summary>
        /// 回报专业版表头变更，需要更新内存中的配置项
        /// </summary>
        event System.Action<string, int> GridHeaderUpdateEvent;
        /// <summary>
        /// Counterpart of GridHeaderUpdateEvent despite the different word order, taking
        /// boardTypeStr, then frozenColumnCount.
        /// </summary>
        void InvokeUpdateGridHeaderEvent(string boardTypeStr, int frozenColumnCount);

        event System.Action<string> GridHeaderPushEvent;
        /// <summary>
        /// Counterpart of GridHeaderPushEvent, passing xmlUgcData as the event's single string.
        /// </summary>
        void InvokeUpdateGridHeader(string xmlUgcData);


        #region 风险预警
        event System.Action WarningLineChanged; // 预警线变化 
        void InvokeWarningLineChanged();
        event System.Action ThresholdValueChanged;  // 触发阈值变化
        void InvokeThresholdValueChanged();
        #endregion

        event System.Action NotifyBuAppShutDown;
        void InvokeNotifyBuAppShutDown();
	
        /// <summary>
        /// The two strings are topic, then payload, matching PublishEvent, which does not follow
        /// the Invoke naming used elsewhere.
        /// </summary>
        event System.Action<string, string> OnEventReceived;
        void PublishEvent(string topic, string payload);
    }
}

/*
 * Keeps process-wide state for the stock-option trade window behind a lazily created singleton.
 * Startup arguments set the start type, the main code and the trend code list. Window size,
 * position and widget height for the account with Id "0" are read and written through
 * ConfigAccessor. Main code requests enter through SetApplicationCode, which applies two lock
 * settings and then queues SetMainCode on the WPF dispatcher. SetMainCode stores codes that pass
 * IsStockOption or IsStockOptionSubject and raises the console main-code-changed event. Login type
 * messages from ApiController also update the start type after startup.
 */
#pragma warning disable CS8618
using Flight.API;
using Flight.Base;
using Privotec.Interface;
using Jalsavan.Sdk;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Privotec.Interface.Rpc;
using static Jalsavan.Sdk.AppService;

namespace Flight.Sdk
{
    public class StockOptionUserManager
    {
        /// <summary>
        /// Guards only the first creation of _current in Current; no other member takes this lock.
        /// </summary>
        private static object lockobject = new object();
        private static StockOptionUserManager _current = null;
        private string[] _programArgs;
        /// <summary>
        /// Fallback size used until a stored size parses; WindowPoint also subtracts its height
        /// when it computes a default position.
        /// </summary>
        private Size _WindowSize = new Size(1200, 330);
        /// <summary>
        /// Starts as BadValue and is changed only by a Code startup argument that passes
        /// IsStockOption, or by SetMainCode.
        /// </summary>
        public Code_F MainCode { get; private set; } = Code_F.BadValue;

        public StartType CurrentStartType { get; private set; } = StartType.None;
        #region 主走势图
        /// <summary>
        /// 主题中的主走势图 包括默认加载的代码
        /// </summary>
        public List<Code_F> MainTrendCodeList { get; set; } = new List<Code_F>();

        public Code_F PrivotecCurrentCode { get; set; } = Code_F.BadValue;
        #endregion
        /// <summary>
        /// 由Hevo发送的产品类型，可有多个值，比如期货期权，需要时用|分离连接多个，外部解释
        /// </summary>
        public ProductClass ProductClass { get; set; } = ProductClass.Options;

        private FlightState _flightState; 

        /// <summary>
        /// Bound to SetMainCode in the constructor; SetApplicationCode posts this delegate to the
        /// dispatcher so that the change runs on the UI thread.
        /// </summary>
        public Action<MainCodeArgs> SetMaincodeAction; 

        /// <summary>
        /// Private, so instances come only from Current; because the subscription is made here,
        /// login-type updates start once the singleton is first created.
        /// </summary>
        private StockOptionUserManager()
        {
            SetMaincodeAction = new Action<MainCodeArgs>(SetMainCode);
            ApiController.Instance.OnApiControllerReceiveMsg += Provider_OnReceivePrivotecMsg;
        }

        public void Provider_OnReceivePrivotecMsg(MsgType msgType, string msg)
        {
            // Only LoginType messages are handled. The text must be an integer, which is cast to
            // StartType; otherwise Convert.ToInt32 throws back to the event raiser.
            if (msgType.Equals(MsgType.LoginType))
            {
                CurrentStartType = (StartType)Convert.ToInt32(msg);
            }
        }

        public int udpPort { get; set; }

        public string[] ProgramArgs
        {
            get
            {
                return _programArgs;
            }
            set
            {
                _programArgs = value;
                if (_programArgs != null && _programArgs.Length > 0)
                {
                    foreach (string s in _programArgs)
                    {
                        // Each element is read as key=value. Elements without '=' are skipped, and
                        // for text like Code=a=b only the part between the first and second '=' is
                        // used. Keys are case-sensitive and unknown keys are ignored. A
                        // non-numeric LoginType throws, which stops the loop and leaves later
                        // arguments unread.
                        string[] strTemp = s.Split('=');
                        if (strTemp.Length > 1)
                        {
                            if (strTemp[0] == "LoginType")
                            {
                                CurrentStartType = (StartType)Convert.ToInt32(strTemp[1]);
                            }
                            else if (strTemp[0] == "Code")
                            {
                                // A blank value yields BadValue. MainCode changes only when the
                                // parsed code passes IsStockOption, so a plain stock code leaves
                                // the previous MainCode in place.
                                Code_F tmp = string.IsNullOrWhiteSpace(strTemp[1]) ? Code_F.BadValue : new Code_F(strTemp[1]);
                                if (tmp.IsStockOption())
                                {
                                    MainCode = tmp;
                                }
                                // For the stock product type the Privotec code mirrors MainCode even
                                // when this argument left it unchanged.
                                if (ApiController.Instance.ProductType == ProductType.Stock)
                                {
                                    PrivotecCurrentCode = MainCode;
                                }
                            }
                            else if (strTemp[0] == "MainTrendCode")
                            {
                                // Each code is appended only if its DisplayCode is not already in
                                // the list, and that check includes earlier items of the same
                                // argument, so "A,B,A" adds A and B. A blank value replaces the
                                // list with an empty one.
                                if (!string.IsNullOrWhiteSpace(strTemp[1]))
                                {
                                    string[] arrCode = strTemp[1].Split(',');
                                    foreach (var item in arrCode)
                                    {
                                        Code_F tmCode = new Code_F(item);
                                        if (MainTrendCodeList.Where(dr => dr.DisplayCode == tmCode.DisplayCode).ToList().Count == 0)
                                        {
                                            MainTrendCodeList.Add(tmCode);
                                        }
                                    }
                                }
                                else
                                {
                                    MainTrendCodeList = new List<Code_F>();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 交易窗口句柄
        /// </summary>
        public IntPtr MainWindowHandle { get; set; }

        /// <summary>
        /// Re-reads the stored size on every get and caches it in _WindowSize. Stored text that
        /// fails to parse is logged, and the last cached size (initially 1200x330) is returned.
        /// </summary>
        public Size WindowSize
        {
            get
            {
                try
                {
                    AccountConfig config = ConfigAccessor.Get<TradePersonConfig>().Accounts.Where(r => r.Id == "0").FirstOrDefault();
                    if (config != null && !string.IsNullOrWhiteSpace(config.StockOptionWindowSize))
                    {
                        _WindowSize = Size.Parse(config.StockOptionWindowSize);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Trade.LogError(ex.ToString());
                }
                return _WindowSize;
            }
            set
            {
                // The field changes even when account "0" is missing, but the value is persisted
                // only if that account exists.
                _WindowSize = value;
                var tradeConfig = ConfigAccessor.Get<TradePersonConfig>();
                var myaccount = tradeConfig.Accounts.Where(r => r.Id == "0").FirstOrDefault();
                if (myaccount != null)
                {
                    myaccount.StockOptionWindowSize = value.ToString();
                    ConfigAccessor.Set(tradeConfig);
                }
            }
        }

        public Point WindowPoint
        {
            get
            {
                // A stored position is used only when the OrderWinPosition general setting is on
                // and the stored text parses; every other case falls through to the computed
                // default.
                if (StockOptionSettingManager.StockOptionConfig.GeneralSetting.OrderWinPosition)
                {
                    try
                    {
                        AccountConfig config = ConfigAccessor.Get<TradePersonConfig>().Accounts.Where(r => r.Id == "0").FirstOrDefault();
#pragma warning disable CS8602
                        if (config != null && !string.IsNullOrEmpty(config.StockOptionWindowPoint))
#pragma warning restore CS8602
                        {
                            return Point.Parse(config.StockOptionWindowPoint);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Trade.LogError(ex.ToString());
                    }
                }

                // The default puts the window at the left edge of the main window's working area,
                // with its bottom 100 units above the area's bottom. For example, Bottom 1040 and
                // a cached height of 330 give y = 610. It reads _WindowSize directly, so a stored
                // size counts only after WindowSize has been read or set.
                var workArea = Privotec.Util.ScreenHelper.GetDpiAdaptiveWorkingAreaFromHandle(new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle);
                return new Point(workArea.X, workArea.Bottom - _WindowSize.Height - 100);
            }
            set
            {
                // Only persists the position; the getter ignores the stored value while
                // OrderWinPosition is off.
                var tradeConfig = ConfigAccessor.Get<TradePersonConfig>();
                var myaccount = tradeConfig.Accounts.Where(r => r.Id == "0").FirstOrDefault();
                if (myaccount != null)
                {
                    myaccount.StockOptionWindowPoint = value.ToString();
                    ConfigAccessor.Set(tradeConfig);
                }
            }
        }

        /// <summary>
        /// Static and uncached. NaN means there is no account "0", the stored value is empty, or
        /// double.TryParse rejects it under the current culture, so callers must test the result
        /// with double.IsNaN.
        /// </summary>
        public static double OrderWidgetHeight
        {
            get
            {
                var height = double.NaN;
                AccountConfig config = ConfigAccessor.Get<TradePersonConfig>().Accounts.Where(r => r.Id == "0").FirstOrDefault();
#pragma warning disable CS8602
                if (config != null && !string.IsNullOrEmpty(config.OrderWidgetHeight) && double.TryParse(config.OrderWidgetHeight, out var parsedHeight))
#pragma warning restore CS8602
                {
                    return parsedHeight;
                }
                return height;
            }
            set
            {
                var tradeConfig = ConfigAccessor.Get<TradePersonConfig>();
                var myaccount = tradeConfig.Accounts.Where(r => r.Id == "0").FirstOrDefault();
                if (myaccount != null)
                {
                    // Written with the current culture's formatting, which matches the
                    // culture-sensitive TryParse in the getter.
                    myaccount.OrderWidgetHeight = value.ToString();
                    ConfigAccessor.Set(tradeConfig);
                }
            }
        }

        /// <summary>
        /// Double-checked lazy creation: the unlocked check avoids locking after creation, and the
        /// locked check stops two threads from both constructing an instance.
        /// </summary>
        public static StockOptionUserManager Current
        {
            get
            {
                if (_current == null)
                {
                    lock (lockobject)
                    {
                        if (_current == null)
                        {
                            _current = new StockOptionUserManager();
                        }
                    }
                }
                return _current;
            }
        }

        public List<ContractInfo> StockOptionContractInfos { get; set; }

        /// <summary>
        /// Reads and writes TradeSettings through ConfigAccessor on every access, with nothing
        /// cached here. When true, SetApplicationCode drops new stock-option codes.
        /// </summary>
        public bool IsStockOptionMainCodeLocked
        {
            get
            {
                return ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.StockOptionSecuritySearchLock);
            }
            set
            {
                ConfigAccessor.SetProperty<TradeSettings, bool>(s => s.Common.StockOptionSecuritySearchLock, value);
            }
        }

        /// <summary>
        /// When true, SetApplicationCode drops codes that pass IsStockOptionSubject.
        /// </summary>
        public bool IsStockMainCodeLocked
        {
            get
            {
                return ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.StockSecuritySearchLock);
            }
            set
            {
                ConfigAccessor.SetProperty<TradeSettings, bool>(s => s.Common.StockSecuritySearchLock, value);
            }
        }

        /// <summary>
        /// Filters main code requests: calls with a blank code, or made without a running WPF
        /// Application, are dropped.
        /// </summary>
        public void SetApplicationCode(MainCodeArgs mainCodeArgs)
        {
            if (mainCodeArgs.newCode == null || string.IsNullOrWhiteSpace(mainCodeArgs.newCode.DisplayCode))
            {
                return;
            }
            if (Application.Current == null)
            {
                return;
            }

            // With the stock-option lock on, a stock-option code is applied only when it repeats
            // the current main code and IsQryPosSet is set, so a position query can still refresh
            // the same code. Any other stock-option code is dropped, and codes that are not stock
            // options fall through to the next check.
            if (IsStockOptionMainCodeLocked && mainCodeArgs.newCode.IsStockOption())
            {
                if (mainCodeArgs.newCode.DisplayCode == MainCode.DisplayCode && mainCodeArgs.IsQryPosSet)
                {
                    Application.Current.Dispatcher.BeginInvoke(SetMaincodeAction, mainCodeArgs);
                }
                return;
            }
            if (IsStockMainCodeLocked && mainCodeArgs.newCode.IsStockOptionSubject())
            {
                return;
            }
            // BeginInvoke returns at once and SetMainCode runs later on the UI thread, so MainCode
            // is not yet updated when this method returns.
            Application.Current.Dispatcher.BeginInvoke(SetMaincodeAction, mainCodeArgs);
        }

        /// <summary>
        /// Codes that fail both IsStockOption and IsStockOptionSubject are ignored without raising
        /// the event. Otherwise MainCode is replaced first, and then subscribers receive the
        /// InstrumentId together with the caller's flags.
        /// </summary>
        private void SetMainCode(MainCodeArgs mainCodeArgs)
        {
            if (mainCodeArgs.newCode.IsStockOption() || mainCodeArgs.newCode.IsStockOptionSubject())
            {
                MainCode = mainCodeArgs.newCode;
                AppService.GetService<IConsoleEventService>().InvokeMainCodeChanged(new MainCodeChangedArg { Symbol = mainCodeArgs.newCode.InstrumentId, newPositionInfo = mainCodeArgs.newPositionInfo, IsNeedSendParent=mainCodeArgs.IsNeedSendParent, IsQryPosSet = mainCodeArgs.IsQryPosSet, ForceSkip= mainCodeArgs.ForceSkip});
            }
        }
        /// <summary>
        /// Assigning an equal value does nothing; a different value is stored and pushed to
        /// IFlightCacheService.
        /// </summary>
        public FlightState CurrentFlightState
        {
            get
            {
                return _flightState;
            }
            set
            {
                if (_flightState == value)
                {
                    return;
                }
                _flightState = value;
                AppService.GetService<IFlightCacheService>().SetStockOptionFlightState(_flightState);
            }
        }
    }
}

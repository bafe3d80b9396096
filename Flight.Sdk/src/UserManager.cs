/*
 * Keeps process-wide state for the main trade window behind a lazily created singleton. Startup
 * arguments set the start type, the main code, the trend code list and an extra parent argument.
 * Window size, position and layout for the account with Id "0" are read and written through
 * ConfigAccessor. Main code requests pass SetApplicationCode's lock check and reach SetMainCode
 * through the WPF dispatcher. SetMainCode keeps only codes that fail both stock-option checks, yet
 * raises the main-code-changed event for every code. The layout is a comma-separated list of
 * TradeLayoutControlType names, derived from an older integer index when no list is stored, and
 * changes to it raise LayoutChangedNew.
 */
#pragma warning disable CS8618
using Flight.API;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using static Jalsavan.Sdk.AppService;

namespace Flight.Sdk
{
    /// <summary>
    /// The older TraderLayoutIndex stores these numeric values as text and casts them back, and
    /// ChangeLayoutType maps each one to a control list, so the values must keep their numbers.
    /// </summary>
    public enum TradeLayoutType
    {
        /// <summary>
        /// 默认布局（报价+交易）
        /// </summary>
        Default = 0,
        /// <summary>
        /// 报价+交易
        /// </summary>
        QuoteTrade = 1,
        /// <summary>
        /// 全量布局（仅包含所有控件）
        /// </summary>
        Full = 2,
        /// <summary>
        /// 交易布局
        /// </summary>
        TradeOnly = 3,

    }
    public class UserManager
    {
        /// <summary>
        /// Starts empty and is set by an OtherMsg startup argument or through OtherParentArg.
        /// </summary>
        private string _otherParentArg = string.Empty;
        private static object lockobject = new object();
        private static UserManager _current = null;
        public StartType CurrentStartType { get; private set; } = StartType.None;
        private string[] _programArgs;
        /// <summary>
        /// Fallback size (1106x350) used until a stored size parses; WindowPoint's default position
        /// also subtracts its height.
        /// </summary>
        private Size _WindowSize = new Size(1106, 350);
        public Code_F MainCode { get; private set; } = Code_F.BadValue;
        #region 主走势图
        /// <summary>
        /// 主题中的主走势图 包括默认加载的代码
        /// </summary>
        public List<Code_F> MainTrendCodeList { get; set; } = new List<Code_F>();

        public Code_F PrivotecCurrentCode { get; set; } = Code_F.BadValue;
        #endregion

        /// <summary>
        /// Cached layout list; only a non-empty value short-circuits the TraderLayoutIndexNew
        /// getter.
        /// </summary>
        private string _layoutIndexNew;
        /// <summary>
        /// 由Hevo发送的产品类型，可有多个值，比如期货期权，需要时用|分离连接多个，外部解释
        /// </summary>
        public ProductClass ProductClass { get; set; } = ProductClass.行情;


        public Action<MainCodeArgs> SetMaincodeAction;

        /// <summary>
        /// Private, so instances come only from Current; the delegate and the login-type
        /// subscription are set up once, here.
        /// </summary>
        private UserManager()
        {
            SetMaincodeAction = new Action<MainCodeArgs>(SetMainCode);
            ApiController.Instance.OnApiControllerReceiveMsg += Provider_OnReceivePrivotecMsg;
        }

        public void Provider_OnReceivePrivotecMsg(MsgType msgType, string msg)
        {
            // The message text must be an integer, which is cast to StartType; otherwise
            // Convert.ToInt32 throws back to the event raiser.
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
                if (_programArgs != null&&_programArgs.Length>0)
                {
                    foreach (string s in _programArgs)
                    {
                        // Elements without '=' are skipped, and only the text between the first
                        // and any second '=' is used. Keys are case-sensitive, and a non-numeric
                        // LoginType throws and stops the loop.
                        string[] strTemp = s.Split('=');
                        if (strTemp.Length > 1)
                        {
                            if (strTemp[0]== "LoginType")
                            {
                                CurrentStartType = (StartType)Convert.ToInt32(strTemp[1]);
                            }
                            else if (strTemp[0] == "Code")
                            {
                                // A blank Code resets MainCode to BadValue. A non-blank code
                                // replaces it only when it fails both IsStockOptionSubject and
                                // IsStockOption, so option codes leave the previous value in
                                // place.
                                if (string.IsNullOrWhiteSpace(strTemp[1]))
                                {
                                    MainCode = Code_F.BadValue;
                                }
                                else 
                                {
                                    Code_F tmp = new Code_F(strTemp[1]);
                                    if (!tmp.IsStockOptionSubject() && !tmp.IsStockOption())
                                    {
#pragma warning disable CS8602
                                        MainCode = tmp;
#pragma warning restore CS8602
                                    }
                                }
                                // For the stock product type, the Privotec code copies MainCode
                                // after this step, even when MainCode did not change.
                                if (ApiController.Instance.ProductType == ProductType.Stock)
                                {
                                    PrivotecCurrentCode = MainCode;
                                }
                            }else if (strTemp[0] == "MainTrendCode")
                            {
                                // Codes are added only if their DisplayCode is not already
                                // present, counting earlier items of the same argument; a blank
                                // value empties the list.
                                if (!string.IsNullOrWhiteSpace(strTemp[1]))
                                {
                                    string[] arrCode = strTemp[1].Split(',');
                                    foreach (var item in arrCode)
                                    {
                                        Code_F tmCode = new Code_F(item);
                                        if (MainTrendCodeList.Where(dr =>dr.DisplayCode == tmCode.DisplayCode).ToList().Count == 0)
                                        {
                                            MainTrendCodeList.Add(tmCode);
                                        }
                                    }
                                }
                                else {
                                    MainTrendCodeList = new List<Code_F>();
                                }
                            }
                            else if (strTemp[0] == "OtherMsg")
                            {
                                // A later OtherMsg argument overwrites an earlier one.
                                _otherParentArg = strTemp[1];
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

        public string OtherParentArg 
        {
            get { return _otherParentArg; }
            set 
            {
                _otherParentArg = value;
            }
        }

        /// <summary>
        /// Re-reads and caches the stored size on every get. Stored text that fails to parse is
        /// logged, and the last cached size is returned.
        /// </summary>
        public Size WindowSize
        {
            get
            {
                try
                {
                    AccountConfig config = ConfigAccessor.Get<TradePersonConfig>().Accounts.Where(r => r.Id == "0").FirstOrDefault();
                    if (config != null&&!string.IsNullOrWhiteSpace(config.WindowSize))
                    {
                        _WindowSize = Size.Parse(config.WindowSize);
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
                // The field always changes, but the value is persisted only when account "0"
                // exists.
                _WindowSize = value;
                var tradeConfig = ConfigAccessor.Get<TradePersonConfig>();
                var myaccount=tradeConfig.Accounts.Where(r => r.Id == "0").FirstOrDefault();
                if (myaccount != null)
                {
                    myaccount.WindowSize = value.ToString();
                    ConfigAccessor.Set(tradeConfig);
                }
            }
        }

        public Point WindowPoint
        {
            get
            {
                // A stored position is used only when TradeSettings.Common.OrderWinPosition is on
                // and the stored text parses.
                if (ConfigAccessor.GetProperty<TradeSettings,bool>(s => s.Common.OrderWinPosition))
                {
                    try
                    {
                        AccountConfig config = ConfigAccessor.Get<TradePersonConfig>().Accounts.Where(r => r.Id == "0").FirstOrDefault();
#pragma warning disable CS8602
                        if (config != null&& !string.IsNullOrEmpty(config.WindowPoint))
#pragma warning restore CS8602
                        {
                            return Point.Parse(config.WindowPoint);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Trade.LogError(ex.ToString());
                    }
                }
                
                // For example, a work-area Bottom of 900 with a cached height of 350 gives y =
                // 450. This uses the _WindowSize field rather than the property, so no config read
                // happens here.
                var workArea = Privotec.Util.ScreenHelper.GetDpiAdaptiveWorkingAreaFromHandle(new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle);
                return new Point(workArea.X,workArea.Bottom - _WindowSize.Height-100);
            }
            set 
            {
                // Only persists the position; nothing is cached in this class.
                var tradeConfig = ConfigAccessor.Get<TradePersonConfig>();
                var myaccount = tradeConfig.Accounts.Where(r => r.Id == "0").FirstOrDefault();
                if (myaccount != null)
                {
                    myaccount.WindowPoint = value.ToString();
                    ConfigAccessor.Set(tradeConfig);
                }
            }
        }

        /// <summary>
        /// -1 means no cached index, in which case the getter reads account "0".
        /// </summary>
        private int _layoutIndex = -1;
        /// <summary>
        /// 兼容版本
        /// </summary>
        public int TraderLayoutIndex
        {
            get
            {
                // A non-negative cached value wins. Otherwise a missing account, empty text, or
                // text that int.TryParse rejects all give 0, because TryParse sets the out value
                // to 0 on failure; "3", for example, gives TradeOnly.
                if (_layoutIndex >= 0) return _layoutIndex;
                AccountConfig config = ConfigAccessor.Get<TradePersonConfig>().Accounts.Where(r => r.Id == "0").FirstOrDefault();
                if (config == null)
                {
                    return 0;
                }

                if (!string.IsNullOrEmpty(config.TraderLayoutIndex))
                {
                    int.TryParse(config.TraderLayoutIndex, out var layoutIndex);
                    return layoutIndex;
                }
                return 0;
            }
        }

        public string TraderLayoutIndexNew
        {
            get
            {
                // Checked in order: a non-empty cache, then an empty string when account "0" is
                // missing, then the stored list. Only a null stored list, not an empty one, is
                // derived from TraderLayoutIndex; index 2, for example, becomes
                // "ChartArea,QuoteArea,TradeArea".
                if (!string.IsNullOrEmpty(_layoutIndexNew)) return _layoutIndexNew;
                AccountConfig config = ConfigAccessor.Get<TradePersonConfig>().Accounts.Where(r => r.Id == "0").FirstOrDefault();
                if (config == null)
                {
                    return string.Empty;
                }
                if (config.TraderLayoutIndexNew==null)
                {
                    return ChangeLayoutType((TradeLayoutType)TraderLayoutIndex);
                }
                return config.TraderLayoutIndexNew;
            }
            set
            {
                // An unchanged value neither persists nor fires LayoutChangedNew. A changed value
                // is cached, persisted when account "0" exists, and passed to subscribers even
                // when that account does not exist.
                if (_layoutIndexNew == value) return;
                _layoutIndexNew = value;
                var tradeConfig = ConfigAccessor.Get<TradePersonConfig>();
                var myaccount = tradeConfig.Accounts.Where(r => r.Id == "0").FirstOrDefault();
                if (myaccount != null)
                {
                    myaccount.TraderLayoutIndexNew = value.ToString();
                    ConfigAccessor.Set(tradeConfig);
                }
                LayoutChangedNew?.Invoke(value);
            }
        }

        /// <summary>
        /// Maps each TradeLayoutType to its control names in display order; a number outside 0..3
        /// gives null, which TraderLayoutIndexNew then returns.
        /// </summary>
        private string ChangeLayoutType(TradeLayoutType type)
        {
            switch (type)
            {
                case TradeLayoutType.Default:return $"{TradeLayoutControlType.QuoteArea},{ TradeLayoutControlType.TradeArea}";
                case TradeLayoutType.QuoteTrade:return $"{TradeLayoutControlType.ChartArea},{TradeLayoutControlType.TradeArea}";
                case TradeLayoutType.Full:return $"{TradeLayoutControlType.ChartArea},{TradeLayoutControlType.QuoteArea},{TradeLayoutControlType.TradeArea}";
                case TradeLayoutType.TradeOnly:return $"{TradeLayoutControlType.TradeArea}";
                default:return null;
            }
        }
        /// <summary>
        /// Reads the layout through the singleton rather than this instance. Items keep their list
        /// order and duplicates are kept. Text that Enum.TryParse rejects is skipped, numeric text
        /// is accepted as an enum value, and an empty layout yields an empty list.
        /// </summary>
        public List<TradeLayoutControlType> GetControlsType()
        {
            List<TradeLayoutControlType> controlTypes = new List<TradeLayoutControlType>();
            if (!string.IsNullOrEmpty(UserManager.Current.TraderLayoutIndexNew))
            {
                Array.ForEach(UserManager.Current.TraderLayoutIndexNew.Split(','), o =>
                 {
                     if (Enum.TryParse(o, out TradeLayoutControlType re))
                     {
                         controlTypes.Add(re);
                     }
                 });
            }
            return controlTypes;
        }
        /// <summary>
        /// Receives the new comma-separated layout string after each assignment to
        /// TraderLayoutIndexNew that changes it.
        /// </summary>
        public event Action<string> LayoutChangedNew;

        /// <summary>
        /// Double-checked lazy creation: the outer check avoids locking after creation, and the
        /// inner check stops two threads from both constructing an instance.
        /// </summary>
        public static UserManager Current
        {
            get
            {
                if (_current == null)
                {
                    lock (lockobject)
                    {
                        if (_current == null)
                        {
                            _current = new UserManager();
                        }
                    }
                }
                return _current;
            }
        }
        /// <summary>
        /// Backed directly by TradeSettings.Common.SecuritySearchLock with no caching.
        /// </summary>
        public bool IsMainCodeLocked
        {
            get
            {
                return ConfigAccessor.GetProperty<TradeSettings,bool>(s=>s.Common.SecuritySearchLock);
            }
            set
            {
                ConfigAccessor.SetProperty<TradeSettings,bool>(s=>s.Common.SecuritySearchLock,value);
            }
        }

        /// <summary>
        /// Calls with a blank code, or made without a running WPF Application, are dropped.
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

            // While locked, a request gets through only if it repeats the current main code with
            // IsQryPosSet set, whatever kind of code it is. Otherwise the request is posted to the
            // dispatcher and handled later on the UI thread.
            if (IsMainCodeLocked)
            {
                if (mainCodeArgs.newCode.DisplayCode == MainCode.DisplayCode && mainCodeArgs.IsQryPosSet)
                {
                    Application.Current.Dispatcher.BeginInvoke(SetMaincodeAction, mainCodeArgs);
                }
                return;
            }
            Application.Current.Dispatcher.BeginInvoke(SetMaincodeAction, mainCodeArgs);
        }

        /// <summary>
        /// Stock-option and subject codes leave MainCode unchanged, yet the main-code-changed event
        /// is raised for every code, carrying its InstrumentId and the caller's flags.
        /// </summary>
        private void SetMainCode(MainCodeArgs mainCodeArgs)
        {
            if (!mainCodeArgs.newCode.IsStockOptionSubject()&&!mainCodeArgs.newCode.IsStockOption())
            {
                MainCode = mainCodeArgs.newCode;
            }
            
            AppService.GetService<IConsoleEventService>().InvokeMainCodeChanged(new MainCodeChangedArg { Symbol = mainCodeArgs.newCode.InstrumentId, newPositionInfo = mainCodeArgs.newPositionInfo,IsNeedSendParent= mainCodeArgs.IsNeedSendParent, IsQryPosSet = mainCodeArgs.IsQryPosSet, ForceSkip = mainCodeArgs.ForceSkip });
        }
    }
}

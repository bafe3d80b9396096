/*
 * Keeps one shared AppManager, created on first use, that holds the futures and stock-option trade
 * main windows and their widget containers, the embed-mode flag and the shutdown steps. Embed mode
 * is read from the main broker account's entry in TradePersonConfig and cached in a nullable
 * field; setting it writes the value back to config. ManualClose refuses to close while the grid
 * strategy service returns any strategy, otherwise it runs CloseAll. CloseAll and
 * StockOptionCloseAll each shut their own side, and whichever finds no trade callers left on
 * either side also closes the shared trade data center and quote manager.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Flight.Product.Windows;
using Flight.Quote;
using Flight.Sdk;
using Flight.Sdk.Business;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;

namespace Flight.Product
{
    public class AppManager
    {
        /// <summary>
        /// Backing field for GetInstance; null until the first call creates the instance.
        /// </summary>
        private static AppManager _controlManage;

        private static object _lockobj = new object();

        private PrivotecMessageProcess privotecMessageProcess;

        public static AppManager GetInstance()
        {
            // Double-checked locking: the outer test avoids the lock once an instance exists, and
            // the inner test stops two threads that both saw null from each creating one.
            if (_controlManage == null)
            {
                lock (_lockobj)
                {
                    if (_controlManage == null)
                    {
                        _controlManage = new AppManager();
                    }
                }
            }
            return _controlManage;
        }

        /// <summary>
        /// 期权交易主界面打开子窗体列表
        /// </summary>
        public List<Window> StockOptionChildrenWindows = new List<Window>();
        public Window ParentWindow
        {
            get { return _parentWindow; }
            set { _parentWindow = value; }
        }
        public AppManager()
        {
            privotecMessageProcess = new PrivotecMessageProcess();
            // Reads TradeNotifyManager.Instance so its getter runs as part of building AppManager;
            // the local is not used afterwards.
            var notify = TradeNotifyManager.Instance;
        }

        #region APP全局变量
        private Window _parentWindow = null;

        /// <summary>
        /// 交易主界面容器
        /// </summary>
        private Widget _tradeMainWidget;
        public Widget TradeMainWidget
        {
            get { return _tradeMainWidget; }
            set { _tradeMainWidget = value; }
        }

        /// <summary>
        ///交易主窗口
        /// </summary>
        private TradeWindow _tradeMainWindow;
        public TradeWindow TradeMainWindow
        {
            get { return _tradeMainWindow; }
            set { _tradeMainWindow = value; }
        }

        /// <summary>
        /// 期权交易主界面容器
        /// </summary>
        private Widget _stockOptionTradeMainWidget;
        public Widget StockOptionTradeMainWidget
        {
            get { return _stockOptionTradeMainWidget; }
            set { _stockOptionTradeMainWidget = value; }
        }

        /// <summary>
        /// 期权交易主窗口
        /// </summary>
        private TradeWindow _stockOptionTradeMainWindow;
        public TradeWindow StockOptionTradeMainWindow
        {
            get { return _stockOptionTradeMainWindow; }
            set { _stockOptionTradeMainWindow = value; }
        }

        /// <summary>
        /// 是否正在嵌入期货交易平台
        /// </summary>
        public bool IsEmbeding { get; set; } = false;

        /// <summary>
        /// Null means embed mode has not yet been loaded from config or set.
        /// </summary>
        private bool? _embed;
        /// <summary>
        /// 嵌入交易平台模式
        /// </summary>
        public bool Embed
        {
            get
            {
                // Config is looked up only while _embed is null. With no main broker account, or
                // no config entry for it, false is returned and _embed stays null, so the next
                // read looks again.
                if (_embed == null)
                {
                    var brokerAccount = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
                    if (brokerAccount == null)
                    {
                        return false;
                    }
                    var cfg = AppService.ConfigAccessor.Get<TradePersonConfig>()
                        .Accounts.Where(r => r.Id == brokerAccount.AccountID).FirstOrDefault();
                    if (cfg != null)
                        _embed = cfg.EmbedMode;
                }
                // Comparing with true maps both null and false to false.
                return _embed == true;
            }
            set
            {
                // A lifted bool? comparison: null equals neither true nor false, so the first set
                // after startup always goes on to save.
                if (_embed == value)
                    return;
                // The cache is updated before the account check, so without a main broker account
                // the new value is kept in memory but not saved.
                _embed = value;
                var brokerAccount = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
                if (brokerAccount == null)
                {
                    return;
                }
                var cfg = AppService.ConfigAccessor.Get<TradePersonConfig>();
                var accountcfg = cfg.Accounts.Where(r => r.Id == brokerAccount.AccountID).FirstOrDefault();
                if (accountcfg == null)
                {
                    // Adds an entry for the main broker account when none exists, so the mode has
                    // somewhere to be stored.
                    accountcfg = new AccountConfig()
                    {
                        Id = brokerAccount.AccountID,
                    };
                    cfg.Accounts.Add(accountcfg);
                }
                accountcfg.EmbedMode = value;
                // Writes the whole TradePersonConfig back, including any account entry just added.
                AppService.ConfigAccessor.Set(cfg);
            }
        }

        private const uint EMBED_SHOW = 5; //WindowStyle.SW_SHOW;
        private const uint UNEMBED_SHOW = 0;

        /// <summary>
        /// 发送嵌入交易平台指令
        /// </summary>
        public void SendEmbedMessage(bool embed)
        {
            // Builds "main window handle|Embed message id|show flag", with EMBED_SHOW in the third
            // field when embedding and UNEMBED_SHOW (0) otherwise, and sends it as a WindowControl
            // message.
            var param = string.Format("{0}|{1}|{2}", UserManager.Current.MainWindowHandle, (int)WindowsMessage.Embed, embed ? EMBED_SHOW : UNEMBED_SHOW);
            ApiController.Instance.Send(MsgType.WindowControl, param);
        }

        #endregion


        /// <summary>
        /// 获取已打开的窗口
        /// </summary>
        /// <returns></returns>
        public T GetOpenedWin<T>() where T : TradeWindow
        {
            // Returns the first open window in WindowsControlCenter's list that is a T, or null
            // when none matches.
            var result = default(T);
            foreach (var win in WindowsControlCenter.instance.ListWindows)
            {
                if (win is T destWin)
                {
                    result = destWin;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 关闭方法
        /// </summary>
        /// <returns></returns>
        public bool ManualClose()
        {
            // Any strategy from the grid strategy service blocks closing: a dialog names its
            // strategy type and false tells the caller to keep the application open.
            GridStrategyInfo strater = AppService.GetService<IGridStrategyManageService>().GetStrategyInfos().FirstOrDefault();
            if (strater != null)
            {
                var dw = new DialogWindow(DialogWindowType.OK, new DialogWindowViewModel()
                {
                    Title = "提示",
                    ContentText = $"{strater.StrategyType.GetDescription()}运行中，请结束运行后再关闭交易软件",
                    RightButtonText = ""
                });
                dw.ShowDialog();
                return false;
            }
            CloseAll();
            return true;
        }

        /// <summary>
        /// 关闭方法
        /// </summary>
        /// <returns></returns>
        public void CloseAll()
        {

            IsEmbeding = false;

            // Column widths and the main code's instrument id are saved first, while the futures
            // user state and windows still exist.
            QueryConfigsManager.Instance.UpdateColumnWidth();

            // 退出保存自选列表编码
            AppService.ConfigAccessor.SetProperty((TradeSettings s) => s.Common.LastSymbolBeforeExit, UserManager.Current.MainCode.InstrumentId);
            // ParentWindow is pointed at the application's main window, since the trade windows
            // are about to close.
            _parentWindow = Application.Current.MainWindow;
            // 退出前需要先释放Debugger和html资源
            PrivotecWindow.DisposeAllInWidget(this._tradeMainWidget);

            _tradeMainWidget = null;
            _tradeMainWindow = null;
            // Closes every TradeWindow except StockOptionTradeMainWindow, in reverse list order,
            // so the stock-option side stays open; the loop runs over the filtered list built
            // here, not over ListWindows.
            var listWindows = WindowsControlCenter.instance.ListWindows?.FindAll(o => o is TradeWindow && !(o is StockOptionTradeMainWindow));
            listWindows.Reverse();
            listWindows.ForEach(x => { x?.Close(); });

            // The cached futures flight state is reset to Unkown before the main trade callers are
            // removed.
            AppService.GetService<IFlightCacheService>().SetFlightState(FlightState.Unkown);
            // 关闭交易API连接

            AppService.GetService<ITradeCallerManagerService>().RemoveAllMainTradeCaller();
            //行情
            if (AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() == 0
                && AppService.GetService<IStockOptionTradeCallerManagerService>().GetTradeCallersCount() == 0)
            {
                AppService.GetService<ITradeDataCenterService>().Close();
                // Clearing the instance disposes it (the setter does), so the next login has to
                // build a fresh quote manager instead of reusing a disposed one.
                QuoteManager.Instance = null;
            }
        }

        /// <summary>
        /// 关闭方法
        /// </summary>
        /// <returns></returns>
        public void StockOptionCloseAll()
        {
            // Stock-option counterpart of CloseAll: clears its window and widget references,
            // closes the windows recorded in StockOptionChildrenWindows, then every TradeWindow
            // other than TradeMainWindow.
            _parentWindow = Application.Current.MainWindow;
            _stockOptionTradeMainWindow = null;
            _stockOptionTradeMainWidget = null;
            QueryConfigsManager.Instance.UpdateColumnWidth();
            if (StockOptionChildrenWindows.Count > 0)
            {
                // ToList copies the child list first, so the loop is unaffected if closing a
                // window changes StockOptionChildrenWindows.
                StockOptionChildrenWindows.ToList().ForEach(x => { x?.Close(); });
            }
            var listWindows = WindowsControlCenter.instance.ListWindows?.FindAll(o => o is TradeWindow && !(o is TradeMainWindow));
            listWindows.Reverse();
            listWindows.ForEach(x => { x?.Close(); });

            AppService.GetService<IFlightCacheService>().SetStockOptionFlightState(FlightState.Unkown);
            // Both the cached stock-option state and the current stock-option user's state are
            // reset to Unkown.
            StockOptionUserManager.Current.CurrentFlightState=FlightState.Unkown;
            // 关闭交易API连接
            AppService.GetService<IStockOptionTradeCallerManagerService>().RemoveAllMainTradeCaller();
            //行情
            if (AppService.GetService<IStockOptionTradeCallerManagerService>().GetTradeCallersCount() == 0
                && AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() == 0)
            {
                AppService.TradeDataCenter.Close();
                QuoteManager.Instance = null;
            }
        }

    }
}

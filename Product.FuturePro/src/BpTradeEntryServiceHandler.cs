/*
 * Passes each window-opening, menu and account-exit request, with its defaults, unchanged to an
 * ITradeEntryService proxy taken from DataProcessService, so nothing is shown or decided in this
 * process and each call returns once the proxy call returns.
 */
using Flight.API;
using Flight.Base;
using Privotec.Interface;

namespace Product.FuturePro
{
    /// <summary>
    /// The trade entries (main window, login, strategy and account windows) asked for in a window
    /// process: the data process's TradeEntryServiceHandler takes them, so one place opens them.
    /// </summary>
    public class BpTradeEntryServiceHandler : ITradeEntryService
    {
        private readonly ITradeEntryService _remote = DataProcessService.Get<ITradeEntryService>();

        /// <summary>
        /// A null companyName is sent as null.
        /// </summary>
        public void ShowFuturewMainWindow(StartType startType = StartType.NormalMode, string companyName = null) => _remote.ShowFuturewMainWindow(startType, companyName);

        public void SendMessageWithLogin(StartType startType, MsgType msgType, string msg) => _remote.SendMessageWithLogin(startType, msgType, msg);

        public void ShowStrategyManagementWindow(TabPage page = TabPage.SmartOrder) => _remote.ShowStrategyManagementWindow(page);

        public void ShowMultiAccoutWindow() => _remote.ShowMultiAccoutWindow();

        public void ShowMultiAddAccoutWindow() => _remote.ShowMultiAddAccoutWindow();

        /// <summary>
        /// Futures and stock-option exits are separate remote calls that share the TraderStation
        /// default.
        /// </summary>
        public void ExitAccount(StartType startType = StartType.TraderStation) => _remote.ExitAccount(startType);

        /// <summary>
        /// Defaults are the FuncPageGroup window and no confirmation; OpenStockOptionFuncMenu uses
        /// the same.
        /// </summary>
        public void OpenFutureFuncMenu(StartType startType, WindowType windowType = WindowType.FuncPageGroup, bool isNeedConfirmWindow = false) => _remote.OpenFutureFuncMenu(startType, windowType, isNeedConfirmWindow);

        /// <summary>
        /// A null security is passed through as given.
        /// </summary>
        public void ShowArbitrageOrderWindow(string security = null) => _remote.ShowArbitrageOrderWindow(security);

        public void ShowDiySettingWindow(bool gotoStrategySetting = false) => _remote.ShowDiySettingWindow(gotoStrategySetting);

        public void StockOptionExitAccount(StartType startType = StartType.TraderStation) => _remote.StockOptionExitAccount(startType);

        public void OpenStockOptionFuncMenu(StartType startType, WindowType windowType = WindowType.FuncPageGroup, bool isNeedConfirmWindow = false) => _remote.OpenStockOptionFuncMenu(startType, windowType, isNeedConfirmWindow);
    }
}

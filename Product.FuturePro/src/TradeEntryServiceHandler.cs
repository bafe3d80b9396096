using Flight.API;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Interface;
using Privotec.Interface.Rpc;

namespace Product.FuturePro
{
    /// <summary>
    /// The trade entries in the data process. Logging in and the main trade window go through the
    /// data process's FutureOrderHelper (IFutureOrderHelperService), which logs in first where no
    /// account is logged in; the other windows are asked of the trading module as it reads its
    /// messages (ShowWindow with the number of the WindowType). A function menu's window is asked
    /// once an account of its kind is logged in, else the login starts with the menu's start type,
    /// which opens that window after it.
    /// </summary>
    public class TradeEntryServiceHandler : ITradeEntryService
    {
        private static IFutureOrderHelperService OrderHelper => AppService.GetService<IFutureOrderHelperService>();

        private static void ShowWindow(WindowType windowType) => OrderHelper.SendPrivotecMsgAsync(MsgType.ShowWindow, ((int)windowType).ToString());

        public void ShowFuturewMainWindow(StartType startType = StartType.NormalMode, string companyName = null) => OrderHelper.ShowFuturewMainWindow(startType, companyName);

        public void SendMessageWithLogin(StartType startType, MsgType msgType, string msg)
        {
            OrderHelper.ShowFuturewMainWindow(startType);
            OrderHelper.SendPrivotecMsgAsync(msgType, msg);
        }

        public void ShowStrategyManagementWindow(TabPage page = TabPage.SmartOrder) => ShowWindow(WindowType.StrategyManagement);

        public void ShowMultiAccoutWindow() => OrderHelper.ShowMultiAccoutWindow();

        public void ShowMultiAddAccoutWindow() => OrderHelper.LoginFuture(StartType.MultiAccountControl);

        public void ExitAccount(StartType startType = StartType.TraderStation) => OrderHelper.ExcuteExitCurrentAccount();

        public void OpenFutureFuncMenu(StartType startType, WindowType windowType = WindowType.FuncPageGroup, bool isNeedConfirmWindow = false)
        {
            if (FlightCacheHelper.FuturesLoginState == FlightState.NoLogin)
                OrderHelper.LoginFuture(startType);
            else
                ShowWindow(windowType);
        }

        public void ShowArbitrageOrderWindow(string security = null) => ShowWindow(WindowType.DiyArbitrageTrade);

        public void ShowDiySettingWindow(bool gotoStrategySetting = false) => ShowWindow(gotoStrategySetting ? WindowType.StrategyManagement : WindowType.DiyArbitrageTrade);

        public void StockOptionExitAccount(StartType startType = StartType.TraderStation) => ShowWindow(WindowType.Login);

        public void OpenStockOptionFuncMenu(StartType startType, WindowType windowType = WindowType.FuncPageGroup, bool isNeedConfirmWindow = false)
        {
            if (FlightCacheHelper.StockOptionLoginState == FlightState.NoLogin)
                OrderHelper.LoginStockOption(startType);
            else
                OrderHelper.SendPrivotecMsgAsync(MsgType.ShowStockOptionWindow, ((int)windowType).ToString());
        }
    }
}

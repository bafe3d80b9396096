using Flight.API;
using Flight.Base;
using Privotec.Interface;

namespace Product.FuturePro
{
    /// <summary>
    /// The trade entries in the data process: each is handed to the trading module as the Flight.API
    /// message it acts on (the start type first, then the window to show), through ApiController.
    /// </summary>
    public class TradeEntryServiceHandler : ITradeEntryService
    {
        private static void Send(MsgType msgType, string msg) => ApiController.Instance.SendAsync(msgType, msg ?? string.Empty);

        private static void Start(StartType startType) => Send(MsgType.ChangeStartType, ((int)startType).ToString());

        public void ShowFuturewMainWindow(StartType startType = StartType.NormalMode, string companyName = null)
        {
            Start(startType);
            if (!string.IsNullOrEmpty(companyName))
            {
                Send(MsgType.CompanyName, companyName);
            }
            Send(MsgType.ShowWindow, nameof(WindowType.FuncPageGroup));
        }

        public void SendMessageWithLogin(StartType startType, MsgType msgType, string msg)
        {
            Start(startType);
            Send(msgType, msg);
        }

        public void ShowStrategyManagementWindow(TabPage page = TabPage.SmartOrder) => Send(MsgType.ShowWindow, page.ToString());

        public void ShowMultiAccoutWindow() => Send(MsgType.ShowWindow, nameof(ShowMultiAccoutWindow));

        public void ShowMultiAddAccoutWindow() => Send(MsgType.ShowWindow, nameof(ShowMultiAddAccoutWindow));

        public void ExitAccount(StartType startType = StartType.TraderStation)
        {
            Start(startType);
            Send(MsgType.ShowExitWindow, string.Empty);
        }

        public void OpenFutureFuncMenu(StartType startType, WindowType windowType = WindowType.FuncPageGroup, bool isNeedConfirmWindow = false)
        {
            Start(startType);
            Send(MsgType.ShowWindow, windowType.ToString());
        }

        public void ShowArbitrageOrderWindow(string security = null) => Send(MsgType.ShowWindow, security ?? nameof(ShowArbitrageOrderWindow));

        public void ShowDiySettingWindow(bool gotoStrategySetting = false) => Send(MsgType.ShowWindow, nameof(ShowDiySettingWindow));

        public void StockOptionExitAccount(StartType startType = StartType.TraderStation) => ExitAccount(startType);

        public void OpenStockOptionFuncMenu(StartType startType, WindowType windowType = WindowType.FuncPageGroup, bool isNeedConfirmWindow = false) => OpenFutureFuncMenu(startType, windowType, isNeedConfirmWindow);
    }
}

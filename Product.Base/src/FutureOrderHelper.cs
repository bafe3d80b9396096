/*
 * Bridges the quote application and an in-process trade module. From FlightCache's futures and
 * stock-option states it decides whether a request must first start the trade side or can be sent
 * straight away as a MsgType message through SendPrivotecMsgAsync. LoginFuture and
 * LoginStockOption start the trade side by building a Key=Value argument list that StartTradeMain
 * and StartStockOptionTradeMain pass to ApiController. Replies arrive through ReciveFlightMsg,
 * which forwards them to ReciveFlightMsgAction, while the Recive* methods parse comma- and
 * pipe-separated payloads into position, resting, stop and condition lists and raise the matching
 * events. Two static fields are shared: the securities whose positions are watched and the
 * security currently shown. Both are folded into the start arguments at the next login.
 */
using Flight.API;
using Flight.BusinessModule;
using Flight.TradeCenter;
using Privotec.CompositeControl;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.Sdk.FuturePro;
using Privotec.Sdk.ModuleModel;
using Privotec.Sdk.QuoteReplay;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;
using StartType = Flight.API.StartType;

namespace Product.Base
{
    /// <summary>
    /// 主要处理启动流程，接收流程消息处理逻辑，发送消息给交易端
    /// </summary>
    public class FutureOrderHelper
    {

        /// <summary>
        /// 消息接收方法
        /// </summary>
        public static Action<MsgType, string> ReciveFlightMsgAction;
 
        /// <summary>
        /// 仓位线监听的品种
        /// </summary>
        private static List<Security> PositonLineSecurityList = new List<Security>();

        /// <summary>
        /// 收到交易显隐切换消息，用于区分独立或展开窗口形式
        /// </summary>
        public static event Action OnTradeToolBarVisibleChanged;

        /// <summary>
        /// 接收消息
        /// <param name="msgType">消息ID</param>
        /// <param name="msg">消息体</param>
        /// </summary>
        private static void ReciveFlightMsg(int msgType, string msg)
        {
            // Debugger.Log only produces output while a debugger is attached, so this trace is
            // seen only under a debugger. The id arrives as an int and is cast to MsgType without
            // a range check, so an unknown id reaches the handler as an unnamed enum value.
            Debugger.Log(0, "", ("接收消息:" + msgType.ToString() + "@@@" + msg + "\r\n"));
            // This method is registered as the ReceiveDllMsgAction callback in StartTradeMain and
            // StartStockOptionTradeMain. Invoke is called directly, so ReciveFlightMsgAction has
            // to be assigned before the trade side starts sending, otherwise a
            // NullReferenceException is thrown here.
            ReciveFlightMsgAction.Invoke((MsgType)msgType, msg);
        }

        /// <summary>
        /// 发送消息,方法内部已使用异步线程,外部调用无须使用异步线程
        /// </summary>
        public static void SendPrivotecMsgAsync(MsgType msgType, string msg)
        {
            // The enum is sent as its int value. Apart from the two start messages, every outgoing
            // message in this class passes through here.
            ApiController.Instance.NotifyReciveDllMsgAsync((int)msgType, msg);
        }

        /// <summary>
        /// 退出当前账户
        /// </summary>
        public static event Action ExitCurrentAccount;

        /// <summary>
        /// 退出当前股票期权账户
        /// </summary>
        public static event Action StockOptionExitCurrentAccount;

        /// <summary>
        /// 股票期权交易窗口
        /// </summary>
        public static void ShowStockOptionMainWindow(StartType startType = StartType.StockOption, string companyName = "")
        {
            // Three-way dispatch on the stock-option state. Initial starts the trade side through
            // LoginStockOption, while Close and Opened only send a switch message, carrying
            // StockOptionFirstEnter or ShowStockOptionWindow as the enum's numeric text.
            if (FlightCache.stockOptionFlightState == StockOptionFlightState.Initial)
            {
                LoginStockOption(startType, companyName);
            }
            else if (FlightCache.stockOptionFlightState == StockOptionFlightState.Close)
            {
                SendPrivotecMsgAsync(MsgType.SwitchStockOptionFlight, ((int)WindowSwitchType.StockOptionFirstEnter).ToString());
            }
            else if (FlightCache.stockOptionFlightState == StockOptionFlightState.Opened)
            {
                SendPrivotecMsgAsync(MsgType.SwitchStockOptionFlight, ((int)WindowSwitchType.ShowStockOptionWindow).ToString());
            }
        }

        /// <summary>
        /// 交易窗口
        /// </summary>
        public static void ShowFuturewMainWindow(StartType startType = StartType.FrontClickOrder, string companyName = null)
        {
            // Same dispatch as ShowStockOptionMainWindow but on FlightCache.flightState.
            // companyName is used only in the Initial case, where it becomes the OtherMsg start
            // argument; the null default interpolates as an empty value, giving "OtherMsg=".
            if (FlightCache.flightState == FlightState.Initial)
            {
                LoginFuture(startType, companyName);
            }
            else if (FlightCache.flightState == FlightState.Close)
            {
                SendPrivotecMsgAsync(MsgType.SwitchFlight, ((int)WindowSwitchType.FirstEnter).ToString());
            }
            else if (FlightCache.flightState == FlightState.Opened)
            {
                SendPrivotecMsgAsync(MsgType.SwitchFlight, ((int)WindowSwitchType.ShowFlightWindow).ToString());
            }
        }

        /// <summary>
        /// 交易窗口
        /// </summary>
        public static void ShowMultiAccoutWindow()
        {
            // Only Initial triggers a login, here with StartType.MultiAccount. Both Close and
            // Opened send the MultiAccout switch instead.
            if (FlightCache.flightState == FlightState.Initial)
            {
                LoginFuture(StartType.MultiAccount);
            }
            else
            {
                SendPrivotecMsgAsync(MsgType.SwitchFlight, ((int)WindowSwitchType.MultiAccout).ToString());
            }
        }

        /// <summary>
        /// The security is pushed to the quote and trade sides first. SendFutureProcessStrMessage
        /// stores it as the current security before its first await, so a login started below
        /// carries its code as Code=. DIY arbitrage markets return before that assignment and are
        /// the exception.
        /// </summary>
        public static void WarnShowFutureWin(Security security)
        {
            SendFutureProcessStrMessage(security);
            Code_F f = new Code_F(security.Code.ToString());
            // Stock options and their underlyings go to the stock-option trade side, and anything
            // else goes to futures. Unlike ShowStockOptionMainWindow and ShowFuturewMainWindow,
            // the Opened case here uses the Show… message types rather than Switch….
            if (f.IsStockOption() || f.IsStockOptionSubject())
            {
                if (FlightCache.stockOptionFlightState == StockOptionFlightState.Initial)
                    LoginStockOption(StartType.StockOption);
                else if (FlightCache.stockOptionFlightState == StockOptionFlightState.Close)
                    SendPrivotecMsgAsync(MsgType.SwitchStockOptionFlight, ((int)WindowSwitchType.StockOptionFirstEnter).ToString());
                else if (FlightCache.stockOptionFlightState == StockOptionFlightState.Opened)
                    SendPrivotecMsgAsync(MsgType.ShowStockOptionFlight, ((int)WindowSwitchType.ShowStockOptionWindow).ToString());
            }
            else
            {
                if (FlightCache.flightState == FlightState.Initial)
                    LoginFuture(StartType.FrontClickOrder);
                else if (FlightCache.flightState == FlightState.Close)
                    SendPrivotecMsgAsync(MsgType.SwitchFlight, ((int)WindowSwitchType.FirstEnter).ToString());
                else if (FlightCache.flightState == FlightState.Opened)
                    SendPrivotecMsgAsync(MsgType.ShowFlight, ((int)WindowSwitchType.ShowFlightWindow).ToString());
            }

        }


        /// <summary>
        /// 打开股票期权账户相关功能界面
        /// </summary>
        /// <param name="windowType"></param>
        /// <param name="isNeedConfirmWindow">是否需要弹登录提示框</param>
        public static void OpenStockOptionFuncMenu(StartType startType, WindowType windowType = WindowType.NULL, bool isNeedConfirmWindow = false)
        {
            // Initial and Close both take the login path, which may ask for confirmation first.
            // When the side is open, LowFrontTrade only raises OnTradeToolBarVisibleChanged and
            // sends nothing. Other start types send windowType as the switch payload, and
            // windowType defaults to WindowType.NULL.
            if (FlightCache.stockOptionFlightState == StockOptionFlightState.Initial || FlightCache.stockOptionFlightState == StockOptionFlightState.Close)
            {
                OpenStockOptionLogin(startType, "", isNeedConfirmWindow);
            }
            else
            {
                if (startType == StartType.LowFrontTrade)
                {
                    OnTradeToolBarVisibleChanged?.Invoke();
                    return;
                }
                SendPrivotecMsgAsync(MsgType.SwitchStockOptionFlight, ((int)windowType).ToString());
            }
        }

        /// <summary>
        /// 打开期货账户相关功能界面
        /// </summary>
        /// <param name="windowType"></param>
        /// <param name="isNeedConfirmWindow">是否需要弹登录提示框</param>
        public static void OpenFutureFuncMenu(StartType startType, WindowType windowType = WindowType.NULL, bool isNeedConfirmWindow = false)
        {

            // Futures counterpart of OpenStockOptionFuncMenu, with the same LowFrontTrade
            // short-cut and SwitchFlight as the message type.
            if (FlightCache.flightState == FlightState.Initial || FlightCache.flightState == FlightState.Close)
            {
                OpenLogin(startType, "", isNeedConfirmWindow);

            }
            else
            {
                if (startType == StartType.LowFrontTrade)
                {
                    OnTradeToolBarVisibleChanged?.Invoke();
                    return;
                }
                SendPrivotecMsgAsync(MsgType.SwitchFlight, ((int)windowType).ToString());
            }
        }

        /// <summary>
        /// 没有开启交易则开启交易后再发送相应的消息给交易端，以避免上传数据延迟导致的交易端无法正常显示预警
        /// </summary>
        /// <param name="startType"></param>
        public static void SendMessageWithLogin(StartType startType, MsgType msgType, string msg)
        {
            // When the futures side is not open, msg is not sent as msgType; it travels as the
            // OtherMsg start argument of the login instead. msgType is therefore used only on the
            // already-open path.
            if (FlightCache.flightState == FlightState.Initial || FlightCache.flightState == FlightState.Close)
            {
                OpenLogin(startType, msg);
            }
            else
            {
                SendPrivotecMsgAsync(msgType, msg);
            }
        }

        /// <summary>
        /// 退出账户弹框提示
        /// </summary>
        /// <param name="startType"></param>
        public static void ExitAccount(StartType startType = StartType.ExitAccount)
        {
            // Progress is uploaded before any dialog is shown, so it happens even if the user then
            // cancels the exit.
            ActivityManager.UploadActivitiesProgress(true);
            // Running smart-trade strategies are checked for the main broker account. When
            // TradeCallerManager.Main is null, a null account is passed.
            if (SmartTradeManager.GetInstance().IsHaveRunningSmartTradeStrategy(TradeCallerManager.Main?.BrokerAccount))
            {
                var result = DialogWindowShow.Show(
                             $"智能交易正在运行,继续关闭后将结束智能交易",
                                 "提示",
                                 "继续关闭",
                                 "取消");
                // OK and None abandon the exit. Button1 stops the running strategies first and
                // then closes the futures trade window with ExitFlight. Any other result does
                // nothing.
                if (result == StandardDialogResult.OK || result == StandardDialogResult.None)
                    return;
                else if (result == StandardDialogResult.Button1)
                {
                    SmartTradeManager.GetInstance().StopRunningSmartTradeStrategy(
                        TradeCallerManager.Main?.BrokerAccount);
                    SendPrivotecMsgAsync(MsgType.CloseFlight, ((int)WindowSwitchType.ExitFlight).ToString());
                }
            }
            else
            {
                var result = DialogWindowShow.Show(
                             $"您确定要退出当前账号，切换至其他已登录账号吗？",
                                 "提示信息",
                                 "退出当前账号",
                                 "退出交易");
                // None cancels. Button1 exits only the current account through the
                // ExitCurrentAccount event. Every other result closes the whole futures trade
                // window with ExitFlight.
                if (result == StandardDialogResult.None)
                    return;
                else if (result == StandardDialogResult.Button1)
                {
                    ExcuteExitCurrentAccount();
                }
                else
                    SendPrivotecMsgAsync(MsgType.CloseFlight, ((int)WindowSwitchType.ExitFlight).ToString());
            }
        }

        /// <summary>
        /// 退出股票期权账户
        /// </summary>
        /// <param name="startType"></param>
        public static void StockOptionExitAccount(StartType startType = StartType.ExitAccount)
        {
            var result = DialogWindowShow.Show(
                        $"您确定要退出当前账号，切换至其他已登录账号吗？",
                            "提示信息",
                            "退出当前账号",
                            "退出交易");
            // Same three-way choice as the plain branch of ExitAccount, without the smart-trade
            // check. Here the full close uses CloseStockOptionFlight.
            if (result == StandardDialogResult.None)
                return;
            else if (result == StandardDialogResult.Button1)
            {
                StockOptionExcuteExitCurrentAccount();
            }
            else
                SendPrivotecMsgAsync(MsgType.CloseStockOptionFlight, ((int)WindowSwitchType.ExitFlight).ToString());
        }

        /// <summary>
        /// 退出当前期货账号
        /// </summary>
        public static void ExcuteExitCurrentAccount()
        {
            // The work is left to subscribers of ExitCurrentAccount. With no subscriber nothing
            // happens and no message reaches the trade side.
            if (ExitCurrentAccount != null)
            {
                ExitCurrentAccount();
            }
        }

        /// <summary>
        /// 退出当前股票期权账号
        /// </summary>
        public static void StockOptionExcuteExitCurrentAccount()
        {
            // Stock-option twin of ExcuteExitCurrentAccount, raising StockOptionExitCurrentAccount
            // when it has subscribers.
            if (StockOptionExitCurrentAccount != null)
            {
                StockOptionExitCurrentAccount();
            }
        }

        public static void SimulatedTradeOpenLogin(StartType startType, string otherMessage)
        {
            MessageBoxControl pbContentControl = new MessageBoxControl("您当前未登录星河账号，无法使用模拟交易\n是否去登录星河账号？", message_box_button_type.OkCancel);
            PrivotecWindow pbWindow = new PrivotecWindow(false, false);
            pbWindow.Content = pbContentControl;
            pbWindow.Width = 310;
            pbWindow.Height = 170;
            pbWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            pbWindow.Focus();
            pbWindow.Loaded += TipWindow_Loaded;
            pbWindow.Title = "提示";
            // ShowDialog blocks until the tip closes, and only a true result continues. A closed
            // futures side is then explicitly closed with CloseFlightType.Default before the
            // restart is requested.
            if (pbWindow.ShowDialog().Value)
            {
                if (FlightCache.flightState == FlightState.Close)
                    SendPrivotecMsgAsync(MsgType.CloseFlight, ((int)CloseFlightType.Default).ToString());
                Helpers.NotifyRestart(false);
            }
        }

        /// <summary>
        /// 打开登录界面
        /// </summary>
        /// <param name="startType"></param>
        public static void OpenLogin(StartType startType, string otherMsg, bool isNeedConfirmWindow = false)
        {
            // With isNeedConfirmWindow false, the method logs in at once and returns from the else
            // branch. With it true, only a Button1 result reaches the login below, and any other
            // choice leaves without action.
            StandardDialogResult result = StandardDialogResult.OK;
            if (isNeedConfirmWindow)
            {
                result = DialogWindowShow.Show(
                                $"期货账户未登录，请登录交易账户。",
                                    "交易账户未登录",
                                    "登录",
                                    "取消");
            }
            else
            {
                // A Close state is first followed by an explicit CloseFlight with
                // CloseFlightType.Default before LoginFuture starts the trade side again. Initial
                // goes straight to login.
                if (FlightCache.flightState == FlightState.Close)
                {
                    SendPrivotecMsgAsync(MsgType.CloseFlight, ((int)CloseFlightType.Default).ToString());
                }
                LoginFuture(startType, otherMsg);
                return;
            }
            if (result == StandardDialogResult.Button1 || !isNeedConfirmWindow)
            {
                if (FlightCache.flightState == FlightState.Close)
                {
                    SendPrivotecMsgAsync(MsgType.CloseFlight, ((int)CloseFlightType.Default).ToString());
                }
                LoginFuture(startType, otherMsg);
            }

        }

        /// <summary>
        /// 打开股票期权登录界面
        /// </summary>
        /// <param name="startType"></param>
        public static void OpenStockOptionLogin(StartType startType, string otherMsg, bool isNeedConfirmWindow = false)
        {
            StandardDialogResult result = StandardDialogResult.OK;
            if (isNeedConfirmWindow)
            {
                result = DialogWindowShow.Show(
                                $"股票期权账户未登录，请登录交易账户。",
                                    "交易账户未登录",
                                    "登录",
                                    "取消");
            }
            else
            {
                // Same flow as OpenLogin, but a closed stock-option side is closed with
                // CloseStockOptionFlight and CloseFlightType.StockOption before LoginStockOption
                // runs.
                if (FlightCache.stockOptionFlightState == StockOptionFlightState.Close)
                {
                    SendPrivotecMsgAsync(MsgType.CloseStockOptionFlight, ((int)CloseFlightType.StockOption).ToString());
                }
                LoginStockOption(startType, otherMsg);
                return;
            }
            if (result == StandardDialogResult.Button1 || !isNeedConfirmWindow)
            {
                if (FlightCache.stockOptionFlightState == StockOptionFlightState.Close)
                {
                    SendPrivotecMsgAsync(MsgType.CloseStockOptionFlight, ((int)CloseFlightType.StockOption).ToString());
                }
                LoginStockOption(startType, otherMsg);
            }

        }

        /// <summary>
        /// 触发双击指定价格委托事件
        /// </summary>
        public static void ClosePriceOrder()
        {
            // Sent as a CloseFlight message whose payload is ClosePriceOrder.
            // HandleSecurityChanged sends this before the new code.
            SendPrivotecMsgAsync(MsgType.CloseFlight, ((int)WindowSwitchType.ClosePriceOrder).ToString());
        }

        /// <summary>
        /// 当前正在操作的交易品种
        /// </summary>
        private static Security _currentFutureSecutity = Security.BadSecurity;

        /// <summary>
        /// The window is treated as a PrivotecWindow and its title bar is set up after layout, when the
        /// caption parts exist.
        /// </summary>
        private static void TipWindow_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as PrivotecWindow).SetTitleContent("提示信息");
            PrivotecWindow privotecWindow = sender as PrivotecWindow;
            privotecWindow.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
            privotecWindow.MaximizeButton.Visibility = Visibility.Collapsed;
            privotecWindow.MinimizeButton.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 去股票期权登录
        /// </summary>
        /// <param name="loginType"></param>
        /// <param name="msg"></param>
        private static async void LoginStockOption(StartType loginType, string msg = "")
        {
            try
            {
                // The parent size is sent as "width,height" of the primary layout window; for
                // example, 1280 by 800 becomes "1280,800". ToString uses the current culture.
                string windowSizeStr = Privotec.Sdk.LayoutWindowManager.PrimaryWindow.Width.ToString() + "," + Privotec.Sdk.LayoutWindowManager.PrimaryWindow.Height.ToString();

                int processID = Process.GetCurrentProcess().Id;
                string singleCode = string.Empty;
                // The current security starts as Security.BadSecurity and is set by
                // SendFutureProcessStrMessage and HandleSecurityChanged. It becomes Code= only
                // when IsForbidFutOrder returns false, and then the security from the out
                // parameter is converted; otherwise Code= stays empty.
                if (!SecurityHelper.IsForbidFutOrder(_currentFutureSecutity, out var security))
                {
                    singleCode = await FutureHelper.GetFutOrderCode(security);
                }


                string orderCode = string.Empty;
                // Each allowed watched security is converted in turn and appended with a trailing
                // comma, then TrimEnd removes the last comma. Codes A and B give "A,B," and then
                // "A,B", while an empty or fully forbidden list gives an empty MainTrendCode.
                foreach (Security dr in PositonLineSecurityList)
                {
                    /*期权标的仓位需要监听期权标的的对应主力合约*/
                    if (!Jalsavan.Sdk.SecurityHelper.IsForbidFutOrder(dr, out var security1))
                    {
                        orderCode += await FutureHelper.GetFutOrderCode(security1) + ",";
                    }
                }

                string themeStr = ResourcesManager.Current.ThemeName;

                // Arguments are Key=Value strings that StartStockOptionTradeMain later joins with
                // '|'. UserID, UserName and UserAccount are read from NewProtocol at this moment.
                StartStockOptionTradeMain(new string[]
                      {
                           "Command=Normal",
                           $"Code={singleCode}",
                           $"LoginType={((int)loginType).ToString()}",
                           $"ParentSize={windowSizeStr}",
                           $"MainTrendCode={orderCode.TrimEnd(',')}",
                           $"OtherMsg={msg}",
                           $"ParentProcessId={processID.ToString()}",
                           $"UserID={NewProtocol.CurrentToken.UserId}",
                           $"UserName={NewProtocol.UserName}",
                           $"LastTheme={themeStr}",
                           $"UserAccount={NewProtocol.CurrentToken.Info.Account}"
                      }, new Action<int, string>(ReciveFlightMsg));
            }
            catch (Exception e)
            {
                // Because the method is async void, the caller cannot await or catch this rethrow.
                // It is raised on the synchronization context that was current when the method
                // started.
                throw e;
            }
        }

        /// <summary>
        /// 启动股票期权交易主界面
        /// </summary>
        /// <param name="args"></param>
        public static void StartStockOptionTradeMain(string[] args, Action<int, string> SendPrivotecMsg)
        {
            // Init receives the arguments first. The callback is then assigned before the widget
            // is created and the start message is sent, so replies are routed to it by the time
            // those two steps run.
            ApiController.Instance.Init(args);
            ApiController.Instance.ReceiveDllMsgAction = SendPrivotecMsg;
            string data = string.Join("|", args);
            ModuleHost.CreatTradeWidget(TradeWidgetKeys.TradeMainWidget);
            // All arguments travel as one '|'-joined string; for example, {"Command=Normal",
            // "Code="} becomes "Command=Normal|Code=".
            ApiController.Instance.NotifyReciveDllMsgAsync((int)MsgType.StartStockOptionTradeMain, data);
        }

        /// <summary>
        /// 去期货登录
        /// </summary>
        /// <param name="loginType"></param>
        /// <param name="msg"></param>
        private static async void LoginFuture(StartType loginType, string msg = "")
        {
            try
            {
                // During quote replay the futures login is refused with a tip and nothing is
                // started. The stock-option login has no such check.
                if (QuoteReplayManager.GetReplayStatusByTrade())
                {
                    QuoteReplayManager.ShowUnsupportedTip("行情回放中暂不支持交易");
                    return;
                }
                string windowSizeStr = Privotec.Sdk.LayoutWindowManager.PrimaryWindow.Width.ToString() + "," + Privotec.Sdk.LayoutWindowManager.PrimaryWindow.Height.ToString();
                int processID = Process.GetCurrentProcess().Id;
                string singleCode = string.Empty;
                // Same argument building as LoginStockOption: the current security feeds Code= and
                // the watched list feeds MainTrendCode, each awaited one after another.
                if (!SecurityHelper.IsForbidFutOrder(_currentFutureSecutity, out var security))
                {
                    singleCode = await FutureHelper.GetFutOrderCode(security);
                }



                string orderCode = string.Empty;
                foreach (Security dr in PositonLineSecurityList)
                {
                    /*期权标的仓位需要监听期权标的的对应主力合约*/
                    if (!SecurityHelper.IsForbidFutOrder(dr, out var security1))
                    {
                        orderCode += await FutureHelper.GetFutOrderCode(security1) + ",";
                    }

                }

                string themeStr = ResourcesManager.Current.ThemeName;

                StartTradeMain(new string[]
                      {
                           "Command=Normal",
                           $"Code={singleCode}",
                           $"LoginType={((int)loginType).ToString()}",
                           $"ParentSize={windowSizeStr}",
                           $"MainTrendCode={orderCode.TrimEnd(',')}",
                           $"OtherMsg={msg}",
                           $"ParentProcessId={processID.ToString()}",
                           $"UserID={NewProtocol.CurrentToken.UserId}",
                           $"UserName={NewProtocol.UserName}",
                           $"LastTheme={themeStr}",
                           $"UserAccount={NewProtocol.CurrentToken.Info.Account}"
                      }, new Action<int, string>(ReciveFlightMsg));
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 启动期货交易主界面
        /// </summary>
        /// <param name="args"></param>
        public static void StartTradeMain(string[] args, Action<int, string> SendPrivotecMsg)
        {
            ApiController.Instance.Init(args);
            // Same order as StartStockOptionTradeMain, but the start message type is
            // StartTradeMain.
            ApiController.Instance.ReceiveDllMsgAction = SendPrivotecMsg;
            string data = string.Join("|", args);
            ModuleHost.CreatTradeWidget(TradeWidgetKeys.TradeMainWidget);
            ApiController.Instance.NotifyReciveDllMsgAsync((int)MsgType.StartTradeMain, data);
        }

        #region 请求仓位
        /// <summary>
        /// 请求主力合约的仓位
        /// </summary>
        public static async void RequestPosition(Security security)
        {

            // The security is remembered before any check, so even while both sides are closed it
            // goes into MainTrendCode at the next login. Contains keeps duplicates out of the
            // list.
            if (!PositonLineSecurityList.Contains(security))
            {
                PositonLineSecurityList.Add(security);
            }
            // A request is sent only when at least one trade side is Opened.
            if (Security.IsNullOrBad(security) || (FlightCache.flightState != FlightState.Opened && FlightCache.stockOptionFlightState != StockOptionFlightState.Opened)) return;
            if (SecurityHelper.IsForbidFutOrder(security, out var com_security))
            {
                return;
            }
            // The code comes from the security returned by IsForbidFutOrder, not from the one
            // passed in.
            string orderCode = await FutureHelper.GetFutOrderCode(com_security);

            SendPrivotecMsgAsync(MsgType.Position, orderCode);
        }

        /// <summary>
        /// 通知交易停止仓位监听
        /// </summary>
        /// <param name="security"></param>
        public static async void StopPositionAndResting(Security security)
        {
            // Removal also happens first, whatever the state. The remove request itself is sent
            // only when the futures side is Opened, even if the stock-option side is open.
            if (PositonLineSecurityList.Contains(security))
            {
                PositonLineSecurityList.Remove(security);
            }
            if (Security.IsNullOrBad(security) || FlightCache.flightState != FlightState.Opened) return;
            if (SecurityHelper.IsForbidFutOrder(security, out var com_security))
            {
                return;
            }
            string orderCode = await FutureHelper.GetFutOrderCode(com_security);
            // Uses the same Position message type as a request, told apart by the prefix; for
            // example, code C is sent as "remove_C".
            SendPrivotecMsgAsync(MsgType.Position, "remove_" + orderCode);
        }

        /// <summary>
        /// 接收仓位信息 type: 0 普通 1 澳门盘; 
        /// </summary>
        /// <param name="positions"></param>
        public static void RecivePosition(string positions, int type = 0)
        {
            List<FuturePosition> pList = new List<FuturePosition>();
            if (!string.IsNullOrWhiteSpace(positions))
            {
                // Records are comma-separated and fields pipe-separated, and a record with other
                // than exactly 9 fields is skipped silently. The field order is code, volume,
                // side, cost, floating profit, simulated flag, settlement flag, market and margin.
                var strs = positions.Split(',');
                foreach (var p in strs)
                {
                    if (!string.IsNullOrWhiteSpace(p))
                    {
                        var fields = p.Split('|');
                        if (fields.Length == 9)
                        {
                            FuturePosition posi = new FuturePosition();
                            posi.Code = fields[0];
                            double vol;
                            // TryParse leaves 0 on bad text, so an unparsable volume, cost or
                            // profit becomes 0 rather than dropping the record.
                            double.TryParse(fields[1], out vol);
                            posi.Volumn = vol;
                            posi.PosSide = fields[2];
                            double ave;
                            double.TryParse(fields[3], out ave);
                            posi.Cost = ave;
                            double pro;
                            double.TryParse(fields[4], out pro);
                            posi.ProfitFloat = pro;
                            // A flag is true only for the exact text "True", so "true" or "1" read
                            // as false.
                            posi.IsMoNi = fields[5].Equals("True");
                            posi.UseSettlementPrice = fields[6].Equals("True");
                            posi.Market = fields[7];
                            posi.Margin = Convert.ToDouble(fields[8]);
                            pList.Add(posi);
                        }
                    }
                }
            }

            // The event is raised even when nothing parsed, so empty input gives subscribers an
            // empty list. For example, "C|2|L|3500|120|False|True|M|700" yields one position with
            // volume 2, cost 3500, profit 120, simulated false, settlement true and margin 700.
            _positionNotify?.Invoke(pList);
        }
        #endregion

        #region 请求挂单
        /// <summary>
        /// 请求挂单
        /// </summary>
        /// <param name="security"></param>
        public static async void RequestOpenOrder(Security security)
        {
            // Same gating and code mapping as RequestPosition, but nothing is recorded for later
            // logins.
            if (Security.IsNullOrBad(security) || (FlightCache.flightState != FlightState.Opened && FlightCache.stockOptionFlightState != StockOptionFlightState.Opened)) return;
            if (SecurityHelper.IsForbidFutOrder(security, out var com_security))
            {
                return;
            }
            string orderCode = await FutureHelper.GetFutOrderCode(com_security);

            SendPrivotecMsgAsync(MsgType.OpenOrder, orderCode);
        }

        /// <summary>
        /// 接收挂单消息 type: 0 普通 1 澳门盘
        /// </summary>
        /// <param name="openOrder"></param>
        /// <param name="type"></param>
        public static void ReciveOpenOrder(string openOrder, int type = 0)
        {
            List<FutureRestingOrder> pList = new List<FutureRestingOrder>();
            if (!string.IsNullOrEmpty(openOrder))
            {
                var strs = openOrder.Split(',');
                foreach (var p in strs)
                {
                    if (!string.IsNullOrWhiteSpace(p))
                    {
                        var fields = p.Split('|');
                        // A record needs exactly 6 fields: code, volume, direction, side, price
                        // and simulated flag. The volume stays a string, and only the price is
                        // parsed, defaulting to 0.
                        if (fields.Length == 6)
                        {
                            FutureRestingOrder posi = new FutureRestingOrder();
                            posi.Code = fields[0];
                            posi.Volumn = fields[1];
                            posi.Direction = fields[2];
                            posi.PosSide = fields[3];
                            double ave;
                            double.TryParse(fields[4], out ave);
                            posi.Price = ave;
                            posi.IsMoNi = fields[5].Equals("True");
                            pList.Add(posi);
                        }
                    }
                }
            }

            // Like the position list, this is raised even when empty.
            _restingNotify?.Invoke(pList);
        }
        #endregion

        #region 请求止损
        /// <summary>
        /// 请求本地行情同步的止损单
        /// </summary>
        public static async void RequestStopOrder(Security security)
        {
            // Requires both the stop feature switch and an Opened futures side; the stock-option
            // state does not count here.
            if (!FlightCache.EnableStop)
                return;
            if (Security.IsNullOrBad(security) || FlightCache.flightState != FlightState.Opened) return;
            if (SecurityHelper.IsForbidFutOrder(security, out var com_security))
            {
                return;
            }
            string orderCode = await FutureHelper.GetFutOrderCode(com_security);

            SendPrivotecMsgAsync(MsgType.RequestStopOrder, orderCode);
        }

        /// <summary>
        /// 接收止损单信息
        /// </summary>
        /// <param name="stopOrder"></param>
        public static void ReciveStopOrder(string stopOrder, bool foreceExe = false)
        {
            // foreceExe bypasses the EnableStop switch. The record layout is left to
            // FutureStopOrder.Init, and every non-blank record is added without a field-count
            // check.
            if (FlightCache.EnableStop || foreceExe)
            {
                List<FutureStopOrder> pList = new List<FutureStopOrder>();
                if (!string.IsNullOrEmpty(stopOrder))
                {
                    var strs = stopOrder.Split(',');
                    foreach (var p in strs)
                    {
                        if (!string.IsNullOrWhiteSpace(p))
                        {
                            FutureStopOrder posi = new FutureStopOrder();
                            posi.Init(p);
                            pList.Add(posi);
                        }
                    }
                }

                _stopNotify?.Invoke(pList);
            }
        }
        #endregion

        #region 请求条件单
        /// <summary>
        /// 请求本地行情同步的条件单
        /// </summary>
        public static async void RequestConditionOrder(Security security)
        {
            // Like RequestStopOrder, but gated by EnableCondition and sent as
            // RequestConditionOrder.
            if (!FlightCache.EnableCondition)
                return;
            if (Security.IsNullOrBad(security) || FlightCache.flightState != FlightState.Opened) return;
            if (SecurityHelper.IsForbidFutOrder(security, out var com_security))
            {
                return;
            }
            string orderCode = await FutureHelper.GetFutOrderCode(com_security);

            SendPrivotecMsgAsync(MsgType.RequestConditionOrder, orderCode);
        }

        /// <summary>
        /// 接收条件单消息
        /// </summary>
        public static void ReciveConditionSet(string conditionOrders)
        {
            // Handles a single condition order. The text "CLEAR" is accepted but triggers nothing
            // here. Anything else must split into exactly 12 pipe fields before Init parses it,
            // and it is then raised as one order through ConditionSetNotify.
            if (!FlightCache.EnableCondition)
                return;

            // Blank text, or a futures side that is not Opened, drops the message.
            if (string.IsNullOrWhiteSpace(conditionOrders) || FlightCache.flightState != FlightState.Opened)
                return;

            if (!conditionOrders.Equals("CLEAR"))
            {
                var fields = conditionOrders.Split('|');
                if (fields.Length != 12)
                {
                    return;
                }

                FuturesConditionOrder fut = new FuturesConditionOrder();
                fut.Init(conditionOrders);
                _conditionSetNotify?.Invoke(fut);
            }
        }

        /// <summary>
        /// 接收批量条件单消息
        /// </summary>
        /// <param name="conditionOrders"></param>
        public static void ReciveConditionOrder(string conditionOrders, bool foreceClear = false)
        {
            if (!FlightCache.EnableCondition)
                return;

            if (FlightCache.flightState != FlightState.Opened)
                return;
            List<FuturesConditionOrder> list = new List<FuturesConditionOrder>();
            if (!string.IsNullOrWhiteSpace(conditionOrders))
            {
                // RemoveEmptyEntries drops empty records left by doubled or trailing commas.
                // Records without 12 fields are skipped while the rest are kept, and the list is
                // raised even when empty.
                string[] records = conditionOrders.Split(new char[] { Convert.ToChar(",") }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string record in records)
                {
                    var fields = record.Split('|');
                    if (fields.Length != 12)
                    {
                        continue;
                    }
                    FuturesConditionOrder fut = new FuturesConditionOrder();
                    fut.Init(record);
                    list.Add(fut);
                }
            }


            _conditionLoadNotify?.Invoke(list);
        }

        /// <summary>
        /// 接收交易清除条件单
        /// </summary>
        public static void ReciveConditionEraser()
        {
            // The eraser, clear-all and cancel events carry no payload and are raised with null.
            if (!FlightCache.EnableCondition)
                return;
            _conditionEraserNotify?.Invoke(null);
        }

        /// <summary>
        /// 清除所有条件单线
        /// </summary>
        public static void ClearAllConditionLines()
        {
            // Unlike the other condition methods, this one does not check EnableCondition.
            _conditionClearAllNotify?.Invoke(null);
        }
        /// <summary>
        /// 取消条件单拉线或拖动状态
        /// </summary>
        public static void CancelConditionLineStatus()
        {
            if (!FlightCache.EnableCondition)
                return;
            _conditionStatusCancelNotify?.Invoke(null);
        }
        #endregion

        #region 敷衍代码

        /// <summary>
        /// 传出的只能是新期货需求的Control，原股指期货会报错
        /// </summary>
        /// <returns></returns>
        public static UserControl GetFlightTradeWidget()
        {
            // Whatever CreatTradeWidget returns for the main widget is cast with as, so a result
            // that is not a UserControl comes back as null.
            return ModuleHost.CreatTradeWidget(TradeWidgetKeys.TradeMainWidget) as UserControl;
        }

        /// <summary>
        /// 期货交易嵌入模式状态，预警更新方式：true：通过主行情数据直接更新，false：通过交易API发送事件给本地行情方式更新
        /// </summary>
        /// <param name="embed"></param>
        public static void FutureEmbedChanged(bool embed)
        {
            // The embed flag is passed straight to EmbedNotify subscribers.
            _embedNotify?.Invoke(embed);
        }

        /// <summary>
        /// 交易行情，品种切换，
        /// 独立模式， 或者期货交易打开情况下不发送品种切换消息
        /// </summary>
        /// <param name="security"></param>
        /// <param name="_args"></param>
        private static void SendQuoteSecurity(Security security, KeyboardElfResultCastArgs _args = null)
        {
            // When the caller's extra parameters contain the FlightCache.Flight key, the
            // quote-side change event is not raised.
            if ((_args != null && _args.ExtraParams != null && _args.ExtraParams.ContainsKey(FlightCache.Flight)))
            {
                return;
            }
            ConsoleEvents.InvokeQuoteSecurityChanged(security);
        }
        /// <summary>
        /// 交易行情，品种切换，发送正在加载中的股票信息
        /// </summary>
        /// <param name="security"></param>
        public static async void SendFutureProcessStrMessage(Security security, KeyboardElfResultCastArgs _args = null)
        {
            SendQuoteSecurity(security, _args);

            // DIY arbitrage markets stop after the quote notification, so they never become the
            // current security and never reach the trade side.
            if (security.Market.IsDiyArbitrageMarket()) return;

            _currentFutureSecutity = security;
            // While both sides are still Initial, only the current security is updated, for use at
            // the next login.
            if (FlightCache.flightState == FlightState.Initial && FlightCache.stockOptionFlightState == StockOptionFlightState.Initial) return;


            // HandleSecurityChanged returns straight away when futures is Initial, so with only
            // stock options started it sends nothing. This method then goes on to send
            // HQSecurityChanged.
            HandleSecurityChanged(security);
            if (SecurityHelper.IsForbidFutOrder(security, out var com_security))
            {
                return;
            }
            // A change carrying the Flight key is not sent back to the trade side.
            if ((_args != null && _args.ExtraParams != null && _args.ExtraParams.ContainsKey(FlightCache.Flight)))
            {
                return;
            }
            string orderCode = await FutureHelper.GetFutOrderCode(com_security);

            // One change can send both HQSecurityChangedOnly, from HandleSecurityChanged, and
            // HQSecurityChanged. Each waits on its own code lookup, so this code does not fix the
            // order in which they go out.
            SendPrivotecMsgAsync(MsgType.HQSecurityChanged, orderCode);
        }

        public static async void HandleSecurityChanged(Security security)
        {
            _currentFutureSecutity = security;
            if (FlightCache.flightState == FlightState.Initial) return;

            //先通知下单清价格，后下发代码
            FutureOrderHelper.ClosePriceOrder();

            // Only the out security of IsForbidFutOrder is used here; the code is sent whether or
            // not ordering is forbidden.
            SecurityHelper.IsForbidFutOrder(security, out var sec);

            string orderCode = await FutureHelper.GetFutOrderCode(sec);
            SendPrivotecMsgAsync(MsgType.HQSecurityChangedOnly, orderCode);
        }

        public static void HandleTradeLockChanged(string isOpen)
        {
            // The lock state is forwarded as the received text, without parsing.
            SendPrivotecMsgAsync(MsgType.HQWSTradeLockChanged, isOpen);
        }

        /// <summary>
        /// 与快速交易窗口同步
        /// </summary>
        /// <returns></returns>
        public static UserControl GetTradeToolBar()
        {
            // Same cast-with-as pattern as GetFlightTradeWidget, here for the toolbar widget key.
            return ModuleHost.CreatTradeWidget(TradeWidgetKeys.TradeToolBar) as UserControl;
        }

        /// <summary>
        /// 交易一键下单
        /// </summary>
        /// <returns></returns>
        public static UserControl GetTradeKeyboardOrder()
        {
            return ModuleHost.CreatTradeWidget(TradeWidgetKeys.KeyboardOrder) as UserControl;
        }

        public static void ProcessTradeConnected()
        {
            // Connect and disconnect both call ReConnect.Process with false as the second
            // argument; only the first flag differs.
            ReConnect.Process(true, false);
        }

        public static void ProcessTradeDisConnected()
        {
            ReConnect.Process(false, false);
        }
        #endregion

        #region 敷衍市场

        /// <summary>
        /// 仓位，非空代表已监听仓位，该事件来自交易，可能会有其他消息。
        /// 如果不感兴趣其他，建议订阅monitor消息。
        /// </summary>
        public static event Action<List<FuturePosition>> PositionNotify
        {
            // The custom accessors wrap a private event, so outside code can subscribe and
            // unsubscribe but only this class can raise it. RecivePosition is where it is raised.
            add { _positionNotify += value; }
            remove { _positionNotify -= value; }
        }
        private static event Action<List<FuturePosition>> _positionNotify;

        /// <summary>
        /// 挂单，非空代表已监听挂单，该事件来自交易，可能会有其他消息。
        /// 如果不感兴趣其他，建议订阅monitor消息。
        /// </summary>
        public static event Action<List<FutureRestingOrder>> RestingNotify
        {
            // Raised by ReciveOpenOrder with the parsed list.
            add { _restingNotify += value; }
            remove { _restingNotify -= value; }
        }
        private static event Action<List<FutureRestingOrder>> _restingNotify;

        /// <summary>
        /// 止损，非空代表已监听止损，该事件来自交易，可能会有其他消息。
        /// 如果不感兴趣其他，建议订阅monitor消息。
        /// </summary>
        public static event Action<List<FutureStopOrder>> StopNotify
        {
            // Raised by ReciveStopOrder only when EnableStop is set or the call is forced.
            add { _stopNotify += value; }
            remove { _stopNotify -= value; }
        }
        private static event Action<List<FutureStopOrder>> _stopNotify;

        /// <summary>
        /// 通知是否通过透传，交易窗口嵌入窗口使用
        /// </summary>
        public static event Action<bool> EmbedNotify
        {
            // Raised by FutureEmbedChanged.
            add { _embedNotify += value; }
            remove { _embedNotify -= value; }
        }
        private static event Action<bool> _embedNotify;

        /// <summary>
        /// 条件单触发事件
        /// </summary>
        public static event Action<List<FuturesConditionOrder>> ConditionLoadNotify
        {
            // Raised by ReciveConditionOrder with the whole parsed batch, even when it is empty.
            add { _conditionLoadNotify += value; }
            remove { _conditionLoadNotify -= value; }
        }
        private static event Action<List<FuturesConditionOrder>> _conditionLoadNotify;

        /// <summary>
        /// 清除数据
        /// </summary>
        public static event Action<object> ConditionClearAllNotify
        {
            // Raised with null by ClearAllConditionLines.
            add { _conditionClearAllNotify += value; }
            remove { _conditionClearAllNotify -= value; }
        }
        private static event Action<object> _conditionClearAllNotify;

        /// <summary>
        /// 添加条件单，用于交易内部创建条件单，通知本地行情
        /// </summary>
        public static event Action<FuturesConditionOrder> ConditionSetNotify
        {
            // Raised by ReciveConditionSet with one parsed order.
            add { _conditionSetNotify += value; }
            remove { _conditionSetNotify -= value; }
        }
        private static event Action<FuturesConditionOrder> _conditionSetNotify;

        /// <summary>
        /// Raised with null by ReciveConditionEraser when EnableCondition is set.
        /// </summary>
        public static event Action<object> ConditionEraserNotify
        {
            add { _conditionEraserNotify += value; }
            remove { _conditionEraserNotify -= value; }
        }
        private static event Action<object> _conditionEraserNotify;


        /// <summary>
        /// Raised with null by CancelConditionLineStatus when EnableCondition is set.
        /// </summary>
        public static event Action<object> ConditionStatusCancelNotify
        {
            add { _conditionStatusCancelNotify += value; }
            remove { _conditionStatusCancelNotify -= value; }
        }
        private static event Action<object> _conditionStatusCancelNotify;

        #endregion


    }
}

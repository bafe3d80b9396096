/*
 * Connects chart-side callers to a separate trade backend. It exchanges typed messages with that
 * backend through ApiController, and every outbound request first turns a Security into an order
 * code with FutureHelper.GetFutOrderCode. Replies come back as comma- and pipe-delimited strings;
 * the Recive methods parse them into lists or single orders and raise the matching event through
 * the WPF dispatcher. The futures and stock-option login states in FlightCacheHelper decide
 * whether a show-window call starts a login or only sends a notify message. A login builds its
 * arguments from _currentFutureSecutity and PositonLineSecurityList, which the contract-switch and
 * position-request methods keep up to date. RequestPosition and RecivePosition share a counter so
 * that the reply to an explicit request is pushed even when the data has not changed.
 */
using Flight.API;
using Flight.Base;
using Privotec.BusinessModule;
using Privotec.Core;
using Privotec.DataVisualization.Component;
using Privotec.Interface.Rpc;
using Privotec.PC.Product.FuturePro;
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.Sdk.QuoteReplay;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Jalsavan.Sdk;

namespace Product.Data
{
    /// <summary>
    /// 期货下单
    /// </summary>
    public class FutureOrderHelper : IFutureOrderHelperService
    {
        /// <summary>展期中心工具栏可见性变化回调。</summary>
        public event Action OnTradeToolBarVisibleChanged;

        #region 下单
        /// <summary>
        /// 退出当前账号
        /// </summary>
        public event Action ExitCurrentAccount;

        /// <summary>
        /// 股票期权退出当前账号
        /// </summary>
        public event Action StockOptionExitCurrentAccount;

        /// <summary>
        /// 查询持仓
        /// </summary>
        public event Action<List<FuturePosition>> PositionNotify;

        /// <summary>
        /// 查询挂单
        /// </summary>
        public event Action<List<FutureRestingOrder>> RestingNotify;

        /// <summary>
        /// 查询止损单
        /// </summary>
        public event Action<List<FutureStopOrder>> StopNotify;

        /// <summary>
        /// 是否停靠状态
        /// </summary>
        public event Action<bool> EmbedNotify;

        /// <summary>
        /// 查询条件单
        /// </summary>
        public event Action<List<FuturesConditionOrder>> ConditionLoadNotify;

        /// <summary>
        /// 清空条件单
        /// </summary>
        public event Action<object> ConditionClearAllNotify;

        /// <summary>
        /// 设置条件单
        /// </summary>
        public event Action<FuturesConditionOrder> ConditionSetNotify;

        /// <summary>
        /// 擦除条件单
        /// </summary>
        public event Action<object> ConditionEraserNotify;

        /// <summary>
        /// 条件单状态取消
        /// </summary>
        public event Action<object> ConditionStatusCancelNotify;

        /// <summary>
        /// 接收下单后台消息
        /// </summary>
        public event Action<MsgType, string> ReciveFlightMsgAction;

        /// <summary>
        /// 持仓，委托等缓存的当前合约
        /// </summary>
        private Security _currentFutureSecutity = Security.BadSecurity;

        /// <summary>接收外部发起的指令</summary>
        /// <param name="msgType"></param>
        /// <param name="msg"></param>
        private void ReciveFlightMsg(int msgType, string msg)
        {
            // Writes the raw message to an attached debugger. The integer is cast to MsgType
            // without a range check, so a number with no named member is still passed on to
            // subscribers as an unnamed enum value.
            Debugger.Log(0, "", "接收消息:" + msgType + "@@@" + msg + "\r\n");
            MsgType action = (MsgType)msgType;
            ReciveFlightMsgAction?.Invoke(action, msg);
        }

        /// <summary>
        /// Sends the enum as its integer value, with msg as the payload. Nothing is returned to the
        /// caller or waited for here, so callers cannot tell whether or when the backend handled
        /// the message.
        /// </summary>
        public void SendPrivotecMsgAsync(MsgType msgType, string msg)
        {
            //向下单后台发送消息，消息类型针对的那个dll
            ApiController.Instance.NotifyReciveDllMsgAsync((int)msgType, msg);
        }


        /// <summary>
        /// 显示股期主窗口
        /// </summary>
        /// <param name="startType"></param>
        public void ShowStockOptionMainWindow(StartType startType = StartType.StockOptionWindow, string companyName = "")
        {
            // Three-way choice on the stock-option login state. NoLogin starts a login.
            // LoginNoTradeMain sends ShowMainTrade. LoginAndTradeMain sends WarnShowMainTrade. Any
            // other state value falls through and does nothing.
            if (FlightCacheHelper.StockOptionLoginState == FlightState.NoLogin)
            {
                LoginStockOption(startType, companyName);
                return;
            }
            else
            {
                // The payload is the LoginNotifyType value as decimal text, so the backend
                // receives a number string, not the enum name.
                if (FlightCacheHelper.StockOptionLoginState == FlightState.LoginNoTradeMain)
                {
                    //进行一次消息提示
                    SendPrivotecMsgAsync(MsgType.StockOptionLoginNotifyMsg, ((int)LoginNotifyType.ShowMainTrade).ToString());
                    return;
                }
                else if (FlightCacheHelper.StockOptionLoginState == FlightState.LoginAndTradeMain)
                {
                    //进行一次消息提示
                    SendPrivotecMsgAsync(MsgType.StockOptionLoginNotifyMsg, ((int)LoginNotifyType.WarnShowMainTrade).ToString());
                    return;
                }
            }
        }

        /// <summary>
        /// 显示期货主窗口
        /// </summary>
        /// <param name="startType"></param>
        public void ShowFuturewMainWindow(StartType startType, string companyName = null)
        {
            // Same three-way choice as the stock-option version, but on the futures state. When
            // the main window is already open it sends AlreadyHaveMainTrade instead of
            // WarnShowMainTrade, and companyName is passed on to LoginFuture, where it becomes the
            // OtherMsg argument.
            if (Jalsavan.Sdk.FlightCacheHelper.FuturesLoginState == FlightState.NoLogin)
            {
                LoginFuture(startType, companyName);
                return;
            }
            else
            {
                if (Jalsavan.Sdk.FlightCacheHelper.FuturesLoginState == FlightState.LoginNoTradeMain)
                {
                    //进行一次消息提示
                    SendPrivotecMsgAsync(MsgType.LoginNotifyMsg, ((int)LoginNotifyType.ShowMainTrade).ToString());
                    return;
                }
                else if (Jalsavan.Sdk.FlightCacheHelper.FuturesLoginState == FlightState.LoginAndTradeMain)
                {
                    //进行一次消息提示
                    SendPrivotecMsgAsync(MsgType.LoginNotifyMsg, ((int)LoginNotifyType.AlreadyHaveMainTrade).ToString());
                    return;
                }
            }
        }

        public void ShowMultiAccoutWindow()
        {
            // Only NoLogin starts a login, here with StartType.TradeMultiAccout. Every other
            // state, including LoginNoTradeMain, sends the same ShowMultiAccout notification.
            if (FlightCacheHelper.FuturesLoginState == FlightState.NoLogin)
            {
                LoginFuture(StartType.TradeMultiAccout);
                return;
            }
            else
            {
                //进行一次消息提示
                SendPrivotecMsgAsync(MsgType.LoginNotifyMsg, ((int)LoginNotifyType.ShowMultiAccout).ToString());
            }
        }

        /// <summary>
        /// 开平预警
        /// </summary>
        /// <param name="security"></param>
        public void WarnShowFutureWin(SecurityDto security)
        {
            // 对于 UI 元素操作，需要确保在主线程中执行
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // Runs first so that _currentFutureSecutity is set to this contract synchronously,
                // before that method's first await. A login started further down then picks up
                // this contract as its Code= argument. For DIY arbitrage markets the field is left
                // unchanged.
                this.SendFutureProcessStrMessage(security);
                Jalsavan.Sdk.Code_F code = new Jalsavan.Sdk.Code_F(security.Code.ToString());
                // Stock options and their underlying go to the stock-option session. Everything
                // else goes to the futures session, even when only the other session is logged in.
                if (code.IsStockOption() || code.IsStockOptionSubject())
                {
                    if (Jalsavan.Sdk.FlightCacheHelper.StockOptionLoginState == FlightState.NoLogin)
                    {
                        LoginStockOption(StartType.StockOptionWindow);
                        return;
                    }
                    else
                    {
                        if (FlightCacheHelper.StockOptionLoginState == FlightState.LoginNoTradeMain)
                        {
                            //进行一次消息提示
                            SendPrivotecMsgAsync(MsgType.StockOptionLoginNotifyMsg, ((int)LoginNotifyType.ShowMainTrade).ToString());
                            return;
                        }
                        else if (FlightCacheHelper.StockOptionLoginState == FlightState.LoginAndTradeMain)
                        {
                            //进行一次消息提示
                            SendPrivotecMsgAsync(MsgType.StockOptionWarnLoginNotifyMsg, ((int)LoginNotifyType.WarnShowMainTrade).ToString());
                            return;
                        }
                    }
                }
                else
                {
                    if (Jalsavan.Sdk.FlightCacheHelper.FuturesLoginState == FlightState.NoLogin)
                    {
                        LoginFuture(StartType.TradeMain);
                        return;
                    }
                    else
                    {
                        if (Jalsavan.Sdk.FlightCacheHelper.FuturesLoginState == FlightState.LoginNoTradeMain)
                        {
                            //进行一次消息提示
                            SendPrivotecMsgAsync(MsgType.LoginNotifyMsg, ((int)LoginNotifyType.ShowMainTrade).ToString());
                            return;
                        }
                        else if (Jalsavan.Sdk.FlightCacheHelper.FuturesLoginState == FlightState.LoginAndTradeMain)
                        {
                            //进行一次消息提示
                            SendPrivotecMsgAsync(MsgType.WarnLoginNotifyMsg, ((int)LoginNotifyType.AlreadyHaveMainTrade).ToString());
                            return;
                        }
                    }
                }
            });

        }
        /// <summary>
        /// 退出账户
        /// </summary>
        public void ExcuteExitCurrentAccount()
        {
            // Raised synchronously on the calling thread, unlike most notifications in this class,
            // which are queued on the dispatcher.
            ExitCurrentAccount?.Invoke();
        }

        /// <summary>
        /// 股票期权退出账户
        /// </summary>
        public void StockOptionExcuteExitCurrentAccount()
        {
            // Same as above for the stock-option session: handlers run on the caller's thread.
            StockOptionExitCurrentAccount?.Invoke();
        }

        /// <summary>
        /// 停板单报价
        /// </summary>
        public void ClosePriceOrder()
        {
            // The same name is used for both the message type and the payload value.
            // HandleSecurityChanged sends this before it switches contracts.
            SendPrivotecMsgAsync(MsgType.ClosePriceOrder, ((int)LoginNotifyType.ClosePriceOrder).ToString());
        }

        /// <summary>开启股票期权交易主窗口（显示登录弹窗）。</summary>
        /// <param name="loginType">启动类型。</param>
        /// <param name="msg">启动透传消息。</param>
        public void LoginStockOption(StartType loginType, string msg = "")
        {
            // The work is queued on the dispatcher and this method returns at once. The async
            // lambda's Task is handed back to the dispatcher, so the caller neither waits for nor
            // observes the login.
            DispatcherObject dispatcherObject = System.Windows.Application.Current;
            dispatcherObject.Dispatcher.InvokeAsync<Task>(async () =>
            {
                string companyName = string.Empty;
                // The code is taken from the security returned through the out parameter, not from
                // the current contract itself. If the current contract is forbidden, Code= stays
                // empty.
                if (!Jalsavan.Sdk.SecurityHelper.IsForbidFutOrder(this._currentFutureSecutity, out Security security))
                {
                    companyName = await Privotec.Sdk.FutureHelper.GetFutOrderCode(security);
                }
                string mainTrendCode = "";
                // Contracts are resolved one after another, each await finishing before the next.
                // Forbidden ones are skipped.
                foreach (Security mainTrendSecurity in this.PositonLineSecurityList)
                {
                    if (Jalsavan.Sdk.SecurityHelper.IsForbidFutOrder(mainTrendSecurity, out Security mainSecurity))
                    {
                        continue;
                    }
                    // Each code is followed by a comma, and the trailing comma is trimmed later.
                    // For example, contracts resolving to A and B give "A,B," and then "A,B". An
                    // empty list gives "MainTrendCode=".
                    mainTrendCode = mainTrendCode + await Privotec.Sdk.FutureHelper.GetFutOrderCode(mainSecurity) + ",";
                }
                // Unlike the futures login, no OtherMsg entry is added here.
                string[] args = new string[]
                {
                    "Code=" + companyName,
                    "LoginType=" + (int)loginType,
                    "MainTrendCode=" + mainTrendCode.TrimEnd(new char[]
                    {
                        ','
                    })
                };
                // Already runs on the dispatcher inside the lambda, so StartStockOptionTradeMain
                // is called directly, without being queued again.
                this.StartStockOptionTradeMain(args, new Action<int, string>(this.ReciveFlightMsg));
            });
        }

        /// <summary>启动股票期权交易主界面并创建行情组件。</summary>
        /// <param name="args">启动参数。</param>
        /// <param name="SendPrivotecMsg">消息回调。</param>
        private void StartStockOptionTradeMain(string[] args, Action<int, string> SendPrivotecMsg)
        {
            // Init gets the args first. The callback is then assigned before the widget is created
            // and the first message is sent, so ReciveFlightMsg is in place before the backend is
            // contacted.
            ApiController.Instance.Init(args);
            ApiController.Instance.ReceiveDllMsgAction = SendPrivotecMsg;
            // The login info is the args joined with "|", for example
            // "Code=X|LoginType=3|MainTrendCode=A,B".
            string loginInfo = string.Join<string>("|", args);
            ModuleHost.CreatTradeWidget(TradeWidgetKeys.TradeMainWidget);
            // 614 is the start message number for the stock-option path; the futures path uses
            // 601.
            ApiController.Instance.NotifyReciveDllMsgAsync(614, loginInfo);
        }

        /// <summary>开启期货交易主窗口。</summary>
        /// <param name="loginType">启动类型。</param>
        /// <param name="msg">启动透传消息。</param>
        public async void LoginFuture(StartType loginType, string msg = "")
        {
            // LoginFuture is async void and every exception is caught and dropped here, so a
            // failed code lookup ends the login silently and nothing reaches the caller.
            try
            {
                // While quote replay is active for trading, only a tip is shown and no login is
                // attempted.
                if (AppService.GetService<IQuoteReplayService>().GetReplayStatusByTrade())
                {
                    QuoteReplayManager.ShowUnsupportedTip("行情回放中暂不支持交易");
                    return;
                }

                string mainWidget = $"{LayoutWindowManager.PrimaryWindow.Width},{LayoutWindowManager.PrimaryWindow.Height}";

                int _mainWinProcessId = Process.GetCurrentProcess().Id;
                string companyName = string.Empty;
                // Same code building as the stock-option login. The await may resume on the
                // caller's context, which is why StartTradeMain queues its own work on the
                // dispatcher.
                if (!Jalsavan.Sdk.SecurityHelper.IsForbidFutOrder(this._currentFutureSecutity, out Security security))
                {
                    companyName = await Privotec.Sdk.FutureHelper.GetFutOrderCode(security);
                }

                string mainTrendCode = "";
                foreach (Security mainTrendSecurity in this.PositonLineSecurityList)
                {
                    if (Jalsavan.Sdk.SecurityHelper.IsForbidFutOrder(mainTrendSecurity, out Security mainSecurity))
                    {
                        continue;
                    }
                    mainTrendCode = mainTrendCode + await Privotec.Sdk.FutureHelper.GetFutOrderCode(mainSecurity) + ",";
                }
                // Four pipe-joined entries. OtherMsg carries the msg argument as given, for
                // example the company name from ShowFuturewMainWindow, or an empty string.
                string[] args = new string[]
                {
                    "Code=" + companyName,
                    "LoginType=" + (int)loginType,
                    "MainTrendCode=" + mainTrendCode.TrimEnd(new char[]
                    {
                        ','
                    }),
                    "OtherMsg=" + msg
                };
                this.StartTradeMain(args, new Action<int, string>(this.ReciveFlightMsg));
                return;
            }
            catch
            {

            }
        }

        /// <summary>
        /// 开启交易
        /// </summary>
        /// <param name="args"></param>
        /// <param name="SendPrivotecMsg"></param>
        private void StartTradeMain(string[] args, Action<int, string> SendPrivotecMsg)
        {
            // Queued on the dispatcher because LoginFuture is not itself dispatched. The steps
            // inside mirror StartStockOptionTradeMain, but the start message number is 601.
            Application.Current.Dispatcher.InvokeAsync(delegate
            {
                ApiController.Instance.Init(args);
                ApiController.Instance.ReceiveDllMsgAction = SendPrivotecMsg;
                string loginInfo = string.Join<string>("|", args);
                ModuleHost.CreatTradeWidget(TradeWidgetKeys.TradeMainWidget);
                ApiController.Instance.NotifyReciveDllMsgAsync(601, loginInfo);
            });
        }
        #endregion

        #region 查询
        /// <summary>
        /// 当前涉及的合约列表
        /// </summary>
        List<Security> PositonLineSecurityList = new List<Security>();

        /// <summary>
        /// 请求持仓
        /// </summary>
        /// <param name="security"></param>
        public async void RequestPosition(SecurityDto security)
        {
            // The contract is recorded before the validity and login checks, so a contract enters
            // the list even when no query is sent. Contains relies on Security equality to avoid
            // duplicates, and nothing in this class removes entries, so every distinct contract
            // stays in the next login's MainTrendCode.
            Security dtoToModel = security.ToModel();
            if (!PositonLineSecurityList.Contains(dtoToModel))
            {
                PositonLineSecurityList.Add(dtoToModel);
            }
            if (!Security.IsNullOrBad(dtoToModel))
            {
                // The query goes out if either the futures or the stock-option session has its
                // main trade window open.
                if (FlightCacheHelper.FuturesLoginState == FlightState.LoginAndTradeMain || FlightCacheHelper.StockOptionLoginState == FlightState.LoginAndTradeMain)
                {
                    string code = string.Empty;
                    Security mainSecurity;
                    if (!SecurityHelper.IsForbidFutOrder(dtoToModel, out mainSecurity))
                    {
                        code = await FutureHelper.GetFutOrderCode(mainSecurity);
                        // The counter is raised before the message is sent, so the reply to this
                        // request finds it set. Interlocked is used because RecivePosition may run
                        // on another thread.
                        Interlocked.Increment(ref _pendingPositionRequestNotifyCount);
                        SendPrivotecMsgAsync(MsgType.FutrueQueryPosition, code);
                    }
                }
            }
        }

        /// <summary>
        /// 持仓查询回调
        /// </summary>
        /// <param name="positions"></param>
        public void RecivePosition(string positions)
        {
            // Exchange reads the counter and resets it to 0 in one step, so a single reply uses up
            // all pending requests. For example, two requests and then a reply give count 2, and
            // that reply forces a push. A second, identical reply then finds 0 and is skipped.
            bool forceNotify = Interlocked.Exchange(ref _pendingPositionRequestNotifyCount, 0) > 0;
            // First filter: an unforced reply whose raw text equals the last handled text is
            // dropped before parsing.
            if (!forceNotify && _lastPositionRaw != null && _lastPositionRaw.Equals(positions))
            {
                return;
            }
            // The raw text is stored before parsing. If ParsePositions throws, the stored text
            // already matches, so the same string is later skipped unless a request forces it.
            _lastPositionRaw = positions;
            System.Collections.Generic.List<FuturePosition> positionList = ParsePositions(positions);
            // Second filter: text that differs but parses to the same positions, as judged by
            // IsSamePositionSnapshot, raises nothing unless forced.
            if (forceNotify || !FuturePosition.IsSamePositionSnapshot(_lastPositionSnapshot, positionList))
            {
                // The same list instance is both stored and handed to subscribers. A handler that
                // changes it also changes what the next comparison sees.
                _lastPositionSnapshot = positionList;
                System.Windows.Application.Current.Dispatcher.InvokeAsync(delegate
                {
                    PositionNotify?.Invoke(positionList);
                });
            }
        }

        /// <summary>
        /// 解析持仓数据
        /// </summary>
        /// <param name="positions"></param>
        private static List<FuturePosition> ParsePositions(string positions)
        {
            // A null or blank input returns an empty list rather than null.
            System.Collections.Generic.List<FuturePosition> positionList = new System.Collections.Generic.List<FuturePosition>();
            if (!string.IsNullOrWhiteSpace(positions))
            {
                // Records are separated by commas and empty entries are dropped, so "a,,b" yields
                // two records.
                string[] array = positions.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                foreach (string item in array)
                {
                    if (!string.IsNullOrWhiteSpace(item))
                    {
                        string[] conent = item.Split('|');
                        // A record must have exactly 9 pipe fields:
                        // code|volume|side|cost|profit|isMoNi|useSettlement|market|margin. Records
                        // with any other count are skipped without notice.
                        if (conent.Length == 9)
                        {
                            FuturePosition f = new FuturePosition();
                            f.Code = conent[0];
                            // A field that fails TryParse leaves 0, so bad numbers show as zero
                            // instead of rejecting the record.
                            double.TryParse(conent[1], out var volumn);
                            f.Volumn = volumn;
                            f.PosSide = conent[2];
                            double.TryParse(conent[3], out double cost);
                            f.Cost = cost;
                            double.TryParse(conent[4], out double profit);
                            f.ProfitFloat = profit;
                            // Exact, case-sensitive match: "True" gives true, while "true" or "1"
                            // give false.
                            f.IsMoNi = (conent[5].Equals("True"));
                            f.UseSettlementPrice = (conent[6].Equals("True"));
                            f.Market = conent[7];
                            f.Margin = Convert.ToDouble(conent[8]);
                            positionList.Add(f);
                        }
                    }
                }
            }
            return positionList;
        }

        /// <summary>
        /// 请求挂单
        /// </summary>
        /// <param name="security"></param>
        public async void RequestOpenOrder(SecurityDto security)
        {
            Security mainSecurity;
            // ToModel is called once for this check and again for the lookup below. Either session
            // with its main trade window open allows the query.
            if (!Security.IsNullOrBad(security.ToModel()) && (FlightCacheHelper.FuturesLoginState == FlightState.LoginAndTradeMain
                || FlightCacheHelper.StockOptionLoginState == FlightState.LoginAndTradeMain))
            {
                string code = string.Empty;

                if (!Jalsavan.Sdk.SecurityHelper.IsForbidFutOrder(security.ToModel(), out mainSecurity))
                {
                    code = await FutureHelper.GetFutOrderCode(mainSecurity);
                    SendPrivotecMsgAsync(MsgType.FutureQueryOpenOrder, code);
                }
            }
        }

        /// <summary>
        /// 挂单查询回调
        /// </summary>
        /// <param name="openOrder"></param>
        public void ReciveOpenOrder(string openOrder)
        {
            // Each reply raises RestingNotify, with no deduplication. Empty input produces an
            // empty list, which subscribers receive as "no resting orders".
            List<FutureRestingOrder> restingList = new List<FutureRestingOrder>();
            if (!string.IsNullOrEmpty(openOrder))
            {
                string[] array = openOrder.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string item in array)
                {
                    if (!string.IsNullOrWhiteSpace(item))
                    {
                        var conent = item.Split('|');
                        // A record must have exactly 6 pipe fields:
                        // code|volume|direction|side|price|isMoNi. Volume is kept as text. A price
                        // that fails to parse becomes 0.
                        if (conent.Length == 6)
                        {
                            FutureRestingOrder f = new FutureRestingOrder();
                            f.Code = conent[0];
                            f.Volumn = conent[1];
                            f.Direction = conent[2];
                            f.PosSide = conent[3];
                            double.TryParse(conent[4], out double price);
                            f.Price = price;
                            f.IsMoNi = (conent[5].Equals("True"));
                            restingList.Add(f);
                        }
                    }
                }
            }
            System.Windows.Application.Current.Dispatcher.InvokeAsync(delegate
            {
                RestingNotify?.Invoke(restingList);
            });
        }

        /// <summary>
        /// 请求止损单
        /// </summary>
        /// <param name="security"></param>
        public async void RequestStopOrder(SecurityDto security)
        {
            Security mainSecurity;
            // Stop-order queries need EnableStop and the futures main trade window. A logged-in
            // stock-option session alone does not qualify.
            if (FlightCacheHelper.EnableStop && !Security.IsNullOrBad(security.ToModel())
                && FlightCacheHelper.FuturesLoginState == FlightState.LoginAndTradeMain)
            {
                string code = string.Empty;

                if (!Jalsavan.Sdk.SecurityHelper.IsForbidFutOrder(security.ToModel(), out mainSecurity))
                {
                    code = await FutureHelper.GetFutOrderCode(mainSecurity);
                    SendPrivotecMsgAsync(MsgType.FutureQueryStopOrder, code);
                }
            }
        }

        /// <summary>
        /// 止损查询回调
        /// </summary>
        /// <param name="stopOrder"></param>
        public void ReciveStopOrder(string stopOrder, bool foreceExe = false)
        {
            //条件单开关没打开
            System.Collections.Generic.List<FutureStopOrder> stopList;
            // With EnableStop off, the reply is dropped unless foreceExe is set; when forced, the
            // list is built and pushed anyway.
            if (!FlightCacheHelper.EnableStop && !foreceExe)
                return;
            else
            {
                stopList = new System.Collections.Generic.List<FutureStopOrder>();
                if (!string.IsNullOrEmpty(stopOrder))
                {
                    string[] array = stopOrder.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string item in array)
                    {
                        if (!string.IsNullOrWhiteSpace(item))
                        {
                            // No field-count check here. Each non-blank comma record is handed
                            // whole to FutureStopOrder.Init.
                            FutureStopOrder f = new FutureStopOrder();
                            f.Init(item);
                            stopList.Add(f);
                        }
                    }
                }
            }
            System.Windows.Application.Current.Dispatcher.InvokeAsync(delegate
            {
                StopNotify?.Invoke(stopList);
            });
        }

        /// <summary>
        /// 请求条件单
        /// </summary>
        /// <param name="security"></param>
        public async void RequestConditionOrder(SecurityDto security)
        {
            Security mainSecurity;
            // The pattern match also rejects a null result from ToModel before IsNullOrBad runs,
            // and gives the checked value a name for the lookup below.
            if (FlightCacheHelper.EnableCondition && security.ToModel() is Security securityDto && !Security.IsNullOrBad(securityDto) &&
                 FlightCacheHelper.FuturesLoginState == FlightState.LoginAndTradeMain)
            {
                string code = string.Empty;

                //是否禁止交易
                if (!Jalsavan.Sdk.SecurityHelper.IsForbidFutOrder(securityDto, out mainSecurity))
                {
                    code = await FutureHelper.GetFutOrderCode(mainSecurity);
                    SendPrivotecMsgAsync(MsgType.FuturesCategoryTransferObtainConditionOrder, code);
                }
            }
        }

        /// <summary>
        /// 条件单查询回调
        /// </summary>
        /// <param name="conditionOrders"></param>
        public void ReciveConditionSet(string conditionOrders)
        {
            // Three guards: the condition switch is on, the input is not blank, and the futures
            // main trade window is open. Any failing guard drops the reply.
            if (!FlightCacheHelper.EnableCondition)
                return;
            if (string.IsNullOrWhiteSpace(conditionOrders))
                return;
            if (FlightCacheHelper.FuturesLoginState != FlightState.LoginAndTradeMain)
                return;

            // The exact, case-sensitive text "CLEAR" raises nothing here. A single record with
            // exactly 12 pipe fields raises ConditionSetNotify, and any other count is dropped.
            if (!conditionOrders.Equals("CLEAR"))
            {
                var arr = conditionOrders.Split('|');
                if (arr.Count() != 12)
                    return;
                FuturesConditionOrder f = new FuturesConditionOrder();
                f.Init(conditionOrders);
                System.Windows.Application.Current.Dispatcher.InvokeAsync(delegate
                {
                    ConditionSetNotify?.Invoke(f);
                });
            }
        }

        /// <summary>
        /// 条件单查询回调
        /// </summary>
        /// <param name="conditionOrders"></param>
        public void ReciveConditionOrder(string conditionOrders, bool foreceClear = false)
        {
            // Same switch and login guards as ReciveConditionSet, but here blank input is not
            // rejected: it produces an empty list that is still pushed.
            if (!FlightCacheHelper.EnableCondition)
                return;
            if (FlightCacheHelper.FuturesLoginState != FlightState.LoginAndTradeMain)
                return;

            System.Collections.Generic.List<FuturesConditionOrder> conditionOrderList = new System.Collections.Generic.List<FuturesConditionOrder>();
            if (!string.IsNullOrWhiteSpace(conditionOrders))
            {
                string[] array = conditionOrders.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string item in array)
                {
                    //先判断长度
                    if (item.Split('|').Count() != 12)
                        continue;
                    FuturesConditionOrder f = new FuturesConditionOrder();
                    f.Init(item);
                    conditionOrderList.Add(f);
                }
            }
            System.Windows.Application.Current.Dispatcher.InvokeAsync(delegate
            {
                ConditionLoadNotify?.Invoke(conditionOrderList);
            });
        }

        /// <summary>
        /// Checks only the condition switch, not the login state. Subscribers receive null as the
        /// argument.
        /// </summary>
        public void ReciveConditionEraser()
        {
            if (!FlightCacheHelper.EnableCondition)
                return;
            System.Windows.Application.Current.Dispatcher.InvokeAsync(delegate
            {
                ConditionEraserNotify?.Invoke(null);
            });
        }

        /// <summary>
        /// The only condition notification with no EnableCondition check, so it is raised even when
        /// the switch is off.
        /// </summary>
        public void ClearAllConditionLines()
        {
            System.Windows.Application.Current.Dispatcher.InvokeAsync(delegate
            {
                ConditionClearAllNotify?.Invoke(null);
            });
        }

        /// <summary>
        /// Gated by the condition switch like the eraser. Subscribers receive null.
        /// </summary>
        public void CancelConditionLineStatus()
        {
            if (!FlightCacheHelper.EnableCondition)
                return;
            System.Windows.Application.Current.Dispatcher.InvokeAsync(delegate
            {
                ConditionStatusCancelNotify?.Invoke(null);
            });
        }
        #endregion

        #region ui消息
        /// <summary>
        /// 最近一次实际处理过的持仓原始数据
        /// </summary>
        private string _lastPositionRaw;

        /// <summary>
        /// 待强制推送的持仓请求数
        /// </summary>
        private int _pendingPositionRequestNotifyCount;

        /// <summary>上一次 PositionNotify 推送的语义快照，仅用于判定是否真有变化。</summary>
        private List<FuturePosition> _lastPositionSnapshot = new List<FuturePosition>();
        #endregion

        #region 控制工具栏显隐和位置
        /// <summary>
        /// Queued on the dispatcher so toolbar handlers run on the UI thread whatever the calling
        /// thread.
        /// </summary>
        public void ExcuteOnTradeToolBarVisibleChanged()
        {
            Application.Current.Dispatcher.InvokeAsync(delegate
            {
                OnTradeToolBarVisibleChanged?.Invoke();
            });
        }

        #endregion

        #region 嵌入相关

        /// <summary>
        /// 设置嵌入状态
        /// </summary>
        /// <param name="embed"></param>
        public void FutureEmbedChanged(bool embed)
        {
            // The flag is captured by the queued delegate, so handlers receive the value as it was
            // when this method was called.
            System.Windows.Application.Current.Dispatcher.InvokeAsync(delegate
            {
                EmbedNotify?.Invoke(embed);
            });
        }

        #endregion

        #region 切换合约
        private void SendQuoteSecurity(Security security)
        {
            // Market and code go out as their string forms through the console event, which tells
            // the rest of the app the quoted contract changed.
            AppService.ConsoleEvent.InvokeQuoteSecurityChanged($"{security.Market}", $"{security.Code}");
        }

        /// <summary>
        /// 发送当前期货合约（第二版包含新闻）
        /// </summary>
        /// <param name="securityDto"></param>
        public async void SendFutureProcessStrMessage(SecurityDto securityDto)
        {
            // The quote change is always broadcast, arbitrage markets included. Everything after
            // it applies only to non-DIY-arbitrage markets.
            var security = securityDto.ToModel();
            SendQuoteSecurity(security);
            if (!security.Market.IsDiyArbitrageMarket())
            {
                _currentFutureSecutity = security;

                // Runs if either session is logged in at all; the main trade window need not be
                // open.
                if (FlightCacheHelper.FuturesLoginState != FlightState.NoLogin || FlightCacheHelper.StockOptionLoginState != FlightState.NoLogin)
                {
                    // HandleSecurityChanged is async void and is not awaited. It sends
                    // ClosePriceOrder at once, but its FutureOtherSysData message and this
                    // method's FutureProcessStrMessage each wait on their own code lookup, so
                    // those two may reach the backend in either order.
                    HandleSecurityChanged(securityDto);
                    Security mainSecurity;
                    string code = string.Empty;
                    if (!Jalsavan.Sdk.SecurityHelper.IsForbidFutOrder(security, out mainSecurity))
                    {
                        code = await FutureHelper.GetFutOrderCode(mainSecurity);
                        SendPrivotecMsgAsync(MsgType.FutureProcessStrMessage, code);
                    }
                }
            }
        }
        #endregion

        #region 期货合约切换
        /// <summary>
        /// 切期货合约的时候
        /// </summary>
        /// <param name="security"></param>
        public async void HandleSecurityChanged(SecurityDto security)
        {
            // The contract is recorded before the login check, so even with futures logged out the
            // next login uses it as Code=.
            Security securityModel = security.ToModel();
            _currentFutureSecutity = securityModel;
            // Only the futures state is checked here, so a stock-option-only session gets no
            // ClosePriceOrder or FutureOtherSysData.
            if (FlightCacheHelper.FuturesLoginState == FlightState.NoLogin)
            {
                return;
            }
            ClosePriceOrder();
            Security mainSecurity;
            // The return value is not used as a gate here. The out value alone feeds the code
            // lookup that follows.
            Jalsavan.Sdk.SecurityHelper.IsForbidFutOrder(securityModel, out mainSecurity);
            string code = await FutureHelper.GetFutOrderCode(mainSecurity);
            SendPrivotecMsgAsync(MsgType.FutureOtherSysData, code);
        }


        public void HandleTradeLockChanged(string isOpen)
        {
            // The string is forwarded unchanged as the payload, with no parsing or checking.
            SendPrivotecMsgAsync(MsgType.FuturesMainTrendIsOpen, isOpen);
        }

        #endregion
    }
}

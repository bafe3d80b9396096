/*
 * Bridges a host process, reached through the IntelliTradeIPC singleton, with this application's
 * trading and window layers. Register subscribes handlers for the host's login, logout, delete,
 * window-create and window-update requests, and Unregister detaches the same set. Each account
 * handler answers the host through RspNotifyAccount with code "0" or "-1" and the request Id.
 * Window requests either embed a new layout window under a parent handle from the host, or move
 * and resize an existing window found by its native handle. Trader removals raised elsewhere are
 * pushed back to the host, while _isExitByIntelliTrade suppresses the echo of the host's own
 * delete requests.
 */
namespace Product.IntelligenceTrade
{
    using Flight.API;
    using Flight.Base;
    using Flight.Product.MultiTrade;
    using Flight.TradeCenter;
    using Privotec.Sdk;
    using Privotec.Sdk.IntelligenceTrade;
    using Privotec.UI.Controls;
    using Privotec.UI.Theming;
    using Privotec.Util;
    using Product.Base;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using Jalsavan.Sdk;
    using LoginArg = Privotec.Sdk.IntelligenceTrade.LoginArg;

    internal class IntelliTradeInterop
    {
        /// <summary>
        /// True only while HandleDeleteAccount runs TradeAccountManager.Remove, so OnTraderChanged
        /// can tell a delete requested by the host from one started elsewhere.
        /// </summary>
        private bool _isExitByIntelliTrade;

        internal IntelliTradeInterop()
        {
        }

        /// <summary>
        /// Pairs with Unregister, which removes exactly these six subscriptions; calling Register
        /// twice without Unregister makes each request run its handler twice.
        /// </summary>
        public void Register()
        {
            IntelliTradeIPC.Instance.LoginAccount += HandleLoginAccount;
            IntelliTradeIPC.Instance.HandleWindowUpdate += HandleWindowPosition;
            IntelliTradeIPC.Instance.HandleCreateWindow += HandleCreateWindow;
            IntelliTradeIPC.Instance.LogoutAccount += HandleLogoutAccount; ;
            IntelliTradeIPC.Instance.DeleteAccount += HandleDeleteAccount;
            TradeCallerManager.TraderChanged += OnTraderChanged;
        }

        public void Unregister()
        {
            IntelliTradeIPC.Instance.LoginAccount -= HandleLoginAccount;
            IntelliTradeIPC.Instance.HandleWindowUpdate -= HandleWindowPosition;
            IntelliTradeIPC.Instance.HandleCreateWindow -= HandleCreateWindow;
            IntelliTradeIPC.Instance.LogoutAccount -= HandleLogoutAccount; ;
            IntelliTradeIPC.Instance.DeleteAccount -= HandleDeleteAccount;
            TradeCallerManager.TraderChanged -= OnTraderChanged;
        }

        /// <summary>
        /// Only a returned error is turned into a "-1" reply here, because success replies are sent
        /// from inside LoginAccount or its LoginSuccess callback.
        /// </summary>
        private async void HandleLoginAccount(LoginArg arg)
        {
            var result = await this.LoginAccount(arg);
            if (result.IsError)
            {
                IntelliTradeIPC.Instance.RspNotifyAccount(arg.Id, arg.AccountId, "-1", result.ErrorMsg);
            }
        }

        /// <summary>
        /// Resolves company and counter from CompanyCollection and builds a BrokerAccount from the
        /// request. If a trade caller already exists for it, the method replies "0" and returns
        /// early; otherwise it picks an ApiID and logs in through a fresh TradeLoginManager. The
        /// company list is loaded on first use while it is still null.
        /// </summary>
        private async Task<ResultInfo> LoginAccount(LoginArg arg)
        {
            if (CompanyCollection.Companies == null)
            {
                await QuerySupport.InitCompany();
            }

            var company = CompanyCollection.Companies.Find(r => r.CompanyID == arg.CompanyId);
            if (company == null)
                return new ResultInfo(-1, "can not find company");

            var counter = company.CounterList.Find(r => r.CounterID == arg.CounterId);
            if (counter == null)
                return new ResultInfo(-1, "can not find counter");

            var acc = new BrokerAccount()
            {
                CompanyID = arg.CompanyId,
                CounterID = arg.CounterId,
                AccountID = arg.AccountId,
                Password = arg.Password,
                PIN = arg.Pin,
            };

            // 是否已经登录
            if (TradeCallerManager.Get(acc) != null)
            {
                IntelliTradeIPC.Instance.RspNotifyAccount(arg.Id, arg.AccountId, "0", "");
                return new ResultInfo(0, "account:" + acc.AccountID + " already login");
            }

            // 获取TradeAccount
            var tradeAccount = TradeAccountManager.GetAccount(acc);
            // An account saved by an earlier login keeps the ApiID it used last time, so repeated
            // logins reuse the same interface.
            if (tradeAccount != null) // 获取上次保存的ApiId
            {
                acc.ApiID = tradeAccount.BrokerAccount.ApiID;
            }
            else
            {
                // For company MoNiSDK the first ApiInfos entry is used; for any other company
                // Next(Count) picks from 0 to Count-1, e.g. 0, 1 or 2 for three entries. ApiInfos
                // must hold at least one entry.
                var index = 0;
                // 非模拟随机选取一个接口
                if (arg.CompanyId != "MoNiSDK")
                {
                    index = new Random().Next(counter.ApiInfos.Count);
                }
                acc.ApiID = counter.ApiInfos[index].ApiID;
            }

            // 登录账号
            var manager = new TradeLoginManager();
            // The callbacks capture arg, so failure and success replies carry the original request
            // Id and account.
            manager.AccountLoginFailed += (sender, e) =>
            {
                IntelliTradeIPC.Instance.RspNotifyAccount(arg.Id, arg.AccountId, "-1", e);
            };
            manager.LoginSuccess += (sender) =>
            {
                // A successful login is saved with an empty GroupID, which lets a later login find
                // it through TradeAccountManager.GetAccount and reuse its ApiID.
                TradeAccountManager.AddAccount(new TradeAccount { BrokerAccount = sender, GroupID = "" });
                IntelliTradeIPC.Instance.RspNotifyAccount(arg.Id, arg.AccountId, "0", "");
            };

            if (!(await manager.LoginAccounts(new List<BrokerAccount>() { acc }, false, false)))
            {
                LogHelper.Quote.LogError("LoginAccounts falied");
                return new ResultInfo(-1, "LoginAccounts falied");
            }

            return new ResultInfo(0, "ok");
        }

        /// <summary>
        /// Lookup matches company, counter and account only. Logout removes the trade caller but
        /// does not call TradeAccountManager.Remove, unlike HandleDeleteAccount.
        /// </summary>
        private void HandleLogoutAccount(LogOutArg arg)
        {
            var tradeAccount = TradeAccountManager.GetAccount(new BrokerAccount
            {
                CompanyID = arg.CompanyId,
                CounterID = arg.CounterId,
                AccountID = arg.AccountId
            });
            if (tradeAccount != null)
            {
                TradeCallerManager.RemoveTradeCaller(tradeAccount.BrokerAccount, UseTraderMember.Window, false);
                IntelliTradeIPC.Instance.RspNotifyAccount(arg.Id, arg.AccountId, "0", "");
                return;
            }
            IntelliTradeIPC.Instance.RspNotifyAccount(arg.Id, arg.AccountId, "-1", "can not found specific account");
        }

        private void HandleDeleteAccount(LogOutArg arg)
        {
            var tradeAccount = TradeAccountManager.GetAccount(new BrokerAccount
            {
                CompanyID = arg.CompanyId,
                CounterID = arg.CounterId,
                AccountID = arg.AccountId
            });
            if (tradeAccount != null)
            {
                _isExitByIntelliTrade = true;

                TradeAccountManager.Remove(tradeAccount);

                _isExitByIntelliTrade = false;

                IntelliTradeIPC.Instance.RspNotifyAccount(arg.Id, arg.AccountId, "0", "");
                return;
            }
            IntelliTradeIPC.Instance.RspNotifyAccount(arg.Id, arg.AccountId, "-1", "can not found specific account");
        }

        /// <summary>
        /// Finds the target among this application's WPF windows by comparing each native handle,
        /// as a 64-bit integer, with arg.WinHwnd; an unknown handle is ignored and gets no reply.
        /// </summary>
        private void HandleWindowPosition(WindowUpdateArg arg)
        {
            Window win = null;
            for (int i = 0; i < Application.Current.Windows.Count; i++)
            {
                var window = Application.Current.Windows[i];
                if (new WindowInteropHelper(window).Handle.ToInt64() == arg.WinHwnd)
                {
                    win = window;
                    break;
                }
            }

            if (win == null)
            {
                return;
            }

            // Flag "0" moves and resizes, "1" only moves, and "2" only resizes; any other value
            // changes nothing, but the window is still activated.
            if (arg.Flag == "0" || arg.Flag == "1")
            {
                win.Left = arg.Left;
                win.Top = arg.Top;
            }
            if (arg.Flag == "0" || arg.Flag == "2")
            {
                win.Width = arg.Width;
                win.Height = arg.Height;
            }
            win.Activate();
        }

        /// <summary>
        /// Only WinType "hq" (ContractGrid) and "selfdefine" (FuturesDiyPage) create a window; any
        /// other type creates nothing and sends no reply.
        /// </summary>
        private void HandleCreateWindow(WindowCreateArg arg)
        {
            LayoutWindow win = null;
            if (arg.WinType == "hq")
            {
                win = LayoutWindowManager.MakeLayoutWindow("intellitrade-futures-hq", false);
                win.Content = new ContractGrid(win);
            }
            else if (arg.WinType == "selfdefine")
            {
                win = LayoutWindowManager.MakeLayoutWindow("intellitrade-futures-diy", false);
                win.Content = new FuturesDiyPage(win);
            }

            if (win != null)
            {
                win.ResizeMode = ResizeMode.NoResize;
                win.HideCaptionBar();
                // EnsureHandle creates the native window before Show, so the window can be
                // reparented and its handle reported to the host before it first appears.
                var winHwnd = new WindowInteropHelper(win).EnsureHandle();

                RuntimeMonitor.Current.PowerOn(win);
                win.Closed += OnWindowClosed;

                // A MinWidth or MinHeight of zero or less leaves the window's default minimum in
                // place.
                if (arg.MinWidth > 0)
                {
                    win.MinWidth = arg.MinWidth;
                }
                if (arg.MinHeight > 0)
                {
                    win.MinHeight = arg.MinHeight;
                }
                win.Left = arg.Left;
                win.Top = arg.Top;
                win.Width = arg.Width;
                win.Height = arg.Height;
                var parentHndWin = new IntPtr(arg.ParentHwnd);
                WinApi.SetParent(winHwnd, parentHndWin);
                IntelliTradeIPC.Instance.RspCreateWindow(arg.Id, winHwnd.ToInt64());
                win.Show();

                // 针对本进程设置主窗口
                Application.Current.MainWindow = win;
            }
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            LayoutWindowManager.RemoveWindow(sender as LayoutWindow);
        }


        private void OnTraderChanged(BrokerAccount account, bool isAdd)
        {
            // isAdd true is not forwarded; neither are changes caused by the host's own delete
            // request.
            if (isAdd || _isExitByIntelliTrade)
            {
                return;
            }
            IntelliTradeIPC.Instance.NotifyAccount(account);
        }
    }
}

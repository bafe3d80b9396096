/*
 * Tracks CME real-time quote entitlements and opens the in-client purchase page. The singleton's
 * constructor starts an initialisation task that first reads the free-claim history flag and then
 * the remaining days per product. GetWasUsedRealtime and GetLeftDays await that task before
 * answering. ActiveCMERealTime clears OrderID, builds the page URL and shows it in a modal browser
 * window. Web callbacks then store the CME order id and, on a payment-result callback, hand it to
 * CommonPaidResultWindow for status polling.
 */
using CefSharp;
using Jalsavan.Sdk;
using Privotec.CompositeControl;
using Privotec.CompositeControl.WebIntegration;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Privotec.UI.Theming;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Privotec.BusinessModule
{
    public class CMERealtimeService
    {

        private Task? _task;

        private CMERealtimeService()
        {
            // Started without awaiting and stored, so the getters can wait for it. If the history
            // request throws, the task faults, the left-days update is skipped, and awaiting
            // getters rethrow.
            _task = InitCMERealtime();
            WebCallBackBusinessManager.Instance.SetOrderHandler += SetOrderId;
            WebCallBackBusinessManager.Instance.OpenPaidResultHandler += OpenPaidResultWindow;
        }

        async Task InitCMERealtime()
        {
            await HadCMERealtimeFreeToClaimHistory();
            await UpdateAllCMERealtime();
        }

        /// <summary>
        /// Maps each CME market to its product sid. These are the same four sids
        /// UpdateAllCMERealtime requests.
        /// </summary>
        private static Dictionary<Market, string> _dicMarketToSid = new Dictionary<Market, string>()
        {
            { Markets.UCTF,"501"},
            { Markets.UNXF,"503"},
            { Markets.UCXF,"502"},
            { Markets.UMEF, "500" }
        };
        /// <summary>
        /// sid to remaining days. Filled only by UpdateAllCMERealtime, and only for products with a
        /// positive deadline timestamp.
        /// </summary>
        private static Dictionary<string, int> _dicRealtimeLeftDays = new Dictionary<string, int>();
        public static readonly Dictionary<Market, string> DicMarketOverdue = new Dictionary<Market, string>()
        {
            { Markets.UCTF,"function_set/guidance/CMEHeaderUCTFFirstOverdueTip"},
            { Markets.UNXF,"function_set/guidance/CMEHeaderUNXFFirstOverdueTip"},
            { Markets.UCXF,"function_set/guidance/CMEHeaderUCXFFirstOverdueTip"},
            { Markets.UMEF,"function_set/guidance/CMEHeaderUMEFFirstOverdueTip"}
        };
        public static readonly Dictionary<Market, string> DicMarket7DayLeft = new Dictionary<Market, string>()
        {
            { Markets.UCTF,"function_set/guidance/CMEHeaderUCTF7DaysLeftTip"},
            { Markets.UNXF,"function_set/guidance/CMEHeaderUNXF7DaysLeftTip"},
            { Markets.UCXF,"function_set/guidance/CMEHeaderUCXF7DaysLeftTip"},
            { Markets.UMEF,"function_set/guidance/CMEHeaderUMEF7DaysLeftTip"}
        };


        #region Get Url
        /// <summary>
        /// Appends url (the avatar URL), source, sid (only when non-empty), theme and, when
        /// renewing, renew=y to the configured base URL. For example, with light theme, renew true,
        /// source s and sid 501, the base is followed by
        /// url=&lt;avatar&gt;&amp;source=s&amp;sid=501&amp;theme=white&amp;renew=y.
        /// </summary>
        private string GetUrl(bool renew, string source, string sid)
        {
            try
            {
                StringBuilder urlBuilder = new StringBuilder(HttpManager.GetReplaceUrl(UrlType.CME_REALTIME_URL));
                string headLink = Jalsavan.Sdk.NewProtocol.CurrentToken.Info.UserAvatarUrl;
                urlBuilder.Append("url=").Append(headLink);

                //是否是购买页面 否则是浏览页面
                urlBuilder.Append("&source=").Append(source);

                //如果是购买页面 需要传入sid
                if (!string.IsNullOrEmpty(sid))
                {
                    urlBuilder.Append("&sid=").Append(sid);
                }

                urlBuilder.Append("&theme=").Append(ResourcesManager.Current.ThemeName.Equals("ThemeLight") ? "white" : "grey"); // 是否是浅色皮肤
                if (renew)
                {
                    urlBuilder.Append("&renew=").Append("y");//网页样式是否是续费
                }

                return urlBuilder.ToString();
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region Show Web
        /// <summary>
        /// Non-null while the dialog is open, so a second request navigates the existing browser
        /// instead of opening another window.
        /// </summary>
        CefWPFBrowser? _cefWinform;

        /// <summary>
        /// The first call builds the window and blocks in ShowDialog until it is closed. Calls made
        /// while it is open navigate the same browser.
        /// </summary>
        private void ShowWebDialog(string url, bool loadHtmlFirst = false)
        {
            try
            {
                if (_cefWinform == null)
                {
                    //实例化Window  
                    _webWindow = new PrivotecWindow(true, false);
                    _webWindow.EnableEscapeQuit();

                    //实例化Browser            
                    _cefWinform = new CefWPFBrowser() { Url = url };
                    _cefWinform.Background = System.Windows.Media.Brushes.White;
                    _webWindow.Content = _cefWinform;


                    //窗体的显示效果
                    double windowWith = 1300;
                    double windowHieght = 700;
                    {
                        // Size comes from the work area of the monitor nearest the foreground
                        // window, not the main window.
                        IntPtr hwndWindow = WinApi.GetForegroundWindow();
                        IntPtr monitor = WinApi.MonitorFromWindow(hwndWindow, WinApi.MONITOR_DEFAULTTONEAREST);
                        WinApi.MONITORINFO info = new WinApi.MONITORINFO();
                        info.cbSize = (uint)Marshal.SizeOf(info);
                        WinApi.GetMonitorInfo(monitor, ref info);
                        // Height is 88% of the work-area height.
                        windowHieght = (info.rcWork.bottom - info.rcWork.top) * 0.88;
                        // Width is 70% of the work area, with a floor of 700 before DPI scaling.
                        windowWith = (info.rcWork.right - info.rcWork.left) * 0.7;
                        //设置最小宽度
                        if (windowWith < 700)
                            windowWith = 700;

                        // 获取当前窗口的DPI缩放因子
                        double dpiScaleFactor = SystemDpiScaling(hwndWindow); // 获取DPI缩放因子
                        // 计算调整后的宽度和高度
                        windowWith = windowWith / dpiScaleFactor;
                        // Converts physical pixels to WPF units. For example, a 1920x1040 work
                        // area at 144 DPI gives 1344/1.5 = 896 wide and 915.2/1.5 ≈ 610 high.
                        windowHieght = windowHieght / dpiScaleFactor;
                    }
                    _webWindow.Height = windowHieght;
                    _webWindow.Width = windowWith;

                    _webWindow.HideMInBtn();
                    _webWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    _webWindow.title = "CME实时行情";
                    _webWindow.Title = "CME实时行情";
                    _webWindow.Owner = Application.Current.MainWindow;

                    // Subscribes on whichever browser control CefWPFBrowser uses in the current
                    // mode.
                    if (CefWPFBrowser.UseHwnd)
                    {
                        _cefWinform.CefWebBrowserHwnd.TitleChanged += CMERealtimeServiceWebBrowser_TitleChanged;
                    }
                    else
                    {
                        _cefWinform.CefWebBrowser.TitleChanged += CMERealtimeServiceWebBrowser_TitleChanged;
                    }

                    if (loadHtmlFirst)
                    {
                        _cefWinform!.loadHtml(url);
                    }

                    // Disposes the browser and clears both fields, so the next call builds a fresh
                    // window.
                    _webWindow.Closed += (sender, e) =>
                    {
                        _cefWinform?.CefDisposed();
                        _cefWinform = null;
                        _webWindow = null;
                    };
                    _webWindow.ShowDialog();
                }
                else
                {
                    _cefWinform!.nagevite(url);
                }
            }
            catch (Exception ex)
            {
                //释放浏览器对象
                _cefWinform?.CefDisposed();
                _cefWinform = null;

                APMLogger.AddQuoteExceptionAndLocal(ex, $"CMERealtimeService.ShowWebDialog", "");
            }
        }

        static PrivotecWindow? _webWindow;

        /// <summary>
        /// The title change can arrive off the UI thread, so the work is posted to the dispatcher.
        /// The title is applied only when it is non-empty and the window is loaded; a null value
        /// throws and is logged.
        /// </summary>
        private void CMERealtimeServiceWebBrowser_TitleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (_webWindow == null)
                    {
                        return;
                    }

                    String title = String.Empty;
                    if (!string.IsNullOrEmpty(e.NewValue.ToString()) && _webWindow.IsLoaded)
                    {
                        title = e.NewValue.ToString().GetLimitedTitle();
                        _webWindow.SetTitleContent(title);
                        _webWindow.Title = title;
                    }
                }
                catch (Exception ex)
                {
                    APMLogger.AddQuoteExceptionAndLocal(ex, $"CMERealtimeServiceWebBrowser_TitleChanged.CMERealtimeService", "");
                }
            }));
        }

        //当前缩放倍数
        double SystemDpiScaling(IntPtr hwnd)
        {
            // Maps DpiX multiples of 24 from 96 to 288 to dpi/96 (for example, 144 gives 1.5). Any
            // other value is treated as 1.
            using var gp = Graphics.FromHwnd(hwnd);
            var dpiX = gp.DpiX;
            switch (dpiX)
            {
                case 96:
                    return 1;
                case 120:
                    return 1.25;
                case 144:
                    return 1.5;
                case 168:
                    return 1.75;
                case 192:
                    return 2;
                case 216:
                    return 2.25;
                case 240:
                    return 2.5;
                case 264:
                    return 2.75;
                case 288:
                    return 3;
                default:
                    return 1;
            }
        }

        #endregion

        #region All Info

        /// <summary>
        /// Defaults to true and is set back to true on an empty response or a non-zero code. Only a
        /// code-0 reply can make it false.
        /// </summary>
        private bool _wasUsedRealtime = true;
        /// <summary>
        /// 将权限赠送领取情况写入全局变量
        /// </summary>
        async Task HadCMERealtimeFreeToClaimHistory()
        {
            string url = HttpManager.GetReplaceUrl(UrlType.CME_REALTIME_HISTORY_URL);

            string? cookie = await Jalsavan.Sdk.CookieManager.ForceGetCookie();

            var json = await HttpHelper.HttpGetStringAsync(url, "application/x-www-form-urlencoded", 4000, null, cookie);
            if (!string.IsNullOrEmpty(json))
            {
                var jo = JsonNode.Parse(json);
                if ((int)jo["code"] == 0)
                {
                    _wasUsedRealtime = (bool)jo["data"];
                    return;
                }
            }
            _wasUsedRealtime = true;
        }
        /// <summary>
        /// Waits for initialisation so the flag reflects the server reply rather than the default.
        /// </summary>
        public async Task<bool> GetWasUsedRealtime()
        {
            if (_task != null && !_task.IsCompleted)
            {
                await _task;
            }
            return _wasUsedRealtime;
        }

        /// <summary>
        /// Set by the CME order callback, and cleared when the purchase page opens and once polling
        /// for that order starts.
        /// </summary>
        public static string OrderID { get; set; } = null;

        /// <param name="isRenew">是否续费</param>
        public void ActiveCMERealTime(bool isRenew, string source, string sid)
        {
            // A guest never reaches the page. Choosing the left button starts an account change,
            // and any other choice does nothing.
            if (Jalsavan.Sdk.NewProtocol.CurrentToken.IsGuest)
            {
                if (DialogWindowShow.Show("游客账户不支持购买，请先登录账户。", "登录账号", "登录", "取消") == StandardDialogResult.Left)
                {
                    Jalsavan.Sdk.AppService.ConsoleEvent.InvokeChangeAccout();
                    return;
                }
            }
            else
            {
                // Cleared first so an order id from an earlier page cannot trigger polling for
                // this one.
                OrderID = string.Empty;
                string url = GetUrl(isRenew, source, sid);
                ShowWebDialog(url);
            }
        }

        #endregion

        #region Current Security LeftDays

        /// <summary>
        /// 倒计时 天
        ///  当前品种对应倒计时
        ///  null,没有信息
        ///  有值,有倒计时信息
        /// </summary>
        public async Task<int?> GetLeftDays(Market market)
        {
            if (_task != null && !_task.IsCompleted)
            {
                await _task;
            }

            if (_dicMarketToSid.TryGetValue(market, out string keySid) && _dicRealtimeLeftDays.TryGetValue(keySid, out int leftDays))
            {
                return leftDays;
            }

            return null;
        }

        /// <summary>
        /// Returns an empty string for other markets; GetUrl then omits the sid parameter.
        /// </summary>
        public string GetMarketSid(Market market)
        {
            if (_dicMarketToSid.TryGetValue(market, out string sid))
                return sid;
            else
                return string.Empty;
        }

        /// <summary>
        /// 获取最新的倒计时
        /// </summary>
        async Task UpdateAllCMERealtime()
        {
            Level2AuthenticationModel mode = await Level2OnlinePaymentService.Instance.DoFurtureLeftDaysInfo("500,501,502,503");
            if (mode != null && mode.data != null)
            {
                DateTime currDate = mode.data.currentTimestamp.UnixMilliTimeStampToDateTime();
                if (mode.data.products != null)
                {
                    foreach (productsItem rdata in mode.data.products)
                    {
                        if (rdata.deadTimestamp > 0)
                        {
                            TimeSpan timeSpan = rdata.deadTimestamp.UnixMilliTimeStampToDateTime() - currDate;
                            _dicRealtimeLeftDays[rdata.sid] = timeSpan.Days; //赋值最新的倒计时
                        }
                    }
                }
            }
        }
        #endregion

        #region 支付结果弹框
        /// <summary>
        /// Ignores callbacks for other business keys.
        /// </summary>
        void SetOrderId(string orderId, WebCallBackBusinessKey businessKey)
        {
            if (businessKey.Equals(WebCallBackBusinessKey.CME))
            {
                OrderID = orderId;
            }
        }

        void OpenPaidResultWindow(WebCallBackBusinessKey businessKey)
        {
            if (!string.IsNullOrEmpty(OrderID) && businessKey.Equals(WebCallBackBusinessKey.CME))
            {
                // Polling runs fire-and-forget, and the id is cleared right away so a repeated
                // callback does not start a second poll.
                CommonPaidResultWindow.CheckOrderPaidSuccessedAsync(OrderID, WebCallBackBusinessKey.CME);
                OrderID = string.Empty;
            }
        }

        #endregion

        private static CMERealtimeService? _instance;
        private static object _lock = new object();
        /// <summary>
        /// Double-checked locking; the first access also starts the network initialisation.
        /// </summary>
        public static CMERealtimeService Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                            _instance = new CMERealtimeService();
                    }
                }
                return _instance;
            }
        }
    }
}

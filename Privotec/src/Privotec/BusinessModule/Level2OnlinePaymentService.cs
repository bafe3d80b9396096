/*
 * Runs the Level2 purchase and activation flow as a lazily created singleton. ActiveLevel2 turns
 * guests to a login prompt; for other users it builds a payment URL and shows it in a modal
 * embedded-browser window. Web callbacks store the order id and later start a paid-result check
 * for it. Static helpers work out whether index Level2 still needs activating, sharing one
 * in-flight request through EnsureLevel2SourceAsync. Other helpers fetch remaining-day information
 * and read per-market enable flags from an operation config.
 */
using Privotec.CompositeControl;
using Privotec.CompositeControl.WebIntegration;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Privotec.UI.Theming;
using Privotec.Util;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Windows;
using Jalsavan.Sdk;
using static Jalsavan.Sdk.NewProtocol;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// Level2 激活服务
    /// </summary>
    public class Level2OnlinePaymentService
    {
        private static readonly AsyncLock _asyncLock = new AsyncLock();

        /// <summary>
        /// Guards only the first creation of _instance in the Instance getter.
        /// </summary>
        private static object _lock = new object();

        /// <summary>
        /// Level2 获取来源请求状态
        /// </summary>
        private static bool _hadRequested = false;

        /// <summary>
        /// 当前实例
        /// </summary>
        private static Level2OnlinePaymentService _instance;

        /// <summary>
        /// Level2 SourceTask 属性
        /// </summary>
        private static Task _level2SourceTask;

        /// <summary>
        /// 更新标的Level2天数。
        /// </summary>
        public static event Action UpdateDayLeftsEventHandler;

        /// <summary>
        ///  指数Level2是否需要激活
        /// </summary>
        public static bool NeedActivate { get; set; } = true;

        /// <summary>
        /// 获取当前实例
        /// </summary>
        public static Level2OnlinePaymentService Instance
        {
            // Double-checked locking: the outer null test skips the lock once the instance exists,
            // and the inner test stops two threads that both passed the outer test from creating
            // two instances.
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                        if (_instance == null) _instance = new Level2OnlinePaymentService();
                }

                return _instance;
            }
        }

        /// <summary>
        /// The four market flags default to false and are changed only by GetL2EnableConfigAsync.
        /// </summary>
        public bool DLL2Enable { get; set; }
        public bool ZZL2Enable { get; set; }
        public bool GoldL2Enable { get; set; }
        public bool GZL2Enable { get; set; }
        /// <summary>
        /// Static, so the order id from a web callback survives across calls and is cleared
        /// whenever a new purchase dialog starts or a result check is launched.
        /// </summary>
        public static string OrderID { get; set; }
        public static bool HadActivated { get; set; } = false;

        /// <summary>
        /// Non-null only while a purchase window is open; the window's Closed handler and the error
        /// path both reset it to null.
        /// </summary>
        private CefWPFBrowser cefWinform;

        private Level2OnlinePaymentService()
        {
            // Subscribing here ties both callbacks to the single instance, so they are registered
            // once for the life of the process.
            WebCallBackBusinessManager.Instance.SetOrderHandler += SetOrderId;
            WebCallBackBusinessManager.Instance.OpenPaidResultHandler += OpenPaidResultWindow;
        }

        private string GetUrl(string sid, bool fromPanKou, bool renew)
        {
            try
            {
                // Query parameters are appended straight after the base URL with no separator, so
                // the base must supply whatever comes before "url=". Example: sid "X", fromPanKou
                // true, renew false gives "...url=<avatar>&sid=X&source=PCpanKou&renew=n".
                StringBuilder urlBuilder = new StringBuilder(HttpManager.GetReplaceUrl(UrlType.QueryLevel2IndexPayType));
                string url = CurrentToken.Info.UserAvatarUrl;
                urlBuilder.Append("url=").Append(url);
                urlBuilder.Append("&sid=").Append(sid);
                if (fromPanKou)
                    urlBuilder.Append("&source=").Append("PCpanKou");
                else
                    urlBuilder.Append("&source=").Append("PCaddService");
                if (renew)
                    urlBuilder.Append("&renew=").Append("y");
                else
                    urlBuilder.Append("&renew=").Append("n");
                return urlBuilder.ToString();
            }
            catch
            {
                throw;
            }
        }

        private void ShowWebDialog(string url, Window ownerWindow, bool loadHtmlFirst = false)
        {
            PrivotecWindow web_window = null;
            try
            {
                // Clearing the order id first stops an order from an earlier dialog from
                // triggering a paid-result check for this one.
                OrderID = "";
                // With a browser already present (a call arriving while the modal window is open),
                // the existing browser is navigated instead of opening a second window.
                if (cefWinform == null)
                {
                    web_window = new PrivotecWindow(true, false);
                    web_window.EnableEscapeQuit(); //按ESC关闭窗口
                    cefWinform = new CefWPFBrowser(DispatchType.CEF, DispatchType.ENGINE)
                    {
                        Url = url,
                        Background = System.Windows.Media.Brushes.White
                    };
                    web_window.Content = cefWinform;
                    double width = 1300, height = 700;
                    nint foregroundWindow = WinApi.GetForegroundWindow();
                    nint monitor = WinApi.MonitorFromWindow(foregroundWindow, 2u);
                    WinApi.MONITORINFO monitorInfo = default;
                    // GetMonitorInfo requires cbSize to be filled in before the call.
                    monitorInfo.cbSize = (uint)Marshal.SizeOf<WinApi.MONITORINFO>();
                    WinApi.GetMonitorInfo(monitor, ref monitorInfo);
                    // The window takes 88% of the work-area height and 70% of its width, with
                    // minimums of 500 and 700 applied before DPI scaling. Example: a 1920x1040
                    // work area at 1.5 scaling gives 1344x915.2, then 896x610.1.
                    height = (monitorInfo.rcWork.bottom - monitorInfo.rcWork.top) * .88;
                    if (height < 500) height = 500;
                    width = (monitorInfo.rcWork.right - monitorInfo.rcWork.left) * .7;
                    if (width < 700) width = 700;

                    //按dpi缩放窗口尺寸
                    var dpi = ScreenHelper.SystemDpiScaling(foregroundWindow);
                    width /= dpi;
                    height /= dpi;

                    web_window.Height = height;
                    web_window.Width = width;
                    web_window.HideMInBtn();
                    web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    web_window.title = "Level2权限购买";
                    web_window.Title = "Level2权限购买";
                    web_window.Owner = ownerWindow;
                    // ActiveLevel2 always passes false, so this branch runs only for other
                    // callers.
                    if (loadHtmlFirst)
                        cefWinform.loadHtml(url);
                    // Disposing and nulling the browser on close makes the next call build a fresh
                    // window rather than navigating a browser that is gone.
                    web_window.Closed += (sender3, e3) =>
                    {
                        cefWinform?.CefDisposed();
                        cefWinform = null;
                        web_window = null;
                    };
                    // ShowDialog blocks until the window closes, so ActiveLevel2 does not return
                    // while the purchase page is open.
                    web_window.ShowDialog();
                }
                else
                {
                    cefWinform.nagevite(url);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown; the browser reference is cleared so the next
                // attempt starts from scratch.
                cefWinform?.CefDisposed();
                cefWinform = null;
                APMLogger.AddQuoteExceptionAndLocal(ex, "Level2OnlinePaymentService.ShowWebDialog", "打开level2购买页面出错，错误:" + ex.ToString());
            }
        }

        /// <summary>
        ///  查询指数Level2是否需要激活
        /// </summary>
        private static async Task GetIndexLevel2Activated()
        {
            try
            {
                string cookies = await CookieManager.ForceGetCookie();
                string content = await HttpHelper.HttpGetStringAsync(HttpManager.GetReplaceUrl(UrlType.QueryNeedActivateIndexLevel2), "application/x-www-form-urlencoded", 4000, null, cookies, null);
                if (!string.IsNullOrEmpty(content))
                {
                    var jsonObject = JsonNode.Parse(content);
                    // The "data" boolean is read only when "code" is 0. A missing or non-numeric
                    // field throws, and the exception is caught and logged below.
                    var code = (int)jsonObject["code"];
                    if (code == 0)
                    {
                        _hadRequested = true;
                        NeedActivate = (bool)jsonObject["data"];
                        // A false reply counts as already activated, and the activation event is
                        // raised for listeners.
                        if (!NeedActivate)
                        {
                            HadActivated = true;
                            AppService.ConsoleEvent.InvokeActivateIndexL2Event();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"Request Level2 Is Need Activated error=" + ex.ToString());
            }
        }

        private void SetOrderId(string orderId, WebCallBackBusinessKey businessKey)
        {
            // Only Level2Pay callbacks are taken; order ids for other business keys are ignored.
            if (businessKey.Equals(WebCallBackBusinessKey.Level2Pay))
            {
                OrderID = orderId;
            }
        }

        private void OpenPaidResultWindow(WebCallBackBusinessKey businessKey)
        {
            // A result check starts only when an order id has been recorded, and clearing it
            // afterwards keeps a repeated callback from checking the same order twice.
            if (!string.IsNullOrEmpty(OrderID) && businessKey.Equals(WebCallBackBusinessKey.Level2Pay))
            {
                CommonPaidResultWindow.CheckOrderPaidSuccessedAsync(OrderID, WebCallBackBusinessKey.Level2PaidResult);
                OrderID = string.Empty;
            }
        }

        public static void ForceUpdateDaylefts()
        {
            // Null-conditional, so calling this with no subscribers does nothing.
            UpdateDayLeftsEventHandler?.Invoke();
        }

        public void ActiveLevel2(string sid, bool fromPanKou, bool isRenew, Window ownerWindow)
        {
            // Guests never reach the payment page. A No result from the dialog raises the
            // account-change event, and any other result just returns.
            if (CurrentToken.IsGuest)
            {
                var dialogResult = DialogWindowShow.Show("游客账户不支持购买，请先登录账户。", "登录账号", "登录", "取消", null, null, true, false);
                if (dialogResult == StandardDialogResult.No)
                {
                    AppService.ConsoleEvent.InvokeChangeAccout();
                    return;
                }
            }
            else
            {
                OrderID = string.Empty;
                string url = GetUrl(sid, fromPanKou, isRenew);

                ShowWebDialog(url, ownerWindow, false);
            }
        }

        public async Task<Level2AuthenticationModel> DoFurtureLeftDaysInfo(string sidlist)
        {
            try
            {
                string url = HttpManager.GetReplaceUrl(UrlType.RefreshLevel2Status);
                // Parameter {4} receives 3. The sixth argument, false, has no placeholder and is
                // not used by the format.
                string send_message_url = "user={0}&ticket={1}&userid={2}&sidList={3}&operateSystem={4}&forceUpdate=true";

                string cookies = await CookieManager.ForceGetCookie();
                string userId = "";
                string ticket = "";
                string userid = "";
                // The cookie string is split on separators and spaces, then each token is split at
                // '='. Only the user, ticket and userid values are kept, and a later duplicate
                // overwrites an earlier one.
                foreach (var cookie in cookies.Split(new char[] { ';', ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] pair = cookie.Split('=');
                    string key = pair[0];
                    {
                        if (key == "user") { userId = pair[1]; continue; }
                        if (key == "ticket") { ticket = pair[1]; continue; }
                        if (key == "userid") { userid = pair[1]; continue; }
                    }
                }
                string message = string.Format(send_message_url, userId, ticket, userid, sidlist, 3, false);
                string result = await HttpHelper.HttpPostStringAsync(url, message, "application/x-www-form-urlencoded", 4000, null, cookies, null);
                if (result != null)
                {
                    // A null reply yields null. Exceptions from the cookie, HTTP or parse steps
                    // reach the caller, because the catch rethrows them.
                    return JsonParser.Instanse.DeserializeToStr<Level2AuthenticationModel>(result);
                }
                return null;
            }
            catch
            {
                throw;
            }
        }

        public async Task GetL2EnableConfigAsync()
        {
            try
            {
                var config = await OperationManager.Getinstance().GetOperationConfig(FutureOperationType.FutureLevel2);
                string tempStr = config?.Value;

                // Parsing runs only when the config exists, IsAvailable is 1 and the value is
                // non-empty; otherwise every flag keeps its previous value.
                if (config is { IsAvailable: 1 } && !string.IsNullOrEmpty(tempStr))
                {
                    // The expected form is comma-separated "key:value" pairs. Example:
                    // "DL:1,ZZ:0,Gold:1" sets DLL2Enable true, ZZL2Enable false and GoldL2Enable
                    // true, and leaves GZL2Enable unchanged.
                    var tempList = tempStr.Split(',').ToList();
                    foreach (var item in tempList)
                    {
                        var tempL2 = item.Split(':');
                        // Entries without exactly one colon are skipped, as are unknown keys. A
                        // known key takes true only for the value "1".
                        if (tempL2.Length == 2)
                        {
                            if (tempL2[0].Trim() == "DL")
                            {
                                if (tempL2[1].Trim() == "1")
                                {
                                    DLL2Enable = true;
                                }
                                else
                                {
                                    DLL2Enable = false;
                                }
                            }
                            else if (tempL2[0].Trim() == "ZZ")
                            {
                                if (tempL2[1].Trim() == "1")
                                {
                                    ZZL2Enable = true;
                                }
                                else
                                {
                                    ZZL2Enable = false;
                                }
                            }
                            else if (tempL2[0].Trim() == "Gold")
                            {
                                if (tempL2[1].Trim() == "1")
                                {
                                    GoldL2Enable = true;
                                }
                                else
                                {
                                    GoldL2Enable = false;
                                }
                            }
                            else if (tempL2[0].Trim() == "GZ")
                            {
                                GZL2Enable = tempL2[1].Trim() == "1";
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "Level2OnlinePaymentService.GetL2EnableConfigAsync", "获得L2按钮是否可用出错，错误:" + ex.ToString());
            }
        }

        /// <summary>
        ///    确保获取 Level2 Source 状态
        /// </summary>
        /// <returns></returns>
        public static Task EnsureLevel2SourceAsync()
        {
            // Fast path without the lock. Once either flag is set, no further source request is
            // ever made.
            if (HadActivated || _hadRequested)
                return Task.CompletedTask;

            lock (_taskLock)
            {
                // Rechecked under the lock because another thread may have set a flag between the
                // first test and taking the lock.
                if (HadActivated || _hadRequested)
                    return Task.CompletedTask;

                Task task = _level2SourceTask;
                // A request still in progress is returned, so concurrent callers share one HTTP
                // round trip. A finished one that set no flag (failure, or a non-0 code) is
                // replaced by a new attempt.
                if (task is { IsCompleted: false })
                    return _level2SourceTask;

                return _level2SourceTask = Task.Run(GetLevel2SourceAsync);
            }
        }

        /// <summary>
        /// 异步获取 Level2 数据方式
        /// </summary>
        /// <returns></returns>
        private static async Task GetLevel2SourceAsync()
        {
            // Without the index-future Level2 passport flag nothing is requested and no flag
            // changes, so each EnsureLevel2SourceAsync call then starts a task that ends at once.
            if (CurrentToken.AuthPassport.IsIndexFutureLevel2 && !HadActivated && !_hadRequested)
            {
                try
                {
                    string cookies = await CookieManager.ForceGetCookie();
                    string postData = "userid=" + CurrentToken.UserId;

                    string content = await HttpHelper.HttpPostStringAsync(HttpManager.GetReplaceUrl(UrlType.QueryIndexCombineLatestRecord), postData, "application/x-www-form-urlencoded", 4000, null, cookies, null);
                    if (!string.IsNullOrEmpty(content))
                    {
                        var jsonObject = JsonNode.Parse(content);
                        var jsonNode = jsonObject["data"];

                        // A "data" value of 1 calls for the need-activate query. Any other integer
                        // marks Level2 as activated and raises the activation event directly.
                        if (jsonNode != null && int.TryParse(jsonNode.ToString(), out int res))
                        {
                            if (res == 1)
                            {
                                await GetIndexLevel2Activated();
                            }
                            else
                            {
                                HadActivated = true;
                                NeedActivate = false;
                                AppService.GetService<IConsoleEventService>().InvokeActivateIndexL2Event();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Quote.LogError($"Request Level2 source error=" + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Guards reading and replacing _level2SourceTask in EnsureLevel2SourceAsync.
        /// </summary>
        private static readonly object _taskLock = new object();
    }
}

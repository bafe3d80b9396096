/*
 * Fetches ad settings as JSON from a remote ad service and uses them in three ways. It turns one
 * quit-dialog ad into QuitProfile records, picks a random service base address for OperationWeb,
 * and opens ad pages in an embedded browser window that is reused per key. Func.DoAction looks up
 * a handler in function_todo_dic; an openUrl handler reports a click action and then calls
 * show_operation_window. profiles is guarded by profiles_locker, and the static cef_dic is shared
 * by every call. GetProfile and OperationWeb.baseUri only reflect new data after
 * InitFuturesQuitData or InitWebApiUrl have completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Privotec.Interface;
using System.Text.Json.Nodes;
using Privotec.Util;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Collections.Concurrent;
using System.Text.Json;
using Privotec.Sdk;
using Privotec.Cbas;
using Jalsavan.Sdk;
using Privotec.CompositeControl.WebIntegration;
using Privotec.UI.Controls;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// 广告请求器.
    /// 用于为行情 软件 广告
    /// </summary>
    public class AdRequester : Singleton<AdRequester>
    {
        /// <summary>
        /// 调用网址控件.
        /// </summary>
        private static void show_ad_web_window(string url, PassToFunction function)
        {
            // Only OpenUrl and Quit report a click action, and each with its own action id; every
            // function type then goes on to open the window below.
            if (function.function == Function.OpenUrl)
            {
                // The title is read only when extra_data has a URLTEXT entry that holds a string;
                // otherwise no action is sent, but the window still opens.
                if (function.extra_data != null && function.extra_data.TryGetValue(ParamName.URLTEXT, out var value) && value is string text)
                {
                    CbasControl.SendActionAnywhere(20741, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, default, new Dictionary<string, string> { { "运营标题", text } }, new string[] { "点击", "运营标题", "右下运营位" });
                }
            }
            else if (function.function == Function.Quit)
            {
                CbasControl.SendActionAnywhere(20742, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, default, null, new string[] { "点击", "退出框" });
            }

            // The returned window is discarded, and an empty url makes show_operation_window
            // return null so nothing opens. The fixed key "Operation.AD" makes all ads share one
            // browser while it stays open.
            _ = show_operation_window("Operation.AD", url);

        }
        /// <summary>
        /// 广告页跳转.
        /// </summary>
        private static void ad_switch_page(string url, PassToFunction function)
        {
        }
        public async Task InitFuturesQuitData()
        {
            string msg = string.Empty;
            msg = await HttpHelper.HttpGetStringAsync("https://ads.quotes.example/ads/api/get/adinfo/229");

            // An empty response returns before anything is touched, so the previous profiles are
            // kept.
            if (string.IsNullOrEmpty(msg))
            {
                return;
            }

            try
            {
                var jsonobj = JsonHelper.GetJObjectByString(msg);
                if (jsonobj["errorcode"].ToString() == "0")
                {
                    JsonArray para_json_arr = null;
                    // A missing level in this path gives a null that throws on the next index; the
                    // outer catch logs it and leaves profiles unchanged.
                    para_json_arr = jsonobj["result"]["229-1376"]["data"]["ad"].AsArray();
                    if (para_json_arr != null)
                    {
                        lock (profiles_locker)
                        {
                            // The list is cleared before scanning, so if no entry has id 1675, or
                            // that entry is invalid, profiles ends up empty.
                            profiles.Clear();
                            foreach ( var item in para_json_arr)
                            {
                                try
                                {
                                    // ToString on a JsonNode gives the bare text for both numbers
                                    // and strings, so a numeric 1675 and a string "1675" both
                                    // match.
                                    if (item["id"] != null && item["id"].ToString() == "1675")
                                    {
                                        if (item["isvalid"] != null && item["isvalid"].ToString() == "1")
                                        {

                                            var image_url = string.Empty;
                                            if (item["image"] != null)
                                            {
                                                image_url = item["image"].ToString();
                                            }
                                            var color = string.Empty;
                                            if (item["style"] != null && item["style"]["color"] != null)
                                            {
                                                color = item["style"]["color"].ToString();
                                            }
                                            var ad_url = string.Empty;
                                            if (item["ad_url"] != null)
                                            {
                                                ad_url = item["ad_url"].ToString();
                                            }
                                            // filter supplies the click action and its parameter;
                                            // an ad with no recognised openstyle_client gets
                                            // action.nothing and an empty parameter.
                                            filter(item, out action func_name, out string param);

                                            QuitProfile profile = new QuitProfile() { FuncName = func_name, Param = param, ImageUrl = image_url, ForeColor = color, AdUrl = ad_url };
                                            profiles.Add(profile);
                                        }
                                        // The scan stops at the first entry with this id, whether
                                        // or not it was valid; later duplicates are ignored.
                                        break;
                                    }
                                }
                                catch (System.Exception)
                                {
                                    // A malformed entry is skipped and the scan goes on with the
                                    // next one.
                                    continue;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("InitFuturesQuitData Error:" + e.ToString());
            }
        }

        public async Task HandleWebApiUrl()
        {
            string msg = string.Empty;
            if (NewProtocol.IsDebugMode)
            {
                // In debug mode a fixed sample response replaces the network call, so the parsing
                // below runs on known data.
                msg = "{\"errorcode\":0,\"errormsg\":\"\",\"result\":{\"188-1330\":{\"id\":32879943,\"ctime\":\"2018 - 09 - 07 13:55:12\",\"mtime\":\"2018 - 09 - 07 13:55:12\",\"pos_id\":188,\"name\":\"\\u8fdc\\u822a\\u7248\\u4e91\\u670d\\u52a1\\u7aef\\u53e3\\u8f6c\\u6362\",\"project_id\":45,\"stat_id\":\"0\",\"show_id\":130,\"tpl_id\":0,\"case_id\":1330,\"data\":{\"pro\":{\"name\":\"\\u65b0\\u7248\\u5ba2\\u6237\\u7aef\",\"id\":45},\"case\":{\"name\":\"\\u8fdc\\u822a\\u7248\\u4e91\\u670d\\u52a1\\u7aef\\u53e3\\u8f6c\\u6362\",\"desc\":\"\\u66ff\\u6362\\u8fdc\\u822a\\u7248\\u4e91\\u670d\\u52a1IP\",\"id\":1330,\"stat_id\":null},\"ad\":[{\"id\":1357,\"ctime\":\"2018 - 09 - 07 13:50:59\",\"mtime\":\"2018 - 09 - 07 13:50:59\",\"name\":\"5000\\u7aef\\u53e3\",\"text\":\"203.0.113.10:5000\",\"image\":\"\",\"description\":\"default\",\"isvalid\":1,\"interaction_id\":1,\"style\":{\"color\":\"#000000\",\"size\":12},\"openstyle_web\":\"\",\"ad_url\":\"\",\"openstyle_client\":{\"FuncName\":\"noOpen\",\"Params\":[]}},{\"id\":1356,\"ctime\":\"2018-09-07 13:50:34\",\"mtime\":\"2018-09-07 13:50:34\",\"name\":\"8080\\u7aef\\u53e3\",\"text\":\"203.0.113.10:8080\",\"image\":\"\",\"description\":\"default\",\"isvalid\":1,\"interaction_id\":1,\"style\":{\"color\":\"#000000\",\"size\":12},\"openstyle_web\":\"\",\"ad_url\":\"\",\"openstyle_client\":{\"FuncName\":\"noOpen\",\"Params\":[]}}],\"show\":{\"name\":\"\\u8fdc\\u822a\\u7248\\u4e91\\u670d\\u52a1\\u7aef\\u53e3\\u8f6c\\u6362\",\"width\":\"100\",\"height\":\"100\",\"style_type\":1,\"content_type\":2,\"id\":130}},\"is_default\":1,\"is_group\":1,\"isvalid\":1,\"start_date\":\"2018-05-16\",\"end_date\":\"2023-10-11\"}}}";
            }
            else
            {
                try
                {
                    // A failed or empty fetch returns quietly and leaves OperationWeb.baseUri as
                    // it was.
                    msg = await HttpHelper.HttpGetStringAsync(ad_url_web_url_connect_to_service);

                    if (string.IsNullOrEmpty(msg))
                    {
                        return;
                    }
                }
                catch (Exception)
                {
                    return;
                }
            }

            if (string.IsNullOrEmpty(msg))
            {
                return;
            }

            try
            {
                var jsonobj = JsonHelper.GetJObjectByString(msg);
                if (jsonobj["errorcode"].ToString() == "0")
                {
                    // A missing level here throws before Urls is cleared, and the empty catch at
                    // the end leaves all state as it was.
                    var para_json_arr = jsonobj["result"]["188-1330"]["data"]["ad"].AsArray();
                    if (para_json_arr != null)
                    {
                        // Urls is rebuilt on every call; if no entry has a non-empty text it stays
                        // empty, and the base address is not changed.
                        Urls.Clear();
                        foreach (var item in para_json_arr)
                        {
                            try
                            {
                                if (item["text"] != null)
                                {
                                    var url = item["text"].ToString();
                                    if (!string.IsNullOrEmpty(url))
                                    {
                                        Urls.Add(url);
                                    }
                                }
                            }
                            catch (System.Exception)
                            {
                                continue;
                            }
                        }
                        if (Urls.Any())
                        {
                            // Next's upper bound is exclusive, so with two candidates the index is
                            // 0 or 1. The seed comes from a new Guid's hash, not from the clock.
                            var urlIndex = new Random(Guid.NewGuid().GetHashCode()).Next(0, Urls.Count);
                            var baseuri = Urls[urlIndex];
                            if (!baseuri.StartsWith("http://") && !baseuri.StartsWith("https://"))
                            {
                                baseuri = "http://" + baseuri;
                            }
                            OperationWeb.baseUri = baseuri;
                        }

                    }
                }
            }
            catch (Exception)
            {
            }
        }


        public async Task InitWebApiUrl()
        {
            await HandleWebApiUrl();
        }

        public List<QuitProfile> GetProfile()
        {
            lock (profiles_locker)
            {
                // This is the list instance itself, not a copy, so callers see later clears and
                // refills made by InitFuturesQuitData; the lock covers only reading the reference.
                return profiles;
            }
        }

        public String get_l2_url()
        {
            lock (supertrans_locker)
            {
                return L2_intro;
            }
        }

        public string get_url_to_pay(string function)
        {
            string url = string.Empty;
            lock (supertrans_locker)
            {
                // For "supertrans" this yields the mapped page; any other key makes TryGetValue
                // set url to null, not the empty string it started with. A null key makes the
                // dictionary throw ArgumentNullException.
                function_to_pay.TryGetValue(function, out url);
            }
            return url;
        }

        /// <summary>
        /// 解析客户端打开方式.
        /// </summary>
        private void filter(JsonNode item, out action func_name, out string param)
        {
            // These defaults stay when FuncName is absent or unrecognised or the lookup throws.
            // ToLower makes matching case-insensitive, so "openUrl" and "OPENURL" both select
            // openUrl.
            func_name = action.nothing;
            param = string.Empty;
            try
            {
                var openstyle = item["openstyle_client"];
                switch (openstyle["FuncName"].ToString().ToLower())
                {
                    case "switchpage":
                        func_name = action.switchPage;
                        param = openstyle["Params"]["id"].ToString();
                        break;
                    case "openurl":
                        // func_name is set before param is read, so if Params lacks url (or id
                        // above), the exception is swallowed and the action stays set with an
                        // empty param.
                        func_name = action.openUrl;
                        param = openstyle["Params"]["url"].ToString();
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 打开运营网页窗口.
        /// </summary>
        public static PrivotecWindow show_operation_window(string key, string url)
        {
            // The cached browser for this key decides between building a new window and navigating
            // the open one.
            cef_dic.TryGetValue(key, out var browser);
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            var web_window = new PrivotecWindow(true, false);
            // A browser whose control has been disposed counts as absent, and a fresh window and
            // browser are built.
            if (browser == null || browser.CefWebBrowser.IsDisposed)
            {
                PrivotecWindowExtension.EnableEscapeQuit(web_window);
                browser = new CefWPFBrowser() { Url = url, Background = Brushes.White };
                // Registering the browser lets a later call with the same key navigate this window
                // instead of opening another.
                cef_dic.TryAdd(key, browser);
                web_window.Content = browser;
                web_window.Width = 950;
                web_window.Height = 700;
                web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                web_window.Owner = LayoutWindowManager.GetWindowWithInCursor();
                browser.CefWebBrowser.TitleChanged += (sender1, e1) =>
                {
                    // The title update is queued on Dispatcher.CurrentDispatcher. It applies only
                    // to a loaded window with a non-empty title, which GetLimitedTitle shortens
                    // first; errors are ignored.
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            var title = e1.NewValue.ToString();
                            if (web_window == null)
                            {
                                return;
                            }
                            if (!string.IsNullOrEmpty(title) && web_window.IsLoaded)
                            {
                                title = WebBrowserExtension.GetLimitedTitle(title);
                                web_window.SetTitleContent(title);
                                web_window.Title = title;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }));
                };
                // On close the browser is disposed and its cache entry dropped, so the next call
                // for this key builds a new window.
                web_window.Closed += (sender3, e3) =>
                {
                    var closed_browser = (sender3 as PrivotecWindow).Content as CefWPFBrowser;
                    closed_browser?.CefDisposed();
                    closed_browser = null;
                    // Clearing the captured web_window makes a title change that arrives after
                    // closing return early.
                    web_window = null;
                    // Because both values are null, TryUpdate succeeds only when the stored value
                    // is already null; otherwise TryRemove deletes the entry.
                    if (!cef_dic.TryUpdate(key, closed_browser, null))
                    {
                        cef_dic.TryRemove(key, out closed_browser);
                    }
                };
                web_window.Show();
            }
            else
            {
                // With a live browser for this key, the already open window is simply navigated to
                // the new url.
                browser.nagevite(url);
            }
            return web_window;
        }

        /// <summary>        
        /// 设置对应L2的功能落界面的函数.
        /// </summary>
        public Dictionary<action, Action<string, PassToFunction>> function_todo_dic = new Dictionary<action, Action<string, PassToFunction>>{
            {action.openUrl, show_ad_web_window},
            {action.switchPage, ad_switch_page},
            {action.nothing, (string _,PassToFunction __)=>{ return; } },
        };

        /// <summary>
        /// 标记了是否已显示.
        /// </summary>
        private Dictionary<string, bool> function_show_dic = new Dictionary<string, bool>{
            {"supertrans", false },
        };

        /// <summary>
        /// 标记了对应的L2页面.
        /// </summary>
        private Dictionary<string, string> function_to_pay = new Dictionary<string, string>{
            {"supertrans", "https://product.quotes.example/l2/index.html?bfid=client_per.level2" },
        };

        /// <summary>
        /// Read through get_l2_url under supertrans_locker; it holds the same page as the
        /// "supertrans" entry in function_to_pay.
        /// </summary>
        public string L2_intro = "https://product.quotes.example/l2/index.html?bfid=client_per.level2";

        /// <summary>
        /// supertrans锁.
        /// </summary>
        private static System.Object supertrans_locker = new object();

        /// <summary>
        /// profile锁.
        /// </summary>
        private static System.Object profiles_locker = new object();

        /// <summary>
        /// link列表.
        /// </summary>
        private List<Link> links = new List<Link>();

        /// <summary>
        /// Cleared and refilled by InitFuturesQuitData and handed out by GetProfile; both hold
        /// profiles_locker while touching it.
        /// </summary>
        private List<QuitProfile> profiles = new List<QuitProfile>();
        /// <summary>
        /// Static and concurrent, with one embedded browser per window key, shared by all calls and
        /// removed when its window closes.
        /// </summary>
        private static ConcurrentDictionary<string, CefWPFBrowser> cef_dic = new ConcurrentDictionary<string, CefWPFBrowser>();
        private const string ad_url = "http://basic.quotes.example/";
        private const string ad_url_web_url_control = "https://ads.quotes.example/ads/api/get/adinfo/179";
        private const string ad_url_web_url_connect_to_service = "https://ads.quotes.example/ads/api/get/adinfo/188";
        /// <summary>
        /// Candidate service base addresses from the latest HandleWebApiUrl run, one of which is
        /// picked at random.
        /// </summary>
        private List<string> Urls = new List<string>();

        /// <summary>
        /// 事件触发.
        /// </summary>
        public event HttpGetEventHandler AdCallBack;

        public event HttpGetEventHandler QuitCallBack;
    }
}

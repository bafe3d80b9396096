/*
 * Sends HTTP requests with HttpWebRequest and moves to alternate hosts when a request throws. Most
 * overloads funnel into HttpGetStringAsync, HttpByteArrayAsync, HttpPostByteAsync or
 * CommonHettpRequestAsync. Each of these swaps the URL's host for one recorded in DnsTestManager's
 * DnsMainIp map. After a failure it tries each entry from GetHostbackups in turn, recursing once
 * per entry, and a backup that answers is written into DnsMainIp for later calls. RequestAsync
 * turns a response into text, and Request builds the web request, applies cookies, headers, body
 * and timeout, and reads the whole body. HttpGet and HttpGetWithCookiesAsync stand apart and use
 * no backups.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Privotec.DrawLineTool.Manager;

namespace Privotec.Util
{
    public class HttpHelper
    {
        /// <summary>
        /// Protocol version that Request applies to every request while it is non-null. Within this
        /// class only RequestAsync sets it, switching to HTTP/1.0.
        /// </summary>
        public static Version version;
        /// <summary>
        /// Set true together with the HTTP/1.0 switch, so RequestAsync makes that switch at most
        /// once unless something resets it.
        /// </summary>
        public static bool changeVersion = false;
        /// <summary>
        /// GetDescription reads each member's Description text, and Request uses it as the HTTP
        /// verb.
        /// </summary>
        public enum Method
        {
            [Description("GET")]
            GET = 0,
            [Description("POST")]
            POST = 1,
            [Description("PATCH")]
            PATCH = 2,
            [Description("PUT")]
            PUT = 3,
            [Description("DELETE")]
            DELETE = 4
        }

        /// <summary>
        /// Milliseconds. Request uses it both as HttpWebRequest.Timeout and as the delay it races
        /// the response against.
        /// </summary>
        private const int TIMEOUT = 4000;//4s

        public static async Task<String> GetStringAsync(string url, string contentType = HttpContentType.URLENCODED)
        {
            // Passes null for encoding, so HttpResponse decodes as UTF-8. The backup list is null,
            // so hosts are looked up from DnsTestManager on failure.
            return await HttpGetStringAsync(url, contentType, TIMEOUT, null);
        }

        public static async Task<String> GetStringAsync(string url, int timeout, string contentType = HttpContentType.URLENCODED)
        {
            return await HttpGetStringAsync(url, contentType, timeout, null);
        }

        public static async Task<String> GetStringAsync(string url, int timeout, Encoding encoding, string contentType = HttpContentType.URLENCODED)
        {
            return await HttpGetStringAsync(url, contentType, timeout, encoding);
        }

        public static async Task<string> GetStringAsync(string url, int timeout, Encoding encoding, string cookie, string contentType = HttpContentType.URLENCODED)
        {
            // The null fills the backids slot, leaving backup lookup to the failure path.
            return await HttpGetStringAsync(url, contentType, timeout, encoding, null, cookie);
        }

        public static async Task<string> GetStringAsync(string url, string contentType, int timeout, Encoding encoding, string cookie, Dictionary<string, string> headers)
        {
            return await HttpGetStringAsync(url, contentType, timeout, encoding, null, cookie, headers);
        }

        /// <summary>
        /// GET with a cookie (and headers) and no backup list.
        /// </summary>
        public static async Task<string> HttpGetStringAsync(string url, string contentType, int timeout, Encoding encoding, string cookie)
        {
            return await HttpGetStringAsync(url, contentType, timeout, encoding, null, cookie);
        }

        public static async Task<string> HttpGetStringAsync(string url, string contentType, int timeout, Encoding encoding, string cookie, Dictionary<string, string> headers)
        {
            return await HttpGetStringAsync(url, contentType, timeout, encoding, null, cookie, headers);
        }

        /// <summary>
        /// Returns null when the main host and every backup fail. The backids list is consumed in
        /// place: each attempt removes its first entry, so a caller's list is emptied. urlVersion
        /// names the API version the URL belongs to; the request is the same for every version.
        /// </summary>
        public static async Task<String> HttpGetStringAsync(string url, string contentType = HttpContentType.URLENCODED, int timeout = TIMEOUT, Encoding encoding = null, List<string> backids = null, string cookie = null, Dictionary<string, string> headers = null, int urlVersion = 0)
        {
            try
            {
                // Parsed only to take the host that may be swapped in the URL text.
                Uri uri = new Uri(url);
                // Null or empty marks a first attempt, which goes to the main host or its recorded
                // replacement.
                if (backids == null || backids.Count == 0)
                {
                    LogHelper.Quote.LogDebug($"开始请求{url}");
                    string resultMain = string.Empty;
                    // A host that failed over earlier has its working replacement in DnsMainIp.
                    // string.Replace rewrites every occurrence of the host text in the URL,
                    // including any in the path or query.
                    if (DnsTestManager.Instance.DnsMainIp.ContainsKey(uri.Host))
                    {
                        LogHelper.Quote.LogDebug($"开始备用域名请求{url}");
                        resultMain = await RequestAsync(HttpHelper.Method.GET, url.Replace(uri.Host, DnsTestManager.Instance.DnsMainIp[uri.Host]), null, contentType, timeout, encoding, cookie, headers);
                    }
                    else
                    {
                        resultMain = await RequestAsync(HttpHelper.Method.GET, url, null, contentType, timeout, encoding, cookie, headers);
                    }

                    LogHelper.Quote.LogDebug($"结束请求{url}");
                    return resultMain;
                }

                #region 请求备用域名

                // Takes and removes the first backup, so the recursive retries in the catch walk
                // the list front to back.
                string Backup = backids[0];
                backids.Remove(Backup);
                string resultBackup = await RequestAsync(HttpHelper.Method.GET, url.Replace(uri.Host, Backup), null, contentType, timeout, encoding, cookie, headers);
                // Reached only when the request did not throw. The backup then becomes the host's
                // replacement for later calls.
                DnsTestManager.Instance.DnsMainIp[uri.Host] = Backup;
                return resultBackup;

                #endregion
            }
            catch
            {
                Uri uri = new Uri(url);
                // backids is null only on a first attempt, so the backup list is fetched once and
                // handed down. Example: the main host throws and GetHostbackups returns [b1, b2].
                // The recursion tries b1; if that throws it tries b2 with the list now empty, and
                // if that throws too the result is null.
                if (backids == null)
                {
                    List<string> newbackids = DnsTestManager.Instance.GetHostbackups(uri.Host);
                    if (newbackids.Count > 0)
                    {
                        return await HttpGetStringAsync(url, contentType, timeout, encoding, newbackids, cookie, headers);
                    }

                    return null;
                }

                // A caller that passes an empty list gets null on failure, since only null
                // triggers the backup lookup.
                if (backids.Count > 0)
                {
                    return await HttpGetStringAsync(url, contentType, timeout, encoding, backids, cookie, headers);
                }
                return null;
            }
        }

        public static async Task<byte[]> HttpByteArrayAsync(string url, int timeout)
        {
            return await HttpByteArrayAsync(url, null, HttpContentType.URLENCODED, timeout);
        }

        /// <summary>
        /// Byte counterpart of HttpGetStringAsync, with the same host replacement and backup walk.
        /// It returns the body from Request without decoding it.
        /// </summary>
        public static async Task<byte[]> HttpByteArrayAsync(string url, List<string> backids = null, string contentType = HttpContentType.URLENCODED, int timeout = TIMEOUT, int urlVersion = 0)
        {
            try
            {
                Uri uri = new Uri(url);
                if (backids == null || backids.Count == 0)
                {
                    //pUri主域名不可用，相当于请求备用域名
                    if (DnsTestManager.Instance.DnsMainIp.ContainsKey(uri.Host))
                    {
                        // Disposing the HttpResponse disposes its web response. GetData's byte
                        // array is held by the HttpResponse itself and stays valid after the using
                        // block.
                        using (HttpResponse response = await Request(HttpHelper.Method.GET, url.Replace(uri.Host, DnsTestManager.Instance.DnsMainIp[uri.Host]), null, contentType, timeout))
                        {
                            return response?.GetData();
                        }
                    }

                    using (HttpResponse response = await Request(HttpHelper.Method.GET, url, null, contentType, timeout))
                    {
                        return response.GetData();
                    }
                }

                #region 请求备用域名

                string Backup = backids[0];
                backids.Remove(Backup);
                using (HttpResponse response = await Request(HttpHelper.Method.GET, url.Replace(uri.Host, Backup), null, contentType, timeout))
                {
                    // Unlike the string path, DnsMainIp is updated here inside the using block,
                    // before the data is returned.
                    DnsTestManager.Instance.DnsMainIp[uri.Host] = Backup;
                    return response?.GetData();
                }

                #endregion
            }
            catch
            {
                #region 请求第三第四个IP
                Uri uri = new Uri(url);
                if (backids == null)
                {
                    List<string> newbackids = DnsTestManager.Instance.GetHostbackups(uri.Host);
                    if (newbackids.Count > 0)
                    {
                        return await HttpByteArrayAsync(url, newbackids, contentType, timeout);
                    }

                    return null;
                }

                if (backids.Count > 0)
                {
                    return await HttpByteArrayAsync(url, backids, contentType, timeout);
                }

                return null;
                #endregion
            }
        }

        /// <summary>
        /// Synchronous GET outside the backup scheme. It returns the live HttpWebResponse, which
        /// the caller must dispose. It returns null on an empty URL or any exception; with
        /// HttpWebRequest that includes error status codes.
        /// </summary>
        public static HttpWebResponse HttpGet(string url, string userAgent, string cookie)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            try
            {
                HttpWebRequest httpWebRequest = WebRequest.Create(url) as HttpWebRequest;
                httpWebRequest.Method = HttpMethod.Get.ToString();

                #region cookie
                if (!string.IsNullOrEmpty(cookie))
                {
                    // Example: "sid=ab=c; lang=en" splits into "sid=ab=c" and "lang=en", giving
                    // sid as "ab=c" and lang as "en". Spaces also split, so a value containing a
                    // space becomes separate items.
                    string[] cookiestrs = cookie.Split(new char[] { ';', ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    // 利用刚才得到的那段cookiestr分割成数组，以分号和空格作为分割基准，之后里面会有"\r"，所以把这个也作为分割基准一块删了，还有"\n"
                    CookieCollection cookieColl = new CookieCollection();
                    //建立CookieCollection用于接收分割后的cookie

                    foreach (var item in cookiestrs)
                    {
                        // Only the first '=' separates key and value. An item without '=' gets an
                        // empty value.
                        string[] str = item.Split(new char[] { '=' }, 2);
                        //得到cookie的Key与Value的数组
                        string key = str[0];
                        string value = str.Length > 1 ? str[1] : string.Empty;
                        //其中key正好是第一个，value是第二个
                        if (!key.Contains("Hm"))
                        {
                            // Keys containing "Hm" are left out. Each kept cookie is scoped to the
                            // request URL's host, so the container sends it to that host.
                            string host = new Uri(url).Host;
                            cookieColl.Add(new System.Net.Cookie(key, value) { Domain = host });
                        }
                    }
                    httpWebRequest.CookieContainer = new CookieContainer();
                    httpWebRequest.CookieContainer.Add(cookieColl);
                }
                #endregion
                return httpWebRequest.GetResponse() as HttpWebResponse;
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Resolves to the overload with cookie and headers, both null, which in turn passes no
        /// backup list.
        /// </summary>
        public static async Task<string> FlightHttpGetStringAsync(string url, string contentType = HttpContentType.URLENCODED, int timeOut = TIMEOUT, Encoding encoding = null)
        {
            return await HttpGetStringAsync(url, contentType, timeOut, encoding, null, null);
        }

        /// <summary>
        /// GET that also returns the cookies the server set for the URL. Null when the request
        /// fails or times out.
        /// </summary>
        public static async Task<(string Content, Dictionary<string, string> Cookies)?> HttpGetWithCookiesAsync(string url, int timeout = TIMEOUT)
        {
            try
            {
                // A fresh container per call, so the dictionary holds only cookies set during this
                // request.
                var cookieContainer = new CookieContainer();
                using (var handler = new HttpClientHandler { CookieContainer = cookieContainer })
                using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromMilliseconds(timeout) })
                {
                    // GetStringAsync throws on a non-success status, and an elapsed Timeout
                    // surfaces as a cancellation exception. Both end in the catch and give null.
                    string content = await client.GetStringAsync(url);
                    var cookies = new Dictionary<string, string>();
                    // Only cookies matching this URL are read. A repeated name keeps the last
                    // value.
                    foreach (Cookie cookie in cookieContainer.GetCookies(new Uri(url)))
                    {
                        cookies[cookie.Name] = cookie.Value;
                    }
                    return (content, cookies);
                }
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError(e.ToString());
                return null;
            }
        }

        public static async Task<String> PostStringAsync(string url, string data, string contentType = HttpContentType.URLENCODED)
        {
            // Five positional arguments bind to the overload whose fifth parameter is backids.
            // With null there, backups are looked up on failure and the body is encoded as UTF-8.
            return await HttpPostStringAsync(url, data, contentType, TIMEOUT, null);
        }

        public static async Task<String> PostStringAsync(string url, string data, int timeout, string contentType = HttpContentType.URLENCODED)
        {
            return await HttpPostStringAsync(url, data, contentType, timeout, null);
        }

        public static async Task<String> PostStringAsync(string url, string data, int timeout, Encoding encoding, string contentType = HttpContentType.URLENCODED)
        {
            return await HttpPostStringAsync(url, data, contentType, timeout, null, encoding);
        }

        public static async Task<string> PostStringAsync(string url, string data, int timeout, Encoding encoding, string cookie, string contentType = HttpContentType.URLENCODED)
        {
            return await HttpPostStringAsync(url, data, contentType, timeout, null, encoding, cookie);
        }

        public static async Task<string> PostStringAsync(string url, string data, int timeout, Encoding encoding, string cookie, Dictionary<string, string> headers, string contentType = HttpContentType.URLENCODED)
        {
            return await HttpPostStringAsync(url, data, contentType, timeout, null, encoding, cookie, headers);
        }

        /// <summary>
        /// POST with a cookie and no backup list.
        /// </summary>
        public static async Task<string> HttpPostStringAsync(string url, string data, string contentType, int timeout, Encoding encoding, string cookie, Dictionary<string, string> headers)
        {
            return await CommonHettpRequestAsync(HttpHelper.Method.POST, url, data, contentType, timeout, null, encoding, cookie, headers);
        }

        /// <summary>
        /// Blocking POST. The request runs on the thread pool, so a caller on the UI thread does
        /// not wait on its own dispatcher.
        /// </summary>
        public static string HttpPostString(string url, string data, string contentType = HttpContentType.URLENCODED, int timeout = TIMEOUT, Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            return Task.Run(() => CommonHettpRequestAsync(HttpHelper.Method.POST, url, data, contentType, timeout, null, encoding, cookie, headers)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// POSTs the fields as a form body, each key and value URL-encoded.
        /// </summary>
        public static async Task<string> PostStringAsync(string url, Dictionary<string, string> data)
        {
            // Example: {"q": "a b", "x": null} becomes "q=a%20b&x=".
            string body = string.Join("&", data.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value ?? string.Empty)));
            return await HttpPostStringAsync(url, body, HttpContentType.URLENCODED, TIMEOUT, null);
        }

        public static async Task<String> HttpPostStringAsync(string url, string data, string contentType = HttpContentType.URLENCODED, int timeout = TIMEOUT, List<string> backids = null, Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            return await CommonHettpRequestAsync(HttpHelper.Method.POST, url, data, contentType, timeout, backids, encoding, cookie, headers);
        }

        /// <summary>
        /// POSTs bytes with a cookie and no backup list.
        /// </summary>
        public static async Task<string> HttpPostByteAsync(string url, byte[] data, string contentType, int timeout, Encoding encoding, string cookie)
        {
            return await HttpPostByteAsync(url, data, contentType, timeout, null, encoding, cookie);
        }

        /// <summary>
        /// Like CommonHettpRequestAsync but takes an already encoded body. Here encoding only
        /// affects how the response text is decoded.
        /// </summary>
        public static async Task<string> HttpPostByteAsync(string url, byte[] data, string contentType = HttpContentType.URLENCODED, int timeout = TIMEOUT, List<string> backids = null, Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            try
            {
                Uri uri = new Uri(url);
                if (backids == null || backids.Count == 0)
                {
                    if (DnsTestManager.Instance.DnsMainIp.ContainsKey(uri.Host))
                    {
                        return await RequestAsync(HttpHelper.Method.POST, url.Replace(uri.Host, DnsTestManager.Instance.DnsMainIp[uri.Host]), data, contentType, timeout, encoding, cookie, headers);
                    }

                    return await RequestAsync(HttpHelper.Method.POST, url, data, contentType, timeout, encoding, cookie, headers);
                }

                #region 请求备用域名

                string Backup = backids[0];
                backids.Remove(Backup);
                string res = await RequestAsync(HttpHelper.Method.POST, url.Replace(uri.Host, Backup), data, contentType, timeout, encoding, cookie, headers);
                DnsTestManager.Instance.DnsMainIp[uri.Host] = Backup;
                return res;

                #endregion
            }
            catch
            {
                Uri uri = new Uri(url);
                if (backids == null)
                {
                    List<string> newbackids = DnsTestManager.Instance.GetHostbackups(uri.Host);
                    if (newbackids.Count > 0)
                    {
                        return await HttpPostByteAsync(url, data, contentType, timeout, newbackids, encoding, cookie, headers);
                    }

                    return null;
                }

                if (backids.Count > 0)
                {
                    return await HttpPostByteAsync(url, data, contentType, timeout, backids, encoding, cookie, headers);
                }
                return null;
            }
        }

        public static async Task<String> HttpPutStringAsync(string url, string data, string contentType = HttpContentType.URLENCODED, int timeout = TIMEOUT, List<string> backids = null, Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            return await CommonHettpRequestAsync(HttpHelper.Method.PUT, url, data, contentType, timeout, backids, encoding, cookie, headers);
        }

        public static async Task<string> HttpDeleteStringAsync(string url, string data, string contentType = HttpContentType.URLENCODED, int timeout = TIMEOUT, List<string> backids = null, Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            return await CommonHettpRequestAsync(HttpHelper.Method.DELETE, url, data, contentType, timeout, backids, encoding, cookie, headers);
        }

        /// <summary>
        /// Shared path for string-bodied POST, PUT and DELETE. It encodes the body, then follows
        /// the same host replacement and backup walk as HttpGetStringAsync. Retries pass the
        /// original string, so the body is encoded again on each attempt.
        /// </summary>
        private static async Task<string> CommonHettpRequestAsync(HttpHelper.Method method, string url, string data, string contentType, int timeout = TIMEOUT, List<string> backids = null, Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            try
            {
                Uri uri = new Uri(url);
                byte[] bdata;
                // The same encoding choice also decodes the response in RequestAsync, so with null
                // both directions use UTF-8.
                if (encoding == null)
                {
                    // A null data is sent as no body, which Request sends with a zero length.
                    bdata = data == null ? null : Encoding.UTF8.GetBytes(data);
                }
                else
                {
                    bdata = data == null ? null : encoding.GetBytes(data);
                }
                if (backids == null || backids.Count == 0)
                {
                    if (DnsTestManager.Instance.DnsMainIp.ContainsKey(uri.Host))
                    {
                        return await RequestAsync(method, url.Replace(uri.Host, DnsTestManager.Instance.DnsMainIp[uri.Host]), bdata, contentType, timeout, encoding, cookie, headers);
                    }

                    return await RequestAsync(method, url, bdata, contentType, timeout, encoding, cookie, headers);
                }

                #region 请求备用域名

                string Backup = backids[0];
                backids.Remove(Backup);
                string res = await RequestAsync(method, url.Replace(uri.Host, Backup), bdata, contentType, timeout, encoding, cookie, headers);
                DnsTestManager.Instance.DnsMainIp[uri.Host] = Backup;
                return res;

                #endregion
            }
            catch (Exception e)
            {
                Uri uri = new Uri(url);
                if (backids == null)
                {
                    List<string> newbackids = DnsTestManager.Instance.GetHostbackups(uri.Host);
                    if (newbackids.Count > 0)
                    {
                        return await CommonHettpRequestAsync(method, url, data, contentType, timeout, newbackids, encoding, cookie, headers);
                    }

                    return null;
                }

                if (backids.Count > 0)
                {
                    return await CommonHettpRequestAsync(method, url, data, contentType, timeout, backids, encoding, cookie, headers);
                }
                return null;
            }
        }

        /// <summary>
        /// Turns a Request result into text. On a closed connection it switches every later request
        /// to HTTP/1.0 once and retries this one. Any other WebException, or a second closed
        /// connection, goes back to the caller's backup logic. A TimeoutException is not caught
        /// here and passes straight up.
        /// </summary>
        private static async Task<string> RequestAsync(HttpHelper.Method methodType, string url, byte[] data, string contentType, int timeOut = TIMEOUT, Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            try
            {
                using (HttpResponse response = await Request(methodType, url, data, contentType, timeOut, cookie, headers))
                {
                    return response?.GetString(encoding);
                }
            }
            catch (WebException e)
            {
                if (e.Status == WebExceptionStatus.ConnectionClosed && !changeVersion)
                {
                    HttpHelper.version = HttpVersion.Version10;
                    HttpHelper.changeVersion = true;
                    using (HttpResponse response = await Request(methodType, url, data, contentType, timeOut, cookie, headers))
                    {
                        return response?.GetString(encoding);
                    }
                }

                throw e;
            }
        }

        /// <summary>
        /// Returns the enum member's Description text, or its name when it has none. For Method
        /// each description equals the member name.
        /// </summary>
        private static string GetDescription(Enum enumValue)
        {
            var value = enumValue.ToString();

            var field = enumValue.GetType().GetField(value);
            var objs = field.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (objs.Length == 0)
                return value;

            var descriptionAttribute = (DescriptionAttribute)objs[0];
            return descriptionAttribute.Description;
        }

        /// <summary>
        /// Sends one request and reads its whole body. Every failure is logged and rethrown with
        /// `throw;`, so callers see the original exception.
        /// </summary>
        private static async Task<HttpResponse> Request(HttpHelper.Method methodType, string url, byte[] data, string contentType, int timeOut = TIMEOUT, string cookie = null, Dictionary<string, string> headers = null)
        {
            try
            {
                // A URL without a scheme is sent over plain HTTP.
                if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                {
                    url = "http://" + url;
                }
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                request.ContentType = contentType;
                // NoCacheNoStore makes every call reach the server and keeps responses out of the
                // cache.
                request.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                if (version != null)
                {
                    request.ProtocolVersion = version;
                }

                request.Method = GetDescription(methodType);
                // HttpWebRequest.Timeout governs synchronous calls. The asynchronous response
                // below is bounded by the Task.Delay race instead.
                request.Timeout = timeOut;

                if (headers != null && headers.Count > 0)
                {
                    foreach (string key in headers.Keys)
                    {
                        // Headers.Add rejects restricted headers that HttpWebRequest sets through
                        // properties, such as Content-Type. That exception ends in the catch
                        // below.
                        request.Headers.Add(key, headers[key]);
                    }
                }

                if (!string.IsNullOrEmpty(cookie))
                {
                    string[] cookiestrs = cookie.Split(new char[] { ';', ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    // 利用刚才得到的那段cookiestr分割成数组，以分号和空格作为分割基准，之后里面会有"\r"，所以把这个也作为分割基准一块删了，还有"\n"
                    CookieCollection cookieColl = new CookieCollection();
                    //建立CookieCollection用于接收分割后的cookie
                    foreach (var item in cookiestrs)
                    {
                        string[] str = item.Split(new char[] { '=' }, 2);
                        //得到cookie的Key与Value的数组
                        string key = str[0];
                        string value = str.Length > 1 ? str[1] : string.Empty;
                        //其中key正好是第一个，value是第二个
                        if (!key.Contains("Hm"))
                        {
                            string host = new Uri(url).Host;
                            cookieColl.Add(new System.Net.Cookie(key, value) { Domain = host });
                        }
                    }
                    request.CookieContainer = new CookieContainer();
                    request.CookieContainer.Add(cookieColl);
                }

                // Only these three methods write a body, so data is not sent for GET or PATCH.
                // With a null body they send ContentLength 0 so the request still carries a
                // length.
                if (methodType == HttpHelper.Method.POST || methodType == HttpHelper.Method.DELETE || methodType == HttpHelper.Method.PUT)
                {
                    if (data != null)
                    {
                        using (Stream stream = request.GetRequestStream())
                        {
                            stream.Write(data, 0, data.Length);
                        }
                    }
                    else
                    {
                        request.ContentLength = 0;
                    }
                }

                HttpWebResponse response = null;
                try
                {
                    Task<WebResponse> resTask = request.GetResponseAsync();
                    // Whichever task finishes first wins. On timeout the request is aborted and a
                    // TimeoutException is thrown, which the callers above treat as a failure and
                    // move to the next backup.
                    await Task.WhenAny(resTask, Task.Delay(timeOut));
                    if (!resTask.IsCompleted)
                    {
                        request.Abort();
                        throw new TimeoutException("HttpWebResponse Timeout " + url);
                    }
                    response = await resTask as HttpWebResponse;
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.Timeout && response != null)
                    {
                        response.Close();
                    }
                    throw e;
                }

                Stream webStream;
                // Only gzip is decompressed. Any other content encoding is returned as received.
                if (response.ContentEncoding != null && response.ContentEncoding.Equals("gzip", StringComparison.InvariantCultureIgnoreCase))
                {
                    webStream = new GZipStream(response.GetResponseStream(), CompressionMode.Decompress);
                }
                else
                {
                    webStream = response.GetResponseStream();
                }
                BinaryReader readerResponse = new BinaryReader(webStream);
                byte[] responseData = new byte[0];
                byte[] buffer;
                // Reads in 4096-byte blocks, growing the array each time. ReadBytes returns fewer
                // bytes only at end of stream, so a short block ends the loop. Example: a
                // 10000-byte body reads 4096, 4096 and 1808 bytes, then stops with 10000 bytes. An
                // 8192-byte body needs one more, empty read.
                do
                {
                    buffer = readerResponse.ReadBytes(4096);
                    if (buffer == null || buffer.Length == 0)
                    {
                        break;
                    }
                    int offset = responseData.Length;
                    Array.Resize(ref responseData, offset + buffer.Length);
                    buffer.CopyTo(responseData, offset);
                } while (buffer.Length >= 4096);

                readerResponse.Close();
                webStream.Close();
                // The web response is handed to HttpResponse, whose Dispose disposes it. This is
                // why the callers above wrap the result in using.
                return new HttpResponse(response, responseData);
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError(e.ToString());
                throw;
            }
        }
    }
}

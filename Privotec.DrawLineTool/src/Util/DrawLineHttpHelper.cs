/*
 * Sends HTTP requests through HttpWebRequest and returns the body as a string or as bytes, falling
 * back to replacement hosts when a request fails. The GET, POST, PUT and DELETE entry points lead
 * into HttpGetStringAsync, HttpByteArrayAsync, HttpPostByteAsync or CommonHettpRequestAsync. Each
 * of these picks the host, calls RequestAsync or Request, and on an exception asks DnsTestManager
 * for backup hosts, retrying recursively with one host per attempt. A backup that succeeds is
 * stored in DnsTestManager.Instance.DnsMainIp, so later calls for that host go straight to it.
 * Request builds the request, enforces the timeout and reads the whole body. The static version
 * fields are shared process-wide.
 */
using Privotec.DrawLineTool.Manager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Cache;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Privotec.DrawLineTool.Util
{
    /// <summary>
    /// Stateless apart from the two static protocol fields, so every member is static and callers
    /// never create an instance.
    /// </summary>
    public class DrawLineHttpHelper
    {
        /// <summary>
        /// GetDescription turns these values into the verb text that Request places on
        /// HttpWebRequest.Method. Each Description equals its member name.
        /// </summary>
        public enum Method
        {
            //
            // 摘要:
            //     GET 方法请求一个指定资源的表示形式. 使用 GET 的请求应该只被用于获取数据.
            [Description("GET")]
            GET = 0,
            //
            // 摘要:
            //     POST 方法用于将实体提交到指定的资源，通常导致在服务器上的状态变化或副作用.
            [Description("POST")]
            POST = 1,
            //
            // 摘要:
            //     PATCH 方法将一组对指定资源的修改应用于其当前URI表示的资源. 补丁文档的内容（如何修改资源）在请求实体中提供,
            //     类似于PUT。
            [Description("PATCH")]
            PATCH = 2,
            //
            // 摘要:
            //     PUT 方法将请求实体存储在所提供的 URI 下. 如果 URI 指向现有资源, 那么被修改的实体将被视为服务器上保存的资源的修改.
            //     如果 Request-URI 不指向现有资源, 那么服务器可利用该 URI 创建资源.
            [Description("PUT")]
            PUT = 3,
            //
            // 摘要:
            //     DELETE 方法请求服务器删除由 URI 标识的资源. 这种方法可以通过人工处理，用于审计过程. 客户端不能保证操作已经执行,
            //     由于这个方法是有意图的，仅表示客户端请求删除资源。
            [Description("DELETE")]
            DELETE = 4
        }

        /// <summary>
        /// Protocol version that Request applies to each new HttpWebRequest. While it is null the
        /// HttpWebRequest default is kept; RequestAsync sets it to HTTP/1.0 after a closed
        /// connection.
        /// </summary>
        public static Version version;

        /// <summary>
        /// Set once by RequestAsync so that the HTTP/1.0 downgrade and its retry happen only the
        /// first time a closed connection is seen. It is never reset here.
        /// </summary>
        public static bool changeVersion;

        /// <summary>
        /// Used in milliseconds both as HttpWebRequest.Timeout and as the length of the Task.Delay
        /// race in Request.
        /// </summary>
        private const int TIMEOUT = 4000; //请求超时  


        /// <summary>
        /// Like the other GetStringAsync overloads, this passes no backup list, so a failure makes
        /// HttpGetStringAsync look up backup hosts for the URL's host.
        /// </summary>
        public static async Task<string> GetStringAsync(string url,string contentType = "application/x-www-form-urlencoded")
        {
            return await HttpGetStringAsync(url,contentType,TIMEOUT);
        }
        public static async Task<string> GetStringAsync(string url,int timeout,string contentType = "application/x-www-form-urlencoded")
        {
            return await HttpGetStringAsync(url, contentType, timeout);
        }

        public static async Task<string> GetStringAsync(string url,int timeout,Encoding encoding,string contentType = "application/x-www-form-urlencoded")
        {
            return await HttpGetStringAsync(url, contentType, timeout,encoding);
        }
        public static async Task<string> GetStringAsync(string url,int timeout,Encoding encoding,string cookie,string contentType = "application/x-www-form-urlencoded")
        {
            return await HttpGetStringAsync(url, contentType, timeout, encoding,null,cookie,null);
        }
        /// <summary>
        /// The only GET overload that passes custom headers; Request adds them to the request one
        /// by one.
        /// </summary>
        public static async Task<string> GetStringAsync(string url,string contentType,int timeout,Encoding encoding,string cookie,Dictionary<string,string> headers)
        {
            return await HttpGetStringAsync(url, contentType, timeout, encoding, null, cookie,headers);
        }
        /// <summary>
        /// get方式请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="contentType">请求数据类型，默认application/x-www-form-urlencoded</param>
        /// <param name="timeout">超时，默认4000ms</param>
        /// <param name="backids">备用域名列表</param> 
        /// <param name="cookie">添加cookie</param>
        /// <returns></returns>
        public static async Task<string> HttpGetStringAsync(string url,string contentType = "application/x-www-form-urlencoded", int timeout = TIMEOUT, Encoding encoding = null,List<string> backids = null,string cookie = null,Dictionary<string,string> headers = null)
        {
            // Any exception from the request, including TimeoutException from Request, lands in
            // the catch below, which starts or continues the backup-host retries.
            try
            {
                //获取URI中的域名
                Uri uri = new Uri(url);
                // A null list means a first attempt. An empty list also takes this branch, but if
                // it then fails the catch sees a non-null empty list and returns null without
                // looking up backups.
                if (backids == null || backids.Count == 0)
                {
                    //1、可以直接访问
                    LogHelper.Quote.LogDebug("开始请求" + url);
                    string response = string.Empty;
                    if (DnsTestManager.Instance.DnsMainIp.ContainsKey(uri.Host))
                    {
                        //走备用域名了，使用备用的ip
                        LogHelper.Quote.LogDebug("开始备用域名请求" + url);
                        response = await RequestAsync(Method.GET, url.Replace(uri.Host, DnsTestManager.Instance.DnsMainIp[uri.Host]), null, contentType, timeout, encoding, cookie, headers);
                    }
                    else
                    {
                        response = await RequestAsync(Method.GET, url, null, contentType, timeout, encoding, cookie, headers);
                    }
                    LogHelper.Quote.LogDebug("结束请求" + url);
                    return response;
                }
                else
                {
                    //2、失败尝试备用域名
                    string Backup = backids[0];
                    // The caller's list is consumed in place, so each recursive attempt tries the
                    // next entry. Example: with ["b","c"], this attempt uses "b" and leaves ["c"];
                    // if it fails, the next attempt uses "c" and leaves []; if that fails too,
                    // null is returned.
                    backids.Remove(Backup);
                    string response = await RequestAsync(Method.GET, url.Replace(uri.Host, Backup), null, contentType, timeout, encoding, cookie,headers);
                    // Reached only after the request succeeds. Later calls without a list then go
                    // straight to this backup through the DnsMainIp branch above.
                    DnsTestManager.Instance.DnsMainIp[uri.Host] = Backup;
                    return response;
                }
            }
            catch (Exception e)
            {
                Uri uri = new Uri(url);
                // The catch rebuilds the Uri from the original url, so backups are looked up for
                // the original host even when the failed attempt used a mapped or backup host.
                if (backids == null)
                {
                    // Backups are fetched only on the first failure (list null); deeper recursion
                    // keeps consuming the same list.
                    List<string> backup = DnsTestManager.Instance.GetHostbackups(uri.Host);
                    if (backup.Count > 0)
                    {
                        return await HttpGetStringAsync(url, contentType, timeout,encoding, backup,cookie,headers);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    if (backids.Count > 0)
                    {
                        return await HttpGetStringAsync(url, contentType, timeout, null, backids);
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="contentType">请求数据类型，默认application/x-www-form-urlencoded</param>
        /// <param name="timeout">超时，默认4000ms</param>
        /// <param name="backids">备用域名列表</param>
        /// <returns>字节流</returns>
        public static async Task<byte[]> HttpByteArrayAsync(string url, List<string> backids = null, string contentType = "application/x-www-form-urlencoded", int timeout = TIMEOUT)
        {
            // Same host selection and backup recursion as HttpGetStringAsync, but it returns the
            // raw body bytes from Request without decoding them, and it writes no log entries.
            try
            {
                //获取URI中的域名
                Uri uri = new Uri(url);
                if (backids == null || backids.Count == 0)
                {
                    // A host already mapped to a working backup is requested through that backup
                    // first.
                    if (DnsTestManager.Instance.DnsMainIp.ContainsKey(uri.Host))
                    {
                        HttpResponse response = await Request(Method.GET, url.Replace(uri.Host, DnsTestManager.Instance.DnsMainIp[uri.Host]), null, contentType, timeout);
                        return response?.GetData();
                    }
                    else
                    {
                        HttpResponse response = await Request(Method.GET, url, null, contentType, timeout);
                        return response.GetData();
                    }
                }
                else
                {
                    string Backup = backids[0];
                    backids.Remove(Backup);
                    HttpResponse response = await Request(Method.GET, url.Replace(uri.Host, Backup), null, contentType, timeout);
                    // Records the backup only after Request returned without throwing.
                    DnsTestManager.Instance.DnsMainIp[uri.Host] = Backup;
                    return response?.GetData();
                }
            }
            catch
            {
                Uri uri = new Uri(url);
                // With no list yet, backups for the original host are fetched. When both the list
                // and the backups are empty, the result is null rather than an exception.
                if (backids == null)
                {
                    List<string> backup = DnsTestManager.Instance.GetHostbackups(uri.Host);
                    if (backup.Count > 0)
                    {
                        return await HttpByteArrayAsync(url, backup, contentType, timeout);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    if (backids.Count > 0)
                    {
                        return await HttpByteArrayAsync(url, backids, contentType, timeout);
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// HttpGet请求函数，返回类型为Response
        /// </summary>
        /// <param name="url"></param>
        /// <param name="userAgent"></param>
        /// <param name="cookie">形如 key1=value1; key2=value2</param>
        /// <returns></returns>
        public static HttpWebResponse HttpGet(string url, string userAgent, string cookie)
        {
            // A null or empty url gives null without creating a request.
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            // Unlike the async helpers, this is synchronous, has no backup-host fallback or custom
            // timeout, and returns the live HttpWebResponse, which the caller must close.
            try
            {
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                // HttpMethod.Get.ToString() yields "GET".
                request.Method = HttpMethod.Get.ToString();
                if (!string.IsNullOrEmpty(cookie))
                {
                    // Splitting on ';', space and line breaks means a cookie value that contains a
                    // space is split into separate items. Example: "a=1; b=2" gives the items
                    // "a=1" and "b=2".
                    string[] arrCookie = cookie.Split(new char[] { ';', ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    CookieCollection collection = new CookieCollection();
                    foreach (string item in arrCookie)
                    {
                        // Only the first '=' separates key and value. An item without '=' gets an
                        // empty value.
                        string[] kv = item.Split(new char[] { '=' }, 2);
                        string key = kv[0];
                        string value = kv.Length > 1 ? kv[1] : string.Empty;
                        // Any cookie whose name contains "Hm" (case-sensitive) is left out of the
                        // request.
                        if (!key.Contains("Hm"))
                        {
                            // Each cookie is scoped to the request URL's host so that the
                            // CookieContainer sends it with this request.
                            collection.Add(new Cookie(key, value) { Domain = new System.Uri(url).Host });
                        }
                    }
                    request.CookieContainer = new CookieContainer();
                    request.CookieContainer.Add(collection);
                }
                return request.GetResponse() as HttpWebResponse;
            }
            catch (Exception e)
            {
                // Every failure, including an HTTP error status raised as a WebException, is
                // reported to the caller only as null.
                return null;
            }
        }

        /// <summary>
        /// 一元专用
        /// get方式请求
        /// </summary>
        /// <param name="url">请求途径</param>
        /// <param name="contentType">请求数据类型，默认application/x-www-form-urlencoded</param>
        /// <param name="timeOut">超时，默认4000ms</param>
        /// <returns></returns>
        public static async Task<string> FlightHttpGetStringAsync(string url, string contentType = "application/x-www-form-urlencoded",int timeOut = TIMEOUT, Encoding encoding = null)
        {
            // Behaves the same as the general GET path, with no cookie or headers and with backup
            // lookup enabled.
            return await HttpGetStringAsync(url, contentType, timeOut, encoding, null, null, null);
        }

        #region Post

        /// <summary>
        /// This POST overload and the following ones fill the remaining parameters of
        /// HttpPostStringAsync and pass no backup list.
        /// </summary>
        public static async Task<string> PostStringAsync(string url,string data, string contentType = "application/x-www-form-urlencoded")
        {
            return await HttpPostStringAsync(url, data, contentType, TIMEOUT);
        }

        public static async Task<string> PostStringAsync(string url, string data, int timeout, string contentType = "application/x-www-form-urlencoded")
        {
            return await HttpPostStringAsync(url, data, contentType, timeout);
        }

        public static async Task<string> PostStringAsync(string url, string data, int timeout, Encoding encoding, string contentType = "application/x-www-form-urlencoded")
        {
            return await HttpPostStringAsync(url, data, contentType, timeout,encoding:encoding);
        }
        public static async Task<string> PostStringAsync(string url, string data, int timeout, Encoding encoding, string cookie,string contentType = "application/x-www-form-urlencoded")
        {
            return await HttpPostStringAsync(url, data, contentType, timeout,encoding:encoding,cookie:cookie);
        }
        public static async Task<string> PostStringAsync(string url, string data, int timeout, Encoding encoding, string cookie, Dictionary<string,string> headers, string contentType = "application/x-www-form-urlencoded")
        {
            return await HttpPostStringAsync(url, data, contentType, timeout, encoding: encoding, cookie: cookie,headers:headers);
        }
        /// <summary>
        /// post方式请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="data">请求data参数</param>
        /// <param name="contentType">请求数据类型，默认application/x-www-form-urlencoded</param>
        /// <param name="timeout">超时，默认4000ms</param>
        /// <param name="backids">备用域名列表</param>
        /// <returns></returns>
        public static async Task<string> HttpPostStringAsync(string url, string data, string contentType = "application/x-www-form-urlencoded", int timeout = TIMEOUT,List<string> backids = null,Encoding encoding = null,string cookie = null,Dictionary<string,string> headers = null)
        {
            // The string body is encoded to bytes inside CommonHettpRequestAsync, before the host
            // is chosen.
            return await CommonHettpRequestAsync(Method.POST, url, data, contentType, timeout, backids, encoding, cookie, headers);
        }

        /// <summary>
        /// post方式请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="data">json序列化二进制[]</param>
        /// <param name="contentType">请求数据类型，默认application/x-www-form-urlencoded</param>
        /// <param name="timeout">超时，默认4000ms</param>
        /// <param name="backids">备用域名列表</param>
        /// <returns></returns>
        public static async Task<string> HttpPostByteAsync(string url, byte[] data, string contentType = "application/x-www-form-urlencoded", int timeout = TIMEOUT, List<string> backids = null, Encoding encoding =null, string cookie = null, Dictionary<string, string> headers = null)
        {
            // Same backup recursion as CommonHettpRequestAsync, but the body is already bytes, so
            // encoding is used only to decode the response.
            try
            {
                //获取URI中的域名
                Uri uri = new Uri(url);
                // A null or empty list selects a direct attempt, using the DnsMainIp mapping when
                // one exists.
                if (backids == null || backids.Count == 0)
                {
                    if (DnsTestManager.Instance.DnsMainIp.ContainsKey(uri.Host))
                    {
                        return await RequestAsync(Method.POST, url.Replace(uri.Host, DnsTestManager.Instance.DnsMainIp[uri.Host]), data, contentType, timeout,encoding,cookie,headers);
                    }
                    else
                    {
                        return await RequestAsync(Method.POST, url, data, contentType, timeout, encoding, cookie, headers);
                    }
                }
                else
                {
                    string Backup = backids[0];
                    backids.Remove(Backup);
                    string response = await RequestAsync(Method.POST, url.Replace(uri.Host, Backup), data, contentType, timeout,encoding,cookie,headers);
                    // Stored only after the POST succeeded, so that later requests to this host go
                    // straight to the backup.
                    DnsTestManager.Instance.DnsMainIp[uri.Host] = Backup;
                    return response;
                }
            }
            catch
            {
                Uri uri = new Uri(url);
                if (backids == null)
                {
                    List<string> backup = DnsTestManager.Instance.GetHostbackups(uri.Host);
                    if (backup.Count > 0)
                    {
                        return await HttpPostByteAsync(url, data, contentType, timeout,backup,encoding,cookie,headers);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    if (backids.Count > 0)
                    {
                        // Continues with the next entry of the same list that the failed attempt
                        // shortened.
                        return await HttpPostByteAsync(url, data, contentType, timeout, backids);
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// PUT and DELETE share the POST path, so they also get a body when data is given and the
        /// backup-host fallback.
        /// </summary>
        public static async Task<string> HttpPutStringAsync(string url, string data, string contentType = "application/x-www-form-urlencoded", int timeout = TIMEOUT, List<string> backids = null, Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            return await CommonHettpRequestAsync(Method.PUT, url, data, contentType, timeout, backids, encoding, cookie, headers);
        }

        public static async Task<string> HttpDeleteStringAsync(string url,string data, string contentType = "application/x-www-form-urlencoded", int timeout = TIMEOUT, List<string> backids = null, Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            return await CommonHettpRequestAsync(Method.DELETE, url, data, contentType, timeout, backids, encoding, cookie, headers);
        }
        /// <summary>
        /// Shared path for string-bodied POST, PUT and DELETE requests; the method value decides
        /// the verb and whether Request writes a body.
        /// </summary>
        private static async Task<string> CommonHettpRequestAsync(Method method, string url,string data, string contentType, int timeout = TIMEOUT, List<string> backids = null, Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            try
            {
                //获取URI中的域名
                Uri uri = new Uri(url);
                byte[] sendData;
                // With no encoding given, the body is encoded as UTF-8, and the null encoding is
                // still passed on for decoding the response.
                if (encoding == null)
                {
                    // A null data is sent as no body, which Request sends with a zero length.
                    sendData = data == null ? null : Encoding.UTF8.GetBytes(data);
                }
                else
                {
                    sendData = data == null ? null : encoding.GetBytes(data);
                }
                // Same three-way choice as the GET path: a backup from the list, else the
                // DnsMainIp mapping, else the original URL.
                if (backids == null || backids.Count == 0)
                {
                    if (DnsTestManager.Instance.DnsMainIp.ContainsKey(uri.Host))
                    {
                        return await RequestAsync(method, url.Replace(uri.Host, DnsTestManager.Instance.DnsMainIp[uri.Host]), sendData, contentType, timeout, encoding, cookie, headers);
                    }
                    else
                    {
                        return await RequestAsync(method, url, sendData, contentType, timeout, encoding, cookie, headers);
                    }
                }
                else
                {
                    // The first remaining backup is taken and removed before the request, so a
                    // failure moves on to the next entry.
                    string Backup = backids[0];
                    backids.Remove(Backup);
                    string response = await RequestAsync(method, url.Replace(uri.Host, Backup), sendData, contentType, timeout, encoding, cookie, headers);
                    // Updates the host mapping only after the request returned without throwing.
                    DnsTestManager.Instance.DnsMainIp[uri.Host] = Backup;
                    return response;
                }
            }
            catch (Exception e)
            {
                Uri uri = new Uri(url);
                // The catch re-enters this method with the original url and string data, so the
                // body is encoded again for each backup attempt.
                if (backids == null)
                {
                    List<string> backup = DnsTestManager.Instance.GetHostbackups(uri.Host);
                    if (backup.Count > 0)
                    {
                        return await CommonHettpRequestAsync(method, url, data, contentType, timeout, backup, encoding, cookie, headers);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    if (backids.Count > 0)
                    {
                        // Recursion ends when the list is exhausted; each level removes one entry,
                        // so the depth is bounded by the number of backups.
                        return await CommonHettpRequestAsync(method, url, data, contentType, timeout, backids, encoding, cookie, headers);
                    }
                    else
                    {
                        return null;
                    }
                }
            }

        }

        /// <summary>
        /// Runs Request and decodes the body with HttpResponse.GetString, then disposes the
        /// response. A WebException with ConnectionClosed status triggers one process-wide
        /// downgrade to HTTP/1.0 and a retry; other exceptions propagate to the caller's backup
        /// logic.
        /// </summary>
        private static async Task<string> RequestAsync(Method methodType,string url, byte[] data, string contentType, int timeOut = TIMEOUT, Encoding encoding = null, string cookie = null,Dictionary<string,string> headers = null)
        {
            try
            {
                HttpResponse response = await Request(methodType, url, data, contentType, timeOut, cookie,headers);
                string resData = response?.GetString(encoding);
                response?.Dispose();
                return resData;
            }
            catch (WebException e)
            {
                // Only a closed connection gets special handling; every other WebException status
                // is rethrown unchanged.
                if (e.Status == WebExceptionStatus.ConnectionClosed)
                {
                    if (!changeVersion)
                    {
                        // Setting the static field changes the protocol of all later requests made
                        // through Request, not just this retry.
                        version = HttpVersion.Version10;
                        changeVersion = true;
                        HttpResponse response = await Request(methodType, url, data, contentType, timeOut, cookie, headers);
                        string resData = response?.GetString(encoding);
                        response?.Dispose();
                        return resData;
                    }
                    else
                    {
                        throw e;
                    }
                }
                else
                {
                    throw e;
                }
            }
        }
        /// <summary>
        /// Reads the DescriptionAttribute of an enum member through reflection. Example: Method.PUT
        /// gives "PUT". A member without the attribute gives its name.
        /// </summary>
        private static string GetDescription(Enum enumValue)
        {
            string str = enumValue.ToString();
            System.Reflection.FieldInfo field = enumValue.GetType().GetField(str);
            // The false argument skips attribute inheritance; the first DescriptionAttribute found
            // is used.
            object[] objs = field.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);    //获取描述属性
            if (objs.Length == 0)    //当描述属性没有时，直接返回名称
                return str;
            System.ComponentModel.DescriptionAttribute descriptionAttribute = (System.ComponentModel.DescriptionAttribute)objs[0];
            return descriptionAttribute.Description;
        }
        /// <summary>
        /// 请求方法
        /// </summary>
        /// <param name="methodType"></param>
        /// <param name="url"></param>
        /// <param name="data">post请求时有效，请求参数</param>
        /// <param name="contentType"></param>
        /// <param name="timeOut"></param>
        /// <returns></returns>
        private static async Task<HttpResponse> Request(Method methodType, string url, byte[] data, string contentType, int timeOut = TIMEOUT,string cookie = null, Dictionary<string, string> headers = null)
        {
            try
            {
                if (url.StartsWith("https://") || url.StartsWith("http://"))
                { }
                else
                {
                    url = "http://" + url;
                }
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                request.ContentType = contentType;


                // NoCacheNoStore keeps each request from being answered from, or written to, the
                // local HTTP cache.
                var noCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                request.CachePolicy = noCachePolicy;

                // Null leaves the HttpWebRequest default protocol; after a RequestAsync downgrade
                // every request here uses HTTP/1.0.
                if (version != null)
                {
                    request.ProtocolVersion = version;
                }
                // The verb text comes from the enum's DescriptionAttribute, for example "DELETE"
                // for Method.DELETE.
                request.Method = GetDescription(methodType);
                request.Timeout = timeOut;

                // WebHeaderCollection.Add on an HttpWebRequest throws ArgumentException for
                // headers that must be set through properties, such as Content-Type, so callers
                // must pass only unrestricted headers.
                if (headers != null && headers.Count > 0)
                {
                    foreach (string item in headers.Keys)
                    {
                        request.Headers.Add(item, headers[item]);
                    }
                }
                // Cookie parsing and the "Hm" name filter match HttpGet; each cookie is scoped to
                // the URL's host.
                if (!string.IsNullOrEmpty(cookie))
                {
                    string[] arrCookie = cookie.Split(new char[] { ';',' ','\r','\n'}, StringSplitOptions.RemoveEmptyEntries);
                    CookieCollection collection = new CookieCollection();
                    foreach (string item in arrCookie)
                    {
                        string[] kv = item.Split(new char[] { '=' }, 2);
                        string key = kv[0];
                        string value = kv.Length > 1 ? kv[1] : string.Empty;
                        if (!key.Contains("Hm"))
                        {
                            collection.Add(new Cookie(key, value) { Domain = new System.Uri(url).Host });
                        }
                    }
                    request.CookieContainer = new CookieContainer();
                    request.CookieContainer.Add(collection);
                }

                //如果请求类型是Post则直接将数据写入
                if (methodType == Method.POST || methodType == Method.DELETE || methodType == Method.PUT)
                {
                    // Only POST, DELETE and PUT write a body; GET and PATCH requests are sent
                    // without data even when it is given.
                    if (data != null)
                    {
                        using (var writer = request.GetRequestStream())
                        {
                            writer.Write(data, 0, data.Length);
                        }
                    }
                    else
                    {
                        // An explicit zero length is set when these methods have no body.
                        request.ContentLength = 0;
                    }
                }


                HttpWebResponse response = null;
                try
                {
                    //响应超时，抛出异常处理
                    Task<WebResponse> resTask = request.GetResponseAsync();
                    // HttpWebRequest.Timeout does not apply to GetResponseAsync, so the response
                    // task is raced against a delay of the same length.
                    await Task.WhenAny(resTask, Task.Delay(timeOut));

                    // When the delay wins, the request is aborted and a TimeoutException is
                    // thrown; it is not a WebException, so it passes the catch below and reaches
                    // the outer handler.
                    if (!resTask.IsCompleted)
                    {
                        request.Abort();
                        throw new TimeoutException("HttpWebResponse Timeout " + url);
                    }
                    // Awaiting the finished task rethrows its exception, such as a WebException
                    // for an HTTP error status.
                    response = (await resTask) as HttpWebResponse;
                }
                catch (WebException e)
                {
                    // The response is still null here whenever GetResponseAsync threw, so this
                    // Close runs only if a timeout is raised after a response was assigned.
                    if (e.Status == WebExceptionStatus.Timeout && response != null)
                    {
                        response.Close();
                    }
                    throw e;
                }



                System.IO.Stream resStream;

                // A gzip Content-Encoding, matched case-insensitively, is decompressed here; any
                // other encoding is read as sent.
                if (response.ContentEncoding != null && response.ContentEncoding.Equals("gzip", StringComparison.InvariantCultureIgnoreCase))
                {
                    resStream = new System.IO.Compression.GZipStream(response.GetResponseStream(), System.IO.Compression.CompressionMode.Decompress);
                }
                else
                {
                    resStream = response.GetResponseStream();
                }

                // The body is read in 4 KB chunks into a growing array. Example: 10000 bytes are
                // read as 4096 + 4096 + 1808, and the short last chunk ends the loop with 10000
                // bytes.
                System.IO.BinaryReader br = new System.IO.BinaryReader(resStream);
                var res = new byte[] { };
                while (true)
                {
                    // BinaryReader.ReadBytes returns fewer bytes than asked only at the end of the
                    // stream, so an empty result means an empty or fully read body.
                    byte[] temp = br.ReadBytes(4 * 1024);
                    if (temp == null || temp.Length == 0)
                    {
                        break;
                    }
                    int oldLength = res.Length;
                    Array.Resize(ref res, oldLength + temp.Length);
                    temp.CopyTo(res, oldLength);

                    // A chunk shorter than 4096 bytes marks the end of the stream, which avoids
                    // one extra read.
                    if (temp.Length < 4 * 1024)
                    {
                        break;
                    }
                }
                br.Close();
                resStream.Close();
                // The HttpWebResponse is passed on with the bytes; RequestAsync disposes the
                // wrapper after decoding it.
                return new HttpResponse(response, res);
            }
            catch (Exception e)
            {
                // Every failure is logged with its full details, then rethrown unchanged so the
                // callers' backup logic can react.
                LogHelper.Quote.LogError(e.ToString());
                throw;
            }
        }
    }
}

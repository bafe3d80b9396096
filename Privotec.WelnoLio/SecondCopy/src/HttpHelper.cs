/*
 * Performs HTTP requests through HttpWebRequest and returns the body as a string.
 * HttpGetStringAsync wraps everything and turns any failure into an empty string. HttpRequestAsync
 * decodes the body and, on the first closed-connection error, switches every later request to
 * HTTP/1.0 and retries once. HttpRequest builds the request from headers and a cookie string,
 * enforces the timeout itself, and reads the whole body, gunzipped if needed, into memory. The
 * static version fields are shared by every request in the process.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Cache;
using System.IO;
using System.ComponentModel;
using System.Threading.Tasks;
using System.IO.Compression;
using System.Collections.Generic;
using Privotec.Util;

namespace Privotec.WelnoLio
{
    public class HttpHelper
    {
        /// <summary>
        /// Both are process-wide. Once changeVersion is set, version stays HTTP/1.0 for all later
        /// requests and no further fallback happens.
        /// </summary>
        public static bool changeVersion = false;
        public static Version version;

        public static async Task<string> HttpGetStringAsync(string url, int timeout = 10000, Encoding encoding = null, String cookie = null, Dictionary<string, string> headers = null)
        {
            try
            {
                Uri uri;
                // Constructing the Uri rejects malformed and relative strings before any request
                // is made; the exception lands in the catch below, which returns "".
                uri = new Uri(url);
                Logger.LogDebug("开始请求" + url);
                string result = await HttpRequestAsync(Method.GET, url, null, timeout, encoding, cookie, headers);
                Logger.LogDebug("结束请求" + url);
                return result;
            }
            catch (Exception e)
            {
                Logger.LogDebug("结束异常：" + url + "，"+e.ToString());
                return "";
            }
        }

        private static async Task<string> HttpRequestAsync(Method methodType, string url, byte[] data, int timeOut = 10000, Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            try
            {
                // Disposing the wrapper after reading the string also disposes the underlying
                // HttpWebResponse.
                using (HttpResponse response = await HttpRequest(methodType, url, data, timeOut, cookie, headers))
                {
                    string result = response?.GetString(encoding);
                    return result;
                }
            }
            catch (WebException e)
            {
                // Only the first ConnectionClosed in the process triggers a retry. Later ones,
                // every other status, and a failure of the retry itself propagate to the caller.
                if (e.Status == WebExceptionStatus.ConnectionClosed && !changeVersion)
                {
                    version = HttpVersion.Version10;
                    changeVersion = true;
                    using (HttpResponse response = await HttpRequest(methodType, url, data, timeOut, cookie, headers))
                    {
                        string result = response?.GetString(encoding);
                        return result;
                    }
                }
                else
                {
                    throw e;
                }
            }
        }

        private static async Task<HttpResponse> HttpRequest(Method methodType, string url, byte[] data, int timeOut = 10000, string cookie = null, Dictionary<string, string> headers = null)
        {
            try
            {
                if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                {
                    url = "http://" + url;
                }
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                // This is the default content type; a "content-type" entry in headers replaces it.
                request.ContentType = "application/x-www-form-urlencoded";
                // NoCacheNoStore keeps responses out of the local cache, so each call reaches the
                // server.
                HttpRequestCachePolicy policy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                request.CachePolicy = policy;
                if (version != null)
                {
                    request.ProtocolVersion = version;
                }
                request.Method = GetDescription(methodType);
                request.Timeout = timeOut;
                if (headers != null && headers.Count > 0)
                {
                    foreach (string key in headers.Keys)
                    {
                        // User-Agent, Referer, Accept and Content-Type are restricted headers that
                        // Headers.Add refuses, so they are set through request properties. Any
                        // other name is added as given, and other restricted names still throw
                        // there.
                        switch (key.ToLowerInvariant())
                        {
                            case "user-agent": request.UserAgent = headers[key]; break;
                            case "referer": request.Referer = headers[key]; break;
                            case "accept": request.Accept = headers[key]; break;
                            case "content-type": request.ContentType = headers[key]; break;
                            default: request.Headers.Add(key, headers[key]); break;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(cookie))
                {
                    // Spaces are separators too, so a cookie value containing a space is split
                    // apart. A part without "=" gets an empty value.
                    var vals = cookie.Split(new char[] { ';', ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    var cookies = new CookieCollection();
                    foreach (var s in vals)
                    {
                        var v = s.Split(new char[] { '=' }, 2);
                        var key = v[0];
                        var value = v.Length > 1 ? v[1] : "";
                        // Pairs whose name contains "Hm" are left out. Every kept cookie is bound
                        // to the host of the request URL.
                        if (!key.Contains("Hm"))
                        {
                            var c = new Cookie(key, value);
                            c.Domain = new Uri(url).Host;
                            cookies.Add(c);
                        }
                    }

                    //设置Cookie集合
                    request.CookieContainer = new CookieContainer();
                    request.CookieContainer.Add(cookies);
                }
                // A POST without data sends an explicit zero length. Other methods send no body
                // even when data is given.
                if (methodType == Method.POST)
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

                HttpWebResponse webResponse = null;
                try
                {
                    // HttpWebRequest.Timeout does not apply to async requests, so the timeout is
                    // enforced here. If the delay wins, Abort makes the pending task fail with a
                    // WebException, which the await below rethrows.
                    var responseTask = request.GetResponseAsync();
                    if (await Task.WhenAny(responseTask, Task.Delay(timeOut)) != responseTask)
                    {
                        request.Abort();
                    }
                    var response = await responseTask;
                    webResponse = response as HttpWebResponse;
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.Timeout && webResponse != null)
                    {
                        webResponse.Close();
                    }
                    // A WebException that carries an error response has that response closed
                    // before rethrowing.
                    e.Response?.Close();
                    throw e;
                }
                Stream responseStream;
                // Only gzip is unwrapped; any other content encoding is returned as received.
                if (webResponse.ContentEncoding != null && webResponse.ContentEncoding.Equals("gzip", StringComparison.InvariantCultureIgnoreCase))
                {
                    responseStream = new GZipStream(webResponse.GetResponseStream(), CompressionMode.Decompress);
                }
                else
                {
                    responseStream = webResponse.GetResponseStream();
                }

                BinaryReader binaryReader = new BinaryReader(responseStream);
                byte[] responseData = new byte[0];
                byte[] temp;
                // BinaryReader.ReadBytes returns fewer bytes than requested only at end of stream,
                // so a short chunk ends the loop. A 10000-byte body reads as 4096, 4096 and 1808
                // bytes, growing the array to 4096, 8192, then 10000.
                do
                {
                    temp = binaryReader.ReadBytes(4096);
                    if (temp == null || temp.Length == 0)
                    {
                        break;
                    }
                    var len = responseData.Length;
                    Array.Resize(ref responseData, len + temp.Length);
                    temp.CopyTo(responseData, len);
                } while (temp.Length >= 4096);
                binaryReader.Close();
                responseStream.Close();
                // The HttpWebResponse stays open inside the returned object until that object is
                // disposed.
                return new HttpResponse(webResponse, responseData);
            }
            catch (Exception e)
            {
                Logger.LogError(e.ToString());
                throw e;
            }
        }
        /// <summary>
        /// Yields the enum field's DescriptionAttribute text if it has one, otherwise the field
        /// name, so Method.GET without a description gives "GET".
        /// </summary>
        private static string GetDescription(Enum enumValue)
        {
            var str = enumValue.ToString();
            var field = enumValue.GetType().GetField(str);
            var objs = field.GetCustomAttributes(typeof(DescriptionAttribute), false);    //获取描述属性
            if (objs.Length == 0)    //当描述属性没有时，直接返回名称
                return str;
            DescriptionAttribute descriptionAttribute = (DescriptionAttribute)objs[0];
            return descriptionAttribute.Description;
        }
    }
}

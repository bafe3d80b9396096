/*
 * Fetches a URL as text through HttpWebRequest. HttpGetStringAsync checks the url, turns any
 * failure into "", and passes the request to HttpRequestAsync. HttpRequestAsync calls HttpRequest,
 * decodes the result, and retries once at HTTP/1.0 when the server closes the connection.
 * HttpRequest builds the request with its verb, headers, cookies and body, waits for the response
 * up to the timeout, and reads the whole body into memory, unwrapping gzip. The static version and
 * changeVersion fields are shared by every call, read before each request and never reset.
 * HttpResponse carries the bytes, status and headers, and it owns the HttpWebResponse.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Cache;
using System.Text;
using System.Threading.Tasks;
using Privotec.Util;

namespace Privotec.WelnoLio
{
    public class HttpHelper
    {
        /// <summary>
        /// Process-wide: once a closed connection forces HTTP/1.0, every later request uses it, and
        /// the fallback is tried only once.
        /// </summary>
        static public bool changeVersion = false;

        /// <summary>
        /// Null leaves HttpWebRequest at its default protocol version. Only the fallback in
        /// HttpRequestAsync sets it, to 1.0, and HttpRequest applies it to each request after that.
        /// </summary>
        static public Version version = null;

        /// <summary>
        /// The timeout is in milliseconds and bounds both request.Timeout and the wait for the
        /// response in HttpRequest. The encoding defaults to UTF-8 through HttpResponse.
        /// </summary>
        public static async Task<string> HttpGetStringAsync(string url, int timeout = 10000,
            Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            try
            {
                // Built only so that a malformed url throws here and returns "" from the catch
                // below.
                Uri uri = new Uri(url);
                Logger.LogDebug("开始请求" + url);
                // Data is null, so no body is written; GET never enters the POST branch of
                // HttpRequest.
                var ret = await HttpRequestAsync(Method.GET, url, null, timeout, encoding, cookie, headers);
                Logger.LogDebug("结束请求" + url);
                return ret;
            }
            catch (Exception ex)
            {
                Logger.LogDebug("结束异常：" + url + "，" + ex.ToString());
                // An empty body and any failure, including a timeout or an HTTP error status, both
                // come back as "", so a caller cannot tell them apart.
                return "";
            }
        }

        private static async Task<string> HttpRequestAsync(Method methodType, string url, byte[] data, int timeOut = 10000,
            Encoding encoding = null, string cookie = null, Dictionary<string, string> headers = null)
        {
            try
            {
                // HttpRequest has already copied the body into memory, so disposing the response
                // right after decoding loses nothing.
                using (HttpResponse res = await HttpRequest(methodType, url, data, timeOut, cookie, headers))
                {
                    return res?.GetString(encoding);
                }
            }
            catch (WebException ex)
            {
                //自动降级http版本为1.0
                if (ex.Status == WebExceptionStatus.ConnectionClosed && changeVersion == false)
                {
                    // The switch is recorded before the retry, so a failing retry is not retried
                    // again. Its exception propagates to the caller.
                    HttpHelper.version = HttpVersion.Version10;
                    HttpHelper.changeVersion = true;
                    using (HttpResponse res = await HttpRequest(methodType, url, data, timeOut, cookie, headers))
                    {
                        return res?.GetString(encoding);
                    }
                }
                else
                {
                    // "throw ex" resets the stack trace to this frame.
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Every exception, including the WebException rethrown by the inner catch, is logged here
        /// and thrown again. HttpGetStringAsync then turns it into "".
        /// </summary>
        private static async Task<HttpResponse> HttpRequest(Method methodType, string url, byte[] data,
            int timeOut = 10000, string cookie = null, Dictionary<string, string> headers = null)
        {
            try
            {
                // A url without a scheme is treated as plain http.
                if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                {
                    url = "http://" + url;
                }

                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                // This is the default body type; a "content-type" entry in headers overrides it
                // below.
                request.ContentType = "application/x-www-form-urlencoded";
                // The response is neither served from nor stored in the local cache.
                HttpRequestCachePolicy noCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                request.CachePolicy = noCachePolicy;
                if (version != null)
                {
                    request.ProtocolVersion = version;
                }

                request.Method = GetDescription(methodType);
                // This governs the synchronous GetRequestStream call. The asynchronous response
                // wait below is bounded separately by the Task.Delay race.
                request.Timeout = timeOut;
                if (headers != null && headers.Count > 0)
                {
                    foreach (var key in headers.Keys)
                    {
                        // User-Agent, Referer, Accept and Content-Type are restricted headers that
                        // must be set through their properties, because Headers.Add throws for
                        // them. Keys match in any letter case.
                        switch (key.ToLowerInvariant())
                        {
                            case "user-agent": request.UserAgent = headers[key]; break;
                            case "referer": request.Referer = headers[key]; break;
                            case "accept": request.Accept = headers[key]; break;
                            case "content-type": request.ContentType = headers[key]; break;
                            // Headers.Add throws for other restricted names such as Host. That
                            // exception ends the request in the outer catch.
                            default: request.Headers.Add(key, headers[key]); break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(cookie))
                {
                    // Spaces separate pairs, so a cookie value containing a space is split apart.
                    var cookies = cookie.Split(new char[] { ';', ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    CookieCollection cookieCollection = new CookieCollection();
                    // For example, "a=1; b=2=3; c" yields the cookies a=1, b=2=3 and c with an
                    // empty value, each scoped to the request host.
                    foreach (var item in cookies)
                    {
                        // An item without '=' gets an empty value; a value containing '=' is kept
                        // whole.
                        var keyPair = item.Split(new char[] { '=' }, 2);
                        var key = keyPair[0];
                        var value = keyPair.Length > 1 ? keyPair[1] : "";
                        // Drops every cookie whose name contains "Hm".
                        if (key.Contains("Hm"))
                        {
                            continue;
                        }

                        // The Cookie constructor throws for a name or value it rejects, and that
                        // aborts the whole request.
                        Cookie ck = new Cookie(key, value)
                        {
                            Domain = new Uri(url).Host
                        };
                        cookieCollection.Add(ck);
                    }

                    // A fresh container for each request means cookies from one call are never
                    // carried into another.
                    request.CookieContainer = new CookieContainer();
                    request.CookieContainer.Add(cookieCollection);
                }

                // Only POST writes a body; any other verb ignores data.
                if (methodType == Method.POST)
                {
                    if (data != null)
                    {
                        using (Stream myStream = request.GetRequestStream())
                        {
                            myStream.Write(data, 0, data.Length);
                        }
                    }
                    else
                    {
                        // With no data, the length is stated as zero so the POST goes out with an
                        // empty body.
                        request.ContentLength = 0;
                    }
                }

                HttpWebResponse webResponse = null;
                try
                {
                    var responseTask = request.GetResponseAsync();
                    if (await Task.WhenAny(responseTask, Task.Delay(timeOut)) != responseTask)
                    {
                        // Abort cancels the request, so the await on the next line throws a
                        // WebException, which the catch below handles.
                        request.Abort();
                    }
                    webResponse = await responseTask as HttpWebResponse;
                }
                catch (WebException ex)
                {
                    // webResponse is always null at this point, because the await threw before it
                    // was assigned.
                    if (ex.Status == WebExceptionStatus.Timeout && webResponse != null)
                    {
                        webResponse.Close();
                    }
                    // For an HTTP error status, ex.Response is the error response. Closing it
                    // releases the connection, so error codes reach the caller only as exceptions.
                    ex.Response?.Close();

                    throw ex;
                }

                // Only gzip is unwrapped; a deflate body is returned still compressed.
                Stream responseStream;
                if (webResponse.ContentEncoding != null &&
                    webResponse.ContentEncoding.Equals("gzip", StringComparison.InvariantCultureIgnoreCase))
                {
                    responseStream = new GZipStream(webResponse.GetResponseStream(), CompressionMode.Decompress);
                }
                else
                {
                    responseStream = webResponse.GetResponseStream();
                }

                BinaryReader reader = new BinaryReader(responseStream);
                byte[] recvData = new byte[0];
                byte[] getbuff;
                do
                {
                    // ReadBytes keeps reading until it has 4096 bytes or the stream ends, so a
                    // short chunk means end of stream. For example, 10000 bytes arrive as 4096,
                    // 4096 and 1808, and the loop stops after the third chunk with recvData
                    // holding all 10000.
                    getbuff = reader.ReadBytes(4096);
                    if (getbuff == null || getbuff.Length == 0)
                    {
                        break;
                    }

                    int offset = recvData.Length;
                    Array.Resize(ref recvData, offset + getbuff.Length);
                    getbuff.CopyTo(recvData, offset);
                } while (getbuff.Length >= 4096);

                // Closing the reader closes the stream beneath it, including any GZipStream. The
                // webResponse itself stays open for HttpResponse.
                reader.Close();
                responseStream.Close();
                // The returned HttpResponse owns webResponse and disposes it.
                return new HttpResponse(webResponse, recvData);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.ToString());
                throw ex;
            }
        }

        /// <summary>
        /// Uses a [Description] value as the HTTP verb when one exists, otherwise the enum member's
        /// name.
        /// </summary>
        private static string GetDescription(Enum enumValue)
        {
            var str = enumValue.ToString();
            // The field lookup works for a defined member, whose ToString is its field name.
            var atts = enumValue.GetType().GetField(str).GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (atts.Length == 0)
            {
                return str;
            }

            return (atts[0] as DescriptionAttribute).Description;
        }
    }

    /// <summary>
    /// Holds a response whose body is already fully read, together with its status and headers.
    /// Dispose releases the wrapped HttpWebResponse.
    /// </summary>
    public class HttpResponse : IDisposable
    {
        private WebHeaderCollection _headers;

        private byte[] _responseData;

        public HttpStatusCode StatusCode { get; private set; }
        
        public string StatusDescription { get; private set; }

        public Encoding ContentEncoding { get; private set; }

        public HttpWebResponse httpWebResponse { get; private set; }

        public HttpResponse(HttpWebResponse response, byte[] responseData)
        {
            this.StatusCode = response.StatusCode;
            this.StatusDescription = response.StatusDescription;
            // Always UTF-8; the response's charset header is ignored.
            this.ContentEncoding = Encoding.UTF8;
            this._headers = response.Headers;
            this._responseData = responseData;
            this.httpWebResponse = response;
        }

        public byte[] GetData()
        {
            return _responseData;
        }

        /// <summary>
        /// An encoding passed in takes precedence; otherwise the UTF-8 set by the constructor is
        /// used. An empty body decodes to "".
        /// </summary>
        public string GetString(Encoding encoding = null)
        {
            if (_responseData == null)
            {
                return "";
            }

            if (encoding == null)
            {
                encoding = ContentEncoding;
            }

            return encoding.GetString(_responseData);
        }

        public string GetHeader(string name)
        {
            // WebHeaderCollection.Get returns null when the header is absent.
            return this._headers.Get(name);
        }

        public void Dispose()
        {
            // The null check covers instances made by the byte-array constructor, which never set
            // httpWebResponse.
            this.httpWebResponse?.Dispose();
        }

        /// <summary>
        /// This constructor sets no status, headers or web response, so GetHeader throws on such an
        /// instance.
        /// </summary>
        public HttpResponse(byte[] responseData)
        {
            this.ContentEncoding = Encoding.UTF8;
            this._responseData = responseData;
        }
    }
}

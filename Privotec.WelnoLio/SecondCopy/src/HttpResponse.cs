/*
 * Holds a finished HTTP response: status, headers and the fully read body, plus the
 * HttpWebResponse it came from so Dispose can release it. Text is decoded as UTF-8 unless the
 * caller passes another encoding; the response's own charset is not consulted.
 */
using System;
using System.Net;
using System.Text;

namespace Privotec.WelnoLio
{
    public class HttpResponse : IDisposable
    {
        private WebHeaderCollection _headers;
        private byte[] _responseData;

        public HttpStatusCode StatusCode { get; private set; }
        public string StatusDescription { get; private set; }
        public Encoding ContentEncoding { get; private set; }
        public HttpWebResponse httpWebResponse{ get; private set; }

        public HttpResponse(HttpWebResponse response, byte[] responseData)
        {
            StatusCode = response.StatusCode;
            StatusDescription = response.StatusDescription;
            ContentEncoding = Encoding.UTF8;
            _headers = response.Headers;
            _responseData = responseData;
            httpWebResponse = response;
        }
        public byte[] GetData()
        {
            return _responseData;
        }
        public string GetString(Encoding encoding = null)
        {
            // A null body yields an empty string rather than an error.
            if (_responseData == null) return "";
            if (encoding == null) encoding = ContentEncoding;
            return encoding.GetString(_responseData);
        }

        public string GetHeader(string name)
        {
            return _headers.Get(name);
        }

        public void Dispose()
        {
            httpWebResponse?.Dispose();
        }

        /// <summary>
        /// Body-only form: status, headers and the underlying response stay unset, and Dispose does
        /// nothing.
        /// </summary>
        public HttpResponse(byte[] responseData)
        {
            ContentEncoding = Encoding.UTF8;
            _responseData = responseData;
        }
    }
}

/*
 * Holds a response body as bytes together with the status, headers and web response it came from,
 * and decodes the bytes to text on request. Request builds it from a live response. The byte-only
 * constructor takes bytes alone and leaves status, headers and web response unset.
 */
using System;
using System.Net;
using System.Text;

namespace Privotec.Util
{
    public class HttpResponse : IDisposable
    {
        WebHeaderCollection _headers;

        public HttpStatusCode StatusCode { get; private set; }

        public string StatusDescription { get; private set; }

        public Encoding ContentEncoding { get; private set; }

        private byte[] _responseData;


        public HttpResponse(HttpWebResponse response, byte[] responseData)
        {
            this.StatusCode = response.StatusCode;
            this.StatusDescription = response.StatusDescription;
            // Both constructors default decoding to UTF-8. The response's own charset is not read.
            this.ContentEncoding = Encoding.UTF8;
            this._headers = response.Headers;
            this._responseData = responseData;
            this.httpWebResponse = response;
        }

        public HttpResponse(byte[] responseData)
        {
            this.ContentEncoding = Encoding.UTF8;
            this._responseData = responseData;
        }

        public byte[] GetData()
        {
            return _responseData;
        }

        public string GetString(Encoding encoding = null)
        {
            // Missing data gives an empty string rather than null.
            if(_responseData == null)
            {
                return "";
            }
            if (encoding == null)
            {
                encoding = this.ContentEncoding;
            }
            return encoding.GetString(_responseData);
        }

        public string GetHeader(string name)
        {
            return this._headers.Get(name);
        }

        public HttpWebResponse httpWebResponse { get; private set; }

        /// <summary>
        /// Disposes only the wrapped web response, if there is one. The byte array stays readable
        /// after disposal.
        /// </summary>
        public void Dispose()
        {
            httpWebResponse?.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}

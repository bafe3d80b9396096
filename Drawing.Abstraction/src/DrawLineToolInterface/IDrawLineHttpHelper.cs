using System.Collections.Generic;
using System.Threading.Tasks;

namespace Drawing.Abstraction.DrawLineToolInterface
{
    /// <summary>
    /// HTTP access supplied by the host. urlKey names a configured address rather than a full URL.
    /// </summary>
    public interface IDrawLineHttpHelper
    {
        /// <summary>
        /// 请求公共http方法
        /// </summary>
        /// <param name="method"></param>
        /// <param name="urlKey"></param>
        /// <param name="contentType"></param>
        /// <param name="timeOut"></param>
        /// <param name="data"></param>
        /// <param name="headers"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        Task<string> DrawlineHttpCommonRequestAsync(HttpMethod method, string urlKey, string contentType, int timeOut, string data, Dictionary<string, string> headers, string parameters);

        /// <summary>
        /// 二进制数据流
        /// </summary>
        /// <param name="url"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        Task<byte[]> HttpGetByteArrayAsync(string url, int timeout);

        /// <summary>
        /// Each Description attribute holds the exact HTTP verb string sent on the wire.
        /// </summary>
        enum HttpMethod
        {
            [System.ComponentModel.Description("GET")]
            GET,
            [System.ComponentModel.Description("POST")]
            POST,
            [System.ComponentModel.Description("PATCH")]
            PATCH,
            [System.ComponentModel.Description("PUT")]
            PUT,
            [System.ComponentModel.Description("DELETE")]
            DELETE
        }
    }

}

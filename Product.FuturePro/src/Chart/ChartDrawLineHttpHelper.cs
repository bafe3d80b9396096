using Drawing.Abstraction.DrawLineToolInterface;
using Jalsavan.Sdk;
using Privotec.Util;

namespace Product.FuturePro.Chart
{
    /// <summary>
    /// The host's HTTP access that the draw-line tool (Privotec.DrawLineTool) is handed: a url key is the name of a
    /// Jalsavan.Sdk UrlType, looked up through HttpManager.GetReplaceUrl (so
    /// workspace\HttpReplaceConfig.json redirects it); the query of the configured address is
    /// replaced by the tool's parameters. The signed-in session's cookie goes with each request.
    /// An unknown key gives an empty answer, which the tool reads as a failure.
    /// </summary>
    public class ChartDrawLineHttpHelper : IDrawLineHttpHelper
    {
        public async Task<string> DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod method, string urlKey, string contentType, int timeOut, string data, Dictionary<string, string> headers, string parameters)
        {
            if (!Enum.TryParse(urlKey, out UrlType urlType))
            {
                LogHelper.Quote.LogError($"[ChartDrawLineHttpHelper] unknown url key {urlKey}");
                return string.Empty;
            }
            var url = HttpManager.GetReplaceUrl(urlType);
            var query = url.IndexOf('?');
            if (query >= 0)
            {
                url = url.Substring(0, query);
            }
            if (!string.IsNullOrEmpty(parameters))
            {
                url += "?" + parameters;
            }
            var cookie = await CookieManager.ForceGetCookie().ConfigureAwait(false);
            switch (method)
            {
                case IDrawLineHttpHelper.HttpMethod.GET:
                    return await HttpHelper.HttpGetStringAsync(url, contentType, timeOut, null, null, cookie, headers).ConfigureAwait(false);
                case IDrawLineHttpHelper.HttpMethod.POST:
                    return await HttpHelper.HttpPostStringAsync(url, data, contentType, timeOut, null, null, cookie, headers).ConfigureAwait(false);
                case IDrawLineHttpHelper.HttpMethod.PUT:
                    return await HttpHelper.HttpPutStringAsync(url, data, contentType, timeOut, null, null, cookie, headers).ConfigureAwait(false);
                case IDrawLineHttpHelper.HttpMethod.DELETE:
                    return await HttpHelper.HttpDeleteStringAsync(url, data, contentType, timeOut, null, null, cookie, headers).ConfigureAwait(false);
                default:
                    throw new NotSupportedException(method.ToString());
            }
        }

        public Task<byte[]> HttpGetByteArrayAsync(string url, int timeout) => HttpHelper.HttpByteArrayAsync(url, timeout);
    }
}

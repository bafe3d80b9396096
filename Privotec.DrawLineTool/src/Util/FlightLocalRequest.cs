/*
 * Serves stored response text from a JSON file read once by the static constructor, looked up by
 * URL instead of a network call. The file is searched in the current directory, then in a source
 * folder two levels above the base directory. If neither exists, every lookup returns nothing.
 */
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;
using Privotec.DrawLineTool.Util;
using HttpResponse = Privotec.Util.HttpResponse;

namespace Privotec.DrawLineTool.Util
{
    public class FlightLocalRequest
    {
        static string tradeWebData = string.Empty;
        static FlightLocalRequest()
        {
            tradeWebData = string.Empty;
            var filePath = "TradeDebugData.txt";
            var path = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, @"..\..\src\Trade\Flight\Lib\");
            // A relative path here resolves against the current working directory, not the base
            // directory.
            if(System.IO.File.Exists(filePath))
            {
                tradeWebData = System.IO.File.ReadAllText(filePath);
            }
            else if(System.IO.File.Exists(System.IO.Path.Combine(path, filePath)))
            {
                tradeWebData = System.IO.File.ReadAllText(System.IO.Path.Combine(path, filePath));
            }
        }

        public static string GetString(string url)
        {
            if (string.IsNullOrEmpty(tradeWebData))
            {
                return string.Empty;
            }

            try
            {
                var jObject = JToken.Parse(tradeWebData);
                // The URL is used as a top-level property name, and a string value comes back
                // unquoted. The file text is parsed again on every call.
                var returnStr = jObject[url];
                return null == returnStr ? "" : returnStr.ToString();
            }
            catch (System.Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
            return string.Empty;
        }

        public static string Get(string url)
        {
            var result = GetString(url);

            if (string.IsNullOrEmpty(result))
            {
                return null;
            }

            // Round-trips through UTF-8 so text arrives as from a live response. Empty becomes
            // null above.
            HttpResponse response = new HttpResponse(Encoding.UTF8.GetBytes(result));
            return response.GetString();
        }
    }
}

/*
 * Rewrites https to http for one quote host when the Windows hosts file has an uncommented line
 * naming that host. The hosts lookup runs once and its result is cached in a static nullable flag
 * for later calls.
 */
using System;
using System.IO;

namespace Privotec.DrawLineTool.Util
{
    /// <summary>
    /// 网页
    /// </summary>
    public class WebDataHelper
    {
        /// <summary>
        /// 处理链接，若hosts中配置了行情域名的转发，将https转为http.
        /// </summary>
        /// <param name="url"></param>
        public static void ProcessUrl(ref string url)
        {
            try
            {
                Uri uri = new Uri(url);
                string host = "futurequote.example";
                if (uri.Host == host)
                {
                    // The hosts file is read only on the first URL that matches the host. After
                    // that, the cached flag decides.
                    if (!_isConfigurePrivotecHost.HasValue)
                    {
                        _isConfigurePrivotecHost = ConfigureHost(host);
                    }

                    if (_isConfigurePrivotecHost.Value)
                    {
                        // String.Replace changes every "https" in the string, not only the scheme.
                        url = url.Replace("https", "http");
                    }
                }
            }
            catch (Exception ex)
            {
                // A URL that Uri cannot parse is logged, and the ref argument is left as it was.
                LogHelper.Quote.LogError("ProcessUrl " + url + " falied," + ex.ToString());
            }
        }

        private static bool? _isConfigurePrivotecHost;
        private static bool ConfigureHost(string host)
        {
            try
            {
                // The path is combined with the Windows folder, so it points at the standard hosts
                // file on the system drive.
                string hostsPath = @"System32\drivers\etc\hosts";
                string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows),
                                                     hostsPath);
                if (!File.Exists(filePath))
                {
                    return false;
                }

                var ipLines = File.ReadLines(filePath);
                if (ipLines != null)
                {
                    foreach (var line in ipLines)
                    {
                        // A line matches if it contains the host anywhere and does not start with
                        // '#'. A '#' after leading whitespace does not exclude the line.
                        if (line.Contains(host) && !line.StartsWith("#"))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
                // Any read failure is logged and returns false, and that false is cached by
                // ProcessUrl.
                return false;
            }
        }
    }
}

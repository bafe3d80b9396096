using System;
using System.Diagnostics;

namespace Privotec.Util
{
    public static class ExplorerHelper
    {
        /// <summary>Opens an address in the system's browser; a failure is logged.</summary>
        public static void OpenHttp(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"ExplorerHelper.OpenHttp {url}: {ex.Message}");
            }
        }
    }
}

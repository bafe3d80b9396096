using System.Diagnostics;

namespace Privotec.Util
{
    /// <summary>
    /// Opens a web address in the user's default browser.
    /// </summary>
    public static class ExplorerHelper
    {
        public static void OpenHttp(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                LogHelper.Quote.LogInfo("ExplorerHelper: no address to open");
                return;
            }
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"ExplorerHelper: {url} not opened: {ex.Message}");
            }
        }
    }
}

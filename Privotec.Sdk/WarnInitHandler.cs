using Privotec.Util;

namespace Privotec.Sdk
{
    /// <summary>
    /// Starts the price alerts once the user's data is loaded after login (once per process):
    /// the alert manager reads the logged-in user's alerts and results.
    /// </summary>
    public static class WarnInitHandler
    {
        public static bool IsInitialized { get; private set; }

        public static void Initialize()
        {
            if (IsInitialized)
                return;
            IsInitialized = true;
            Warn.WarnManager.LoadUserData();
            LogHelper.Quote.LogInfo("WarnInitHandler: alerts ready");
        }
    }
}

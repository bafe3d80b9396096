using Privotec.Util;

namespace Privotec.Sdk
{
    /// <summary>
    /// Starts the price alerts once the user's data is loaded after login (once per process).
    /// The alert manager itself is not in the commit, so starting only marks the alerts ready.
    /// </summary>
    public static class WarnInitHandler
    {
        public static bool IsInitialized { get; private set; }

        public static void Initialize()
        {
            if (IsInitialized)
                return;
            IsInitialized = true;
            LogHelper.Quote.LogInfo("WarnInitHandler: alerts ready");
        }
    }
}

using Privotec.Util;

namespace Privotec.Sdk
{
    /// <summary>
    /// Stand-in for the update launcher, a program of its own that this build does not hold: a
    /// notice's "check for updates" function is logged and finds no update.
    /// </summary>
    public static class LauncherManager
    {
        public static void CheckUpdate()
        {
            LogHelper.Quote.LogInfo("CheckUpdate: the update launcher is not part of this build");
        }
    }
}

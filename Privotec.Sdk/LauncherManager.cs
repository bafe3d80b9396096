using Privotec.Util;

namespace Privotec.Sdk
{
    /// <summary>
    /// Stand-in for the update launcher, a program of its own that this build does not hold: it
    /// keeps the start arguments and the signed-in user it is told of, and a notice's "check for
    /// updates" function is logged and finds no update.
    /// </summary>
    public static class LauncherManager
    {
        public static string[] StartArgs { get; private set; } = new string[0];

        public static string UserId { get; private set; }

        public static void Init(string[] args)
        {
            StartArgs = args ?? new string[0];
        }

        public static void UpdateUserInfo(string userId)
        {
            UserId = userId;
        }

        public static void CheckUpdate()
        {
            LogHelper.Quote.LogInfo("CheckUpdate: the update launcher is not part of this build");
        }
    }
}

using Privotec.Util;

namespace Privotec.Sdk.Internals
{
    /// <summary>
    /// Plain stand-in for the client's launcher, the host program that starts the client and
    /// updates it (not in the commit): it keeps the start arguments and the signed-in user it is
    /// told of; no update is ever found.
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
            LogHelper.Quote.LogInfo("LauncherManager: no launcher, no update");
        }
    }
}

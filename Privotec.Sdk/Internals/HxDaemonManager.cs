using Privotec.Util;

namespace Privotec.Sdk.Internals
{
    /// <summary>
    /// Plain stand-in for the daemon host program the client hands its passport to (which is
    /// absent): it only logs the hand-over.
    /// </summary>
    public static class HxDaemonManager
    {
        public static void UpdatePassportInfoToHxDaemon()
        {
            LogHelper.Quote.LogInfo("HxDaemonManager: no daemon, passport not handed over");
        }
    }
}

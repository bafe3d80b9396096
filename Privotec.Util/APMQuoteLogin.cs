using System.Diagnostics;

namespace Privotec.Util
{
    /// <summary>
    /// 行情登录 APM: the steps of the quote login with the time since the first step, and how it
    /// ended.
    /// </summary>
    public static class APMQuoteLogin
    {
        private static readonly Stopwatch _watch = new Stopwatch();

        public static void MarkLoginStep(QuoteLoginStep step, string userId, string userName, string account)
        {
            // SDK init restarts the timing. Any step logged while the watch is stopped starts it
            // too, so elapsed times count from the earliest step.
            if (step == QuoteLoginStep.APMLoginSDKInit || !_watch.IsRunning)
            {
                _watch.Restart();
            }
            Logs.LogManager.GetLogger("APM").Information("QuoteLoginStep {Step} {Elapsed}ms {UserId} {UserName} {Account}", step, _watch.ElapsedMilliseconds, userId, userName, account);
        }

        public static void QuoteLoginSuccess(string userId, string userName, string account)
        {
            // Reads the elapsed time without stopping the watch. The next run restarts it at SDK
            // init.
            Logs.LogManager.GetLogger("APM").Information("QuoteLoginSuccess {Elapsed}ms {UserId} {UserName} {Account}", _watch.ElapsedMilliseconds, userId, userName, account);
        }

        public static void QuoteLoginFailed(string userName, string module, string errorCode, string errorMsg, string serverIp)
        {
            Logs.LogManager.GetLogger("APM").Error("QuoteLoginFailed {UserName} {Module} {ErrorCode} {ErrorMsg} {ServerIp}", userName, module, errorCode, errorMsg, serverIp);
        }
    }
}

using System.Diagnostics;
using Flight.Base;

namespace Privotec.Util
{
    /// <summary>
    /// 交易登录 APM: the steps of a trade login with the time since it started, and how it ended,
    /// written to the trace listeners under the category "APM".
    /// </summary>
    public static class APMTradeLogin
    {
        private static readonly Stopwatch _watch = new Stopwatch();

        public static void MarkLoginStep(TradeLoginStep step)
        {
            MarkLoginStep(step, null, null, null, null);
        }

        /// <summary>
        /// Start, Relogin, or a first step with no login under way, restarts the clock.
        /// </summary>
        public static void MarkLoginStep(TradeLoginStep step, ICompany company, Counter counter, string accountId, string tradeIp)
        {
            if (step == TradeLoginStep.Start || step == TradeLoginStep.Relogin || !_watch.IsRunning)
            {
                _watch.Restart();
            }
            Trace.WriteLine($"TradeLoginStep {step} {_watch.ElapsedMilliseconds}ms {company?.CompanyName} {counter?.CounterName} {accountId} {tradeIp}", "APM");
        }

        public static void TradeLoginRetry(string userId, string errorNo, string errorMsg, ICompany company, Counter counter, string tradeIp)
        {
            Trace.WriteLine($"TradeLoginRetry {userId} {errorNo} {errorMsg} {company?.CompanyName} {counter?.CounterName} {tradeIp}", "APM");
        }

        public static void TradeLoginSuccess(string userId, string companyName, Counter counter)
        {
            Trace.WriteLine($"TradeLoginSuccess {_watch.ElapsedMilliseconds}ms {userId} {companyName} {counter?.CounterName}", "APM");
        }

        public static void TradeLoginFailed(string userId, string module, string errorCode, string errorMsg, ICompany company, Counter counter, string address)
        {
            Trace.WriteLine($"TradeLoginFailed {userId} {module} {errorCode} {errorMsg} {company?.CompanyName} {counter?.CounterName} {address}", "APM");
        }
    }
}

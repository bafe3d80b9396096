using System.Diagnostics;
using Flight.Base;

namespace Privotec.Util
{
    /// <summary>
    /// 交易业务 APM: each call of a trade business, its time and its failures per account, written
    /// to the trace listeners under the category "APM".
    /// </summary>
    public static class APMTradeBusiness
    {
        public static void AddCount(BrokerAccount account, BusinessType type)
        {
            Trace.WriteLine($"TradeBusinessCount {type} {account?.AccountID}", "APM");
        }

        public static void AddTimeCost(int milliseconds, BrokerAccount account, BusinessType type)
        {
            Trace.WriteLine($"TradeBusinessTimeCost {type} {milliseconds}ms {account?.AccountID}", "APM");
        }

        public static void AddFailed(BrokerAccount account, BusinessType type, int errorCode, string errorMsg)
        {
            Trace.WriteLine($"TradeBusinessFailed {type} {errorCode} {errorMsg} {account?.AccountID}", "APM");
        }
    }
}

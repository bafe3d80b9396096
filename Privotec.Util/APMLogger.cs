using System;

namespace Privotec.Util
{
    /// <summary>
    /// APM 异常与业务错误记录. Each entry goes to the APM log file; the exception methods also
    /// write it to the business log ("AndLocal").
    /// </summary>
    public static class APMLogger
    {
        /// <summary>
        /// 交易异常: logged to the APM file and to the trade log.
        /// </summary>
        public static void AddTradeExceptionAndLocal(this Exception ex, string position, string msg = "")
        {
            AddException("Trade", ex, position, msg);
            LogHelper.Trade.LogError($"{position} {msg} {ex}");
        }

        /// <summary>
        /// 行情异常: logged to the APM file and to the quote log.
        /// </summary>
        public static void AddQuoteExceptionAndLocal(Exception ex, string position, string msg = "")
        {
            AddException("Quote", ex, position, msg);
            LogHelper.Quote.LogError($"{position} {msg} {ex}");
        }

        /// <summary>
        /// 业务错误: a named business event with its type, message and extra values.
        /// </summary>
        public static void AddErrorLog(string name, string type, string msg, params string[] args)
        {
            Logs.LogManager.GetLogger("APM").Error("{Business} {SubName} {Msg} {Args}", name, type, msg, string.Join(",", args ?? new string[0]));
        }

        private static void AddException(string business, Exception ex, string position, string msg)
        {
            Logs.LogManager.GetLogger("APM").Error(ex, "{Business} {Position} {Msg}", business, position, msg);
        }
    }
}

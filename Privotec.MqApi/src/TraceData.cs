/*
 * Defines a trace record of module, service, sub-name and error-code strings plus a string list,
 * and two static classes of named string values. The values are public static fields without
 * readonly, so any code can reassign them at runtime, and each holds exactly its own field's name
 * as text.
 */
using System.Collections.Generic;

namespace Privotec.MqApi
{
    public class TraceData
    {
        /// <summary>
        /// Every argument is stored as given with no null checks; the list is kept by reference, so
        /// later changes the caller makes to it show through StrArr.
        /// </summary>
        public TraceData(string moduleName, string serviceCode, string subName, string errorCode, List<string> strArr)
        {
            ModuleName = moduleName;
            ServiceCode = serviceCode;
            SubName = subName;
            ErrorCode = errorCode;
            StrArr = strArr;
        }

        public string ModuleName { get; set; }

        public string ServiceCode { get; set; }

        public string SubName { get; set; }

        public string ErrorCode { get; set; }

        public List<string> StrArr { get; set; }
    }

    public static class TraceCodeType
    {
        public static string Defualt = "Defualt";
        public static string RequestDelay = "RequestDelay";
        public static string RequestEmpty = "RequestEmpty";
        public static string OutMemory = "OutMemory";
    }

    /// <summary>
    /// Like TraceCodeType, these are plain strings, so comparison is by text and nothing limits
    /// callers to this set.
    /// </summary>
    public static class TraceModuleType
    {
        public static string Error = "Error";
        public static string HelperError = "HelperError";
        public static string BreakDown = "BreakDown";
        public static string HelperBreakDown = "HelperBreakDown";
        public static string QuoteLoginFailed = "QuoteLoginFailed";
        public static string TradeLoginFailed = "TradeLoginFailed";
        public static string QuoteDisconnect = "QuoteDisconnect";
        public static string TradeDisconnect = "TradeDisconnect";
        public static string ConditionInitFailed = "ConditionInitFailed";
        public static string CPUException = "CPUException";
        public static string MemoryException = "MemoryException";
        public static string KLineDelayEmpty = "KLineDelayEmpty";
        public static string TrendDelayEmpty = "TrendDelayEmpty";
        public static string BlockDelay = "BlockDelay";
        public static string FuturesWebRequestFailed = "FuturesWebRequestFailed";
        public static string PingAddress = "PingAddress";
        public static string UnresponseProcess = "UnresponseProcess";
    }
}

using Privotec.Util.Logs;
using Serilog.Events;

namespace Privotec.Util
{
    /// <summary>
    /// 日志打印类: one logger per business category, each writing its own file through
    /// LogManager.
    /// </summary>
    public static class LogHelper
    {
        private static void Write(string category, LogEventLevel level, string msg)
        {
            // Messages are written as given; braces in them are not taken as template holes.
            LogManager.GetLogger(category).Write(level, "{Message:l}", msg);
        }

        /// <summary>
        /// 交易日志
        /// </summary>
        public static class Trade
        {
            private const string Category = "Trade";

            public static void LogInfo(string msg)
            {
                Write(Category, LogEventLevel.Information, msg);
            }

            public static void LogWarn(string msg)
            {
                Write(Category, LogEventLevel.Warning, msg);
            }

            public static void LogError(string msg)
            {
                Write(Category, LogEventLevel.Error, msg);
            }

            public static void LogFatal(string msg)
            {
                Write(Category, LogEventLevel.Fatal, msg);
            }

            /// <summary>
            /// 只有内部用户才会打日志
            /// </summary>
            public static void LogWhenInnerUser(string msg)
            {
                if (InnerUser.IsInner())
                {
                    Write(Category, LogEventLevel.Information, msg);
                }
            }
        }

        /// <summary>
        /// 行情日志. Every line is also raised through LogOutput for the log viewer.
        /// </summary>
        public static class Quote
        {
            private const string Category = "Quote";

            public delegate void LogOutputEventHandler(string content, LogEventLevel level);

            /// <summary>
            /// Raised for every quote log line written.
            /// </summary>
            public static event LogOutputEventHandler LogOutput;

            /// <summary>
            /// Raised for every PerformanceLog line.
            /// </summary>
            public static event LogOutputEventHandler POutput;

            /// <summary>
            /// Debug and performance lines are written only while this is on.
            /// </summary>
            public static bool EnableDebugLog { get; set; }

            private static void Log(LogEventLevel level, string msg)
            {
                Write(Category, level, msg);
                LogOutput?.Invoke(msg, level);
            }

            public static void LogDebug(string msg)
            {
                if (EnableDebugLog)
                {
                    Log(LogEventLevel.Debug, msg);
                }
            }

            public static void LogInfo(string msg)
            {
                Log(LogEventLevel.Information, msg);
            }

            public static void LogWarn(string msg)
            {
                Log(LogEventLevel.Warning, msg);
            }

            public static void LogError(string msg)
            {
                Log(LogEventLevel.Error, msg);
            }

            public static void LogFatal(string msg)
            {
                Log(LogEventLevel.Fatal, msg);
            }

            /// <summary>
            /// 只有内部用户才会打日志
            /// </summary>
            public static void LogWhenInnerUser(string msg)
            {
                if (InnerUser.IsInner())
                {
                    Log(LogEventLevel.Information, msg);
                }
            }

            /// <summary>
            /// 性能日志: timings, written to the Performance file while EnableDebugLog is on.
            /// </summary>
            public static void PerformanceLog(string msg)
            {
                if (EnableDebugLog)
                {
                    Write("Performance", LogEventLevel.Debug, msg);
                    POutput?.Invoke(msg, LogEventLevel.Debug);
                }
            }
        }
    }
}

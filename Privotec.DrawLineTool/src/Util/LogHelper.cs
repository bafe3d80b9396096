/*
 * Offers static methods that each forward a message to the logger held by
 * DrawLineToolInit.Instance at one fixed level: debug, info, warn, error or traceWhenInnerUser.
 * When no logger is set, every method returns silently, so messages are dropped rather than
 * failing. Callers such as GraphicsText.Draw rely on this to report errors without throwing.
 */
using Drawing.Abstraction.DrawLineToolInterface;

namespace Privotec.DrawLineTool.Util
{
    /// <summary>
    /// 日志打印类
    /// </summary>
    internal static class LogHelper
    {
        /// <summary>
        /// 公式2.0打印的日志
        /// </summary>
        public static class Quote
        {
            /// <summary>
            /// 记录调试日志
            /// </summary>
            /// <param name="msg"></param>
            public static void LogDebug(string msg)
            {
                // The null check guards the call below, so logging is a no-op until a logger is
                // assigned.
                if (DrawLineToolInit.Instance.Logger != null)
                {
                    DrawLineToolInit.Instance.Logger.Log(ILogger.LogLevel.debug, msg);
                }
            }

            /// <summary>
            /// 记录信息日志
            /// </summary>
            /// <param name="msg"></param>
            public static void LogInfo(string msg)
            {
                if (DrawLineToolInit.Instance.Logger != null)
                {
                    DrawLineToolInit.Instance.Logger.Log(ILogger.LogLevel.info, msg);
                }
            }

            /// <summary>
            /// 记录警告日志
            /// </summary>
            /// <param name="msg"></param>
            internal static void LogWarn(string msg)
            {
                if (DrawLineToolInit.Instance.Logger != null)
                {
                    DrawLineToolInit.Instance.Logger.Log(ILogger.LogLevel.warn, msg);
                }
            }

            /// <summary>
            /// 记录错误日志
            /// </summary>
            /// <param name="msg"></param>
            public static void LogError(string msg)
            {
                if (DrawLineToolInit.Instance.Logger != null)
                {
                    DrawLineToolInit.Instance.Logger.Log(ILogger.LogLevel.error, msg);
                }
            }

            /// <summary>
            /// 记录用户痕迹日志
            /// </summary>
            /// <param name="msg"></param>
            public static void LogWhenInnerUser(string msg)
            {
                if (DrawLineToolInit.Instance.Logger != null)
                {
                    // Uses the traceWhenInnerUser level; how that level is filtered is left to the
                    // logger implementation.
                    DrawLineToolInit.Instance.Logger.Log(ILogger.LogLevel.traceWhenInnerUser, msg);
                }
            }
        }
    }
}

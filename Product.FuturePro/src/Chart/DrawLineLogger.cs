/*
 * Each of the tool's log levels is mapped onto the matching call of LogHelper.Quote, and the
 * message is written unchanged.
 */
using Drawing.Abstraction.DrawLineToolInterface;
using Privotec.Util;

namespace Product.FuturePro.Chart
{
    /// <summary>The draw-line tool's log, written to the window process's quote log.</summary>
    public class DrawLineLogger : ILogger
    {
        public void Log(ILogger.LogLevel logLevel, string message)
        {
            switch (logLevel)
            {
                case ILogger.LogLevel.Debug:
                    LogHelper.Quote.LogDebug(message);
                    break;
                case ILogger.LogLevel.Warning:
                    LogHelper.Quote.LogWarn(message);
                    break;
                case ILogger.LogLevel.Error:
                    LogHelper.Quote.LogError(message);
                    break;
                // Info, and any level not named above, falls back to the info log, so no message
                // is dropped.
                default:
                    LogHelper.Quote.LogInfo(message);
                    break;
            }
        }
    }
}

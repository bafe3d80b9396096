/*
 * Single logging entry point; each lowercase LogLevel alias has the same value as its capitalised
 * counterpart.
 */
namespace Drawing.Abstraction.DrawLineToolInterface
{
    public interface ILogger
    {
        void Log(LogLevel logLevel, string message);

        enum LogLevel
        {
            Debug,
            Info,
            Warning,
            Error,
            InnerUser,
            debug = Debug,
            info = Info,
            warn = Warning,
            error = Error,
            traceWhenInnerUser = InnerUser
        }
    }
}

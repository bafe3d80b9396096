using System.Collections.Generic;
using System.IO;
using Serilog;
using Serilog.Events;

namespace Privotec.Util.Logs
{
    /// <summary>
    /// Hands out one Serilog file logger per category ("Trade", "Quote", ...). The files go to
    /// CurrentLoggerModel.LogFilePath as {category}_yyyyMMdd.log, one per day.
    /// </summary>
    public static class LogManager
    {
        private static readonly object _sync = new object();

        private static readonly Dictionary<string, ILogger> _loggers = new Dictionary<string, ILogger>();

        /// <summary>
        /// The settings used for every logger. A logger made before LogFilePath changes is made
        /// again on its next use, in the new folder.
        /// </summary>
        public static LoggerModel CurrentLoggerModel { get; } = new LoggerModel();

        private static string _loggerPath;

        public static ILogger GetLogger(string category)
        {
            lock (_sync)
            {
                var path = CurrentLoggerModel.LogFilePath;
                if (_loggerPath != path)
                {
                    foreach (var logger in _loggers.Values)
                    {
                        (logger as System.IDisposable)?.Dispose();
                    }
                    _loggers.Clear();
                    _loggerPath = path;
                }
                if (!_loggers.TryGetValue(category, out var result))
                {
                    result = new LoggerConfiguration()
                        .MinimumLevel.Verbose()
                        .WriteTo.File(Path.Combine(path, category + "_.log"), LogEventLevel.Verbose,
                            "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                            rollingInterval: RollingInterval.Day,
                            shared: true)
                        .CreateLogger();
                    _loggers[category] = result;
                }
                return result;
            }
        }
    }
}

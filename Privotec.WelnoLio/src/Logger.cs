/*
 * Static wrapper over Serilog's global logger. InitLogger reads the minimum level and
 * retained-file count from workspace\Logger.xml beside the entry assembly, then points
 * Serilog.Log.Logger at a daily rolling file under the temp folder. The Log* methods forward to
 * Serilog at their level. Messages logged before InitLogger go to Serilog's default logger, which
 * writes nothing.
 */
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Xml.Linq;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Sinks.File;

namespace Privotec.WelnoLio
{
    internal class Logger
    {
        private static LogEventLevel _minimumLevel = LogEventLevel.Information;

        /// <summary>
        /// 日志文件保留数量
        /// </summary>
        private static int _retainedLimit;

        public static void InitLogger()
        {
            var logDir = Path.GetTempPath() + "Privotec\\PrivotecFuturePro\\"+HappData.HappVersion;
            string fileName = "期货通Helper";
            LoadLogConfig();
            var _levelSwitch = new LoggingLevelSwitch(LogEventLevel.Information);
              // The switch starts at Information but is immediately set to the configured level,
              // so the file value decides what is written; the sink's own Verbose floor filters
              // nothing further.
              _levelSwitch.MinimumLevel = _minimumLevel;
            
            // Daily rolling inserts the date into the name, as in fileName_yyyyMMdd.log; files are
            // opened shared and capped at 1 GB without rolling on size, and only _retainedLimit of
            // them are kept.
            Serilog.Log.Logger = new LoggerConfiguration().MinimumLevel.ControlledBy(_levelSwitch)
                .WriteTo.File($"{logDir}\\{fileName}_.log", LogEventLevel.Verbose,
                    "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                    null,
                    1024 * 1024 * 1024, null, false, true, null, RollingInterval.Day,
                    false, _retainedLimit)
                .CreateLogger();
        }

        public static void LogDebug(string msg)
        {
            Serilog.Log.Debug(msg);
        }

        public static void LogInfo(string msg)
        {
            Serilog.Log.Information(msg);
        }

        //只有客户端内部用户才会打日志
        public static void LogWhenInnerUser(string msg)
        {
            if (HappData.IsInnerUser)
            {
                Serilog.Log.Information(msg);
            }
        }

        public static void LogWarn(string msg)
        {
            Serilog.Log.Warning(msg);
        }

        public static void LogError(string msg)
        {
            Serilog.Log.Error(msg);
        }

        public static void LogFatal(string msg)
        {
            Serilog.Log.Fatal(msg);
        }

        /// <summary>
        /// 加载log配置文件
        /// </summary>
        private static void LoadLogConfig()
        {
            //读取等级
            XElement log_config = XElement.Load(Path.Combine(
                Path.GetDirectoryName(Assembly.GetEntryAssembly().Location),
                "workspace",
                "Logger.xml"));
            int level;
            // A missing element throws here; a value that does not parse leaves 0.
            int.TryParse(log_config.Element("level").Value, out level);

            //读取文件保留数量上限
            int retainedLimit;
            int.TryParse(log_config.Element("retainedLimit").Value, out retainedLimit);

            // The integer maps onto Serilog's LogEventLevel, 0 for Verbose through 5 for Fatal, so
            // 2 means Information.
            _minimumLevel = (LogEventLevel)level;
            _retainedLimit = retainedLimit;
        }
    }
}

/*
 * Static front for Serilog. InitLogger must run before the other methods record anything, because
 * until Log.Logger is replaced their calls go to Serilog's silent default. It reads the minimum
 * level and retained-file count from workspace/Logger.xml beside the entry assembly, then writes
 * to a daily rolling file in a per-version folder under the temp directory.
 */
using System;
using Serilog;
using Serilog.Events;
using Serilog.Core;
using System.Xml.Linq;
using System.Reflection;
using System.IO;

namespace Privotec.WelnoLio
{
    class Logger
    {
        static int _retainedLimit = 0;
        static LogEventLevel _minimumLevel = LogEventLevel.Information;
        public static void InitLogger()
        {
            // Including the version in the path gives each installed version its own log folder.
            String AppDataPath = System.IO.Path.GetTempPath() + "Privotec\\PrivotecFuturePro\\" + HappData.HappVersion;
            String AppName = "期货通Helper";

            LoadLogConfig();
            // fileSizeLimitBytes 1073741824 is 1 GiB per file. The daily rolling interval inserts
            // the date before the extension of the "_.log" name.
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.ControlledBy(new LoggingLevelSwitch() { MinimumLevel = _minimumLevel })
                .WriteTo.File(AppDataPath + "\\" + AppName + "_.log",
                        restrictedToMinimumLevel: LogEventLevel.Verbose,
                      outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                      fileSizeLimitBytes: 1073741824,
                      rollingInterval: Serilog.RollingInterval.Day,
                      retainedFileCountLimit: _retainedLimit)
                  .CreateLogger();
        }

        public static void LogDebug(string msg)
        {
                Log.Debug(msg);
        }
        public static void LogInfo(string msg)
        {
            Log.Information(msg);
        }

        /// <summary>
        /// Logs at Information only when HappData.IsInnerUser is true; otherwise the message is
        /// dropped.
        /// </summary>
        public static void LogWhenInnerUser(string msg)
        {
            if (HappData.IsInnerUser) {
                Log.Information(msg);
            }
            
        }

        public static void LogWarn(string msg)
        {
                Log.Warning(msg);

        }

        public static void LogError(string msg)
        {
            Log.Error(msg);
        }

        public static void LogFatal(string msg)
        {
            Log.Fatal(msg);
        }

        static void LoadLogConfig()
        {
            string assemblyDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            XElement root = XElement.Load(Path.Combine(assemblyDirectory, "workspace", "Logger.xml"));
            int level;
            // The number maps directly onto LogEventLevel, 0 Verbose through 5 Fatal, and text
            // that doesn't parse leaves 0, so logging falls to Verbose. A missing file or element
            // throws, which aborts InitLogger.
            int.TryParse(root.Element("level").Value, out level);
            int retainedLimit;
            int.TryParse(root.Element("retainedLimit").Value, out retainedLimit);
            _minimumLevel = (LogEventLevel)level;
            _retainedLimit = retainedLimit;
        }
    }
}

using System.IO;
using Serilog.Events;

namespace Privotec.Util.Logs
{
    /// <summary>
    /// Where and how the category log files are written. A process sets LogFilePath once at
    /// start, before its first log line.
    /// </summary>
    public class LoggerModel
    {
        /// <summary>
        /// Folder of the log files; one file per category and day.
        /// </summary>
        public string LogFilePath { get; set; } = Path.Combine(Path.GetTempPath(), "Privotec", "Logs");

        /// <summary>
        /// Lowest level written to the files.
        /// </summary>
        public LogEventLevel MinimumLevel { get; set; } = LogEventLevel.Verbose;

        /// <summary>
        /// Number of daily files kept per category.
        /// </summary>
        public int RetainedFileCountLimit { get; set; } = 15;
    }
}

using System.IO;

namespace Privotec.Util.Logs
{
    /// <summary>
    /// Where the category log files are written. A process sets LogFilePath once at
    /// start, before its first log line.
    /// </summary>
    public class LoggerModel
    {
        /// <summary>
        /// Folder of the log files; one file per category and day.
        /// </summary>
        public string LogFilePath { get; set; } = Path.Combine(Path.GetTempPath(), "Privotec", "Logs");
    }
}

/*
 * Carries the details of one exception as strings, plus a flag for whether it came from the UI.
 * All of them are set through the single six-argument constructor.
 */
namespace Privotec.MqApi
{
    public class BugReportData
    {
        public string ExceptionMsg { get; set; } = string.Empty;
        public string ExceptionStackTrace { get; set; } = string.Empty;
        public string ExceptionHResult { get; set; } = string.Empty;
        public string ExceptionType { get; set; } = string.Empty;
        public string ProcessName { get; set; } = string.Empty;
        /// <summary>
        /// The empty-string defaults are overwritten here, so a null argument leaves that property
        /// null; the HResult arrives already as text.
        /// </summary>
        public BugReportData(bool isUIException,string exceptionMsg,string exceptionStackTrace,string exceptionHResult,string exceptionType,string processName)
        {
            IsUIException = isUIException;
            ExceptionMsg = exceptionMsg;
            ExceptionStackTrace = exceptionStackTrace;
            ExceptionHResult = exceptionHResult;
            ExceptionType = exceptionType;
            ProcessName = processName; 
        }

        public bool IsUIException { get; set; }
    }
}

/*
 * Sends crash reports as SMTP mail. SendReport(Exception) drops any exception whose message plus
 * stack trace was already reported, records the new key, and passes a BugReportData to the second
 * overload. That overload allows one out-of-memory report per process, builds a subject from an
 * MD5-based report id and a body from MakeBody, then sends on a new SmtpClient and waits at most
 * five seconds. Both overloads are async void, so callers cannot await them, and failures inside
 * the send path are only logged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Privotec.MqApi;

namespace Privotec.WelnoLio
{
    public static class HealthReport
    {
        /// <summary>
        /// Repeats are logged as errors and not mailed again; IsRepeatException checks the same
        /// message-plus-stack-trace key that is added here.
        /// </summary>
        public static async void SendReport(Exception e)
        {
            if (IsRepeatException(e))
            {
                Logger.LogError("FinalHandler Occurs Repeat Exception ,Message:" + e.ToString());
            }
            else
            {
                // The key is message plus stack trace; it is recorded before sending, so a failed
                // send is still never retried.
                HasBeenSentStackTraces.Add(e.Message + e.StackTrace);
                SendReport(new BugReportData(false, e.Message, e.StackTrace, e.HResult.ToString(), e.GetType().ToString(), ""));
            }
        }
        
        public static async void SendReport(BugReportData data)
        {
            try
            {
                // The flag is set before the mail is built, so even if the first out-of-memory
                // report fails to send, later ones are still skipped.
                if(data.ExceptionType.Contains("OutOfMemoryException")){
                    if (_haveUploadOutMemory)
                    {
                        return;
                    }
                    else
                    {
                        _haveUploadOutMemory = true;
                    }
                }
                Logger.LogInfo("发送bugreport");
                string callStackEx = string.Empty;
                if (!string.IsNullOrEmpty(data.ExceptionMsg))
                {
                    callStackEx = data.ExceptionMsg;
                }
                callStackEx += data.ExceptionStackTrace;

                string date = $"Time:{DateTime.Now}";
                // Hashing the stack trace together with the local time text gives each send a
                // different id even for identical stack traces; MakeBody computes its own id the
                // same way.
                string reportId = "ReportId:" + CaculateMD5(data.ExceptionStackTrace + date);

                //SendMail
                var privotecFuturesVersion = HappData.HappVersion;
                var from = new MailAddress("bugreport@mail.example", "bugreport");
                MailAddress to = new MailAddress("bugreport@mail.example");
                MailMessage msg = new MailMessage(from, to);
                msg.Subject = "[" + reportId + "][privotec-client-future][" + privotecFuturesVersion + "]";
                msg.BodyEncoding = Encoding.UTF8;
                if (data != null)
                {
                    var body = MakeBody(data) ?? "";
                    // When a user name is set, it becomes the first body line, ahead of MakeBody's
                    // MailVersion line.
                    if (!string.IsNullOrEmpty(HappData.UserName))
                    {
                        body = "UserName:" + HappData.UserName + "\r\n" + body;
                    }

                    msg.Body = body;
                }
                // Each report gets its own client, since one client cannot run two sends at once.
                var smtp_client = new SmtpClient(HealthReport.smtp_client.Host);
                // This Timeout is also used as the wait limit below, so changing it changes both.
                smtp_client.Timeout = 5 * 1000;
                smtp_client.EnableSsl = true;
                smtp_client.Port = 25;
                smtp_client.UseDefaultCredentials = false;
                smtp_client.DeliveryMethod = SmtpDeliveryMethod.Network;
                smtp_client.Credentials = new NetworkCredential("<SMTP_USER>", "<SMTP_PASSWORD>");
                var sendTask = smtp_client.SendMailAsync(msg);
                // Waits for whichever finishes first, the send or the 5000 ms delay; the send is
                // not cancelled, so this method can return while the mail is still in flight.
                await Task.WhenAny(sendTask, Task.Delay(smtp_client.Timeout));
            }
            catch (Exception)
            {

                Logger.LogInfo("发送bugreport异常");
            }
        }

        /// <summary>
        /// Only its Host is read; each send builds its own client from that host.
        /// </summary>
        private static SmtpClient smtp_client { get; } = new SmtpClient("smtp.mail.example");

        private static bool _haveUploadOutMemory = false;
        
        /// <summary>
        /// Keys are message plus stack trace; entries are only ever added, so the set grows with
        /// each distinct exception reported.
        /// </summary>
        static HashSet<string> HasBeenSentStackTraces { get; } = new HashSet<string>();
        
        /// <summary>
        /// 判断某异常是否曾经进入了FinalHandler，或者调用Logger.LogErrorAsBugReport
        /// 这个方法需要先于加入曾经发送的异常之前
        /// true：曾经进入过 false：还未进入过
        /// </summary>
        /// <param name="exception"></param>
        /// <returns></returns>
        public static bool IsRepeatException(Exception exception)
        {
            var exceptionMessage = exception.Message + exception.StackTrace;
            if (HasBeenSentStackTraces.Contains(exceptionMessage))
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// MD5计算
        /// </summary>
        /// <param name="source_string"></param>
        /// <returns></returns>
        public static string CaculateMD5(string source_string)
        {
            try
            {
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                // Hashes the UTF-16 (Encoding.Unicode) bytes; BitConverter yields dash-separated
                // uppercase pairs such as 0A-1B-…, and removing the dashes leaves 32 hex
                // characters.
                return string.Join("", BitConverter.ToString(md5.ComputeHash(Encoding.Unicode.GetBytes(source_string))).Split('-'));
            }
            catch (Exception)
            {
                // If hashing throws, the id falls back to the MAC address without dashes plus a
                // fixed suffix, so it is the same for every report from this machine.
                string macAddress = SystemInfoHelper.GetMacAddress();
                return string.Join("", macAddress.Split('-')) + "AABBCCDDEEFFGGHHIIGG";
            }
        }

        public static string MakeBody(BugReportData data)
        {
            string mailVersion = "MailVersion:Ver4";

            string date = $"Time:{DateTime.Now}";
            string reportId = "ReportId:" + CaculateMD5(data.ExceptionStackTrace + date);

            var userId = "UserID:" + HappData.UserId;

            var callStack = data.ExceptionStackTrace;
            if (!string.IsNullOrEmpty(data.ExceptionMsg))
            {
                callStack = data.ExceptionMsg + data.ExceptionStackTrace;
            }
            if (data.IsUIException)
            {
                // The PrivotecUIException prefix is placed directly before the message text, with
                // no separator.
                callStack = "PrivotecUIException" + callStack;
            }
            string callstack = "callstack:" + callStack;

            string productName = "ProductName:privotec-client-future";
            string productVersion = "ProductVersion:" + HappData.HappVersion;
            string productBuild = "ProductBuild:" + HappData.HappVersion;
            string exceptionCode = "ExceptionCode:" + data.ExceptionHResult;
            string exceptioneType = "ExceptionType:" + data.ExceptionType;
            string exceptionAddress = "ExceptionAddress:LR";

            string processName = data.ProcessName;
            // Reads the private working set of the process instance named by data.ProcessName; any
            // exception from the counter propagates, and SendReport's catch then logs it and no
            // mail is sent.
            var processWorkingSetCounter = new PerformanceCounter("Process", "Working Set - Private", processName);
            // RawValue is in bytes, and integer division truncates to whole megabytes: 157286400
            // bytes gives 150 MB.
            long processWorkingSet = processWorkingSetCounter.RawValue / 1024L / 1024L;
            string processWorkingSetStr = $"ProcessWorkingSet:{processWorkingSet} MB";

            // These four values are fixed text and are not read from the machine.
            string os = "OperatingSystem:Windows";
            string ie = "InternetExplorer:IE11";
            string resolution = "Resolution:1920*1080";
            string dpi = "DPI:96";
            string computer = "ComputerName:" + Environment.MachineName;

            // Fields are joined with CRLF in this order, with the possibly multi-line call stack
            // placed last.
            string body = string.Join("\r\n", new string[] {
                mailVersion, reportId, userId, productName, productVersion, productBuild,
                date, exceptionCode, exceptioneType, exceptionAddress, processWorkingSetStr,
                os, ie, resolution, dpi, computer,
                callstack});
            return body;
        }
    }
}

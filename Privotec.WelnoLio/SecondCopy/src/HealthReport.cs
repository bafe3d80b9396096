/*
 * Emails crash reports over SMTP. An exception is reduced to a key of its message plus stack
 * trace; keys already seen are skipped, and new ones become a BugReportData for the second
 * SendReport. That overload lets at most one OutOfMemoryException report through per process. It
 * builds a subject from a report id, the product tag and version, and a plain-text body from
 * MakeBody prefixed with the user name, then waits at most the client timeout for delivery. Errors
 * inside that send path are logged and swallowed.
 */
using System;
using Privotec.MqApi;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
namespace Privotec.WelnoLio
{
    public static class HealthReport
    {

        /// <summary>
        /// Only the Host of this shared client is read; each send builds its own client from it.
        /// </summary>
        private static SmtpClient smtp_client { get; } = new SmtpClient("mail.reports.example");

        /// <summary>
        /// Set when the first OutOfMemoryException report starts. Later ones are dropped for the
        /// rest of the process, even if that first send failed.
        /// </summary>
        private static Boolean _haveUploadOutMemory = false;

        /// <summary>
        /// Contains no await, so it runs to completion on the caller's thread. The report continues
        /// in the background once the inner send reaches its first await.
        /// </summary>
        public static async void SendReport(Exception e)
        {

            if (IsRepeatException(e))
            {
                Logger.LogError("FinalHandler Occurs Repeat Exception ,Message:" + e.ToString());
                return;
            }
            // The key is the raw message plus stack text. It is recorded before sending, so a
            // failed send is never retried.
            HasBeenSentStackTraces.Add(e.Message + e.StackTrace);

            // Reports made this way have IsUIException false and an empty process name.
            SendReport(new BugReportData(false, e.Message, e.StackTrace, e.HResult.ToString(), e.GetType().ToString(), ""));
        }
        /// <summary>
        /// Holds the message+stack key of every new exception passed to SendReport(Exception).
        /// Nothing is ever removed, so the set only grows.
        /// </summary>
        private static HashSet<string> HasBeenSentStackTraces { get; }= new HashSet<string>();


        public static async void SendReport(BugReportData data)
        { 
            try
            {
                // Matching is by substring of the type name, so any type whose name contains this
                // text counts.
                if (data.ExceptionType.Contains("OutOfMemoryException")) {
                    if (_haveUploadOutMemory) {
                        return;
                    }
                    _haveUploadOutMemory = true;
                } 
                Logger.LogInfo("发送bugreport");
                var msgHeader = string.Empty;
                if (!string.IsNullOrEmpty(data.ExceptionMsg))
                {
                    msgHeader = data.ExceptionMsg;
                }
                msgHeader += data.ExceptionStackTrace;


                var time = $"Time:{DateTime.Now}";
                // The id is the MD5 hex of the stack trace plus the local time text, so the same
                // crash sent at different times gets different ids.
                var ReportId = "ReportId:" + CaculateMD5(data.ExceptionStackTrace + time);
                var version = HappData.HappVersion;


                MailAddress from = new MailAddress("bugreport@reports.example", "bugreport");
                MailAddress to = new MailAddress("bugreport@reports.example");
                MailMessage objMail = new MailMessage(from, to);
                // Produces a subject of the form "[ReportId:<32 hex
                // digits>][privotec-client-future][<version>]".
                objMail.Subject = $"[{ReportId}][{"privotec-client-future"}][{version}]";

                objMail.BodyEncoding = Encoding.UTF8;
                if (data != null)
                {
                    string mailBody = MakeBody(data) ?? "";
                    if (!string.IsNullOrEmpty(HappData.UserName))
                    {
                        mailBody = "UserName:" + HappData.UserName + "\r\n" + mailBody;
                    }
                    objMail.Body = mailBody;
                }
                // Each report gets its own client, since one client cannot run two sends at once.
                var smtp_client = new SmtpClient(HealthReport.smtp_client.Host);
                smtp_client.Timeout = 5000;
                smtp_client.EnableSsl = true;
                smtp_client.Port = 25;
                smtp_client.UseDefaultCredentials = false;
                smtp_client.DeliveryMethod = SmtpDeliveryMethod.Network;
                smtp_client.Credentials = new System.Net.NetworkCredential("bugreport", "SMTP_PASSWORD_PLACEHOLDER");
                // WhenAny waits up to the 5000 ms timeout and does not rethrow the send's failure.
                // A refused or slow delivery is therefore neither logged by the catch below nor
                // cancelled.
                await Task.WhenAny(smtp_client.SendMailAsync(objMail),
                            Task.Delay(smtp_client.Timeout));
            }
            catch (Exception)
            {
                Logger.LogInfo("发送bugreport异常");
            }
        }

        /// <summary>
        /// Compares by message plus stack trace, so two exceptions with the same text thrown from
        /// the same place count as one.
        /// </summary>
        public static bool IsRepeatException(Exception exception)
        {
            var stackAndMessage = exception.Message + exception.StackTrace;
            if (HasBeenSentStackTraces.Contains(stackAndMessage))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Hashes the UTF-16 bytes of the text and strips the dashes from BitConverter's
        /// "0A-1B-..." form, giving 32 uppercase hex digits. If hashing throws, the id is instead
        /// the dash-free MAC address plus a fixed suffix.
        /// </summary>
        public static string CaculateMD5(string source_string)
        {
            try
            {
                MD5CryptoServiceProvider md5CSP = new MD5CryptoServiceProvider();
                var source_md5_byte = md5CSP.ComputeHash(Encoding.Unicode.GetBytes(source_string));
                var source_md5_str = BitConverter.ToString(source_md5_byte);
                return string.Join("", source_md5_str.Split('-'));
            }
            catch (Exception)
            {
                var mac = SystemInfoHelper.GetMacAddress();
                return string.Join("", mac.Split('-')) + "AABBCCDDEEFFGGHHIIGG";
            }
        }
        /// <summary>
        /// Builds CRLF-joined "Key:Value" lines with the call stack last. OperatingSystem,
        /// InternetExplorer, Resolution, DPI and ExceptionAddress are fixed literals, not measured
        /// values. Time and ReportId come from this method's own clock reading.
        /// </summary>
        public static string MakeBody(BugReportData data)
        {
            var MailVersion = "MailVersion:Ver4";
            var time = $"Time:{DateTime.Now}";
            var ReportId = "ReportId:" + CaculateMD5(data.ExceptionStackTrace + time);
            var UserID = "UserID:" + HappData.UserId;
            var ea_stacktrace = data.ExceptionStackTrace;
            if (!string.IsNullOrEmpty(data.ExceptionMsg))
            {
                ea_stacktrace = data.ExceptionMsg + data.ExceptionStackTrace;
            }

            // UI reports are marked by a literal prefix glued directly onto the message and stack
            // text.
            if (data.IsUIException) {
                ea_stacktrace = "PrivotecUIException"+ea_stacktrace;
            }
            var callstack = "callstack:" + ea_stacktrace;
            var ProductName = $"ProductName:privotec-client-future";
            var ProductVersion = "ProductVersion:" + HappData.HappVersion;
            var ProductBuild = "ProductBuild:" + HappData.HappVersion;
            var ExceptionCode = "ExceptionCode:" + data.ExceptionHResult;
            var ExceptionType = "ExceptionType:" + data.ExceptionType;
            var ExceptionAddress = "ExceptionAddress:" + "LR";
            var processName = data.ProcessName; ;
            // 工作集占用
            var memory = new PerformanceCounter("Process", "Working Set - Private", processName).RawValue / 1048576;
            var ProcessWorkingSet = $"ProcessWorkingSet:{memory} MB";
            var OperatingSystem = "OperatingSystem:Windows";
            var InternetExplorer = "InternetExplorer:IE11";
            var Resolution = "Resolution:1920*1080";
            var DPI = "DPI:96";
            var ComputerName = "ComputerName:" + Environment.MachineName;
            var body = String.Join("\r\n", MailVersion, ReportId, UserID, ProductName, ProductVersion, ProductBuild, time, ExceptionCode, ExceptionType, ExceptionAddress, ProcessWorkingSet, OperatingSystem, InternetExplorer, Resolution, DPI, ComputerName, callstack);
            return body;
        }
    }
}

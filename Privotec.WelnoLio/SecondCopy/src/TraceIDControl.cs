/*
 * Connects the app to the native ClientMonitor library for trace and error reporting. Init runs
 * once. It checks that the DLL exists, that the app version qualifies and that a user id is set,
 * then calls InitMonitor with a callback and SetParam with a JSON configuration. Records come from
 * AddErrorTraceAndLog, AddTraceIdOneParam or UPLOAD_DATA_ID messages relayed by NetMqCenter. Each
 * one is packed into a single GBK character buffer with a byte-length array per item and passed to
 * AddTraceLog. The native side calls back with strings to upload. These are posted over HTTP,
 * plain if a TraceID.txt file sits beside the app and gzip-compressed otherwise. Until
 * IsInitSuccess is true, no records are sent and callbacks return -1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using Privotec.MqApi;

namespace Privotec.WelnoLio
{
    public class TraceIDControl
    {
        public bool IsLoaded;

        private bool IsInitSuccess;

        /// <summary>
        /// The Cdecl signature must match what the native library expects for its upload callback.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int CallBackFunc(string UploadString);

        /// <summary>
        /// Keeping the delegate in a field stops the garbage collector from reclaiming it while
        /// native code still holds its function pointer.
        /// </summary>
        private CallBackFunc UploadCallBack;

        /// <summary>
        /// Static, so the out-of-memory code is traced at most once per process.
        /// </summary>
        private static bool _haveUploadOutMemory;

        [DllImport("ClientMonitor.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int InitMonitor(String AppName, String UserID, String FileVer, CallBackFunc pfunc);
        [DllImport("ClientMonitor.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetParam(String JsonString);
        [DllImport("ClientMonitor.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddTraceLog(String strServiceCode, String strModuleName, String strSubName, String strCode, int nMonitorClass, bool bOK, char[] ayOutput, int[] arrayStringLength, int arrayCount);
        [DllImport("ClientMonitor.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddTraceLogTest(String strModuleName, String strServiceCode, String strCode, int nMonitorClass, bool bOK, char[] ayOutput, int[] arrayStringLength, int arrayCount);
        [DllImport("ClientMonitor.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int UpLoadRigthNow();

        static TraceIDControl _instance;

        /// <summary>
        /// The first access creates the instance without taking a lock. The constructor also
        /// subscribes to NetMqCenter's receive event, so that access creates the NetMqCenter
        /// singleton too.
        /// </summary>
        public static TraceIDControl instance
        {
            get
            {
                if (_instance == null)
                {
                    if (_instance == null)
                    {
                        _instance = new TraceIDControl();
                    }

                }
                return _instance;
            }
        }

        /// <summary>
        /// Used for both the character buffer and the byte lengths, so the two stay consistent.
        /// </summary>
        private Encoding encoding = Encoding.GetEncoding("GBK");

        public TraceIDControl()
        {
            UploadCallBack = new CallBackFunc(CallBackUploadString);
            NetMqCenter.Instance.ReceiveNotifyEvent += Instance_ReplyEvent;
        }

        /// <summary>
        /// IsLoaded is set before IsOpen runs, so a failed open is not retried on a later call.
        /// </summary>
        public void Init()
        {
            if (!IsLoaded)
            {
                IsLoaded = true;
                IsOpen();
            }
        }

        /// <summary>
        /// Keyed on the full log text, type prefix included, so each distinct error is traced only
        /// once.
        /// </summary>
        private HashSet<string> _errors = new HashSet<string>();

        /// <summary>
        /// Runs on a thread-pool task started by NetMqCenter and handles only UPLOAD_DATA_ID
        /// messages.
        /// </summary>
        private void Instance_ReplyEvent(MsgData data)
        {
            if (data.MsgType == HelperMsgType.UPLOAD_DATA_ID)
            {
                TraceData traceData = JsonHelper.Instanse.DeserializeToStr<TraceData>(data.MsgBody);
                AddTraceID(traceData.ModuleName, traceData.ServiceCode, traceData.SubName, traceData.ErrorCode, traceData.StrArr);
            }
        }

        private void IsOpen()
        {
            if (!File.Exists(AppDomain.CurrentDomain.BaseDirectory + "ClientMonitor.dll"))
            {
                Logger.LogWhenInnerUser("!File.Exists   ClientMonitor.dll");
                return;
            }
            var versionSplit = HappData.HappVersion.Split('.');
            if (versionSplit.Length <= 3 || versionSplit[2].Length >= 3 || versionSplit[2] == "11")
            {
                IsInitSuccess = false;
                return;
            }
            Logger.LogInfo("StartMonitor");

            // Returns without setting IsInitSuccess, so it stays false and no records or uploads
            // go through.
            if (string.IsNullOrEmpty(HappData.UserId))
            {
                Logger.LogWhenInnerUser($"UserId为空，未进行StartMonitor");
                return;
            }

            this.StartMonitor();
            IsInitSuccess = true;
        }

        public void StartMonitor()
        {
            try
            {
                string JsonString = "{\"app_id\":\"your-monitor-app-id\",\"open\":1,\"threshold_value\":50,\"max_second\":60,\"min_second\":3,\"cache_value\":1000,\"traceid_64\":0,\"zip\":1,\"module\":{\"ErrorAll\":\"111\", \"SelfStockTable\":\"011\",\"SelfHeadCloud\":\"101\",\"OverTimePack\":\"011\"}}";
                // InitMonitor registers the callback before SetParam applies the configuration.
                // Failures such as a missing entry point are caught and logged.
                InitMonitor("your-monitor-app-id", HappData.UserId, HappData.HappVersion, UploadCallBack);
                SetParam(JsonString);
            }
            catch (Exception ex)
            {
                Logger.LogWhenInnerUser("StartMonitor Exception: " + ex.ToString());
            }
        }

        /// <summary>
        /// Every call writes a fatal log entry, but a trace record is added only the first time a
        /// given message text appears. Out-of-memory exceptions are logged but never traced or
        /// remembered.
        /// </summary>
        public void AddErrorTraceAndLog(Exception ex, string subname, string logMessege)
        {
            if (ex != null)
            {
                // The exception type becomes part of the text, so the same message from two
                // exception types counts as two distinct errors.
                logMessege = $"异常类型：{ex.GetType()}{Environment.NewLine}{logMessege}";
            }
            Logger.LogFatal(logMessege);
            if (!_errors.Contains(logMessege))
            {
                if (ex != null && ex is OutOfMemoryException)
                {
                    return;
                }
                else
                {
                    AddTraceIdOneParam(TraceModuleType.HelperError, subname, "");
                    _errors.Add(logMessege);
                }
            }
        }

        /// <summary>
        /// Sends a record with a fixed service code and an empty parameter list.
        /// </summary>
        public void AddTraceIdOneParam(string strModuleName, string subname, string errorCode)
        {
            List<string> list = new List<string>(); ;
            AddTraceID(strModuleName, "20000179", subname, errorCode, list);
        }

        /// <summary>
        /// Silently skipped until IsInitSuccess is true. Errors raised by the native call are
        /// logged, not rethrown.
        /// </summary>
        private void AddTraceID(string strModuleName, string strServiceCode, string subname, string errorCode, List<string> stringArray)
        {
            if (!IsInitSuccess)
            {
                return;
            }
            if (errorCode.Equals(TraceCodeType.OutMemory))
            {
                if (_haveUploadOutMemory)
                {
                    return;
                }
                else
                {
                    _haveUploadOutMemory = true;
                }
            }
            try
            {
                List<int> list_length = new List<int>();
                string str_total = "";
                foreach (string s in stringArray)
                {
                    AddParamToArray(s, ref str_total, ref list_length);
                }
                // A round trip through GBK replaces characters the encoding cannot hold, so the
                // characters match the byte lengths. For example, "ab" and "中" give lengths 2 and
                // 2 over the buffer "ab中".
                char[] ary = encoding.GetChars(encoding.GetBytes(str_total));
                // The count passed is the number of items, not the total length of the buffer.
                AddTraceLog(strServiceCode, strModuleName, subname, errorCode, 1, false, ary, list_length.ToArray(), list_length.Count);
            }
            catch (Exception ex)
            {
                Logger.LogWhenInnerUser("Exception: " + ex.ToString());
            }
        }

        /// <summary>
        /// Flattens one parameter and records its GBK byte length. "\n" is replaced first, so
        /// "a\r\nb" becomes "a\r b" and then "a  b" with two spaces. Backslashes are doubled, so
        /// "a\b" becomes "a\\b".
        /// </summary>
        private void AddParamToArray(string input, ref string str_total, ref List<int> list_length)
        {
            input = input.Replace("\n", " ");
            input = input.Replace("\r\n", " ");
            input = input.Replace("\r", " ");
            input = input.Replace(@"\", @"\\");
            str_total += input;
            int length = encoding.GetBytes(input).Count();
            list_length.Add(length);
        }

        /// <summary>
        /// Called by native code. It returns -1 when monitoring did not start. Otherwise it starts
        /// an async post without waiting for it and returns 0 at once, so the result does not
        /// reflect whether the upload succeeded.
        /// </summary>
        int CallBackUploadString(string UploadString)
        {
            if (!IsInitSuccess)
            {
                Logger.LogWhenInnerUser("IsInitSuccess == false  return -1");
                return -1;
            }

            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "TraceID.txt"))
            {
                PostData(UploadString);
                Logger.LogWhenInnerUser("PostData" + UploadString);
            }
            else
            {
                PostDataByGZip(UploadString);
                Logger.LogWhenInnerUser("PostDataByGZip" + UploadString);
            }

            return 0;
        }
        private string PostUrl = "http://apm.example/trace";
        /// <summary>
        /// async void, so errors are only logged; the response text is read but not used.
        /// </summary>
        private async void PostData(string UploadString)
        {
            try
            {
                HttpClient client = HttpClientManager.Instance.MakeClient(new Uri(PostUrl));
                ByteArrayContent content = new ByteArrayContent(Encoding.UTF8.GetBytes(UploadString));
                content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
                HttpResponseMessage httpResponseMessage = await client.PostAsync(PostUrl + "?appId=your-trace-app-id&isZip=0", content);
                string text = await httpResponseMessage.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                Logger.LogWhenInnerUser("PostData Exception: " + ex.ToString());
            }

        }

        /// <summary>
        /// Compresses the UTF-8 text into memory and posts it with a gzip content encoding and
        /// isZip=1.
        /// </summary>
        private async void PostDataByGZip(string UploadString)
        {
            try
            {
                HttpClient client = HttpClientManager.Instance.MakeClient(new Uri(PostUrl));

                byte[] buffer = Encoding.UTF8.GetBytes(UploadString);
                var ms = new MemoryStream();

                // leaveOpen keeps the memory stream usable after disposal, and disposing the gzip
                // stream writes its final block.
                using (var zipStream = new GZipStream(ms, CompressionMode.Compress, true))
                {
                    zipStream.Write(buffer, 0, buffer.Length);
                }

                // Rewinds the stream so StreamContent sends the compressed bytes from the start.
                ms.Position = 0;

                StreamContent inputContnet = new StreamContent(ms);
                inputContnet.Headers.ContentType = MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
                inputContnet.Headers.ContentEncoding.Add("gzip");

                HttpResponseMessage httpResponseMessage = await client.PostAsync(PostUrl + "?appId=your-trace-app-id&isZip=1", inputContnet);
                string text = await httpResponseMessage.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                Logger.LogWhenInnerUser("PostDataByGZip Exception: " + ex.ToString());
            }
        }

        /// <summary>
        /// Forwards directly to the native UpLoadRigthNow, without checking IsInitSuccess.
        /// </summary>
        public void UpLoadTraceRigthNow()
        {
            UpLoadRigthNow();
        }
    }
}

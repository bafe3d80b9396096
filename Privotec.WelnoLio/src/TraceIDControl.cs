/*
 * Feeds error traces to a native monitoring library through P/Invoke and uploads, over HTTP, the
 * data that the library hands back. Init checks for the library, the version and a user id before
 * starting the monitor; until that succeeds, IsInitSuccess stays false and both AddTraceID and the
 * upload callback do nothing. Traces come from AddErrorTraceAndLog, AddTraceIdOneParam, and
 * AddTraceID messages received through NetMqCenter's ReceiveNotifyEvent. Parameters are packed
 * into one GBK character buffer plus a list of per-parameter byte lengths.
 */
using Privotec.MqApi;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Privotec.WelnoLio
{
    public class TraceIDControl
    {
        public bool IsLoaded = false;
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int CallBackFunc(string UploadString);
        private bool IsInitSuccess = false;

        /// <summary>
        /// Held in a field so the delegate passed to InitMonitor stays reachable and is not
        /// collected while native code may still call it.
        /// </summary>
        CallBackFunc UploadCallBack;

        /// <summary>
        /// 是否已经上传过内存溢出的崩溃
        /// </summary>
        private static bool _haveUploadOutMemory;

        [DllImport("ClientMonitor.dll", EntryPoint = "InitMonitor", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int InitMonitor(string AppName, string UserID, string FileVer, CallBackFunc pfunc);

        [DllImport("ClientMonitor.dll", EntryPoint = "SetParam", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int SetParam(string JsonString);

        [DllImport("ClientMonitor.dll", EntryPoint = "AddTraceLog", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int AddTraceLog(string strServiceCode, string strModuleName, string strSubName, string strCode, int nMonitorClass, bool bOK, char[] ayOutput, int[] arrayStringLength, int arrayCount);

        [DllImport("ClientMonitor.dll", EntryPoint = "AddTraceLogTest", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int AddTraceLogTest(string strModuleName, string strServiceCode, string strCode, int nMonitorClass, bool bOK, char[] ayOutput, int[] arrayStringLength, int arrayCount);

        [DllImport("ClientMonitor.dll", EntryPoint = "UpLoadRigthNow", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int UpLoadRigthNow();

        private static TraceIDControl _instance;
        HashSet<string> _errors = new HashSet<string>();
        private Encoding encoding = Encoding.GetEncoding("GBK");
        private string PostUrl = "http://apm.tracing.example/trace";
        /// <summary>
        /// Created on first access; the constructor subscribes to NetMqCenter, whose error handling
        /// also reaches this property.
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
        public TraceIDControl()
        {
            UploadCallBack = new CallBackFunc(CallBackUploadString);
            NetMqCenter.Instance.ReceiveNotifyEvent += Instance_ReplyEvent;
        }
        /// <summary>
        /// Runs at most once per instance; if IsOpen returns early, a later call does not retry.
        /// </summary>
        public void Init()
        {
            if (IsLoaded)
                return;
            IsLoaded = true;
            IsOpen();
        }

        private void Instance_ReplyEvent(Privotec.MqApi.MsgData data)
        {
            if (data.MsgType == MqApi.HelperMsgType.AddTraceID)
            {
                // MsgBody holds a serialized TraceData whose fields are passed straight to
                // AddTraceID.
                TraceData dataModel = JsonHelper.DeserializeObjectByString<TraceData>(data.MsgBody);

                AddTraceID(dataModel.ModuleName, dataModel.ServiceCode, dataModel.SubName, dataModel.ErrorCode, dataModel.StrArr);
            }
        }

        private void IsOpen()
        {
            if (!File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"ClientMonitor.dll"))
            {
                Logger.LogWhenInnerUser("!File.Exists   ClientMonitor.dll");
                return;
            }

            string[] arrayVersion = HappData.HappVersion.Split('.');
            if (arrayVersion.Length <= 3 || arrayVersion[2].Length >= 3 || arrayVersion[2] == "11")
            {
                IsInitSuccess = false;
                return;
            }
            Logger.LogInfo("StartMonitor");
            // With no UserId the monitor is not started and IsInitSuccess stays false, and because
            // Init will not rerun, traces stay off.
            if (string.IsNullOrEmpty(HappData.UserId))
            {
                Logger.LogWhenInnerUser("UserId为空，未进行StartMonitor");
                return;
            }
            StartMonitor();
            IsInitSuccess = true;
        }

        public void StartMonitor()
        {
            try
            {
                // SetParam receives this settings JSON after InitMonitor registers the app, user,
                // version and callback; neither native return code is checked.
                String strParam = "{\"app_id\":\"YOUR_APP_ID\",\"open\":1,\"threshold_value\":50,\"max_second\":60,\"min_second\":3,\"cache_value\":1000,\"traceid_64\":0,\"zip\":1,\"module\":{\"ErrorAll\":\"111\", \"SelfStockTable\":\"011\",\"SelfHeadCloud\":\"101\",\"OverTimePack\":\"011\"}}";
                InitMonitor("YOUR_APP_ID", HappData.UserId, HappData.HappVersion, UploadCallBack);
                SetParam(strParam);
            }
            catch (Exception ex)
            {
                Logger.LogWhenInnerUser("StartMonitor Exception: " + ex.ToString());
            }
        }

        /// <summary>
        /// Every call logs, but a trace is sent only the first time a given final message text
        /// appears, and _errors keeps each such text for the life of the instance. An
        /// OutOfMemoryException is logged each time but is never traced or recorded.
        /// </summary>
        public void AddErrorTraceAndLog(Exception ex, string subname, string logMessege)
        {
            if (ex != null)
            {
                logMessege = string.Format("异常类型：{0}{1}{2}", ex.GetType(), Environment.NewLine, logMessege);
            }

            Logger.LogFatal(logMessege);
            if (!_errors.Contains(logMessege))
            {
                if (ex != null && ex is OutOfMemoryException)
                {
                    return;
                }
                AddTraceIdOneParam(TraceModuleType.HelperError, subname, "");
                _errors.Add(logMessege);
            }
        }

        public void AddTraceIdOneParam(string strModuleName, string subname, string errorCode)
        {
            List<string> stringArray = new List<string>();

            // Uses a fixed service code and an empty parameter list.
            AddTraceID(strModuleName, "20000179", subname, errorCode, stringArray);
        }

        private void AddTraceID(string strModuleName, string strServiceCode, string subname, string errorCode, List<string> stringArray)
        {
            if (!IsInitSuccess)
            {
                return;
            }

            // An OutMemory code is traced at most once per process, tracked by the static flag.
            if (errorCode.Equals(TraceCodeType.OutMemory))
            {
                if (_haveUploadOutMemory)
                {
                    return;
                }

                _haveUploadOutMemory = true;
            }

            try
            {
                List<int> strLengthList = new List<int>();
                string str_total = "";
                foreach (string str in stringArray)
                {
                    AddParamToArray(str, ref str_total, ref strLengthList);
                }

                // Round-tripping through GBK replaces characters it cannot represent using its
                // fallback, so the buffer matches the byte lengths computed per parameter.
                var param = encoding.GetChars(encoding.GetBytes(str_total));

                // For example, parameters "ab" and "中" give buffer "ab中" and lengths [2, 2],
                // because the Chinese character takes two GBK bytes; nMonitorClass 1 and bOK false
                // are fixed.
                AddTraceLog(strServiceCode, strModuleName, subname,errorCode, 1, false, param, strLengthList.ToArray(), strLengthList.Count);
            }
            catch (Exception ex)
            {
                Logger.LogWhenInnerUser("Exception: " + ex.ToString());
            }
        }

        /// <summary>
        /// tid日志参数转换
        /// </summary>
        /// <param name="input"></param>
        /// <param name="str_total"></param>
        /// <param name="list_length"></param>
        private void AddParamToArray(string input, ref string str_total, ref List<int> list_length)
        {
            // "\n" is replaced first, so a CRLF becomes "\r " and then two spaces: "a\r\nb" gives
            // "a  b". Backslashes are doubled afterwards, and the recorded length counts the
            // escaped text, so "C:\x" gives 5.
            input = input.Replace("\n", " ");
            input = input.Replace("\r\n", " ");
            input = input.Replace("\r", " ");
            input = input.Replace("\\", "\\\\");
            str_total = str_total + input;

            int length = encoding.GetBytes(input).Count();
            list_length.Add(length);
        }

        /// <summary>
        /// Called from native code. Returns -1 before initialization and 0 otherwise, and a
        /// TraceID.txt in the base directory selects the uncompressed post. Both posts are async
        /// void, so 0 returns before the upload finishes and upload errors are only logged.
        /// </summary>
        private int CallBackUploadString(string UploadString)
        {
            if (!IsInitSuccess)
            {
                Logger.LogWhenInnerUser("IsInitSuccess == false  return -1");
                return -1;
            }
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"TraceID.txt"))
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

        private async void PostData(string UploadString)
        {
            try
            {
                var myHttpClient = HttpClientManager.Instance.MakeClient(new Uri(PostUrl));

                System.Net.Http.ByteArrayContent requestContent = new System.Net.Http.ByteArrayContent(Encoding.UTF8.GetBytes(UploadString));
                requestContent.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
                var responseMessage = await myHttpClient.PostAsync(PostUrl + "?appId=YOUR_TRACE_APP_ID&isZip=0", requestContent);
                var responseBody = await responseMessage.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                Logger.LogWhenInnerUser("PostData Exception: " + ex.ToString());
            }
        }

        private async void PostDataByGZip(string UploadString)
        {
            try
            {
                var myHttpClient = HttpClientManager.Instance.MakeClient(new Uri(PostUrl));

                byte[] postData = Encoding.UTF8.GetBytes(UploadString);
                var memoryStream = new System.IO.MemoryStream();
                // With leaveOpen true, memoryStream stays usable after disposing GZipStream writes
                // the gzip trailer; resetting Position lets StreamContent read from the start.
                using (System.IO.Compression.GZipStream gZipStream = new System.IO.Compression.GZipStream(memoryStream, System.IO.Compression.CompressionMode.Compress, true))
                {
                    gZipStream.Write(postData, 0, postData.Length);
                }

                memoryStream.Position = 0;
                var streamToZip = new System.Net.Http.StreamContent(memoryStream);

                streamToZip.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
                // The Content-Encoding header and isZip=1 both mark the body as gzip, while
                // PostData sends isZip=0.
                streamToZip.Headers.ContentEncoding.Add("gzip");

                var responseMessage = await myHttpClient.PostAsync(PostUrl + "?appId=YOUR_TRACE_APP_ID&isZip=1", streamToZip);
                var responseBody = await responseMessage.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                Logger.LogWhenInnerUser("PostDataByGZip Exception: " + ex.ToString());
            }
        }

        /// <summary>
        /// Calls the native UpLoadRigthNow and ignores its return code.
        /// </summary>
        public void UpLoadTraceRigthNow()
        {
            UpLoadRigthNow();
        }
    }
}

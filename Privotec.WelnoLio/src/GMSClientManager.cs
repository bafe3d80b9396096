/*
 * Keeps one process-wide client for a native session SDK reached through GMSClientInterface. The
 * constructor loads server names and sites from a JSON config, writing a default file when it is
 * missing or incomplete. ConncetServicSession sets auth data and a per-user device ID, then
 * creates and connects a session. The session callback sends launch data, and its response
 * callback then sends device data; the requests are told apart by context values 100 and 101.
 * After the device data succeeds, a 10-second timer reconnects whenever the session status is not
 * 3. Pushes from the server are parsed and forwarded over NetMqCenter, with receipts sent back.
 */
using Privotec.MqApi;
using Privotec.WelnoLio.GMSClientSDK;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Timers;
using static Privotec.WelnoLio.GMSClientSDK.GMSClientInterface;

namespace Privotec.WelnoLio
{
    public class GMSClientManager
    {
        /// <summary>
        /// The timer handler is attached here, but the timer only starts after the device data push
        /// succeeds.
        /// </summary>
        private GMSClientManager()
        {
            LoadGMSConfig();
            _timer.Elapsed += _timer_Elapsed;
        }

        private static GMSClientManager _instance;
        private static object _lock = new object();
        /// <summary>
        /// Static, so every call acts on the session created most recently; each new session
        /// overwrites it.
        /// </summary>
        private static IntPtr _hSession;

        private static string _traceID = "hevofutures_drawline";
        /// <summary>
        /// Starts at 10 and rises on every AuthHead read, so the first trace ID ends in _11.
        /// </summary>
        private static int _tranceCount = 10;
        private IntPtr _pContent;
        //creat session
        public string UserID { get; set; }
        public string UserName { get; set; }
        public string Udid { get; set; }
        public AuthInfoModel AuthInfo { get; set; } = new AuthInfoModel();
        public ServerInfoModel ServerInfo { get; set; } = new ServerInfoModel();

        //launch
        public LaunchDataModel LaunchDatas { get; set; } = new LaunchDataModel();

        //device
        public DeviceUpdateDataModel DeviceDatas { get; set; } = new DeviceUpdateDataModel();

        private AuthHead _authHead = new AuthHead();
        /// <summary>
        /// Reading this property has a side effect: every read, serialization included, bumps the
        /// counter and rewrites TraceID on the one shared AuthHead object.
        /// </summary>
        public AuthHead AuthHead
        {
            get
            {
                _tranceCount++;
                _authHead.TraceID = $"{_traceID}_{_tranceCount}";
                return _authHead;
            }
        }

        /// <summary>
        /// Fires every 10000 ms, which is 10 seconds, once started.
        /// </summary>
        System.Timers.Timer _timer = new System.Timers.Timer(10000);

        /// <summary>
        /// The config lives in "workspace" beside the entry executable. InitServerConfig writes to
        /// this path and creates the folder when it is missing.
        /// </summary>
        private string _gmsConfigFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "workspace", "GMSConfig.json");

        /// <summary>
        /// Double-checked locking: the second null test inside the lock keeps two threads from both
        /// building an instance.
        /// </summary>
        public static GMSClientManager GetInstance()
        {
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new GMSClientManager();
                    }
                }
            }
            return _instance;
        }

        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            int sessionStatus = GetSessionState();
            if (sessionStatus != 3)
            {
                Logger.LogError($"GMS Connected failed, state={sessionStatus}, try reconnect...");
                // Reconnecting closes the old session first, unless its status is 4.
                ConncetServicSession();
            }
        }

        #region 加载GMSConfig配置文件

        private void LoadGMSConfig()
        {
            try
            {
                Logger.LogInfo("GMS Load GMSConfig Start!");
                if (File.Exists(_gmsConfigFilePath))
                {
                    string fileCon = File.ReadAllText(_gmsConfigFilePath);
                    if (!string.IsNullOrEmpty(fileCon))
                    {
                        Logger.LogInfo("GMS Config:" + fileCon);
                        GMSConfgModel gmsConfig = JsonHelper.DeserializeObjectByString<GMSConfgModel>(fileCon);
                        // Both lists must be present and non-empty; otherwise control falls
                        // through to InitServerConfig.
                        if (gmsConfig != null && gmsConfig.ServerNames != null && gmsConfig.ServerSites != null && gmsConfig.ServerNames.Count > 0 && gmsConfig.ServerSites.Count > 0)
                        {
                            foreach (var serverName in gmsConfig.ServerNames)
                            {
                                ServerInfo.ServerList.Add(new Server { Name = serverName });
                            }

                            foreach (var serverSite in gmsConfig.ServerSites)
                            {
                                ServerInfo.Sites.Add(new Site { Host = serverSite.IPAddress, Port = serverSite.Port });
                            }
                            Logger.LogInfo("GMS Config load Success!");
                            return;
                        }
                    }
                }
                InitServerConfig();
            }
            catch
            {
                // Any read or parse error also falls back to the default server and site.
                InitServerConfig();
            }
        }

        /// <summary>
        /// Adds one default server name and site to memory and writes the same values to the config
        /// file, overwriting it.
        /// </summary>
        private void InitServerConfig()
        {
            ServerInfo.ServerList.Add(new Server { Name = "drawline_client_sync" });
            ServerInfo.Sites.Add(new Site { Host = "gms-push.example", Port = 9000 });
            var configJson = JsonHelper.SerializeObjectByModel(new GMSConfgModel
            {
                ServerNames = new List<string>() { "drawline_client_sync" },
                ServerSites = new List<IPConfig>() { new IPConfig() { IPAddress = "gms-push.example", Port = 9000 } }
            });
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(_gmsConfigFilePath));
            File.WriteAllText(_gmsConfigFilePath, configJson);
        }
        #endregion

        //创建session的回调
        private void SessionEvent(IntPtr hSession, int sessinEvent, int error, string msg)
        {
            // Only a zero error sends the launch data; failed session events are ignored.
            if (error == 0)
            {
                Logger.LogInfo("GMS ClientSDK Create Session Success!");
                string pushJson = JsonHelper.SerializeObjectByModel(LaunchDatas);
                string authHeadJson = JsonHelper.SerializeObjectByModel(AuthHead);

                // The pointer is never dereferenced. It only tags the request so that
                // OnResponseEventHandler can recognize the launch response as value 100.
                _pContent = new IntPtr(100);
                GMSClientInterface.PushRequestAsync(_hSession, _pContent, OnResponseEventHandler, 1000, authHeadJson, pushJson);
            }
        }

        //接收到push的回调
        private void ServerPush(IntPtr hSession, IntPtr headerIntPtr, uint headerLength, IntPtr bodyIntPtr, uint bodyLength)
        {
            try
            {
                // Copies the native header and body buffers into .NET strings before parsing.
                string header = GetUTF8String(headerIntPtr, headerLength);
                string body = GetUTF8String(bodyIntPtr, bodyLength);

                Logger.LogInfo("push header：" + header);
                Logger.LogInfo("push body：" + body);

                var jsonObject = JObject.Parse(body);
                // A missing id, endtime, priority, push_type, log_type, app_id or key field
                // throws, and the push ends in the catch below.
                string id = jsonObject["id"].ToString();
                int endTime = (int)jsonObject["endtime"];
                int priority = (int)jsonObject["priority"];
                int pushType = (int)jsonObject["push_type"];
                int logType = (int)jsonObject["log_type"];
                string appID = jsonObject["app_id"].ToString();
                string key = jsonObject["key"].ToString();
                Dictionary<string, string> dicClientUploadCustomize = new Dictionary<string, string>();
                if (jsonObject["client_upload_customize"] != null)
                {
                    dicClientUploadCustomize = JsonHelper.DeserializeObjectByString<Dictionary<string, string>>(jsonObject["client_upload_customize"].ToString());
                }
                // Push type 2 needs app_id "43" and key "drawline_client_sync" and is forwarded as
                // a drawline sync message. Type 1 needs app_id "43" with any non-empty key and is
                // forwarded as an account update.
                if (pushType == 2)
                {
                    if (!string.IsNullOrEmpty(appID) && !string.IsNullOrEmpty(key) && appID == "43" && key == "drawline_client_sync")
                    {
                        string object_dataString = jsonObject["data"].ToString();

                        if (!string.IsNullOrEmpty(object_dataString))
                        {
                            NetMqCenter.Instance.SendMessage(new MsgData(HelperMsgType.HelperMsgDrawlineSync, object_dataString));
                        }
                        // A receipt is sent only when log_type is positive, always with receipt
                        // type 4, log type "PR" and push type 1.
                        if (logType > 0)
                        {
                            SendMsgReplay(appID, key, 4, "PR", 1, dicClientUploadCustomize, id);//PR为推送回执 AR为定制化回执 RA为应用回执.
                        }
                    }
                }
                else if (pushType == 1)
                {
                    if (!string.IsNullOrEmpty(appID) && !string.IsNullOrEmpty(key) && appID == "43")
                    {
                        string object_dataString = jsonObject["data"].ToString();

                        if (!string.IsNullOrEmpty(object_dataString))
                        {
                            NetMqCenter.Instance.SendMessage(new MsgData(HelperMsgType.HelperMsgNotiAccountUpdate, object_dataString));
                        }
                        if (logType > 0)
                        {
                            SendMsgReplay(appID, key, 4, "PR", 1, dicClientUploadCustomize, id);//PR为推送回执 AR为定制化回执 RA为应用回执.
                        }
                    }
                }
                else
                {
                    Logger.LogError($"no this data type push_type = {pushType}");
                }
            }
            catch (Exception e)
            {
                Logger.LogError("Push Exception：" + e.Message);
            }
        }

        //发送消息的回复
        private void SendMsgReplay(string appID, string key, int receiptType, string logType, int pushType, Dictionary<string, string> dicClientUploadCustomize, string id)
        {
            Logger.LogWhenInnerUser("GMS ClientSDK Send Message Replay!");

            // FirstOrDefault returns null when LaunchDatas has no entry, and reading .Object then
            // throws, so at least one launch entry must exist.
            MsgReplayModel msgReplayModel = new MsgReplayModel
            {
                UserID = UserID,
                DeviceID = AuthInfo.ClienInfo.UdID,
                AppID = appID,
                AppType = LaunchDatas.LaunchDatas.FirstOrDefault().Object.AppType
            };

            ReceiptModel receiptModel = new ReceiptModel();
            receiptModel.ID = id;
            receiptModel.Key = key;

            // Time is sent as milliseconds since the Unix epoch in UTC.
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            receiptModel.Time = Convert.ToInt64(ts.TotalMilliseconds);

            receiptModel.ReceiptType = receiptType;
            receiptModel.LogType = logType;
            receiptModel.PushType = pushType;

            receiptModel.ClientUploadCustomize = dicClientUploadCustomize;

            msgReplayModel.ReceiptList.Add(receiptModel);

            string authHeadJson = JsonHelper.SerializeObjectByModel(AuthHead);
            string msgreplayJson = JsonHelper.SerializeObjectByModel(msgReplayModel);
            Logger.LogWhenInnerUser(msgreplayJson);
            // Tag 200 matches no branch in OnResponseEventHandler, so the receipt's response is
            // not acted on.
            IntPtr pContent = new IntPtr(200);
            GMSClientInterface.PushRequestAsync(_hSession, pContent, OnResponseEventHandler, 1001, authHeadJson, msgreplayJson);
        }

        //发送数据包异步回包通知
        private void OnResponseEventHandler(IntPtr pContent, int result, string header, uint headLength, string body, uint bodyLength)
        {
            // A non-zero result stops the chain. After a failed launch push, device data is not
            // sent and the timer is not restarted.
            if (result == 0)
            {
                if (pContent == new IntPtr(100))
                {
                    Logger.LogInfo("GMS ClientSDK Push Online Success!");
                    string authHeadJson = JsonHelper.SerializeObjectByModel(AuthHead);
                    string deviceJson = JsonHelper.SerializeObjectByModel(DeviceDatas);
                    // Chains the device data request with tag 101 after the launch data succeeds.
                    pContent = new IntPtr(101);
                    GMSClientInterface.PushRequestAsync(_hSession, pContent, OnResponseEventHandler, 1000, authHeadJson, deviceJson);
                }
                else if (pContent == new IntPtr(101))
                {
                    Logger.LogInfo("GMS ClientSDK Push Device Success!");
                    // Stop followed by Start restarts the full 10-second interval.
                    _timer.Stop();
                    _timer.Start();
                }
            }
        }

        private string GetUTF8String(IntPtr intPtr, uint length)
        {
            // A length of 0 gives an empty string.
            byte[] intBuffer = new byte[length];

            Marshal.Copy(intPtr, intBuffer, 0, (int)length);

            return Encoding.UTF8.GetString(intBuffer);
        }

        /// <summary>
        /// SessionSDK初始化,建议服务启动的时候调用一次
        /// </summary>
        public void StartGMSClient()
        {
            // Logger.LogInfo is passed as the SDK's logging callback, so SDK messages go to the
            // info log.
            if (GMSClientInterface.SDKInit(GMSEngineVersion.GMSOptVersion, Logger.LogInfo, LogType.GMS_LOG_LEVEL_DEBUG))
            {
                Logger.LogInfo("GMS ClientSDK Init Success!");
            }
            else
            {
                Logger.LogInfo("GMS ClientSDK Init Failed!");
            }
        }

        /// <summary>
        /// 创建新服务连接
        /// </summary>
        public void ConncetServicSession()
        {
            // Any session whose status is not 4 is destroyed before a new one is created.
            if (GetSessionState() != 4)
            {
                CloseSessionConnect();
            }

            // A fresh GUID is the default device ID, kept when no user is set or no stored ID can
            // be used.
            var udidStr = Guid.NewGuid().ToString();

            if (!string.IsNullOrEmpty(UserID))
            {
                var appDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                var usersDir = Path.GetFullPath(Path.Combine(appDir, "users"));
                // The file path comes from UserName, while the guard above tests UserID.
                // GetFullPath resolves any ".." parts so that the StartsWith test can refuse paths
                // outside the users folder.
                var udidPath = Path.GetFullPath(Path.Combine(appDir, "users\\" + UserName + "\\Udid.txt"));
                if (udidPath.StartsWith(usersDir + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                {
                    if (File.Exists(udidPath))
                    {
                        var tmpUdid = File.ReadAllText(udidPath);
                        if (!string.IsNullOrEmpty(tmpUdid))
                        {
                            udidStr = tmpUdid;
                        }
                        else
                        {
                            // WriteAllText does not create users\<name>, so that folder must
                            // already exist for the ID to be stored.
                            File.WriteAllText(udidPath, udidStr);
                        }
                    }
                    else
                    {
                        File.WriteAllText(udidPath, udidStr);
                    }
                }
                else
                {
                    Logger.LogError($"GMS Udid path out of users folder, UserName = {UserName}");
                }
            }

            AuthInfo.ClienInfo.UdID = udidStr;

            Logger.LogInfo($"GMS UdID = {AuthInfo.ClienInfo.UdID}");

            // The auth info must be set before the session is created, because the session uses it
            // to connect.
            GMSClientInterface.SetAuthInfo(AuthInfo);

            // SessionEvent and ServerPush are passed as callbacks; SessionEvent starts the launch
            // and device push chain once the session is created.
            _hSession = GMSClientInterface.CreatServerSession(ServerInfo, SessionEvent, ServerPush, out int pError);
            if (pError != 0)
            {
                Logger.LogError($"GMS Create Session Failed, pError = {pError}");
                return;
            }

            // Reading AuthHead here bumps the trace counter.
            GMSClientInterface.ConnectSession(_hSession, AuthHead);
        }

        /// <summary>
        /// 获取当前会话状态
        /// </summary>
        /// <returns></returns>
        public int GetSessionState()
        {
            // Queries whatever handle _hSession currently holds, which may be an older session
            // after a failed create.
            return GMSClientInterface.GetSessionStatus(_hSession);
        }

        /// <summary>
        /// 销毁一个会话
        /// </summary>
        public void CloseSessionConnect()
        {
            GMSClientInterface.DestructionSession(_hSession);
        }

        /// <summary>
        /// Stops only the reconnect timer; the session itself stays open until CloseSessionConnect.
        /// </summary>
        public void StopTimer()
        {
            _timer.Stop();
        }
    }
}

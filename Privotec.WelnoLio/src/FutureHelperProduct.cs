/*
 * Watches a separately running process found by HappData.HappProcessId and reports on it. The
 * constructor records the start time, opens the NetMq server, subscribes to its messages and then
 * starts two timers. A two-minute timer samples that process's CPU and private memory and checks
 * free disk space on every fifth tick. A one-second timer waits for the process to exit; on exit
 * the code stops the GMS client, reports matching Application event-log entries and, four hours
 * later, kills the current process. Incoming messages fill shared HappData and GMSClientManager
 * state and drive the TCP session.
 */
using Privotec;
using Privotec.MqApi;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;

namespace Privotec.WelnoLio
{
    /// <summary>
    /// 控制进程逻辑
    /// </summary>
    public class FutureHelperProduct
    {
        /// <summary>
        /// Created lazily on the first sample that finds the watched process's counter instance,
        /// and reused after that.
        /// </summary>
        PerformanceCounter _cpuCounter;
        PerformanceCounter _memCounter;
        System.Timers.Timer cpuTimer = new System.Timers.Timer();
        System.DateTime _lastCpuUploadTime = System.DateTime.Now;
        /// <summary>
        /// Keeps the memory trace to one report for the life of this object.
        /// </summary>
        bool _isUploadMemory = false;
        List<double> _cpuValueList = new List<double>();
        /// <summary>
        /// Counts CPU ticks from 1 to 5. The drive check runs when it reaches 5, which is every
        /// fifth two-minute tick, or every ten minutes.
        /// </summary>
        int checkDriveIndex = 1;
        /// <summary>
        /// Each low-space tip is sent at most once per drive role.
        /// </summary>
        bool isTempTip = false;
        bool isExeTip = false;

        System.Diagnostics.Process happ = null;
        int unresponsTime = 0;
        /// <summary>
        /// StartTime is set first because GetSystemLog ignores event-log entries written before it.
        /// </summary>
        public FutureHelperProduct()
        {
            HappData.StartTime = System.DateTime.Now;
            NetMqCenter.Instance.InitServer(HappData.HappRecievePort, HappData.HappSendPort);
            NetMqCenter.Instance.ReceiveNotifyEvent += Instance_ReceiveNotifyEvent;
            CollectSystemInfo();
            CheckHappProcess();
        }

        System.Timers.Timer happTimer = new System.Timers.Timer();

        //启动系统信息采集
        private void CollectSystemInfo()
        {
            // Sets 120000 ms, which is two minutes between samples.
            cpuTimer.Interval = 2 * 60 * 1000;
            cpuTimer.Elapsed += HandleCpuTimer;

            _lastCpuUploadTime = System.DateTime.Now;
            cpuTimer.Start();
        }

        private void HandleCpuTimer(object sender, ElapsedEventArgs e)
        {
            // Once the watched process is marked as stopped, the sampling timer disposes itself on
            // its next tick.
            if (!HappData.IsHappRun)
            {
                cpuTimer.Close();
                cpuTimer.Dispose();
                return;
            }

            CheckCpuAndMemory();

            if (checkDriveIndex == 5)
            {
                CheckDriveSpace();
                checkDriveIndex = 0;
            }
            ++checkDriveIndex;
        }

        private void CheckCpuAndMemory()
        {
            // Process counter instances are keyed by name, with suffixes such as #1 when several
            // processes share a name. So each instance whose name contains "happ" is matched by
            // its ID Process value, and the last match wins.
            if (_cpuCounter == null)
            {
                var id = HappData.HappProcessId;
                var garvitiaInstanceName = "";
                PerformanceCounterCategory cat = new PerformanceCounterCategory("Process");
                string[] instanceNames = cat.GetInstanceNames();
                foreach (string name in instanceNames)
                {
                    if (name != null && name.Contains("happ"))
                    {
                        using (PerformanceCounter cnt = new PerformanceCounter("Process", "ID Process", name, true))
                        {
                            int val = (int)cnt.RawValue;
                            if (val == id)
                            {
                                garvitiaInstanceName = name;
                            }
                        }

                    }
                }

                if (string.IsNullOrEmpty(garvitiaInstanceName))
                {
                    // With no match the counters stay null, and the search repeats on the next
                    // tick.
                    return;
                }
                _cpuCounter = new PerformanceCounter("Process", "% Processor Time", garvitiaInstanceName);
                _memCounter = new PerformanceCounter("Process", "Working Set - Private", garvitiaInstanceName);
            }

            // % Processor Time is summed across cores, so dividing by the core count scales it to
            // 0–100; for example, 150 on 4 cores gives 37.5. The first NextValue after the counter
            // is created returns 0.
            double happ_cpu = System.Math.Round(_cpuCounter.NextValue() / System.Environment.ProcessorCount, 2);
            // Converts bytes to megabytes, rounded to two places.
            double happ_memory = System.Math.Round(_memCounter.NextValue() / 1024f / 1024f, 2);

            _cpuValueList.Add(happ_cpu);

            // The threshold is 400 MB plus 200 MB for each quote window past the first; with
            // QuoteWindowCount 3 it is 800 MB.
            if ((happ_memory >= 400 + (HappData.QuoteWindowCount - 1) * 200) && !_isUploadMemory)
            {
                _isUploadMemory = true;
                TraceIDControl.instance.AddTraceIdOneParam(TraceModuleType.MemoryException, $"memory>400+200*{HappData.QuoteWindowCount - 1}", TraceCodeType.Defualt);
            }

            var nowTime = System.DateTime.Now;
            System.TimeSpan timeSpan = nowTime.Subtract(_lastCpuUploadTime);

            //每20分钟上传一次CPU数据
            if (timeSpan.TotalSeconds > 1200)
            {
                if (_cpuValueList.Count == 0)
                {
                    // With no samples the timestamp is not reset, so the check repeats on the next
                    // tick.
                    return;
                }

                double sum = 0;
                foreach (var cpuValue in _cpuValueList)
                {
                    sum += cpuValue;
                }

                if (sum / _cpuValueList.Count > 50)
                {
                    TraceIDControl.instance.AddTraceIdOneParam(TraceModuleType.CPUException, "cpu>50", TraceCodeType.Defualt);
                }
                // Clearing the samples and moving the timestamp starts a new 20-minute window.
                _cpuValueList.Clear();
                _lastCpuUploadTime = nowTime;
            }
        }

        private void CheckDriveSpace()
        {
            // Takes the drive root from the path's first character, for example C:\, so both paths
            // must start with a drive letter.
            var tempPath = System.IO.Path.GetTempPath().Substring(0, 1) + ":\\";
            var exePath = System.AppDomain.CurrentDomain.BaseDirectory.Substring(0, 1) + ":\\";
            bool tempIsExe = tempPath == exePath;

            // Skips the drive scan once every tip that can still apply has been sent; a shared
            // drive needs only the temp tip.
            if (isTempTip && (isExeTip || tempIsExe))
            {
                return;
            }

            // A drive that is never found leaves its free space at 0, which falls under the 100 MB
            // limit and sends a tip.
            long tempFreeSpace = 0;
            long exeFreeSpace = 0;
            DriveInfo[] allDrives = System.IO.DriveInfo.GetDrives();
            foreach (var d in allDrives)
            {
                if (d.Name == tempPath)
                {
                    // Integer division turns bytes into whole megabytes.
                    tempFreeSpace = d.TotalFreeSpace / (1024 * 1024);
                }
                else if (d.Name == exePath)
                {
                    exeFreeSpace = d.TotalFreeSpace / (1024 * 1024);
                }
            }

            if (tempFreeSpace <= 100 && !isTempTip)
            {
                isTempTip = true;
                NetMqCenter.Instance.SendMessage(new MsgData(HelperMsgType.HelperMsgSpaceTip, tempPath.Substring(0, 1) + "盘空间不足100M，过低可能会影响期货通使用！"));
            }

            // When temp and exe share a drive, only the temp tip is sent.
            if (!tempIsExe && exeFreeSpace <= 100 && !isExeTip)
            {
                isExeTip = true;
                NetMqCenter.Instance.SendMessage(new MsgData(HelperMsgType.HelperMsgSpaceTip, exePath.Substring(0, 1) + "盘空间不足100M，过低可能会影响期货通使用！"));
            }
        }

        private void CheckHappProcess()
        {
            // GetProcessById throws when no process has that ID, and the exception leaves the
            // constructor.
            happ = Process.GetProcessById(HappData.HappProcessId);
            // The name check makes sure the ID still belongs to the watched program before the
            // one-second exit poll starts.
            if (happ != null && happ.ProcessName == "happ")
            {
                happTimer.Interval = 1000;
                happTimer.Elapsed += HappTimer_Elapsed;
                happTimer.Start();
            }

        }

        private void HappTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (happ.HasExited)
            {
                // Detaching this handler makes the exit path run only once. The same timer is then
                // reused for a four-hour wait that ends in HappTimer_KillProcess.
                happTimer.Elapsed -= HappTimer_Elapsed;
                happTimer.Stop();
                Logger.LogInfo("期货通退出");
                // Clearing IsHappRun makes the CPU timer dispose itself on its next tick.
                HappData.IsHappRun = false;

                GMSClientManager.GetInstance().StopTimer();
                GMSClientManager.GetInstance().CloseSessionConnect();

                GetSystemLog();

                happTimer.Interval = 4 * 60 * 60 * 1000.0;
                happTimer.Elapsed += HappTimer_KillProcess;
                happTimer.Start();
            }
        }

        public void GetSystemLog()
        {
            Thread.Sleep(1000);
            try
            {
                EventLog eventLog = new EventLog
                {
                    Log = "Application"
                };
                EventLogEntryCollection EventLogEntryCollection = eventLog.Entries;
                int resultCount = 0;
                string errString = string.Empty;

                // Walks entries from newest to oldest. It stops after two matches, at an entry
                // older than StartTime, or at one not written today.
                for (int i = EventLogEntryCollection.Count - 1; i >= 0 && resultCount < 2; --i)
                {
                    EventLogEntry Event = EventLogEntryCollection[i];


                    if (Event.TimeWritten < HappData.StartTime)
                    {
                        break;
                    }

                    if (Event.TimeWritten.Date != DateTime.Today)
                    {
                        break;
                    }

                    if (Event.Message.Contains("happ.exe"))
                    {
                        // Each match restarts errString, so when two entries match, only the older
                        // one is reported.
                        errString = "系统日志:";
                        errString += $"\r\nUserId：{HappData.UserId}";
                        errString += $"\r\nUserName：{HappData.UserName}";
                        errString += "\r\n用户：" + Event.UserName;
                        errString += "\r\n计算机：" + Event.MachineName;
                        errString += "\r\n类型：" + Event.EntryType.ToString();
                        errString += "\r\n日期：" + Event.TimeGenerated.ToLongDateString();
                        errString += "\r\n时间：" + Event.TimeGenerated.ToLongTimeString();
                        errString += "\r\n来源：" + Event.Source;
                        errString += "\r\nMessage：" + Event.Message;
                        errString += "\r\n\r\n\r\n";
                        ++resultCount;
                    }

                }
                // Text containing any of three fixed phrases is dropped without being reported.
                if (errString.Contains("故障存储段") || errString.Contains("错误存储段") || errString.Contains("无法重新启动应用程序"))
                {
                    return;
                }

                if (!string.IsNullOrEmpty(errString))
                {
                    TraceIDControl.instance.AddTraceIdOneParam(Privotec.MqApi.TraceModuleType.BreakDown, errString, Privotec.MqApi.TraceCodeType.Defualt);
                    // Uploads the queued trace at once instead of waiting for the normal upload.
                    TraceIDControl.instance.UpLoadTraceRigthNow();
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading the log is only logged, so the exit handling goes on.
                Logger.LogFatal("GetSystemLog failed : " + ex.ToString());
            }
        }

        private void UploadUnresponse()
        {
            // A value of zero or less means there is nothing to report.
            if (unresponsTime <= 0)
            {
                return;
            }

            Logger.LogInfo($"上传未响应数据,未响应时间{unresponsTime}");

            string importance = string.Empty;
            // Buckets the seconds: 1 gives "<=1s", 2–3 gives ">1s", 4–10 gives ">3s" and above 10
            // gives ">10s". The >10 test must come before >3, or large values land in the wrong
            // bucket; for example, 5 gives ">3s".
            if (unresponsTime <= 1)
            {
                importance = "<=1s";
            }
            else if (unresponsTime > 10)
            {
                importance = ">10s";
            }
            else if (unresponsTime > 3)
            {
                importance = ">3s";
            }
            else if (unresponsTime > 1)
            {
                importance = ">1s";
            }

            TraceIDControl.instance.AddTraceIdOneParam(TraceModuleType.UnresponseProcess, importance, "");
            unresponsTime = 0;
        }

        private void HappTimer_KillProcess(object sender, ElapsedEventArgs e)
        {
            happTimer.Stop();
            // Kill ends this process at once, with no further cleanup code run.
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Routes each incoming message by its type. No exception is caught here, so a malformed
        /// body throws out of the handler.
        /// </summary>
        private void Instance_ReceiveNotifyEvent(MsgData data)
        {
            if (data.MsgType == HelperMsgType.HelperMsgUserInfo)
            {
                // The body is expected as "id,name"; a body without a comma throws on
                // infoString[1].
                var infoString = data.MsgBody.Split(',');
                HappData.UserId = infoString[0];
                HappData.UserName = infoString[1];
                GMSClientManager.GetInstance().UserID = infoString[0];
                GMSClientManager.GetInstance().UserName = infoString[1];
                // Clearing IsLoaded before Init makes tracing load again for the new user.
                TraceIDControl.instance.IsLoaded = false;
                TraceIDControl.instance.Init();
            }
            else if (data.MsgType == HelperMsgType.HelperMsgInnerUser)
            {
                // Convert.ToBoolean accepts only "True" or "False" in any letter case; other text
                // throws.
                HappData.IsInnerUser = Convert.ToBoolean(data.MsgBody);
            }
            else if (data.MsgType == HelperMsgType.HelperMsgUserTocken)
            {
                HappData.UserTocken = data.MsgBody;
            }
            else if (data.MsgType == HelperMsgType.HelperMsgBugReport)
            {
                HealthReport.SendReport(
                    JsonHelper.DeserializeObjectByString<Privotec.MqApi.BugReportData>(data.MsgBody));
            }
            else if (data.MsgType == HelperMsgType.HelperMsgDrawlineCount)
            {
                // This count feeds the memory threshold in CheckCpuAndMemory.
                HappData.QuoteWindowCount = Convert.ToInt32(data.MsgBody);
            }
            else if (data.MsgType == HelperMsgType.HelperMsgUpdateTcpServers)
            {
                MessageServers tcpServers = JsonHelper.DeserializeObjectByString<MessageServers>(data.MsgBody);
                // The server list is replaced before the connection starts.
                PrivotecTcpSession.Current.InitServers(tcpServers.servers);
                PrivotecTcpSession.Current.StartConnect();
            }
            else if (data.MsgType == HelperMsgType.HelperMsgSwitchServer)
            {
                ServerInfo serverInfo = JsonHelper.DeserializeObjectByString<ServerInfo>(data.MsgBody);
                PrivotecTcpSession.Current.SwitchServer(serverInfo);
            }
            else if (data.MsgType == HelperMsgType.HelperMsgDrawlineCheckOnline)
            {
                PrivotecTcpSession.Current.SendCheckReply(data.MsgBody);
            }
            else if (data.MsgType == HelperMsgType.HelperMsgAuthInfo)
            {
                // The body is "passport~signature". Anything that does not split into exactly two
                // parts is ignored, and no connection is made.
                var authInfo = data.MsgBody.Split('~');
                if (authInfo.Length == 2)
                {
                    GMSClientManager.GetInstance().AuthInfo.LoginInfo.Passport = authInfo[0];
                    GMSClientManager.GetInstance().AuthInfo.LoginInfo.Signature = authInfo[1];

                    // The passport is a "|"-separated list of key=value pairs. Only imei, ver and
                    // M_qs are read, and pairs without exactly one "=" are skipped.
                    var authInfos = authInfo[0].Split('|');
                    foreach (var item in authInfos)
                    {
                        var keyValue = item.Split('=');
                        if (keyValue.Length == 2)
                        {
                            if (keyValue[0] == "imei")
                            {
                                GMSClientManager.GetInstance().AuthInfo.DeviceInfo.Imei = keyValue[1];
                            }
                            else if (keyValue[0] == "ver")
                            {
                                GMSClientManager.GetInstance().AuthInfo.ClienInfo.ClientVersion = keyValue[1];
                                GMSClientSDK.DeviceUpdateData deviceData = new GMSClientSDK.DeviceUpdateData();
                                deviceData.Object.Version = keyValue[1];
                                // A ver value replaces the device update list with a single entry
                                // holding that version.
                                GMSClientManager.GetInstance().DeviceDatas.Datas.Clear();
                                GMSClientManager.GetInstance().DeviceDatas.Datas.Add(deviceData);
                            }
                            else if (keyValue[0] == "M_qs")
                            {
                                GMSClientManager.GetInstance().AuthInfo.ClienInfo.SourceID = keyValue[1];
                            }
                        }
                    }

                    // Connects only after the auth and device fields above are set, because
                    // ConncetServicSession sends AuthInfo.
                    GMSClientManager.GetInstance().ConncetServicSession();
                }
            }
            else if (data.MsgType == HelperMsgType.HelperMsgKillPrivotecContinue)
            {
                // Ends the process with exit code 0.
                Environment.Exit(0);
            }
        }
    }
}

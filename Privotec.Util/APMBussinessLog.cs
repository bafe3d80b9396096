namespace Privotec.Util
{
    /// <summary>
    /// APM 业务日志: business events recorded in the APM log file.
    /// </summary>
    public static class APMBussinessLog
    {
        /// <summary>
        /// 自选股 records.
        /// </summary>
        public static void CollectFuturesSelfCodeLog(string content)
        {
            Logs.LogManager.GetLogger("APM").Warning("FuturesSelfCode {Content}", content);
        }

        /// <summary>
        /// 板块请求失败: a block request that timed out or came back empty.
        /// </summary>
        public static void BlockFaild(string business, string traceCode, string method, object block, string serverIp)
        {
            Logs.LogManager.GetLogger("APM").Warning("{Business} {TraceCode} {Method} {Block} {ServerIp}", business, traceCode, method, block?.ToString(), serverIp);
        }

        /// <summary>
        /// 系统信息, once after login.
        /// </summary>
        public static void CollectSystemInfo(string winVersion, int softStatus, string systemName, string cpuName, object phyMemory, object resolution, string dotnetVersion, string qsid)
        {
            Logs.LogManager.GetLogger("APM").Information("SystemInfo {WinVersion} {SoftStatus} {SystemName} {CpuName} {PhyMemory} {Resolution} {DotnetVersion} {Qsid}",
                winVersion, softStatus, systemName, cpuName, phyMemory, resolution, dotnetVersion, qsid);
        }
    }
}

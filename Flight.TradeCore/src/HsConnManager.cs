/*
 * Builds and opens T2 SDK connections. LoadT2Config finds and loads t2sdk.ini, then overrides the
 * server list, the license file path and optional safe-mode settings with the caller's values.
 * CreateConn turns that configuration into a connection, attaches the callback and connects,
 * returning null after logging on any failure. Also declares two native entry points in
 * HsFutuSystemInfo.dll and the HS-prefixed log helpers.
 */
namespace Flight.TradeCore
{
    using hundsun.t2sdk;
    using Privotec.Util;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;

    public static class HsConnManager
    {
        /// <summary>
        /// CharSet.Ansi marshals strings as ANSI. The StringBuilder arguments are output buffers,
        /// so callers must size their capacity beforehand. The lengths are passed by ref so the
        /// native side can read and write them.
        /// </summary>
        [DllImport("HsFutuSystemInfo.dll", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Ansi)]
        public static extern int hundsun_encrypt(string txt, int txtLength, StringBuilder outTxt, ref int outTxtLength, StringBuilder authCode);
        [DllImport("HsFutuSystemInfo.dll", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Ansi)]
        public static extern int hundsun_getsysteminfo(StringBuilder pszSysInfo, ref int iSysInfoLen, StringBuilder pszSysInfoIntegrity, ref int iSysInfoIntegrityLen);
        /// <summary>
        /// Recomputed on each access as the directory of the executing assembly, which can differ
        /// from the working directory that relative paths use.
        /// </summary>
        public static string CfgPath =>
            Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        /// <summary>
        /// The working directory is searched for t2sdk.ini before CfgPath. A missing file, a
        /// non-zero Load result or a missing license file each logs and returns null, so callers
        /// must check for null.
        /// </summary>
        private static CT2Configinterface LoadT2Config(string licenseFile, string brokerAddr, string safeMode, string commuPwd)
        {
            CT2Configinterface configinterface = new CT2Configinterface();
            string path = "t2sdk.ini";
            if (!File.Exists("t2sdk.ini"))
            {
                path = Path.Combine(CfgPath, "t2sdk.ini");
                if (!File.Exists(path))
                {
                    LogError(CfgPath + "设置连接配置信息时发生错误，未找到配置文件");
                    return null;
                }
            }
            int num = configinterface.Load(path);
            if (0 != num)
            {
                LogError("设置连接配置信息时发生错误，errorcode:" + num.ToString() + ",errorinfo:加载配置文件时发生错误");
                return null;
            }
            configinterface.SetString("t2sdk", "servers", brokerAddr);
            configinterface.SetString("t2sdk", "license_file", licenseFile);
            if (!File.Exists(licenseFile))
            {
                // A license file not found as given is looked for under CfgPath\dat. The
                // overridden license_file entry is replaced only when that file exists.
                string str2 = Path.Combine(CfgPath + @"\dat", licenseFile);
                if (File.Exists(str2))
                {
                    configinterface.SetString("t2sdk", "license_file", str2);
                }
                else
                {
                    LogError("许可证文件不存在:" + str2);
                    return null;
                }
            }
            // Safe-mode keys are written only when safeMode is non-blank, so otherwise the ini
            // file's own [safe] settings stay in force.
            if (!string.IsNullOrWhiteSpace(safeMode))
            {
                configinterface.SetString("safe", "safe_level", safeMode);
                configinterface.SetString("safe", "comm_pwd", commuPwd);
            }
            return configinterface;
        }

        /// <summary>
        /// timeOut defaults to 0x1388, which is 5000. A null config returns null without building a
        /// connection; using on a null resource is legal in C# and skips Dispose.
        /// </summary>
        public static CT2Connection CreateConn(CT2CallbackInterface ct2Callback, string authFile, string brokerAddr, string safeMode, string commuPwd, uint timeOut = 0x1388)
        {
            using (CT2Configinterface configinterface = LoadT2Config(authFile, brokerAddr, safeMode, commuPwd))
            {
                if (configinterface == null)
                {
                    return null;
                }
                CT2Connection conn = new CT2Connection(configinterface);
                conn.Create2BizMsg(ct2Callback);
                // On failure, the error text is read before Close and Dispose, and null is
                // returned. On both paths, the config object is disposed once the using block
                // exits.
                int errorNo = conn.Connect(timeOut);
                if (errorNo != 0)
                {
                    LogError("创建连接时发生错误，errorcode:" + errorNo.ToString() + ",errorinfo:" + conn.GetErrorMsg(errorNo));
                    conn.Close();
                    conn.Dispose();
                    return null;
                }
                LogInfo("连接创建成功");
                return conn;
            }
        }

        /// <summary>
        /// Every message gets the "HS:" prefix so these entries can be told apart in the shared
        /// trade log.
        /// </summary>
        internal static void LogInfo(string msg)
        {
            LogHelper.Trade.LogInfo("HS:" + msg);
        }

        internal static void LogError(string msg)
        {
            LogHelper.Trade.LogError("HS:" + msg);
        }
    }
}

/*
 * Builds a T2 SDK configuration from a t2sdk.ini file plus the caller's server address, license
 * file and optional safe-mode settings, then opens a connection with it. LoadT2Config returns null
 * whenever the ini or license file cannot be found or the ini fails to load, and CreateConn turns
 * that into its own null result. With a configuration, CreateConn registers the callback, connects
 * within the timeout, and on a non-zero result closes and disposes the connection and returns
 * null. A caller therefore gets either a connected object or null.
 */
using hundsun.t2sdk;
using Privotec.Util;
using System.IO;

namespace Flight.Quote
{
    public static class HsConnManager
    {
        public static string CfgPath = ApplicationHelper.BaseDirectory;

        private static CT2Configinterface LoadT2Config(string licenseFile, string brokerAddr, string safeMode, string commuPwd)
        {

            CT2Configinterface config = new CT2Configinterface();
          
            // The ini is first looked up by a relative path, which resolves against the process's
            // current directory, and only then under CfgPath.
            string configPath = "t2sdk.ini";//.exe 同目录

            if (!File.Exists("t2sdk.ini"))//.exe 同目录
            {
                configPath = System.IO.Path.Combine(CfgPath, "t2sdk.ini");
                if (!File.Exists(configPath))
                {
                    LogError("设置连接配置信息时发生错误，未找到配置文件");
                    return null;
                }
            }
      
            //配置文件从t2sdk.ini 
            int ret = config.Load(configPath);
            if (ret != 0)
            {
                LogError(string.Format("设置连接配置信息时发生错误，errorcode:{0},errorinfo:加载配置文件时发生错误", ret));
                return null;
            }

            //设置行情服务器地址
            config.SetString("t2sdk", "servers", brokerAddr);
           
            //授权文件，不存在时从程序目录 .\dat\ 查找
            config.SetString("t2sdk", "license_file", licenseFile);
   
            // The existence test uses the name as given. If that fails, CfgPath plus \dat is tried
            // (for example "lic.dat" becomes CfgPath\dat\lic.dat), and that path overwrites the
            // value set just above.
            if (!File.Exists(licenseFile))
            {
                var apiFile = System.IO.Path.Combine(CfgPath + "\\dat", licenseFile);
                if (File.Exists(apiFile))
                {
                    config.SetString("t2sdk", "license_file", apiFile);
                    
                }
                else
                {
                    LogError("许可证文件不存在:" + apiFile);
                    return null;
                }
            }

            //安全认证方式
            if (!string.IsNullOrWhiteSpace(safeMode))
            {
                // Both safe keys are written only when safeMode is non-blank; commuPwd is passed
                // through as given, even if empty.
                config.SetString("safe", "safe_level", safeMode);
                config.SetString("safe", "comm_pwd", commuPwd);
            }

            return config;


        }

        public static CT2Connection CreateConn(CT2CallbackInterface ct2Callback, string authFile, string brokerAddr, string safeMode, string commuPwd, uint timeOut = 5000)
        {
            // The using block disposes the configuration when CreateConn returns, on success as
            // well as on failure. A null result is allowed by using and simply skips disposal.
            using (var config = LoadT2Config(authFile, brokerAddr, safeMode, commuPwd))
            {
                if (config == null) return null;

                CT2Connection conn = new CT2Connection(config);
                // The callback is registered before Connect, so it is already in place when the
                // connection comes up.
                conn.Create2BizMsg(ct2Callback);

                int ret = conn.Connect(timeOut);

                if (ret != 0)
                {
                    LogError(string.Format("创建连接时发生错误，errorcode:{0},errorinfo:{1}", ret, conn.GetErrorMsg(ret)));
                    conn.Close();
                    conn.Dispose();
                    return null;
                }
                else
                {
                    //连接创建成功
                    LogInfo("连接创建成功");
                    return conn;
                }
            }
        }

        private static void LogInfo(string msg)
        {
        }

        private static void LogError(string msg)
        {
        }
    }
}

using System;
using System.Reflection;

namespace Privotec.Util
{
    /// <summary>
    /// Facts about the running program.
    /// </summary>
    public static class ApplicationHelper
    {
        /// <summary>
        /// 程序所在目录, ending with a separator.
        /// </summary>
        public static string BaseDirectory => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// 获取程序版本号: the entry program's file version, e.g. "1.0.0.0".
        /// </summary>
        public static string GetExeVersion()
        {
            Assembly entry = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            var fileVersion = entry.GetCustomAttribute<AssemblyFileVersionAttribute>();
            if (fileVersion != null && !string.IsNullOrEmpty(fileVersion.Version))
            {
                return fileVersion.Version;
            }
            return entry.GetName().Version?.ToString() ?? string.Empty;
        }
    }
}

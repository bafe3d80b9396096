/*
 * Gathers the operating system string, processor, a memory figure in MB, primary screen size and
 * runtime version into a SystemInfoModel; SendSystemInfos builds that model and writes it as one
 * log line. GetSystemName and CreateDotnetVersionKeyValue supply both the model and the log line.
 */
using System.Windows;
using Privotec.Util;

namespace Privotec.Sdk.Internals
{
    /// <summary>
    /// The machine's system, processor, memory, screen and runtime, for the start log and the
    /// after-login report.
    /// </summary>
    public static class SystemInfos
    {
        public static string GetSystemName()
        {
            return Environment.OSVersion.VersionString;
        }

        public static string CreateDotnetVersionKeyValue()
        {
            return "DotnetVersion=" + Environment.Version;
        }

        public static SystemInfoModel GetSystemInfoModel()
        {
            string resolution;
            // Any exception while reading the WPF screen size leaves the resolution empty, so the
            // rest of the report is still built.
            try
            {
                resolution = $"{SystemParameters.PrimaryScreenWidth}*{SystemParameters.PrimaryScreenHeight}";
            }
            catch (Exception)
            {
                resolution = string.Empty;
            }
            // Without a PROCESSOR_IDENTIFIER environment variable the CPU name falls back to the
            // logical processor count, e.g. "8 processors" on a machine with eight.
            return new SystemInfoModel
            {
                SystemName = GetSystemName(),
                CpuName = Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? Environment.ProcessorCount + " processors",
                PhyMemory = Environment.WorkingSet / (1024 * 1024),
                Resolution = resolution,
                DotnetVersion = Environment.Version.ToString(),
            };
        }

        /// <summary>Writes the system information to the start log.</summary>
        public static void SendSystemInfos()
        {
            var model = GetSystemInfoModel();
            LogHelper.Quote.LogInfo($"SystemInfos: {model.SystemName}; {model.CpuName}; {model.PhyMemory}MB; {model.Resolution}; {CreateDotnetVersionKeyValue()}");
        }
    }
}

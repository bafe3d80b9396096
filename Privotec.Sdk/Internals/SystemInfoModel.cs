namespace Privotec.Sdk.Internals
{
    /// <summary>
    /// The machine the client runs on, as reported once after login.
    /// </summary>
    public class SystemInfoModel
    {
        public string SystemName { get; set; }

        public string CpuName { get; set; }

        /// <summary>Physical memory in MB.</summary>
        public long PhyMemory { get; set; }

        /// <summary>The primary screen, "width*height".</summary>
        public string Resolution { get; set; }

        public string DotnetVersion { get; set; }
    }
}

namespace Privotec.Sdk
{
    /// <summary>
    /// Where a layout window's multi-period page keeps its charts' settings
    /// (users\&lt;account&gt;\MultiScreen\&lt;ConfigDirectoryName&gt;\MutilPeriod\).
    /// </summary>
    public class MutilPeriodConfig
    {
        public MutilPeriodConfig(string configDirectoryName)
        {
            ConfigDirectoryName = configDirectoryName;
        }

        public string ConfigDirectoryName { get; }
    }
}

using System.IO;
using Flight.Base;
using Privotec.Util;

namespace Privotec.Sdk
{
    /// <summary>
    /// Where a layout window keeps its settings: its folder in the current multi-screen project,
    /// users\&lt;account&gt;\MultiScreen\DefaultConfig\&lt;id&gt;\ (ConfigDirectoryName is the part after
    /// MultiScreen, the folder Product.Data's MultiScreenProjectConfig deletes and copies as the window's);
    /// its multi-period page keeps its charts' settings in MutilPeriod\ there.
    /// </summary>
    public class MutilPeriodConfig
    {
        public MutilPeriodConfig(string windowId)
        {
            ConfigDirectoryName = Path.Combine(ProjectType.DefaultConfig.ToString(), windowId ?? string.Empty);
        }

        public string ConfigDirectoryName { get; }

        public string ConfigDirectory => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", InnerUser.GetUserAccount() ?? string.Empty, "MultiScreen", ConfigDirectoryName);
    }
}

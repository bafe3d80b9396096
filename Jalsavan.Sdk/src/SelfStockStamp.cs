using System.Collections.Generic;
using Privotec.Core;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// A watch list as the cloud stored it: its securities and the version it was stored under
    /// (VersionNumber is -1 while the version is unknown).
    /// </summary>
    public class SelfStockStamp
    {
        public string Version { get; set; }

        public long VersionNumber => long.TryParse(Version, out long version) ? version : -1;

        public List<Security> Securities { get; set; } = new List<Security>();
    }
}

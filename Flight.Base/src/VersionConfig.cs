using System.Collections.Generic;

namespace Flight.Base
{
    /// <summary>
    /// Same shape as EmptyConfig: global keys plus every section.
    /// </summary>
    public class VersionConfig
    {
        [IniGlobalProperties]
        public Dictionary<string, string> Globals { get; set; } = new Dictionary<string, string>();

        [IniRemainingSections]
        public Dictionary<string, Dictionary<string, string>> Sections { get; set; } = new Dictionary<string, Dictionary<string, string>>();
    }
}

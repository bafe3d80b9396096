/*
 * Generic INI-style model with no fixed sections: global key-value pairs plus each other section
 * as a name-to-key-value dictionary.
 */
using System.Collections.Generic;

namespace Flight.Base
{
    public class EmptyConfig
    {
        [IniGlobalProperties]
        public Dictionary<string, string> Globals { get; set; } = new Dictionary<string, string>();

        [IniRemainingSections]
        public Dictionary<string, Dictionary<string, string>> Sections { get; set; } = new Dictionary<string, Dictionary<string, string>>();
    }
}

/*
 * INI-style model for drawing-line versions: global key-value pairs plus a Version section, both
 * string dictionaries that start empty.
 */
using System.Collections.Generic;

namespace Flight.Base
{
    public class DrawLineVersionConfig
    {
        [IniGlobalProperties]
        public Dictionary<string, string> GlobalVersions { get; set; } = new Dictionary<string, string>();

        [IniSectionName("Version")]
        public Dictionary<string, string> VersionSection { get; set; } = new Dictionary<string, string>();
    }
}

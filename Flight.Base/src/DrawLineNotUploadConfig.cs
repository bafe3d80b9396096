/*
 * INI-style model holding one NotUploadLines section as plain key-value strings, empty by default.
 */
using System.Collections.Generic;

namespace Flight.Base
{
    public class DrawLineNotUploadConfig
    {
        [IniSectionName("NotUploadLines")]
        public Dictionary<string, string> NotUploadLines { get; set; } = new Dictionary<string, string>();
    }
}

/*
 * INI-style model with Trend and Candle sections, each a string dictionary that starts empty.
 */
using System.Collections.Generic;

namespace Flight.Base
{
    public class OverlapConfigModel
    {

        [IniSectionName("Trend")]
        public Dictionary<string, string> Trend { get; set; } = new Dictionary<string, string>();

        [IniSectionName("Candle")]
        public Dictionary<string, string> Candle { get; set; } = new Dictionary<string, string>();

    }
}

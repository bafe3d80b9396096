/*
 * INI-style model that maps each section name to a section with one Candle string, and starts
 * empty.
 */
using System.Collections.Generic;

namespace Flight.Base
{

    public class IndexShowFuturesSection
    {

        public string Candle
        {
            get; set;
        }
    }

    public class IndexShowFuturesConfig
    {
        [IniRemainingSections]
        public Dictionary<string, IndexShowFuturesSection> Sections { get; set; } = new Dictionary<string, IndexShowFuturesSection>();
    }
}

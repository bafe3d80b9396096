using System;
using System.Collections.Generic;
using Privotec.Core;
using Privotec.Interface;

namespace Privotec.Sdk.Warn
{
    /// <summary>
    /// One alert the user set on a security (the model behind Privotec.Interface.Rpc.WarnDataDto):
    /// its condition, how it alerts, whether it is on, and where it lives (type "Local" or "Cloud").
    /// WarnId identifies it.
    /// </summary>
    public class WarnDataModel
    {
        public WarnCondType warn_type { get; set; }
        public string value { get; set; }
        public Security Security { get; set; }
        public Dictionary<WarnMode, bool> WarnModedic { get; set; }
        public WarnStatus WarnStatus { get; set; }
        public string AppName { get; set; }
        public string BuildTime { get; set; }
        public string comment { get; set; }
        public string mode { get; set; }
        public string CodeName { get; set; }
        public string templates { get; set; }
        public string UserId { get; set; }
        public DateTime Time { get; set; }
        public string type { get; set; }
        public string AlertVoice { get; set; }
        public double LastPrice { get; set; }
        public string WarnId { get; set; }
        public WarnFrequency Frequency { get; set; }

        /// <summary>
        /// Cloud when its type says so, local otherwise.
        /// </summary>
        public WarnType WarnType => string.Equals(type, nameof(Privotec.Interface.WarnType.Cloud), StringComparison.OrdinalIgnoreCase) ? WarnType.Cloud : WarnType.Local;
    }
}

/*
 * Plain EventArgs describing the indicator whose settings are to be modified: its name, id and
 * kind flags, all fixed by the constructor.
 */
using System;

namespace Privotec.Interface.CustomizedArgs
{
    public class ModifyIndicatorSettingArgs : EventArgs
    {
        public ModifyIndicatorSettingArgs(string indicatorName, bool isMainChart, bool isSystemIndicator, bool isPython, string indicatorId)
        {
            this.IndicatorName = indicatorName;
            this.IsMainChart = isMainChart;
            this.IsSystemIndicator = isSystemIndicator;
            this.IsPython = isPython;
            this.IndicatorId = indicatorId;
        }

        public string IndicatorName { get; }

        public bool IsMainChart { get; }

        public bool IsSystemIndicator { get; }

        public bool IsPython { get; }

        /// <summary>
        /// The only settable member. It is not a constructor parameter, so it stays false unless
        /// set afterwards.
        /// </summary>
        public bool IsOpenModifySourceCode { get; set; }

        public string IndicatorId { get; }
    }
}

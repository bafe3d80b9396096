/*
 * Plain EventArgs naming an indicator to modify, with three flags fixed by the constructor;
 * IsOpenModifySourceCode is the only settable property and starts as false.
 */
using System;

namespace Privotec.Interface
{
    public class ModifyIndicatorSettingArgs : EventArgs
    {
        public ModifyIndicatorSettingArgs(string indicatorName, bool isMainChart, bool isSystemIndicator, bool isPython)
        {
            this.IndicatorName = indicatorName;
            this.IsMainChart = isMainChart;
            this.IsSystemIndicator = isSystemIndicator;
            this.IsPython = isPython;
        }
        public string IndicatorName { get; }
        public bool IsMainChart { get; }
        public bool IsSystemIndicator { get; }
        public bool IsPython { get; }
        public bool IsOpenModifySourceCode { get; set; }
    }
}

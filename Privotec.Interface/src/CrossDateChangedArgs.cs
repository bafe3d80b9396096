/*
 * Chart event argument bundling a time, a Y-axis value string, a mouse X position and two flags;
 * NeedUpdateVisibility starts as true.
 */
using Drawing.Abstraction.Interface;
using System;

namespace Privotec.Interface
{
    public class CrossDateChangedArgs : ChartEventArgs
    {
        public bool IsOverMainChart { get; set; }
        public string YAxisValue = string.Empty;
        public DateTime time;
        public bool NeedUpdateVisibility { get; set; } = true;
        public double MouseX = 0;

    }
}

/*
 * Chart event arguments carrying a time, Y-axis value text that starts empty, a mouse X position
 * and two flags, with NeedUpdateVisibility starting true.
 */
using System;

namespace Privotec.Interface.CustomizedArgs
{
    public class CrossDateChangedArgs : ChartEventArgs
    {
        public DateTime time;
        public string YAxisValue = string.Empty;
        public bool NeedUpdateVisibility { get; set; } = true;
        //是否是在主区绘图区
        public bool IsOverMainChart { get; set; }
        public double MouseX;

    }
}

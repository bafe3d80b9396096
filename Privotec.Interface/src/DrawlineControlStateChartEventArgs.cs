/*
 * Chart event argument describing a drawing-line control's state: the control object, its state
 * type, the selected button name and two flags.
 */
using System;
using Drawing.Abstraction.Interface;

namespace Privotec.Interface
{
    /// <summary>
    /// 画线控件状态事件参数
    /// </summary>
    public class DrawlineControlStateChartEventArgs : ChartEventArgs
    {
        /// <summary>
        /// 画线控件
        /// </summary>
        public object DrawlineControl { get; set; }
        /// <summary>
        /// 是否是鼠标状态
        /// </summary>
        public DrawlineControlStateType DrawlineButtonStateType { get; set; }
        /// <summary>
        /// 画线类型
        /// </summary>
        public String SelectedButtonName { get; set; }
        /// <summary>
        /// 预示状态
        /// </summary>
        public bool IsChecked { get; set; }
        /// <summary>
        /// 可见性
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Only the control and the state type are set here; SelectedButtonName stays null, and
        /// IsChecked and IsVisible stay false, until a caller assigns them.
        /// </summary>
        public DrawlineControlStateChartEventArgs(object drawlineControl, DrawlineControlStateType drawlineButtonStateType)
        {
            DrawlineControl = drawlineControl;
            DrawlineButtonStateType = drawlineButtonStateType;
        }
    }
}

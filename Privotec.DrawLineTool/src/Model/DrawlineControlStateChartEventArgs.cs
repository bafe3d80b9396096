using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.Model
{
    /// <summary>
    /// 用户控件状态改变事件内容类
    /// </summary>
    public class DrawlineControlStateChartEventArgs
    {
        #region 属性定义
        /// <summary>
        /// 用户控件
        /// </summary>
        public object DrawlineControl { get; set; }
        /// <summary>
        /// 用户控件状态的枚举
        /// </summary>
        public DrawlineControlStateType DrawlineButtonStateType { get; set; }
        /// <summary>
        /// 状态值(用户控件状态的枚举)
        /// </summary>
        public bool IsChecked { get; set; }
        /// <summary>
        /// 用户控件是否可见
        /// </summary>
        public bool IsVisible { get; set; }
        /// <summary>
        /// 选择了哪个按钮
        /// </summary>
        public string SelectedButtonName { get; set; } = string.Empty;
        #endregion

        /// <summary>
        /// 初始化<see cref="DrawlineControlStateChartEventArgs"/>类的新实例
        /// </summary>
        /// <param name="drawlineControl">用户控件</param>
        /// <param name="drawlineButtonStateType">用户控件状态的枚举</param>
        public DrawlineControlStateChartEventArgs(object drawlineControl, DrawlineControlStateType drawlineButtonStateType)
        {
            // Only the control and the state type are set here. IsChecked and IsVisible start
            // false and SelectedButtonName starts empty until the raiser fills them in.
            DrawlineControl = drawlineControl;
            DrawlineButtonStateType = drawlineButtonStateType;
        }
    }
}

namespace Privotec.Interface.CustomizedArgs
{
    /// <summary>
    /// 绘线工具控件状态改变事件参数
    /// </summary>
    public class DrawlineControlStateChartEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Drawline控件
        /// </summary>
        public object DrawlineControl { get; set; }

        /// <summary>
        /// 改变类型
        /// </summary>
        public DrawlineControlStateType DrawlineButtonStateType { get; set; }

        /// <summary>
        /// 当前选中的按钮的AutomationProperties.Name
        /// </summary>
        public string SelectedButtonName { get; set; }

        /// <summary>
        /// 是否选中了
        /// </summary>
        public bool IsChecked { get; set; }

        /// <summary>
        /// 是否显示工具按钮
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="drawlineControl">drawline控件对象</param>
        /// <param name="drawlineButtonStateType">状态改变类型</param>
        public DrawlineControlStateChartEventArgs(object drawlineControl, DrawlineControlStateType drawlineButtonStateType)
        {
            // Only the control and the change type are set here; SelectedButtonName, IsChecked and
            // IsVisible keep their defaults until the sender assigns them.
            this.DrawlineControl = drawlineControl;
            this.DrawlineButtonStateType = drawlineButtonStateType;
        }
    }
}

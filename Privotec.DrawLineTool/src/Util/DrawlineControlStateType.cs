namespace Privotec.DrawLineTool.Util
{
    /// <summary>
    /// 个股指标公式画线控件状态类型
    /// </summary>
    public enum DrawlineControlStateType
    {
        /// <summary>
        /// 按钮是否显示发生变化
        /// </summary>
        ButtonDisplayChanged = 0,

        /// <summary>
        /// 是否选中发生变化
        /// </summary>
        SelectedChanged = 1,

        /// <summary>
        /// 画线是否可见发生变化
        /// </summary>
        DrawlineVisibleChanged = 2
    }
}

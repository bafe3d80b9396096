namespace Privotec.Interface
{
    /// <summary>
    /// 指标图区域鼠标按下左键拖放模式
    /// </summary>
    public enum CandleDragMode
    {
        /// <summary>
        /// 缩放左右边界（同水平滚动条一样地操作）
        /// </summary>
        AdjustChart,
        /// <summary>
        /// 任意移动图表内容（拖放图表底图上下左右移动）
        /// </summary>
        FreeMove
    }

    /// <summary>
    /// Which part of the candle time belt is being dragged.
    /// </summary>
    public enum CandleTimeBeltDragStatus
    {
        None,
        DragRect,
        DragLeft,
        DragRight,
    }
}

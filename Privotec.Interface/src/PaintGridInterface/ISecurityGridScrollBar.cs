namespace Privotec.Interface.PaintGridInterface;

/// <summary>
/// Scrollbar control for the grid; every setter takes a flag choosing the horizontal or the
/// vertical bar.
/// </summary>
public interface ISecurityGridScrollBar
{
    /// <summary>
    ///  是否可以使用左右快捷键
    /// </summary>
    bool IsLeftRightHotKeyEnable { get; set; }
    /// <summary>
    /// Whether the horizontal bar floats over the rows instead of taking its own space.
    /// </summary>
    bool IsFloatHorizontalScrollbar { get; set; }
    bool VerticalScrollbarIsVisible { get; set; }
    bool HorizontalScrollbarIsVisible { get; set; }

    /// <summary>
    /// 设置滚动条的上限值
    /// </summary>
    /// <param name="max"></param>
    /// <param name="isHorizontalBar"></param>
    void SetScrollbarMaxValue(int max, bool isHorizontalBar);

    /// <summary>
    /// 设置滚动条的值
    /// </summary>
    /// <param name="value"></param>
    /// <param name="isHorizontalBar"></param>
    void SetScrollbarValue(int value, bool isHorizontalBar);

    /// <summary>
    /// 设置水平偏移值
    /// </summary>
    /// <param name="value"></param>
    void SetHorizontalOffset(int value);
}

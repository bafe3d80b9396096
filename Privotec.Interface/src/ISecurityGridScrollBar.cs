/*
 * Manages a grid's vertical and horizontal scroll bars through hot-key and floating flags,
 * visibility flags, and setters for maximum and current value. The two setters serve both bars and
 * pick one with isHorizontalBar, so SetScrollbarValue(5, false) targets the vertical bar.
 * SetHorizontalOffset is a separate call that takes only an int.
 */
namespace Privotec.Interface
{
    /// <summary>
    /// 滚动条管理器
    /// </summary>
    public interface ISecurityGridScrollBar
    {
        /// <summary>
        /// 可以使用左右方向键水平滚动（滚动条可见也不行，必须很多）
        /// </summary>
        bool IsLeftRightHotKeyEnable
        {
            get;
            set;
        }

        /// <summary>
        /// 浮于内容区域滚动条指示（没有占用宽度空间）
        /// </summary>
        bool IsFloatHorizontalScrollbar
        {
            get;
            set;
        }

        //
        // 摘要:
        //     纵向滚动条是否有效（不可见代表无效）
        bool VerticalScrollbarIsVisible
        {
            get;
            set;
        }

        //
        // 摘要:
        //     横向滚动条是否有效（不可见代表无效）
        bool HorizontalScrollbarIsVisible
        {
            get; set;
        }

        //
        // 摘要:
        //     设置滚动条的最大值
        void SetScrollbarMaxValue(int max, bool isHorizontalBar);

        //
        // 摘要:
        //     设置某个滚动条的值
        void SetScrollbarValue(int value, bool isHorizontalBar);

        //
        // 摘要:
        //     设置水平滚动条偏移值 该值的主要用处是关联表格象限话布局方案下同步水平偏移
        void SetHorizontalOffset(int value);
    }
}

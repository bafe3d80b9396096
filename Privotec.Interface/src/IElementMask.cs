using System.Windows;
using System.Windows.Controls;

namespace Privotec.Interface
{
    /// <summary>
    /// Overlay canvas for title bars and header controls drawn above the chart.
    /// </summary>
    public interface IElementMask
    {
        Canvas AsCanvas();

        /// <summary>
        /// 增加顶部遮罩区元素
        /// </summary>
        void AddTopControl(UIElement control, Dock dock);

        /// <summary>
        /// 移除顶部遮罩区元素
        /// </summary>
        void RemoveTopControl(UIElement control);

        /// <summary>
        /// 隐藏顶部Title栏遮罩区
        /// </summary>
        void HideTopTitleBar(bool isShow);
        /// <summary>
        /// 设置左右空白区域宽度
        /// </summary>
        /// <param name="emptyWidth"></param>
        /// <param name="isLeftEmpty">是否是左侧空白区,如果设置为false则设置右侧空白区域</param>
        void SetEmptyWidth(double emptyWidth, bool isLeftEmpty);

        /// <summary>
        /// 调整叠加品种Header不遮挡y轴值
        /// </summary>
        void ResizeOverlapTitleMargin();
    }
}

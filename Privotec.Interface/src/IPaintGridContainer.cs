using System.Windows;
using System.Windows.Controls;

namespace Privotec.Interface
{
    /// <summary>
    /// 表格container统一接口
    /// </summary>
    public interface IPaintGridContainer
    {
        /// <summary>
        /// This is Rect.Empty when no space is left to draw in, so check it
        /// before painting.
        /// </summary>
        Rect DrawingArea//必须为一个数据区域矩形，否则为Emply（原因：没有剩余空间绘图了）
        {
            get;set;
        }

        Panel GetPaintPanel();

        Grid GetParentGrid();

        /// <summary>
        /// Width taken by the frozen columns, in pixels.
        /// </summary>
        int FrozonColumnWidth
        {
            get; set;
        }
    }
}

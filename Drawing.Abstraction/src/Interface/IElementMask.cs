/*
 * Overlay canvas on a chart where controls can be docked at the top or removed, and whose title
 * bar and top margins can be adjusted.
 */
using System.Windows;
using System.Windows.Controls;
using Privotec.Core;

namespace Drawing.Abstraction.Interface
{
    public interface IElementMask
    {       
        Canvas AsCanvas();

        void AddTopControl(UIElement control, Dock dock);

        void RemoveTopControl(UIElement control);

        void HideTopTitleBar(bool isShow);

        void SetEmptyWidth(double width);
        /// <summary>
        /// 六合一会更改顶端的方法进行遮挡
        /// </summary>
        void ResizeOverlapTitleMargin();
    }
}

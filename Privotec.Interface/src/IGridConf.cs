using System.Collections.Generic;
using System.Windows.Media;
using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// 设置grid的相关属性
    /// </summary>
    public interface IGridConf
    {
        /// <summary>
        /// 设置grid
        /// </summary>
        void SetGrid(string fontSizeProperty);

        /// <summary>
        /// 重置绘制grid的大小
        /// </summary>
        /// <param name="newwidth"></param>
        /// <param name="ordered"></param>
        /// <param name="orderindex"></param>
        void Resize(double newwidth, bool ordered, int orderindex);

        /// <summary>
        /// 设置背景颜色
        /// </summary>
        /// <param name="backgroundDic">合约与颜色对应字典</param>
        /// <param name="refreshNow">是否立即刷新</param>
        void SetBackgroundColor(Dictionary<Security, Color> backgroundDic, bool refreshNow);

        /// <summary>
        /// 设置横向滚动条是否可见
        /// </summary>
        /// <param name="showHorizontalScrollBar">横向滚动条是否可见</param>
        void SetHorizontalScrollBarVisibility(bool showHorizontalScrollBar);
    }
}

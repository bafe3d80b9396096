using System.Windows;
using System.Windows.Controls;

namespace Privotec.Interface
{
    /// <summary>
    /// 表格对象工厂类接口
    /// </summary>
    public interface IPaintGridAgent
    {
        /// <summary>
        /// 根据商品绘制表格类型产出对应的表格实体
        /// </summary>
        /// <param name="paintGridType">绘制表格类型</param>
        /// <returns>表格</returns>
        ISecurityGrid CreateSecurityPaintGrid(PaintGridType paintGridType);
    }
}

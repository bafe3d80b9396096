using System;

namespace Privotec.Interface
{
    /// <summary>
    /// 综合表格对象需要实现的接口
    /// </summary>
    public interface ISecurityGridConfig : ISetSecurityGridUI, ISecurityGridVScrollPositionChanged
    {
        /// <summary>
        /// 表格交替行颜色行数
        /// </summary>
        /// <param name="count"></param>
        void SetAlternativeCount(int count);

        /// <summary>
        /// 固定表格行数
        /// </summary>
        int FixedRowCount
        {
            get; set;
        }

        /// <summary>
        /// 固定字号大小设置接口
        /// </summary>
        string FixedFontSizeKey
        {
            get; set;
        }

        /// <summary>
        /// 固定表格行高
        /// </summary>
        double FixedRowHeight
        {
            get; set;
        }

        /// <summary>
        /// 隐藏滚动条
        /// </summary>
        void HideScrollBar();

        /// <summary>
        /// 异常推送时调用
        /// </summary>
        void DisableResizeColumns();

        /// <summary>
        /// The handler runs when the grid asks to open a security's chart.
        /// </summary>
        void RegistorGotoSecuriyChartingHandler(System.EventHandler handler);
    }
}

using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// 商品表格选中下，表格数据选中状态支撑接口
    /// </summary>
    public interface ISecurityGridSelectionInterface
    {
        /// <summary>
        /// 表格默认选中第一行
        /// </summary>
        bool AutoSelectedFirstSecurity { get; set; }

        /// <summary>
        /// 表格默认选中第一行是否只执行一次
        /// </summary>
        bool AutoSelectedOnlyOnce { get; set; }

        /// <summary>
        /// 选中的商品集合
        /// </summary>
        List<Security> SelectedSecurities { get; }

        /// <summary>
        ///  设置选中的商品
        /// </summary>
        /// <param name="security"></param>
        void SetSelectedSecurity(Security security, int index = -1);

        /// <summary>
        /// 清除选中状态
        /// </summary>
        void ClearSelection();

        /// <summary>
        /// 商品选中发生变化时调用
        /// </summary>
        event System.EventHandler SecuritySelectionChanged;

        /// <summary>
        /// Asks for the first row to be selected automatically once data arrives.
        /// </summary>
        void NeedAutoSelectWhenDataLoaded();
    }
}

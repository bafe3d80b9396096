using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// 表格菜单项
    /// </summary>
    public interface IPaintGridMenuItem
    {
        /// <summary>
        /// 菜单项显示名称
        /// </summary>
        string HeaderTextKey
        {
            get;
            set;
        }

        /// <summary>
        /// 弹出菜单时触发的动作
        /// </summary>
        /// <param name="selectedSecurities">选中的所有标的</param>
        /// <param name="block">触发该菜单的板块对象</param>
        /// <param name="isInHeaderArea">是否在表格表头区域</param>
        void OnSecurityGridMenuOpening(List<Security> selectedSecurities, Block block, bool isInHeaderArea);
    }
}

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Privotec.Interface
{
    /// <summary>
    /// 表格附属组件工厂接口
    /// </summary>
    public interface IPaintGridComponentAgent
    {
        /// <summary>
        /// Menu items and components used when the caller supplies none.
        /// </summary>
        List<PaintGridMenuType> DefaultMenuList
        {
            get;
            set;
        }

        List<PaintGridComponentType> DefaultComponentList
        {
            get;
            set;
        }

        /// <summary>
        /// 产出表格右键菜单项列表
        /// </summary>
        /// <param name="memuList">表格类型</param>
        /// <param name="menuItemList">菜单键列表</param>
        /// <param name="functionList">菜单项通知相关行为列表</param>
        void InitMenuItems(List<PaintGridMenuType> memuList, ref List<Control> menuItemList, ref List<IPaintGridFunction> functionList);

        /// <summary>
        /// 特定表格绑定右键菜单
        /// </summary>
        /// <param name="paintGrid">表格</param>
        /// <param name="memuList">表格类型</param>
        /// <param name="functionList">菜单项通知相关行为列表</param>
        void BindSecurityGridContextMenu(ISecurityGrid paintGrid, List<PaintGridMenuType> memuList, ref List<IPaintGridFunction> functionList);
        
        /// <summary>
        /// 组件工厂生成表格附属的组件
        /// </summary>
        /// <param name="listType">对应组建类型集合</param>
        /// <param name="componentParam">对应组建参数列表</param>
        /// <param name="fuctionList">附属组建列表</param>
        void InitGridFunctionByType(IEnumerable<PaintGridComponentType> listType, Dictionary<PaintGridComponentType, GridComponentBaseParams> componentParam, ref List<IPaintGridFunction> fuctionList);

        /// <summary>
        /// 表格注册所有附属组件
        /// </summary>
        /// <param name="paintGrid">表格</param>
        /// <param name="functionList">附属组建列表</param>
        void RegisterFunctionByComponentType(ISecurityGrid paintGrid, List<IPaintGridFunction> functionList);
    }
}

using Privotec.Core;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Privotec.Interface
{
    public interface IComponentAgent
    {
        /// <summary>
        /// 根据组件类型组装MenuItems
        /// </summary>
        /// <param name="memuList">需要加载的MenuItem集合</param>
        /// <param name="menuItemList">返回加载的menuitemlist</param>
        void InitMenuItems(List<MenuItemType> memuList, ref List<Control> menuItemList, ref List<IChartFunction> functionList);

        /// <summary>
        /// 绑定图右键MenuItem
        /// </summary>
        /// <param name="chartGroup">图组</param>
        /// <param name="memuList">需要加载的MenuItem集合</param>
        /// <param name="functionList">返回的componentlist</param>
        void BindChartGroupContextMenu(IRefactoryChartGroup chartGroup, List<MenuItemType> memuList, ref List<IChartFunction> functionList);

        /// <summary>
        /// isAllowDragFloat defaults to true and isDeputyChart to false, so deputy charts must say
        /// so.
        /// </summary>
        void InitFunctionByComponentType(ChartFamily family, List<ComponentType> listType, ref List<IChartFunction> fuctionList, bool isAllowDragFloat = true, bool isDeputyChart = false);

        /// <summary>
        /// 根据ComponentType及base组件中需要注册的组件的IChartRegisterable属性
        /// 对异步组件进行对象绑定
        /// </summary>
        /// <param name="chartGroup"></param>
        /// <param name="functionList"></param>
        void RegisterFunctionByComponentType(IChartRegisterable chartGroup, List<IChartFunction> functionList);

        /// <summary>
        /// 对选择器进行组件绑定、注册
        /// </summary>
        /// <param name="indicatorSelector"></param>
        /// <param name="functionList"></param>
        void RegisterFunctionByComponentType(IIndicatorSelectorRegisterable indicatorSelector, List<IChartFunction> functionList);
    }
}

// Stand-in for the chart engine's component agent. Of the components a caller lists it makes only the
// draw-line ones (Privotec.DrawLineTool's DrawLineChartFunction: editing for DrawLineEditor, display only for
// DrawLineDisplay) and registers them on the chart group; it makes no menu and no other component.
// As the engine attaches its drawing tool itself, a K-line or trend chart whose list names no
// draw-line component gets the editor.
using System.Windows.Controls;
using Privotec.DrawLineTool;
using Privotec.Interface;

namespace ChartEngine
{
    public class ComponentAgent : IComponentAgent
    {
        public void InitMenuItems(List<MenuItemType> memuList, ref List<Control> menuItemList, ref List<IChartFunction> functionList)
        {
        }

        public void BindChartGroupContextMenu(IRefactoryChartGroup chartGroup, List<MenuItemType> memuList, ref List<IChartFunction> functionList)
        {
        }

        public void InitFunctionByComponentType(ChartFamily family, List<ComponentType> listType, ref List<IChartFunction> fuctionList, bool isAllowDragFloat = true, bool isDeputyChart = false)
        {
            fuctionList = fuctionList ?? new List<IChartFunction>();
            var types = listType ?? new List<ComponentType>();
            if (family != ChartFamily.Tick && !types.Contains(ComponentType.DrawLineEditor) && !types.Contains(ComponentType.DrawLineDisplay))
            {
                types = types.Append(ComponentType.DrawLineEditor).ToList();
            }
            foreach (var type in types)
            {
                if (type == ComponentType.DrawLineEditor || type == ComponentType.DrawLineDisplay)
                {
                    fuctionList.Add(new ChartFunctionSlot(type, new DrawLineChartFunction(type == ComponentType.DrawLineDisplay, isDeputyChart)));
                }
            }
        }

        public void RegisterFunctionByComponentType(IChartRegisterable chartGroup, List<IChartFunction> functionList)
        {
            foreach (var function in functionList)
            {
                chartGroup.RegisterFunction(function);
            }
        }

        public void RegisterFunctionByComponentType(IIndicatorSelectorRegisterable indicatorSelector, List<IChartFunction> functionList)
        {
        }
    }
}

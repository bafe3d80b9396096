/*
 * Builds a grid's context-menu items and functions from lists of menu and component types, then
 * binds or registers them on an ISecurityGrid. The list parameters are passed by ref, so an
 * implementation may replace the caller's lists rather than only fill them. Callers should reread
 * their variables after each call.
 */
using Privotec.Core;
using Privotec.UI;
using System.Windows.Controls;

namespace Privotec.Interface.PaintGridInterface
{
	public interface IPaintGridComponentAgent
	{
		List<PaintGridMenuType> DefaultMenuList { get; set; }
		List<PaintGridComponentType> DefaultComponentList { get; set; }

		void InitMenuItems(List<PaintGridMenuType> memuList, ref List<Control> menuItemList, ref List<IPaintGridFunction> functionList);
		void BindChartGroupContextMenu(ISecurityGrid paintGrid, List<PaintGridMenuType> memuList, ref List<IPaintGridFunction> functionList);

		void InitFunctionByComponentType(List<PaintGridComponentType> listType, Dictionary<PaintGridComponentType, GridComponentBaseParams> componentParam, ref List<IPaintGridFunction> fuctionList);
		void RegisterFunctionByComponentType(ISecurityGrid paintGrid, List<IPaintGridFunction> functionList);
	}
}

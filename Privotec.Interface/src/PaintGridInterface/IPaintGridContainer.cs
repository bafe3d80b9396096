/*
 * Gives grid functions a panel and a parent grid to draw into, a drawing area, and AdjustVisuals
 * for a visual by its PaintGridVisualType and CurdType.
 */
using System.Windows.Controls;

namespace Privotec.Interface.PaintGridInterface
{
	public interface IPaintGridContainer
	{
		void AdjustVisuals(IPaintDrawingVisual visual, PaintGridVisualType visualType, CurdType curd);
		System.Windows.Rect DrawingArea { get; set; }
		Panel GetPaintPanel();
		Grid GetParentGrid();
	}
}

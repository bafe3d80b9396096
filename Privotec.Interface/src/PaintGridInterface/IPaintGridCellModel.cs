/*
 * One grid cell's text, raw value or timestamp, format, brushes and rectangle. Field, Security and
 * ForegroundBrush have getters only.
 */
using Privotec.Core;
using System.Windows;
using System.Windows.Media;

namespace Privotec.Interface.PaintGridInterface
{
	public interface IPaintGridCellModel
	{
		string DisplayText { get; set; }
		double SourceData { get; set; }
		long SourceDateTime { get; set; }
		CellValueFormat CellFormat { get; set; }
		bool IsTextDisabled { get; set; }
		Brush ForegroundBrush { get; }
		string BackgroundBrushKey { get; set; }
		Rect CurrentCellRect { get; set; }
		Field Field { get; }
		Security Security { get; }
	}
}

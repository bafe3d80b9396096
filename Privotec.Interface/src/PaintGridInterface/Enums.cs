/*
 * Cell value formats, the two grid notification delegates (the host version adds a sender
 * argument) and the names of the grid's four drawing visuals.
 */
namespace Privotec.Interface.PaintGridInterface
{
	public enum CellValueFormat
	{
		Text,
		Number,
		DateTime,
		UIElement,
		None
	}

	public delegate void GridNotifyEventHandler(PaintGridEventType type, DataGridBaseEventArgs e);

	public delegate void GridNotifyHostEventHandler(PaintGridEventType type, object sender, DataGridBaseEventArgs e);

	public enum GridVisualNameType
	{
		ActivateColumnDrawingVisual,
		FixedColumnDrawingVisual,
		ForegroundVisual,
		BackgroundVisual
	}
}

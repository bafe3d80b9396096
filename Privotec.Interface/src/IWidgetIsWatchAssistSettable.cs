/*
 * Toggles IsWatchAssist on a widget and sets its data grid minimum width.
 */
namespace Privotec.Interface
{
    public interface IWidgetIsWatchAssistSettable
    {
        bool IsWatchAssist { set; get; }
        void SetDataGridMinWidth(double width);
    }
}

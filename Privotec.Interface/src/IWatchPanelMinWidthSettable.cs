/*
 * Gets and sets a watch panel's minimum width as a double.
 */
namespace Privotec.Interface
{
    public interface IWatchPanelMinWidthSettable
    {
        double WatchPanelMinWidth { get; set; }
    }
}

using System.Windows;
using Privotec.UI.Controls;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// The window of the trading screens. A main window (the trade main windows, account analysis)
    /// keeps its resize border; the other trade windows and dialogs are fixed in size unless the
    /// caller sets ResizeMode itself.
    /// </summary>
    public class TradeWindow : PrivotecWindow
    {
        public TradeWindow(bool isMain)
        {
            IsMain = isMain;
            ResizeMode = isMain ? ResizeMode.CanResize : ResizeMode.NoResize;
        }

        /// <summary>
        /// True for a main window with a resize border.
        /// </summary>
        public bool IsMain { get; }
    }
}

using Privotec.UI.Controls;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// The caption bar of the trade windows (the platform's caption bar, with the program's icon).
    /// </summary>
    public class FlightWindowCaptionBar : WindowCaptionBar
    {
    }
}

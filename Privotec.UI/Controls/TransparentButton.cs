namespace Privotec.UI.Controls
{
    /// <summary>
    /// A borderless button with a transparent background.
    /// </summary>
    public class TransparentButton : FlightTransparentButton
    {
    }
}

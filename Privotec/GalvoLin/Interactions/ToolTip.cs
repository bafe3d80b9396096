namespace GalvoLin.Interactions
{
    /// <summary>
    /// The chart's tip box.
    /// </summary>
    public class ToolTip
    {
    }
}

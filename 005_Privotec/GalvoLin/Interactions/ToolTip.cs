namespace GalvoLin.Interactions
{
    /// <summary>
    /// How the chart's tip box behaves: on which side it gives way when it would cover the point.
    /// </summary>
    public class ToolTip
    {
        public ToolTipBehavior Behavior { get; set; }
    }
}

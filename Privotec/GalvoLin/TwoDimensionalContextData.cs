namespace GalvoLin
{
    /// <summary>
    /// The data of a chart with an X and a Y axis.
    /// </summary>
    public class TwoDimensionalContextData : ContextData
    {
    }
}

namespace GalvoLin
{
    /// <summary>
    /// The point of a series under the mouse, drawn highlighted by its series.
    /// </summary>
    public class HitElement
    {
        public SeriesVisual ParentSeries { get; set; }

        public Crood Target { get; set; }
    }
}

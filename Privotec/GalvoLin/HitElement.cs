namespace GalvoLin
{
    /// <summary>
    /// The series under the mouse, drawn highlighted.
    /// </summary>
    public class HitElement
    {
        public SeriesVisual ParentSeries { get; set; }
    }
}

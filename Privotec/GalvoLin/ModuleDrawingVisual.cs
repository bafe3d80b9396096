using System.Windows.Media;

namespace GalvoLin
{
    /// <summary>
    /// A drawing of a chart module: Plot draws it anew; DefaultData is the data it draws when it
    /// has been given none (null: none).
    /// </summary>
    public abstract class ModuleDrawingVisual : DrawingVisual
    {
        public abstract ContextData DefaultData { get; }

        public abstract void Plot();
    }
}

namespace GalvoLin
{
    /// <summary>
    /// An axis whose values are of type T.
    /// </summary>
    public abstract class AxisVisual<T> : AxisVisual where T : IVariable
    {
        protected AxisVisual(Abstractions.AxisPosition position) : base(position)
        {
        }
    }
}

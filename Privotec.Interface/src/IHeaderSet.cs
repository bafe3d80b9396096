namespace Privotec.Interface
{
    /// <summary>
    /// A widget whose own header (title row) a host shows when it puts the widget in a window of its own.
    /// </summary>
    public interface IHeaderSet
    {
        void ShowHeader();
    }
}

namespace Privotec.Interface
{
    /// <summary>
    /// A widget that can show its own header (its title bar) when it stands alone in a window.
    /// </summary>
    public interface IHeaderSet
    {
        void ShowHeader();
    }
}

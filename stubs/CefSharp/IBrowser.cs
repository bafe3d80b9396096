// Stand-in for CefSharp's IBrowser: the browser behind a control, with its main frame.
namespace CefSharp
{
    public interface IBrowser
    {
        IFrame MainFrame { get; }
    }
}

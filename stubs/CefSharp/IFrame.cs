// Stand-in for CefSharp's IFrame: a frame of the page. No script engine runs here.
namespace CefSharp
{
    public interface IFrame
    {
        string Url { get; }

        void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1);
    }
}

// Stand-in for CefSharp's BindingOptions: how a .NET object is bound into the page's script.
namespace CefSharp
{
    public class BindingOptions
    {
    }
}

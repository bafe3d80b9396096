// Stand-in for CefSharp's IJavascriptObjectRepository: the .NET objects a page may call by name.
namespace CefSharp
{
    public interface IJavascriptObjectRepository
    {
        void Register(string name, object objectToBind, BindingOptions options);

        void UnRegisterAll();
    }
}

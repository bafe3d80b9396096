// Stand-in for CefSharp's object repository: keeps the objects registered by name. No page
// script runs here, so nothing calls them.
using System.Collections.Generic;

namespace CefSharp
{
    public class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        private readonly Dictionary<string, object> objects = new Dictionary<string, object>();

        public void Register(string name, object objectToBind, BindingOptions options)
        {
            objects[name] = objectToBind;
        }

        public void UnRegisterAll()
        {
            objects.Clear();
        }
    }
}

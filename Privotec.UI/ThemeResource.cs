using System.Windows;

namespace Privotec.UI
{
    /// <summary>
    /// Theme resources of one kind (geometries, font sizes, doubles) by key, from the resources of
    /// the running application. An unknown key, or no running application, gives the default.
    /// </summary>
    public class ThemeResource<T>
    {
        public T this[string key]
        {
            get
            {
                return Application.Current?.TryFindResource(key) is T value ? value : default(T);
            }
        }
    }
}

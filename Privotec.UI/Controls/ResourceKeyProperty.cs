using System.Windows;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// The attached "...Key" properties of the extension classes: setting one to a resource key
    /// makes the element's matching property follow that resource; null clears it.
    /// </summary>
    internal static class ResourceKeyProperty
    {
        internal static DependencyProperty Register(string name, System.Type ownerType, DependencyProperty target)
        {
            return DependencyProperty.RegisterAttached(name, typeof(string), ownerType, new PropertyMetadata(null, (d, e) =>
            {
                if (!(d is FrameworkElement element))
                {
                    return;
                }
                if (e.NewValue == null)
                {
                    element.ClearValue(target);
                }
                else
                {
                    element.SetResourceReference(target, e.NewValue);
                }
            }));
        }
    }
}

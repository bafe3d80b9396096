using System.Windows;
using System.Windows.Media;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// Finding an element's enclosing element of a type.
    /// </summary>
    public static class DependencyObjectExtension
    {
        /// <summary>
        /// The nearest ancestor of type <typeparamref name="T"/> in the visual tree (the logical tree
        /// where there is no visual parent), or null.
        /// </summary>
        public static T GetNearestParentWithType<T>(this DependencyObject element) where T : DependencyObject
        {
            var parent = Parent(element);
            while (parent != null && !(parent is T))
            {
                parent = Parent(parent);
            }
            return parent as T;
        }

        /// <summary>
        /// The nearest ancestor of type <typeparamref name="T"/> in the visual tree, or null when the
        /// root is reached (the trade tool bar's rows and windows ask for it in this spelling).
        /// </summary>
        public static T get_nearest_parent_with_type<T>(this DependencyObject child) where T : class
        {
            var parent = child == null ? null : VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }

        private static DependencyObject Parent(DependencyObject element)
        {
            var parent = element is Visual || element is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(element) : null;
            return parent ?? LogicalTreeHelper.GetParent(element);
        }
    }
}

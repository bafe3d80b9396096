using System.Windows;
using Privotec.UI.Controls;

namespace Privotec.UI
{
    public static class UIElementExtension
    {
        /// <summary>
        /// The element of type <typeparamref name="T"/> under <paramref name="point"/> (relative
        /// to <paramref name="element"/>): the hit element itself or its nearest such ancestor;
        /// null when there is none.
        /// </summary>
        public static T TryFindFromPoint<T>(this UIElement element, Point point) where T : DependencyObject
        {
            var hit = element?.InputHitTest(point) as DependencyObject;
            return hit as T ?? hit?.GetNearestParentWithType<T>();
        }
    }
}

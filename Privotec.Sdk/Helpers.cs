using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Privotec.UI;
using Privotec.Util;

namespace Privotec.Sdk
{
    /// <summary>
    /// Small helpers of the platform: text for drawing, walks of the visual tree, the signed-in
    /// user.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// Text in the theme's font family, of the given size and brush, ready for
        /// DrawingContext.DrawText.
        /// </summary>
        public static FormattedText MakeFormattedText(string text, Brush brush, double fontSize)
        {
            return new FormattedText(text ?? string.Empty, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface(Theme.DefaultFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), fontSize, brush);
        }

        /// <summary>
        /// The nearest ancestor of element (itself excluded) that is a T, or null.
        /// </summary>
        public static T FindVisualParent<T>(this DependencyObject element) where T : class
        {
            var parent = element == null ? null : VisualTreeHelper.GetParent(element);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }

        /// <summary>
        /// Every descendant of element in the logical tree that is a T, depth first.
        /// </summary>
        public static List<T> FindLogicChildren<T>(this DependencyObject element) where T : class
        {
            var found = new List<T>();
            foreach (var child in element == null ? Enumerable.Empty<object>() : LogicalTreeHelper.GetChildren(element).Cast<object>())
            {
                if (child is T match)
                {
                    found.Add(match);
                }
                if (child is DependencyObject dependencyObject)
                {
                    found.AddRange(FindLogicChildren<T>(dependencyObject));
                }
            }
            return found;
        }

        /// <summary>
        /// The first descendant of element, depth first, that is a T, or null.
        /// </summary>
        public static T GetFirstVisualChild<T>(this DependencyObject element) where T : DependencyObject
        {
            for (int i = 0; element != null && i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                var found = child as T ?? GetFirstVisualChild<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The signed-in user's account, which names the user's folder under users\.
        /// </summary>
        public static string GetCurUserName()
        {
            return InnerUser.GetUserAccount();
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Privotec.Core;
using Privotec.UI;
using Privotec.UI.Controls;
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
            /// <summary>
        /// The periods the user shows on the period bar (personal setting periods/show_period,
        /// "id|name,id|name"), the default ones when none is saved; with the day period when asked.
        /// </summary>
        public static List<Period> GetShowPeriods(bool isWithDay)
        {
            var periods = ReadPeriods("periods/show_period") ?? DefaultPeriods.periods.ToList();
            if (isWithDay)
            {
                periods.Add(Periods.day);
            }
            return periods;
        }

        /// <summary>
        /// Every period the user can choose (personal setting periods/all_period), the quote
        /// source's when none is saved; with the day period, or without the second periods, when asked.
        /// </summary>
        public static List<Period> GetAllPeiods(bool isWithDay = false, bool isWithSecond = true)
        {
            var periods = ReadPeriods("periods/all_period") ?? DefaultPeriods.all_periods.ToList();
            if (isWithDay)
            {
                periods.Add(Periods.day);
            }
            if (!isWithSecond)
            {
                periods.RemoveAll(p => p.IsSecond);
            }
            return periods;
        }

        /// <summary>
        /// The periods from the shortest to the longest (intraday, tick, seconds, minutes, day,
        /// week, month, year), as their ids order them.
        /// </summary>
        public static List<Period> SortListPeriod(List<Period> periods)
        {
            return periods.OrderBy(p => p.Id()).ToList();
        }

        /// <summary>
        /// The saved periods of the setting; null when none is saved or none reads as a period.
        /// </summary>
        private static List<Period> ReadPeriods(string path)
        {
            var stored = personal_center.instance.GetValue(path);
            if (string.IsNullOrEmpty(stored) || stored == "bad_value")
            {
                return null;
            }
            var periods = new List<Period>();
            foreach (var entry in stored.Split(','))
            {
                var parts = entry.Split('|');
                if (parts.Length >= 2 && int.TryParse(parts[0], out var id))
                {
                    periods.Add(new Period(id, parts[1]));
                }
            }
            return periods.Count > 0 ? periods : null;
        }

        /// <summary>
        /// The nearest element above the element in the visual tree that is a T.
        /// </summary>
        public static T GetNearestParentWithType<T>(DependencyObject element) where T : DependencyObject
        {
            return element.GetNearestParentWithType<T>();
        }
    }
}

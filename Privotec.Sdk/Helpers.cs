using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Privotec.Core;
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
        public static T FindVisualParent<T>(DependencyObject element) where T : class
        {
            var parent = element == null ? null : VisualTreeHelper.GetParent(element);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }

        /// <summary>
        /// The first descendant of element, depth first, that is a T, or null.
        /// </summary>
        public static T GetFirstVisualChild<T>(DependencyObject element) where T : DependencyObject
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
    
        private const string PeriodBadValue = "bad_value";

        /// <summary>
        /// The periods the user shows in the chart bar (personal setting periods/show_period, "id|name,"
        /// each), the default periods when none is stored; with the day period added when asked.
        /// </summary>
        public static List<Period> GetShowPeriods(bool isWithDay)
        {
            var periods = ReadPeriods("periods/show_period") ?? DefaultPeriods.periods.Where(p => !p.IsBad).ToList();
            if (isWithDay) periods.Add(Periods.day);
            return periods;
        }

        /// <summary>
        /// Every period the chart bar may offer (personal setting periods/all_period, else the
        /// source's periods), with the day period added and the second periods left out when asked.
        /// </summary>
        public static List<Period> GetAllPeiods(bool isWithDay, bool isWithSecond = true)
        {
            var periods = ReadPeriods("periods/all_period") ?? DefaultPeriods.all_periods.Where(p => !p.IsBad).ToList();
            if (isWithDay) periods.Add(Periods.day);
            if (!isWithSecond) periods.RemoveAll(p => p.IsSecond);
            return periods;
        }

        /// <summary>Whether a period of that name is among the periods the bar may offer.</summary>
        public static bool is_contans_period(this string name) => GetAllPeiods(true).Any(p => p.name == name);

        /// <summary>The periods in their natural order (trend, tick, seconds, minutes, day, week, month, ...).</summary>
        public static List<Period> SortListPeriod(List<Period> periods) => periods.OrderBy(p => p.GetRealId()).ToList();

        private static List<Period> ReadPeriods(string path)
        {
            string value = personal_center.instance.GetValue(path);
            if (string.IsNullOrEmpty(value) || value == PeriodBadValue) return null;
            var periods = new List<Period>();
            foreach (var one in value.Split(','))
            {
                var idName = one.Split('|');
                if (idName.Length >= 2 && int.TryParse(idName[0], out int id)) periods.Add(new Period(id, idName[1]));
            }
            return periods.Count > 0 ? periods : null;
        }

        /// <summary>The element of type T under the mouse: the element directly under it or its nearest visual parent of that type.</summary>
        public static T GetElementUnderMouse<T>() where T : DependencyObject
        {
            for (DependencyObject element = Mouse.DirectlyOver as DependencyObject; element != null; element = element is Visual || element is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element))
            {
                if (element is T found) return found;
            }
            return null;
        }
}
}

using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Privotec.Core.Protocols;
using System.Windows;
using System.Windows.Input;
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
        /// The watch list in its own order (a grid with no sort field): Jalsavan.Sdk's ISelfStockFun
        /// as its AppService serves it. Jalsavan.Sdk is built on this assembly, so both are found by
        /// name, as AppService finds its handlers.
        /// </summary>
        public static Task<List<Security>> GetFavoriteSecuritiesWhenQuoteFieldIsZero()
        {
            var selfStockType = Type.GetType("Jalsavan.Sdk.ISelfStockFun, Jalsavan.Sdk", true);
            var provider = (IServiceProvider)Type.GetType("Jalsavan.Sdk.AppService, Jalsavan.Sdk", true).GetProperty("ServiceProvider").GetValue(null);
            return (Task<List<Security>>)selfStockType.GetMethod("Query").Invoke(provider.GetService(selfStockType), null);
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

        /// <summary>Whether a period of that name is among the periods the bar may offer.</summary>
        public static bool is_contans_period(this string name) => GetAllPeiods(true).Any(p => p.name == name);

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

        /// <summary>The element of type T under the mouse: the element directly under it or its nearest parent of that type.</summary>
        public static T GetElementUnderMouse<T>() where T : DependencyObject
        {
            for (DependencyObject element = Mouse.DirectlyOver as DependencyObject; element != null; element = element is Visual || element is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element))
            {
                if (element is T found) return found;
            }
            return null;
        }

        /// <summary>
        /// The browser windows open their developer console (the config's Debug/Cef/Console switch).
        /// </summary>
        public static bool IsOpenCefConsole { get; set; }

        /// <summary>
        /// An image of a picture file at a full path (a downloaded picture); an empty image when the
        /// file is not there.
        /// </summary>
        public static Image GetExitResImage(string path)
        {
            var image = new Image { Stretch = Stretch.Uniform };
            if (File.Exists(path))
            {
                image.Source = LoadBitmap(path);
            }
            return image;
        }

        /// <summary>
        /// An image of one of the program's pictures, by its path under the program folder
        /// ("res/ProductRes/qht.png").
        /// </summary>
        public static Image GetResImage(string relativePath)
        {
            return GetExitResImage(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relativePath.Replace('/', Path.DirectorySeparatorChar)));
        }

        private static BitmapImage LoadBitmap(string path)
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.UriSource = new Uri(path, UriKind.Absolute);
            bitmap.EndInit();
            bitmap.Freeze();
            return bitmap;
        }

        /// <summary>
        /// The server signed this user out (the account logged in elsewhere): the user is told why
        /// and the client ends.
        /// </summary>
        public static void HandleKickUsers(DataResponse response)
        {
            LogHelper.Quote.LogInfo($"Kicked by the server: {response?.ErrorCode} {response?.ErrorMessage}");
            var app = Application.Current;
            app?.Dispatcher.Invoke(() =>
            {
                MessageBox.Show(string.IsNullOrEmpty(response?.ErrorMessage) ? "您的账号已在其他地方登录" : response.ErrorMessage);
                app.Shutdown();
            });
        }
    }
}

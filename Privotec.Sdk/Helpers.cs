using System.Globalization;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Privotec.Core.Protocols;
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

using System.Windows;
using System.Windows.Controls;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// The platform's message tips: a short tip that closes by itself, a notice with one button and
    /// a link, and an information push.
    /// </summary>
    public static class MessageTipWindowShow
    {
        /// <summary>
        /// A tip with an icon (TipIconKeys) that closes after durationTime seconds.
        /// </summary>
        public static MessageTipWindow GlobalTipShow(string message, string strIcon = null, Window owner = null, int durationTime = 3)
        {
            var window = new MessageTipWindow(MessageTipWindowType.TipWindow, new MessageTipWindowViewModel { IsAutoClose = true, DurationTime = durationTime })
            {
                ContentText = message,
                Topmost = true,
                ShowActivated = false,
            };
            AddIcon(window, strIcon);
            Present(window, owner);
            window.Show();
            return window;
        }

        /// <summary>
        /// A notice with a title, a text, an optional link and one button; modal.
        /// </summary>
        public static StandardDialogResult DefaultShow(string title, string content, string leftButtonText, string linkText, string strIcon)
        {
            var window = new MessageTipWindow(MessageTipWindowType.OnlyTextContent_Default, new MessageTipWindowViewModel { Title = title })
            {
                ContentPart1 = content,
                ContentPart2 = linkText,
                LeftButtonText = leftButtonText,
            };
            AddIcon(window, strIcon);
            Present(window, null);
            return window.ShowDialog();
        }

        /// <summary>
        /// An information push with a title, a text and an action button; not modal.
        /// </summary>
        public static void InforPushShow(string title, string content, HeaderIcon headerIcon, string buttonText)
        {
            var window = new MessageTipWindow(MessageTipWindowType.InforPushWithBtn, new MessageTipWindowViewModel { Title = title })
            {
                ContentPart1 = content,
                LeftButtonText = buttonText,
                Tag = headerIcon,
            };
            Present(window, null);
            window.Show();
        }

        private static void AddIcon(MessageTipWindow window, string iconKey)
        {
            if (!string.IsNullOrEmpty(iconKey) && window.Content is Panel panel)
            {
                panel.Children.Insert(0, new PrivotecIcon(iconKey) { HorizontalAlignment = HorizontalAlignment.Left });
            }
        }

        private static void Present(Window window, Window owner)
        {
            owner ??= Application.Current?.MainWindow;
            if (owner != null && owner.IsLoaded)
            {
                window.Owner = owner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }
    }
}

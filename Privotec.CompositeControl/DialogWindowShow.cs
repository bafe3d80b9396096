using System.Collections.Generic;
using System.Windows;
using Flight.Base;
using Privotec.UI.StandardWindows;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// The platform's question and notice dialogs: built as DialogWindows, shown modally over their
    /// owner (the main window when none is given), or under the element that asked when one is
    /// given, and answered with the button chosen.
    /// </summary>
    public static class DialogWindowShow
    {
        /// <summary>
        /// A two-button question; the left button is the yes.
        /// </summary>
        public static StandardDialogResult Show(string content, string header = "提示", string leftButtonText = "确定", string rightButtonText = "取消",
            Window owner = null, FrameworkElement target = null, bool isModal = true, bool topmost = false)
        {
            var window = new DialogWindow(DialogWindowType.OkCancel, new DialogWindowViewModel
            {
                Title = header,
                ContentText = content,
                LeftButtonText = leftButtonText,
                RightButtonText = rightButtonText,
            })
            { Topmost = topmost };
            return Present(window, owner, target, isModal);
        }

        /// <summary>
        /// A two-button question described by a view model.
        /// </summary>
        public static StandardDialogResult Show(DialogWindowViewModel viewModel)
        {
            return Present(new DialogWindow(DialogWindowType.OkCancel, viewModel), null, null, true);
        }

        /// <summary>
        /// A notice with one button.
        /// </summary>
        public static StandardDialogResult OnlyLeftButtonShow(string content, Window owner = null, FrameworkElement target = null, string header = "提示", bool isModal = true)
        {
            var window = new DialogWindow(DialogWindowType.OneButton, new DialogWindowViewModel
            {
                Title = header,
                ContentText = content,
            });
            return Present(window, owner, target, isModal);
        }

        /// <summary>
        /// A two-button question with a "don't ask again" box, whose state comes back in noTip.
        /// </summary>
        public static StandardDialogResult NoTipShow(string content, out bool noTip, string headerText = "提示", string fButtonText = "确定", string sButtonText = "取消",
            Window owner = null, FrameworkElement target = null)
        {
            var window = new DialogWindow(DialogWindowType.OkCancel, new DialogWindowViewModel
            {
                Title = headerText,
                ContentText = content,
                LeftButtonText = fButtonText,
                RightButtonText = sButtonText,
                CheckBoxVisibility = Visibility.Visible,
            });
            var result = Present(window, owner, target, true);
            noTip = window.CkbNoTip.IsChecked == true;
            return result;
        }

        /// <summary>
        /// Asks to confirm a trade action: the action's name heads the dialog, its details (code,
        /// price, side, ...) make the text. True when confirmed.
        /// </summary>
        public static bool QuestionAction(ProductClass productClass, string actionName, List<string> infos, FrameworkElement target = null,
            TradeType trdType = default, Window ownerWindow = null)
        {
            var content = infos == null ? string.Empty : string.Join(" ", infos);
            var result = Show(string.IsNullOrEmpty(actionName) ? content : $"{actionName}：{content}", $"{actionName}确认", "确定", "取消", ownerWindow, target);
            return result == StandardDialogResult.Left;
        }

        /// <summary>
        /// Places a window just below an element, as a popup of it would open.
        /// </summary>
        public static void LocateWindowLikePopup(FrameworkElement target, Window window)
        {
            var source = PresentationSource.FromVisual(target);
            if (source?.CompositionTarget == null)
            {
                return;
            }
            var point = source.CompositionTarget.TransformFromDevice.Transform(target.PointToScreen(new Point(0, target.ActualHeight)));
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Left = point.X;
            window.Top = point.Y;
        }

        private static StandardDialogResult Present(StandardWindow window, Window owner, FrameworkElement target, bool isModal)
        {
            owner ??= Application.Current?.MainWindow;
            if (owner != null && owner != window && owner.IsLoaded)
            {
                window.Owner = owner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            if (target != null)
            {
                LocateWindowLikePopup(target, window);
            }
            if (!isModal)
            {
                window.Show();
                return StandardDialogResult.None;
            }
            return window.ShowDialog();
        }
    }
}

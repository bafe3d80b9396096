using System.Windows;
using Privotec.UI.Controls;

namespace Privotec.UI.StandardWindows
{
    /// <summary>
    /// The base of the platform's dialogs and tips: a themed window that ends with a
    /// StandardDialogResult. Closing it any other way than by a button gives Close.
    /// </summary>
    public class StandardWindow : PrivotecWindow
    {
        private bool modal;

        public StandardWindow()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
            SetResourceReference(BackgroundProperty, BrushKeys.F2);
            SetResourceReference(ForegroundProperty, BrushKeys.C1);
        }

        public new StandardDialogResult DialogResult { get; set; } = StandardDialogResult.None;

        /// <summary>
        /// The text of the window's body.
        /// </summary>
        public virtual string ContentText { get; set; }

        /// <summary>
        /// Shows the window modally and gives how it was closed.
        /// </summary>
        public new StandardDialogResult ShowDialog()
        {
            modal = true;
            base.ShowDialog();
            return DialogResult;
        }

        /// <summary>
        /// Closes the window with <paramref name="result"/>.
        /// </summary>
        public void Close(StandardDialogResult result)
        {
            DialogResult = result;
            Close();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (DialogResult == StandardDialogResult.None && modal)
            {
                DialogResult = StandardDialogResult.Close;
            }
            base.OnClosing(e);
        }
    }
}

/*
 * Shows exception details in a single shared modal window. It displays the supplied data's text,
 * the exception message and its full text, plus an OK button. Nothing is shown while that window
 * is already open.
 */
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product.Windows
{
    public class ExceptionWindow : Privotec.CompositeControl.TradeWindow
    {
        /// <summary>
        /// Recreated after every ShowDialog, because a WPF window that has been closed cannot be
        /// shown again.
        /// </summary>
        private static Window ExWindow = new Window { Title = "期货交易发生异常", SizeToContent = SizeToContent.WidthAndHeight };

        public ExceptionWindow() : base(false)
        {
        }

        public static void ShowDialog(object data, Exception ex)
        {
            // Both data and ex are dereferenced, so neither may be null.
            string message = data.ToString();

            TextBox txtMessage = new TextBox { Margin = new Thickness(4), Text = message, IsReadOnly = true };
            TextBox stackTrace = new TextBox { IsReadOnly = true, Margin = new Thickness(4), Text = ex.Message + "\n" + ex.ToString() };

            Button btnOK = new Button { Margin = new Thickness(128, 16, 128, 16), Content = "OK" };

            DockPanel dock = new DockPanel
            {
                LastChildFill = true
            };

            dock.AddChildFLight(txtMessage, System.Windows.Controls.Dock.Top);
            dock.AddChildFLight(stackTrace, System.Windows.Controls.Dock.Top);
            dock.AddChildFLight(btnOK, System.Windows.Controls.Dock.Top);

            // While a report is open, later reports are dropped after their controls are built and
            // are never shown.
            if (ExWindow.IsVisible) return;

            ExWindow.Content = dock;
            ExWindow.SetBackgroundKey(BrushKeys.L1);

            btnOK.Click += OKButton_Click;

            ExWindow.ShowDialog();

            // ShowDialog blocks until OK or the close box ends the dialog. This replacement is
            // then ready for the next report.
            ExWindow = new Window { Title = "期货交易发生异常", SizeToContent = SizeToContent.WidthAndHeight };
        }

        private static void OKButton_Click(object sender, RoutedEventArgs e)
        {
            ExWindow.Close();
        }
    }
}

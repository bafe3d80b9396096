/*
 * Stacks a PasswordBox and a TextBox in one grid cell with one of them visible at a time, and
 * copies every change in either box to the other. The syncing flag makes the copy's own change
 * event return at once, so PasswordChanged is raised once per edit. Holding the mouse down on the
 * eye shows the plain text box; releasing or leaving the eye hides it again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privotec.CompositeControl.Trade
{
    /// <summary>
    /// A password box with an eye button that shows the password as plain text while it is held
    /// down. Both views keep the same text.
    /// </summary>
    public class PasswordBoxCanShow : UserControl
    {
        private readonly PasswordBox passwordBox = new PasswordBox { VerticalContentAlignment = VerticalAlignment.Center };
        private readonly TextBox textBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center, Visibility = Visibility.Collapsed };
        /// <summary>
        /// Set while Sync writes into the other box, so the change event that write raises is
        /// ignored.
        /// </summary>
        private bool syncing;

        public PasswordBoxCanShow()
        {
            var eye = new TextBlock { Text = "👁", Cursor = Cursors.Hand, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };
            eye.MouseLeftButtonDown += (s, e) => Reveal(true);
            eye.MouseLeftButtonUp += (s, e) => Reveal(false);
            // Leaving the eye with the button still held hides the text too, since no button-up
            // may reach the eye then.
            eye.MouseLeave += (s, e) => Reveal(false);
            passwordBox.PasswordChanged += (s, e) => Sync(passwordBox.Password, textBox);
            textBox.TextChanged += (s, e) => Sync(textBox.Text, passwordBox);
            var dock = new DockPanel();
            DockPanel.SetDock(eye, Dock.Right);
            dock.Children.Add(eye);
            var boxes = new System.Windows.Controls.Grid();
            boxes.Children.Add(passwordBox);
            boxes.Children.Add(textBox);
            dock.Children.Add(boxes);
            Content = dock;
            GotKeyboardFocus += (s, e) =>
            {
                // Focus given to the control itself moves on to the password box; focus landing on
                // either child stays where it is.
                if (e.NewFocus == this) passwordBox.Focus();
            };
        }

        /// <summary>
        /// Raised with the new text whenever the password changes.
        /// </summary>
        public event Action<string> PasswordChanged;

        public string InputString
        {
            // Either box would do, as both hold the same text.
            get => passwordBox.Password;
            // The PasswordChanged handler copies the new value to the text box and raises the
            // event.
            set => passwordBox.Password = value ?? string.Empty;
        }

        private void Reveal(bool show)
        {
            textBox.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            passwordBox.Visibility = show ? Visibility.Collapsed : Visibility.Visible;
        }

        private void Sync(string text, Control other)
        {
            // For example, typing "a" in the password box calls Sync("a", textBox). Writing
            // textBox.Text fires TextChanged, whose Sync returns here. The flag is then cleared
            // and PasswordChanged("a") is raised once.
            if (syncing) return;
            syncing = true;
            if (other is TextBox box) box.Text = text;
            else ((PasswordBox)other).Password = text;
            syncing = false;
            PasswordChanged?.Invoke(text);
        }
    }
}

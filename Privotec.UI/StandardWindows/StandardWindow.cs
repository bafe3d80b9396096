/*
 * Gives the platform's dialogs a shared window whose outcome is a StandardDialogResult instead of
 * WPF's nullable bool. Close(result) records the outcome before the window shuts. ShowDialog marks
 * the window modal, blocks in WPF's modal loop and then returns that outcome. OnClosing turns a
 * result that is still None into Close, but only for modal windows. The window also reads a
 * derived window's ViewModel property by reflection, to build editors for its string and bool
 * properties or to list their values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Privotec.Interface.Infra;
using Privotec.UI.Controls;

namespace Privotec.UI.StandardWindows
{
    /// <summary>
    /// The base of the platform's dialogs and tips: a themed window that ends with a
    /// StandardDialogResult. Closing it any other way than by a button gives Close.
    /// </summary>
    public class StandardWindow : PrivotecWindow, ICommonControlsGettable
    {
        /// <summary>
        /// Only ShowDialog sets this, so a window opened with Show keeps None when it is closed
        /// from the title bar.
        /// </summary>
        private bool modal;
        /// <summary>
        /// Holds the Content detached by the first GetBorderFromWindow call, so later calls return
        /// the same object while Content stays null.
        /// </summary>
        private object body;

        public StandardWindow()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
            SetResourceReference(BackgroundProperty, BrushKeys.F2);
            SetResourceReference(ForegroundProperty, BrushKeys.C1);
        }

        /// <summary>
        /// Hides Window.DialogResult, and WPF's own DialogResult is not set here, so the value
        /// returned by base.ShowDialog is ignored.
        /// </summary>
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
            // The result has to be recorded before Close, because OnClosing fills in Close only
            // while the result is still None.
            DialogResult = result;
            Close();
        }

        public object GetBorderFromWindow()
        {
            if (Content != null)
            {
                body = Content;
                Content = null;
            }
            return body;
        }

        public StackPanel GetParaControls()
        {
            var panel = new StackPanel();
            object viewModel = ParameterViewModel;
            foreach (PropertyInfo property in ParameterProperties(viewModel))
            {
                panel.Children.Add(new TextBlock { Text = property.Name, Margin = new Thickness(0, 4, 0, 2) });
                // Bool properties get a check box and string properties get a text box. Each
                // binding is two-way and pushes every keystroke back to the view model.
                FrameworkElement editor = property.PropertyType == typeof(bool) ? new CheckBox() : new TextBox { MinWidth = 200 };
                editor.SetBinding(editor is CheckBox ? CheckBox.IsCheckedProperty : TextBox.TextProperty,
                    new Binding(property.Name) { Source = viewModel, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                panel.Children.Add(editor);
            }
            return panel;
        }

        public Dictionary<string, string> GetViewModelInfo()
        {
            object viewModel = ParameterViewModel;
            var info = new Dictionary<string, string> { ["ClassName"] = viewModel?.GetType().Name ?? string.Empty };
            foreach (PropertyInfo property in ParameterProperties(viewModel))
            {
                object value = property.GetValue(viewModel);
                // Null values are left out. A string is quoted with its inner quotes escaped, so
                // a"b becomes "a\"b", and other values are lower-cased, so a bool becomes true or
                // false.
                if (value != null)
                    info[property.Name] = value is string text ? "\"" + text.Replace("\"", "\\\"") + "\"" : value.ToString().ToLowerInvariant();
            }
            return info;
        }

        /// <summary>The window's view model (its ViewModel property).</summary>
        private object ParameterViewModel => GetType().GetProperty("ViewModel")?.GetValue(this);

        private static IEnumerable<PropertyInfo> ParameterProperties(object viewModel)
        {
            // Only public properties that have both a getter and a setter and are of type string
            // or bool qualify, and a null view model gives no properties.
            return viewModel == null ? Enumerable.Empty<PropertyInfo>() : viewModel.GetType().GetProperties()
                .Where(p => p.CanRead && p.CanWrite && (p.PropertyType == typeof(string) || p.PropertyType == typeof(bool)));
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

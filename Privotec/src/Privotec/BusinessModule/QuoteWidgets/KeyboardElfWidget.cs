/*
 * Pops a search box over the lower right of a bound window when a letter or digit is typed outside
 * a text box, starting the text with that character. Each change of the text reruns the hit list's
 * search, the arrow keys move the selection, and Enter or a click picks a hit. The pick closes the
 * popup and, while a window is bound, is cast to that window as a keyboard result. Binding a new
 * window first detaches the previous one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.UI.Controls;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The futures keyboard elf (WidgetKeys.FutureKeyboardElf): bound to a window, a letter or
    /// digit typed there (outside a text box) opens it with that text; it lists the securities
    /// whose code or name match (KeyboardElfSearch), and the pick (Enter or a click) is cast to the
    /// window as keyboard_elf_result_cast. Escape closes it.
    /// </summary>
    public class KeyboardElfWidget : Widget, IKeyboardElf
    {
        /// <summary>
        /// With StaysOpen false, WPF closes the popup when the user clicks outside it; Relative
        /// placement measures the offsets set on each opening from the top-left of the bound
        /// window.
        /// </summary>
        private readonly Popup _popup = new Popup { StaysOpen = false, Placement = PlacementMode.Relative };
        private readonly TextBox _input = new TextBox { Margin = new Thickness(2) };
        private readonly KeyboardElfHitList _hits = new KeyboardElfHitList { MaxHeight = 210 };
        /// <summary>
        /// Null while unbound; Cast sends nothing then.
        /// </summary>
        private PrivotecWindow _window;

        public KeyboardElfWidget()
        {
            var panel = new DockPanel { Width = 240, Background = Brushes.White };
            DockPanel.SetDock(_input, Dock.Top);
            panel.Children.Add(_input);
            panel.Children.Add(_hits);
            _popup.Child = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = panel };
            // Every keystroke starts a search; the hit list itself drops any search overtaken by a
            // later one.
            _input.TextChanged += (sender, e) => _hits.Find(_input.Text);
            // Both a clicked hit and Enter (PickSelected) arrive here through Picked.
            _hits.Picked += Cast;
            _input.PreviewKeyDown += Input_PreviewKeyDown;
        }

        public void BindToWindow(PrivotecWindow window)
        {
            // Detaching first keeps the old window's handler from being left behind, and keeps a
            // rebind of the same window from adding the handler twice.
            RemoveFromWindow();
            _window = window;
            _popup.PlacementTarget = window;
            window.PreviewTextInput += Window_PreviewTextInput;
        }

        public void RemoveFromWindow()
        {
            if (_window != null)
            {
                _window.PreviewTextInput -= Window_PreviewTextInput;
                _popup.IsOpen = false;
                _window = null;
            }
        }

        private void Window_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Ignores typing while the popup is already open, typing into text boxes, and any
            // first character that is not a letter or digit.
            if (_popup.IsOpen || e.OriginalSource is TextBoxBase || string.IsNullOrEmpty(e.Text) || !char.IsLetterOrDigit(e.Text[0]))
            {
                return;
            }
            // For a window 800 wide and 600 high, the offsets are 550 and 340; windows smaller
            // than 250 by 260 put the popup at their left or top edge.
            _popup.HorizontalOffset = Math.Max(0, _window.ActualWidth - 250);
            _popup.VerticalOffset = Math.Max(0, _window.ActualHeight - 260);
            _popup.IsOpen = true;
            // Setting the text raises TextChanged, which runs the first search; the caret goes to
            // the end so further typing appends, and Handled keeps the character from reaching the
            // window too.
            _input.Text = e.Text;
            _input.CaretIndex = _input.Text.Length;
            _input.Focus();
            e.Handled = true;
        }

        private void Input_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    _popup.IsOpen = false;
                    break;
                case Key.Down:
                    // Clamped to the last hit; with no hits, Count - 1 is -1, which leaves nothing
                    // selected.
                    _hits.SelectedIndex = Math.Min(_hits.SelectedIndex + 1, _hits.Items.Count - 1);
                    break;
                case Key.Up:
                    _hits.SelectedIndex = Math.Max(_hits.SelectedIndex - 1, 0);
                    break;
                case Key.Enter:
                    _hits.PickSelected();
                    break;
                // Other keys are left unhandled so ordinary typing reaches the text box.
                default:
                    return;
            }
            e.Handled = true;
        }

        private void Cast(Security security)
        {
            _popup.IsOpen = false;
            // A null or bad security, or no bound window, only closes the popup.
            if (_window != null && !security.IsNullOrBad())
            {
                ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(new KeyboardElfResultCastArgs { NewSecurity = security, FromType = WhereFromType.IsFromKeyboard }, _window);
            }
        }
    }
}

/*
 * Builds its whole UI in code: a bordered sample line that toggles a popup holding one sample line
 * per dash type, 0 to 2. Picking a different item updates LineType and raises
 * LineTypeChangedEvent. Setting LineType from code updates the sample and the list selection
 * without raising the event, because the setter stores _lineType before it moves the selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    /// Picks the dash type of a line (the DashLineType values DrawlineUtil.GetDashStyle knows):
    /// the button shows the current one, a click opens the list of them.
    /// </summary>
    public class LineTypeSelectButton : UserControl
    {
        /// <summary>
        /// Must match the dash types DrawlineUtil.GetDashStyle handles; LineType clamps to 0
        /// through 2.
        /// </summary>
        private const int LineTypeCount = 3;

        private readonly Line _mainLine = new Line { X1 = 6, X2 = 30, StrokeThickness = 1, VerticalAlignment = VerticalAlignment.Center };
        private readonly Popup _popup = new Popup { StaysOpen = false, Placement = PlacementMode.Bottom, AllowsTransparency = true };
        private readonly ListBox _list = new ListBox();
        private int _lineType;

        public event Action<LineTypeSelectButton, int> LineTypeChangedEvent;

        public LineTypeSelectButton()
        {
            // The sample line's stroke is bound to the control's Foreground, so it follows any
            // change to that property.
            _mainLine.SetBinding(Shape.StrokeProperty, new System.Windows.Data.Binding("Foreground") { Source = this });
            var border = new Border { Width = 36, Height = 24, BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(2), Child = _mainLine };
            border.SetResourceReference(Border.BorderBrushProperty, BrushKeys.L2);
            border.SetResourceReference(Border.BackgroundProperty, BrushKeys.F1);
            border.MouseUp += (s, e) => _popup.IsOpen = !_popup.IsOpen;
            for (int i = 0; i < LineTypeCount; i++)
            {
                // When GetDashStyle gives null, StrokeDashArray stays null and the sample draws
                // solid.
                var sample = new Line { X1 = 4, X2 = 60, StrokeThickness = 1, Stroke = Brushes.Gray, StrokeDashArray = DrawlineUtil.GetDashStyle(i)?.Dashes, Margin = new Thickness(0, 6, 0, 6) };
                _list.Items.Add(new ListBoxItem { Content = sample, Tag = i });
            }

            _list.SelectionChanged += (s, e) =>
            {
                // The type != _lineType check is what keeps the event from firing when the
                // LineType setter changes SelectedIndex itself.
                if (_list.SelectedItem is ListBoxItem item && item.Tag is int type && type != _lineType)
                {
                    LineType = type;
                    LineTypeChangedEvent?.Invoke(this, type);
                }

                // Any selection change closes the popup, including one made from code.
                _popup.IsOpen = false;
            };
            _popup.PlacementTarget = border;
            _popup.Child = new Border { Background = Brushes.White, Child = _list };
            Content = border;
            // Runs the setter so the sample and the list match from the start; no event fires
            // because _lineType already holds the value.
            LineType = DrawLineType.SolidLine;
        }

        /// <summary>The dash type shown; out-of-range values show a solid line.</summary>
        public int LineType
        {
            get { return _lineType; }
            set
            {
                // Example: 5 or -1 shows DrawLineType.SolidLine instead of reaching the list as an
                // invalid index.
                _lineType = value >= 0 && value < LineTypeCount ? value : DrawLineType.SolidLine;
                _mainLine.StrokeDashArray = DrawlineUtil.GetDashStyle(_lineType)?.Dashes;
                _list.SelectedIndex = _lineType;
            }
        }

        public void HidePopup()
        {
            _popup.IsOpen = false;
        }
    }
}

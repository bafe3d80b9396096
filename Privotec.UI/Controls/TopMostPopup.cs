using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// A popup above every window (a tip or a small panel). Given a content and brush keys it shows
    /// the content in a themed border. IsActiovePop: whether opening it may take the focus.
    /// </summary>
    public class TopMostPopup : Popup
    {
        public TopMostPopup() : this(true)
        {
        }

        public TopMostPopup(bool isActiovePop)
        {
            IsActiovePop = isActiovePop;
            AllowsTransparency = true;
            Topmost = true;
            Placement = PlacementMode.Bottom;
        }

        public TopMostPopup(UIElement content, string backgroundKey, string borderBrushKey, string foregroundKey, bool isActiovePop = true) : this(isActiovePop)
        {
            var border = new Border { Child = content, BorderThickness = new Thickness(1), Padding = new Thickness(6, 3, 6, 3) };
            border.SetResourceReference(Border.BackgroundProperty, backgroundKey);
            border.SetResourceReference(Border.BorderBrushProperty, borderBrushKey);
            border.SetResourceReference(TextBlock.ForegroundProperty, foregroundKey);
            Child = border;
        }

        /// <summary>The same popup on a background of a fixed colour.</summary>
        public TopMostPopup(UIElement content, System.Windows.Media.Color background, string borderBrushKey, string foregroundKey, bool isActiovePop = true) : this(content, BrushKeys.Transparent, borderBrushKey, foregroundKey, isActiovePop)
        {
            ((Border)Child).Background = new System.Windows.Media.SolidColorBrush(background);
        }

        /// <summary>The same popup in fixed colours.</summary>
        public TopMostPopup(UIElement content, System.Windows.Media.Color background, System.Windows.Media.Brush borderBrush, System.Windows.Media.Brush foreground, bool isActiovePop = true) : this(isActiovePop)
        {
            var border = new Border { Child = content, BorderThickness = new Thickness(1), Padding = new Thickness(6, 3, 6, 3), Background = new System.Windows.Media.SolidColorBrush(background), BorderBrush = borderBrush };
            TextBlock.SetForeground(border, foreground);
            Child = border;
        }

        public static readonly DependencyProperty TopmostProperty = DependencyProperty.Register(
            nameof(Topmost), typeof(bool), typeof(TopMostPopup), new PropertyMetadata(true));

        public bool IsActiovePop { get; set; }

        /// <summary>
        /// Whether the popup is meant to stay above every window (WPF popups do).
        /// </summary>
        public bool Topmost
        {
            get => (bool)GetValue(TopmostProperty);
            set => SetValue(TopmostProperty, value);
        }

        protected override void OnOpened(System.EventArgs e)
        {
            base.OnOpened(e);
            if (IsActiovePop)
            {
                Child?.Focus();
            }
        }
    }
}

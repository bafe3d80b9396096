/*
 * Builds a popup around a text block in a dark rounded border; it stays open until a mouse-up on
 * that border sets IsOpen to false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Privotec.DrawLineTool.UIControl
{
    /// <summary>
    /// A tip shown in a rectangle under its target; clicking the tip closes it.
    /// </summary>
    public class RectangleTipPopup : Popup
    {
        public RectangleTipPopup(string text)
        {
            // Needed for the rounded corners and translucent background to show without an opaque
            // popup window behind them.
            AllowsTransparency = true;
            // Clicks outside the popup do not close it.
            StaysOpen = true;
            var textBlock = new TextBlock { Text = text, Margin = new Thickness(8, 4, 8, 4), Foreground = Brushes.White };
            var border = new Border { Background = new SolidColorBrush(Color.FromArgb(0xE6, 0x33, 0x33, 0x33)), CornerRadius = new CornerRadius(2), Child = textBlock };
            border.MouseUp += (s, e) => IsOpen = false;
            Child = border;
        }
    }
}

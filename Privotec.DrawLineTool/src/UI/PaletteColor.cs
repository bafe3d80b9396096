using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    /// The colour palette of the colour popups: one swatch per palette brush key, ten shades of
    /// each hue; clicking a swatch raises BorderMouseUp with its key and marks it selected.
    /// </summary>
    public class PaletteColor : UserControl
    {
        private static readonly string[] Hues = { "Red", "Orange", "Yellow", "Gold", "Green", "Cyan", "Blue", "DarkBlue", "Purple", "Pink", "Gray" };

        private readonly Dictionary<string, Border> _swatches = new Dictionary<string, Border>();

        public event Action<string> BorderMouseUp;

        public PaletteColor()
        {
            var grid = new UniformGrid { Columns = 10 };
            foreach (var hue in Hues)
            {
                for (int shade = 1; shade <= 10; shade++)
                {
                    var key = "Brush." + hue + shade;
                    var swatch = new Border { Width = 20, Height = 20, Margin = new Thickness(2), BorderThickness = new Thickness(1), BorderBrush = Brushes.Transparent, Tag = key };
                    swatch.SetResourceReference(Border.BackgroundProperty, key);
                    swatch.MouseUp += (s, e) =>
                    {
                        var brushKey = (string)((Border)s).Tag;
                        SetSelectedColorBorder(brushKey);
                        BorderMouseUp?.Invoke(brushKey);
                    };
                    _swatches[key] = swatch;
                    grid.Children.Add(swatch);
                }
            }

            Content = grid;
        }

        /// <summary>Outlines the swatch of the key and clears the others.</summary>
        public void SetSelectedColorBorder(string brushKey)
        {
            foreach (var pair in _swatches)
            {
                pair.Value.BorderBrush = pair.Key == brushKey ? Brushes.Black : Brushes.Transparent;
            }
        }
    }
}

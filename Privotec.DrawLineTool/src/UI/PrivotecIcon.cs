/*
 * Shows a vector geometry as a control. A uniformly stretched Path is the control's only content.
 * Its Data follows the IconGeometry dependency property through the change callback, and its Fill
 * is bound to the control's Foreground, so changing either property repaints the icon.
 * SizePatternDictionary gives callers a pixel size for each size pattern.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    /// A vector icon: its geometry filled with the foreground, scaled into the control.
    /// </summary>
    public class PrivotecIcon : UserControl
    {
        /// <summary>Pixel size of each size pattern (Adaptive has none).</summary>
        public static readonly Dictionary<IconSizePattern, double> SizePatternDictionary = new Dictionary<IconSizePattern, double>
        {
            { IconSizePattern.Tiny, 16 }, { IconSizePattern.Mini, 24 }, { IconSizePattern.Middle, 32 },
            { IconSizePattern.Control, 48 }, { IconSizePattern.DialogPrompt, 64 }, { IconSizePattern.Bigger, 96 },
            { IconSizePattern.Big, 120 }, { IconSizePattern.LargeLogo, 160 }, { IconSizePattern.Temp1, 32 },
            { IconSizePattern.Temp2, 48 }, { IconSizePattern.Temp3, 64 }, { IconSizePattern.Temp4, 120 },
        };

        /// <summary>
        /// The change callback copies each new value into _path.Data; with the null default,
        /// nothing draws until a geometry is set.
        /// </summary>
        public static readonly DependencyProperty IconGeometryProperty = DependencyProperty.Register(
            "IconGeometry", typeof(Geometry), typeof(PrivotecIcon), new PropertyMetadata(null, (d, e) => ((PrivotecIcon)d)._path.Data = (Geometry)e.NewValue));

        /// <summary>
        /// Uniform stretch scales the geometry to fill the control while keeping its aspect ratio.
        /// </summary>
        private readonly Path _path = new Path { Stretch = Stretch.Uniform };

        public PrivotecIcon()
        {
            // Binding to this control's Foreground recolours the icon whenever Foreground changes,
            // including an inherited value.
            _path.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("Foreground") { Source = this });
            Content = _path;
        }

        public Geometry IconGeometry
        {
            get { return (Geometry)GetValue(IconGeometryProperty); }
            set { SetValue(IconGeometryProperty, value); }
        }
    }
}

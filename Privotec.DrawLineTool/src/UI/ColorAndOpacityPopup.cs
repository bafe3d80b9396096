/*
 * A popup holding a colour list (PLColor) and an opacity slider, whose outline is a drawn path
 * with a small pointer notch. ShowPopup toggles the popup and then rebuilds that outline from
 * where the anchor border sits on its screen. The notch shifts right when there is too little room
 * on the right, and moves from the top edge to the bottom edge when there is too little room
 * below. Colour clicks in PLColor are passed on unchanged through ColorBorderMouseUp, and
 * SetSelectedColorBorder sends a selection back down to PLColor.
 */
using Privotec.DrawLineTool.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Privotec.DrawLineTool.UI
{
    // Interaction logic for ColorAndOpacityPopup.xaml
    public partial class ColorAndOpacityPopup : Popup
    {
        #region public property
        public static readonly DependencyProperty BorderInBackgroudProperty =
            DependencyProperty.Register("BorderInBackgroud",typeof(Brush),typeof(ColorAndOpacityPopup),new PropertyMetadata(Theme.Brushes[BrushKeys.Red6]));
        public Brush BorderInBackgroud
        {
            get { return (Brush)this.GetValue(BorderInBackgroudProperty); }
            set { this.SetValue(BorderInBackgroudProperty, value); }
        }
        #endregion

        #region public event
        public event Action<string> ColorBorderMouseUp;
        #endregion

        #region Ctor

        /// <summary>
        /// Starts at 1 and is replaced in the constructor by OS.get_dpi_scale(). ShowPopup divides
        /// screen pixel coordinates by it.
        /// </summary>
        private double _colorOpacityDpiScale = 1;

        public ColorAndOpacityPopup()
        {
            this.InitializeComponent();
            _colorOpacityDpiScale = OS.get_dpi_scale();
            this.PLColor.BorderMouseUp += PLColor_BorderMouseUp;
        }
        #endregion

        #region private method
        private void PLColor_BorderMouseUp(string brushKey)
        {
            // Relays the key without filtering; nothing happens when no one is subscribed.
            if (ColorBorderMouseUp != null)
                ColorBorderMouseUp(brushKey);
        }
        #endregion

        #region public method
        
        public void ShowPopup(Border border)
        {
            // The open state flips before the outline is computed, so the outline is also rebuilt
            // on a click that closes the popup.
            this.IsOpen = !this.IsOpen;
            // The anchor is the point 24 units below the border's top-left corner, converted to
            // screen pixels and then divided by the scale.
            Point point = border.PointToScreen(new Point(0, 24));
            point = new Point(point.X / _colorOpacityDpiScale, point.Y / _colorOpacityDpiScale);
            System.Windows.Forms.Screen sc = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)point.X,(int)point.Y));
            
            double screen_width = sc.Bounds.Width / _colorOpacityDpiScale;
            double screen_height = sc.Bounds.Height / _colorOpacityDpiScale;

            // left is how far the 273-wide popup would run past the screen's right edge. Example:
            // scale 1, a screen at X 0 that is 1920 wide, no HorizontalOffset and the anchor at X
            // 1800 give 273 - 0 - (1920 - 1800) = 153, so the notch moves from 20..30 to 173..183.
            // An anchor at X 1000 gives a negative value, which is clamped to 0.
            double left = 273 + this.HorizontalOffset - sc.Bounds.X - (screen_width - point.X);
            if (left < 0)
            { 
                left = 0;
            }

            // Measures the room below the anchor from the top of its screen. Under 370, just above
            // the outline's 369 height, the notch goes on the bottom edge pointing down; otherwise
            // it goes on the top edge pointing up.
            if (screen_height - (point.Y - sc.Bounds.Y / _colorOpacityDpiScale) < 370)
            {
                // The outline runs clockwise around a body from (0,5) to (271,364) with radius-4
                // corners, starting near the top-left corner.
                PathFigure figure = new PathFigure();
                figure.StartPoint = new Point(5, 5);
                figure.Segments.Add(new LineSegment(new Point(267, 5), true));
                figure.Segments.Add(new ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(271, 360), true));
                figure.Segments.Add(new ArcSegment(new Point(267, 364), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                // The notch on the bottom edge is walked right to left: down to its tip at (25 +
                // left, 369), then back up and on to the bottom-left corner.
                Point[] pp = new Point[] { new Point(30 + left, 364), new Point(25 + left, 369), new Point(20 + left, 364), new Point(5, 364) };
                PolyLineSegment polyline = new PolyLineSegment();
                polyline.Points = new PointCollection(pp);
                figure.Segments.Add(polyline);

                figure.Segments.Add(new ArcSegment(new Point(0, 360), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(0, 9), true));
                figure.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                PathGeometry geometry = new PathGeometry();
                geometry.Figures.Add(figure);
                BorderPath.Data = geometry;
            }
            else
            {
                PathFigure figure = new PathFigure();
                figure.StartPoint = new Point(5, 5);
                 
                // The notch on the top edge is walked left to right with its tip at (25 + left,
                // 0), then the line continues to the top-right corner.
                Point[] pp = new Point[] { new Point(20 + left, 5), new Point(25 + left, 0), new Point(30 + left, 5), new Point(267, 5) };
               

                PolyLineSegment polyline = new PolyLineSegment();
                polyline.Points = new PointCollection(pp);
                figure.Segments.Add(polyline);

               
                figure.Segments.Add(new ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(271, 360), true));
                figure.Segments.Add(new ArcSegment(new Point(267, 364), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(5, 364), true));
                figure.Segments.Add(new ArcSegment(new Point(0, 360), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(0, 9), true));
                figure.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                PathGeometry geometry = new PathGeometry();
                geometry.Figures.Add(figure);
                BorderPath.Data = geometry;
            }        
        }

        public void SetSelectedColorBorder(string brushKey)
        {
            // A null or empty key is ignored, so the current mark in PLColor stays.
            if (!string.IsNullOrEmpty(brushKey))
            {
                PLColor.SetSelectedColorBorder(brushKey);
            }
        }
        #endregion
    }
}

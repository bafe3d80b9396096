/*
 * A popup holding the thickness list whose outline is redrawn every time it is toggled: a rounded
 * box with a small triangular pointer. ShowThicknessPopup turns the anchor border's screen
 * position into device-independent units using a DPI scale read once at construction, then finds
 * the screen that contains that point. If too little room is left below, the pointer goes on the
 * bottom edge; otherwise it goes on the top edge. The pointer slides right by an offset that grows
 * as the anchor nears the screen's right edge.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Controls;

namespace Privotec.DrawLineTool.UI
{
    public partial class LineThicknessSelectPopup : Popup
    {
        /// <summary>
        /// Divisor that turns physical pixels into device-independent units. It stays 1.0 only
        /// until the constructor reads the OS scale.
        /// </summary>
        private double _lineThicknessDpiScale = 1.0;

        public LineThicknessSelectPopup()
        {
            InitializeComponent();
            _lineThicknessDpiScale = Util.OS.get_dpi_scale();
        }

        public void ShowThicknessPopup(Border border)
        {
            // The outline below is rebuilt whether this toggle opened or closed the popup.
            IsOpen = !IsOpen;

            // PointToScreen returns physical pixels. Dividing by the scale gives units, so at
            // scale 1.5 the point (300,150) becomes (200,100).
            Point p = border.PointToScreen(new Point(0, 24));
            p = new Point(p.X / _lineThicknessDpiScale, p.Y / _lineThicknessDpiScale);
            // Screen.FromPoint receives the scaled coordinates truncated to whole numbers.
            var screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)p.X, (int)p.Y));
            var width = screen.Bounds.Width / _lineThicknessDpiScale;
            var height = screen.Bounds.Height / _lineThicknessDpiScale;
            // With a width of 1280, p.X 1200, HorizontalOffset 0 and Bounds.X 0, the offset is 102
            // - 80 = 22, so the pointer moves 22 units right. When the anchor is farther from the
            // right edge the result is negative and is clamped to 0.
            var offset = 102 + PalettePop.HorizontalOffset - screen.Bounds.X - (width - p.X);
            if (offset < 0) offset = 0;
            // Fewer than 145 units remain between the point and the screen bottom, so the pointer
            // is placed on the bottom edge.
            if (height - (p.Y - screen.Bounds.Y / _lineThicknessDpiScale) < 145)
            {
                // Drawn clockwise from (5,5): along the top edge, down the right side, and along
                // the bottom with a notch reaching y 144 at x 20+offset, with radius-4 arcs at the
                // corners.
                PathFigure pathFigure = new System.Windows.Media.PathFigure();
                pathFigure.StartPoint = new System.Windows.Point(5, 5);
                pathFigure.Segments.Add(new LineSegment(new System.Windows.Point(92, 5), true));
                pathFigure.Segments.Add(new ArcSegment(new System.Windows.Point(96, 9),
                        new System.Windows.Size(4, 4), 0, false,
                        SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new LineSegment(new System.Windows.Point(96, 135), true));
                pathFigure.Segments.Add(new ArcSegment(new System.Windows.Point(92, 139),
                     new System.Windows.Size(4, 4), 0, false,
                    SweepDirection.Clockwise, true));
                var _points = new System.Windows.Point[] { new System.Windows.Point(25 + offset, 139), new System.Windows.Point(20 + offset, 144), new System.Windows.Point(15 + offset, 139), new System.Windows.Point(5, 139) };
                var polygonSegment = new PolyLineSegment();
                polygonSegment.Points = new PointCollection(_points);
                pathFigure.Segments.Add(polygonSegment);
                pathFigure.Segments.Add(new ArcSegment(new System.Windows.Point(0, 135),
                        new System.Windows.Size(4, 4), 0, false,
                        SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new LineSegment(new System.Windows.Point(0, 9), true));
                pathFigure.Segments.Add(new ArcSegment(new System.Windows.Point(5, 5),
                        new System.Windows.Size(4, 4), 0, false,
                        SweepDirection.Clockwise, true));
                PathGeometry pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(pathFigure);
                // Setting Data replaces the previous outline.
                BorderPath.Data = pathGeometry;
            }
            else
            {
                // Same box, but the notch is on the top edge, peaking at (25+offset, 0), and the
                // bottom edge runs straight.
                PathFigure pathFigure = new System.Windows.Media.PathFigure();
                pathFigure.StartPoint = new System.Windows.Point(5, 5);
                var _points = new System.Windows.Point[] { new System.Windows.Point(20 + offset, 5), new System.Windows.Point(25 + offset, 0), new System.Windows.Point(30 + offset, 5), new System.Windows.Point(92, 5) };
                var polygonSegment = new PolyLineSegment();
                polygonSegment.Points = new PointCollection(_points);
                pathFigure.Segments.Add(polygonSegment);
                pathFigure.Segments.Add(new ArcSegment(new System.Windows.Point(96, 9),
                         new System.Windows.Size(4, 4), 0, false,
                        SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new LineSegment(new System.Windows.Point(96, 135), true));
                pathFigure.Segments.Add(new ArcSegment(new System.Windows.Point(92, 139),
                        new System.Windows.Size(4, 4), 0, false,
                        SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new LineSegment(new System.Windows.Point(5, 139), true));
                pathFigure.Segments.Add(new ArcSegment(new System.Windows.Point(0, 135),
                        new System.Windows.Size(4, 4), 0, false,
                        SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new LineSegment(new System.Windows.Point(0, 9), true));
                pathFigure.Segments.Add(new ArcSegment(new System.Windows.Point(5, 5),
                        new System.Windows.Size(4, 4), 0, false,
                        SweepDirection.Clockwise, true));
                PathGeometry pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(pathFigure);
                BorderPath.Data = pathGeometry;
            }
        }

    }
}

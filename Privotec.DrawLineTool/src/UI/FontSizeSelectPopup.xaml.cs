/*
 * A font-size popup that, each time it is toggled, redraws its outline in BorderPath to fit where
 * it appears on screen. The outline is a rounded rectangle 48 units wide with a small triangular
 * pointer. The pointer sits on the top edge, pointing up, when there is room below the anchor. It
 * moves to the bottom edge, pointing down, when less than 243 units remain below. The pointer also
 * shifts right by how far the popup would overhang the monitor's right edge. The screen position
 * is divided by a DPI scale read once when the popup is constructed.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    /// FontSizeSelectPopup.xaml 的交互逻辑
    /// </summary>
    public partial class FontSizeSelectPopup : Popup
    {
        /// <summary>
        /// Divisor that brings screen pixel positions into the units used for the outline; stays
        /// 1.0 only if the constructor's call returns 1.0.
        /// </summary>
        double _fontSizeSelectDpiScale = 1.0;
        public FontSizeSelectPopup()
        {
            InitializeComponent();

            _fontSizeSelectDpiScale = Util.OS.get_dpi_scale();
        }

        /// <summary>
        /// 显示字号设置
        /// </summary>
        public void ShowFontSizeSelectPopup(Border border)
        {
            // Flips the open state, so this call both opens and closes; the outline below is
            // rebuilt in either case.
            this.IsOpen = !this.IsOpen;

            // Takes the point 24 units below the border's top-left corner, in screen pixels, then
            // scales it.
            Point borderPoint = border.PointToScreen(new Point(0, 24));
            borderPoint = new Point(borderPoint.X / _fontSizeSelectDpiScale, borderPoint.Y / _fontSizeSelectDpiScale);
            var screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)borderPoint.X, (int)borderPoint.Y));
            var screen_width = screen.Bounds.Width / _fontSizeSelectDpiScale;
            var screen_height = screen.Bounds.Height / _fontSizeSelectDpiScale;
            // 48 + 2 is the outline's width (5 + 39 + 4) plus 2. horizonPos is how far the popup
            // would extend past the monitor's right edge. Example at scale 1 on a 1920-wide
            // monitor at X 0 with no HorizontalOffset: an anchor at X 1900 gives 50 - 0 - 20 = 30,
            // while an anchor at X 1000 gives -870, which is clamped to 0.
            var horizonOffset = (48 + 2) + this.HorizontalOffset;
            var horizonPos = horizonOffset - screen.Bounds.X - (screen_width - borderPoint.X);
            if (horizonPos < 0)
            {
                horizonPos = 0;
            }
            // The anchor's height measured from the top of its own monitor.
            var verticalBegginPos = (borderPoint.Y - screen.Bounds.Y / _fontSizeSelectDpiScale);
            // 243 is one more than the tallest point of the outline, which reaches y 242 including
            // the pointer. Example: on a 1080-high monitor, an anchor at 900 leaves 180 units, so
            // the pointer-at-bottom shape is used.
            if (screen_height - verticalBegginPos < 243)
            {
                // Outline traced clockwise from the top-left: top edge, rounded right corners,
                // then the bottom edge. The pointer tip on the bottom edge is at (25 + horizonPos,
                // 242), and its base spans x 20 to 30 + horizonPos.
                PathFigure pathFigure = new PathFigure();
                pathFigure.StartPoint = new Point(5, 5);

                pathFigure.Segments.Add(new LineSegment(new Point(5 + 39, 5), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(5 + 39 + 4, 5 + 4), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new LineSegment(new Point(5 + 39 + 4, 5 + 4 + 224), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(5 + 39, 5 + 4 + 224 + 4), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                var polyPoints = new Point[]{
	new Point(30 + horizonPos,5 + 4 + 224 + 4),
        new Point(25 + horizonPos,5 + 4 + 224 + 4 + 5),
        new Point(20 + horizonPos,5 + 4 + 224 + 4),
        new Point(5,5 + 4 + 224 + 4)
  };
                var it = new PolyLineSegment();
                it.Points = new PointCollection(polyPoints);
                pathFigure.Segments.Add(it);

                pathFigure.Segments.Add(new ArcSegment(new Point(0, 5 + 4 + 224), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new LineSegment(new Point(0, 5 + 4), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                var pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(pathFigure);
                this.BorderPath.Data = pathGeometry;

            }
            else
            {
                // Same rectangle, but with the pointer on the top edge. Its tip is at (25 +
                // horizonPos, 0), so the outline starts at y 5 below it.
                PathFigure pathFigure = new PathFigure();
                pathFigure.StartPoint = new Point(5, 5);
                var polyPoints = new Point[]{
 new Point(20+horizonPos,5),
      new Point(25+horizonPos,0),
      new Point(30+horizonPos,5),
      new Point(5+39,5)
};
                var it = new PolyLineSegment();
                it.Points = new PointCollection(polyPoints);
                pathFigure.Segments.Add(it);
                pathFigure.Segments.Add(new ArcSegment(new Point(5 + 39 + 4, 5 + 4), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new LineSegment(new Point(5 + 39 + 4, 5 + 4 + 224), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(5 + 39, 5 + 4 + 224 + 4), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new LineSegment(new Point(5, 5 + 4 + 224 + 4), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(0, 5 + 4 + 224), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new LineSegment(new Point(0, 5 + 4), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                var pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(pathFigure);
                this.BorderPath.Data = pathGeometry;
            }
        }
    }
}

/*
 * A popup holding a color palette (plColor) that reports the picked color key through
 * ColorBorderMouseUp and redraws its own outline each time it is toggled. ShowPopup converts the
 * anchor border's position into scale-divided screen units. From the room left below the anchor,
 * it chooses an outline with its pointer notch on either the bottom edge or the top edge. It also
 * shifts the notch right when 273 units would not fit to the right of the anchor.
 * SetSelectedColorBorder passes the highlighted key down to the palette.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Forms;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.UI
{
    public partial class ColorOnlyPopup : Popup
    {
        /// <summary>
        /// Raised by plColor_BorderMouseUp with the key of the color clicked in plColor.
        /// </summary>
        public event Action<string> ColorBorderMouseUp;
        /// <summary>
        /// The default is the Red6 theme brush, read once when the type is initialized, so a later
        /// theme change does not alter the default.
        /// </summary>
        public static readonly DependencyProperty BorderInBackgroudProperty =
                   DependencyProperty.Register("BorderInBackgroud", typeof(System.Windows.Media.Brush), typeof(ColorOnlyPopup), new PropertyMetadata(Theme.Brushes[BrushKeys.Red6]));
        public Brush BorderInBackgroud{
            get { return (Brush)GetValue(BorderInBackgroudProperty); }
            set { SetValue(BorderInBackgroudProperty, value); }
        }
        /// <summary>
        /// Divisor applied to screen coordinates and screen bounds in ShowPopup; it stays 1 until
        /// the constructor replaces it.
        /// </summary>
        private double _colorPopDpiScale = 1;
        public ColorOnlyPopup()
        {
            this.InitializeComponent();
            _colorPopDpiScale = OS.get_dpi_scale();
        }

        public void ShowPopup(Border border)
        {
            // This toggles rather than opens, so a second click on the anchor closes the popup;
            // the outline below is rebuilt on every call, including the one that closes it.
            IsOpen = !IsOpen;
            //为了使弹出框的尖端能够定位到按钮的基点，先获取相对于屏幕的坐标，继而得到border（相对于屏幕）的X原点，再加上button的宽度*，来保证鼠标点击的时候，弹出框仍然协调显示
            #region 为了跨界面，已修改
            Point po = border.PointToScreen(new Point(0, 24));
            po = new Point(po.X / _colorPopDpiScale, po.Y / _colorPopDpiScale);
            // Screen.FromPoint takes integers, so the divided coordinates are truncated; the
            // screen containing that point supplies the bounds used below.
            Screen screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)po.X, (int)po.Y));
            double screenWidth, screenHeight;
            screenWidth = screen.Bounds.Width / _colorPopDpiScale;
            screenHeight = screen.Bounds.Height / _colorPopDpiScale;
            double offset1;
            // Example with HorizontalOffset 0, Bounds.X 0, screenWidth 1920 and po.X 1800: 273 - 0
            // - 120 = 153, so the notch moves 153 units right. With po.X 500 the result is
            // negative and is clamped to 0, leaving the notch at x 20 to 30.
            offset1 = (this.HorizontalOffset + 273) - screen.Bounds.X - (screenWidth - po.X);
            if (offset1 < 0)
                offset1 = 0;
            // Room below the anchor in divided units: screenHeight 1080, Bounds.Y 0 and po.Y 900
            // give 180, which is under 300, so the outline with the notch on its bottom edge is
            // drawn.
            if ((screenHeight - (po.Y - screen.Bounds.Y / _colorPopDpiScale)) < 300)
            {
                //上箭头
                PathFigure pathFigure = new PathFigure();
                // The outline runs clockwise from (5,5) through the top, right, bottom and left
                // edges, with radius-4 arcs at the corners.
                pathFigure.StartPoint = new Point(5, 5);
                pathFigure.Segments.Add(new LineSegment(new Point(267, 5), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, isStroked: true));
                pathFigure.Segments.Add(new LineSegment(new Point(271, 290), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(267, 294), new Size(4, 4), 0, false, SweepDirection.Clockwise, isStroked: true));
                // The notch on the bottom edge is 10 units wide at y 294, with its tip 5 units
                // lower at x 25 + offset1.
                Point[] points = new Point[]
                {
                new Point(30+offset1,294),
                new Point(25+offset1,299),
                new Point(20+offset1,294),
                new Point(5,294),
                };

                PolyLineSegment polyline = new PolyLineSegment();
                polyline.Points = new PointCollection(points);

                pathFigure.Segments.Add(polyline);
                pathFigure.Segments.Add(new ArcSegment(new Point(0, 290), new Size(4, 4), 0, false, SweepDirection.Clockwise, isStroked: true));
                pathFigure.Segments.Add(new LineSegment(new Point(0, 9), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, isStroked: true));
                PathGeometry pathGe = new PathGeometry();
                pathGe.Figures.Add(pathFigure);
                // Assigning BorderPath.Data replaces the whole outline; nothing from the previous
                // call is kept.
                BorderPath.Data = pathGe;
            }
            else
            {
                //下箭头
                PathFigure pathFigure = new PathFigure();
                pathFigure.StartPoint = new Point(5, 5);
                // The notch on the top edge points up to y 0; otherwise the body is the same 271
                // by 289 shape as in the other branch.
                Point[] points = new Point[]
                {
                new Point(20+offset1,5),
                new Point(25+offset1,0),
                new Point(30+offset1,5),
                new Point(267,5),
                };
                PolyLineSegment polyline = new PolyLineSegment();
                polyline.Points = new PointCollection(points);
                pathFigure.Segments.Add(polyline);
                pathFigure.Segments.Add(new ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, isStroked: true));
                pathFigure.Segments.Add(new LineSegment(new Point(271, 290), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(267, 294), new Size(4, 4), 0, false, SweepDirection.Clockwise, isStroked: true));
                pathFigure.Segments.Add(new LineSegment(new Point(5, 294), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(0, 290), new Size(4, 4), 0, false, SweepDirection.Clockwise, isStroked: true));
                pathFigure.Segments.Add(new LineSegment(new Point(0, 9), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, isStroked: true));
                PathGeometry pathGe = new PathGeometry();
                pathGe.Figures.Add(pathFigure);
                BorderPath.Data = pathGe;
            }
            #endregion
        }

        /// <summary>
        /// Relays a key from plColor to ColorBorderMouseUp; with no subscriber, the click goes
        /// nowhere.
        /// </summary>
        private void plColor_BorderMouseUp(string brushKey)
        {
            ColorBorderMouseUp?.Invoke(brushKey);
        }

        public void SetSelectedColorBorder(string brushKey)
        {
            plColor.SetSelectedColorBorder(brushKey);
        }
    }
}

/*
 * The popup opened by ColorOpacityThicknessButton holds a color palette (CotPLColor), a row of
 * thickness choices in LineStackPanel and an opacity slider. It passes picks upward through
 * ColorBorderMouseUp and LineBorderMouseUp without storing them itself. The owner feeds its
 * accepted values back through SetSelectedColorBorder and SelectLineThickness, so the highlights
 * follow the owner's state. ShowPopup toggles the popup and redraws its 271-wide outline. The
 * pointer notch goes on the top edge, or on the bottom edge when there is no room below the anchor
 * and more above, and it moves right near the screen's right side.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    /// ColorOpacityThicknessPopup.xaml 的交互逻辑
    /// </summary>
    public partial class ColorOpacityThicknessPopup : Popup
    {
        public event Action<string> ColorBorderMouseUp;
        public event Action<int> LineBorderMouseUp;
        /// <summary>
        /// The default is the Red6 theme brush, taken once at type initialization;
        /// ColorOpacityThicknessButton overwrites it with the chosen key's brush.
        /// </summary>
        public static readonly DependencyProperty BorderInBackgroudProperty =
           DependencyProperty.Register("BorderInBackgroud", typeof(System.Windows.Media.Brush), typeof(ColorOpacityThicknessPopup), new PropertyMetadata(Theme.Brushes[BrushKeys.Red6]));

        public Brush BorderInBackgroud
        {
            get { return (Brush)GetValue(BorderInBackgroudProperty); }
            set { SetValue(BorderInBackgroudProperty, value); }
        }
        /// <summary>
        /// Divisor for screen positions and sizes in ShowPopup; it stays 1 until the constructor
        /// sets it.
        /// </summary>
        private double _colorOpThickDpiScale = 1;
        public ColorOpacityThicknessPopup()
        {
            this.InitializeComponent();
            _colorOpThickDpiScale = OS.get_dpi_scale();
            // Subscribed once here, so palette clicks reach ColorBorderMouseUp from construction
            // on.
            CotPLColor.BorderMouseUp += CotPLColor_BorderMouseUp;
        }

        private void CotPLColor_BorderMouseUp(string brushKey)
        {
            ColorBorderMouseUp?.Invoke(brushKey);
        }

        public void ShowPopup(Border border)
        {
            // The same call both opens and closes the popup; the outline is rebuilt either way.
            IsOpen = !IsOpen;
            //为了使弹出框的尖端能够定位到按钮的基点，先获取相对于屏幕的坐标，继而得到border（相对于屏幕）的X原点，再加上button的宽度*，来保证鼠标点击的时候，弹出框仍然协调显示
            #region 为了跨界面，已修改+
            Point po = border.PointToScreen(new Point(0,24));
            po = new Point(po.X / _colorOpThickDpiScale, po.Y / _colorOpThickDpiScale);
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)po.X, (int)po.Y));
            double screenWidth, screenHeight;
            screenWidth = screen.Bounds.Width / _colorOpThickDpiScale;
            screenHeight = screen.Bounds.Height / _colorOpThickDpiScale;
            double offset1;
            // Same shift rule as ColorOnlyPopup, but based on palettePop's HorizontalOffset. With
            // offset 0, Bounds.X 0, screenWidth 1920 and po.X 1750, 273 - 170 gives a shift of 103
            // units; negative results clamp to 0.
            offset1 = (this.palettePop.HorizontalOffset + 273) - screen.Bounds.X - (screenWidth - po.X);
            if (offset1 < 0)
                offset1 = 0;
            double height1, height2;
            // height1 is the room left below the anchor after a 431-unit outline. height2 is the
            // room above the border's top (po.Y minus the 24 added earlier) after the same
            // outline.
            height1 = screenHeight - po.Y - 431;
            height2 = po.Y - 24 - 431;
            // Example with screenHeight 1080: po.Y 800 gives height1 -151 and height2 345, so the
            // bottom-notch outline is chosen. po.Y 400 gives height1 249, which is not negative,
            // so the top notch is drawn.
            if (height1 < 0&&height2>height1)
            {
                //上箭头
                PathFigure pathFigure = new PathFigure();

                pathFigure.StartPoint = new Point(5, 5);
                pathFigure.Segments.Add(new LineSegment(new Point(267, 5), true));

                pathFigure.Segments.Add(new ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, isStroked: true));
                pathFigure.Segments.Add(new LineSegment(new Point(271, 421), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(267, 425), new Size(4, 4), 0, false, SweepDirection.Clockwise, isStroked: true));
                // The bottom-edge notch sits at y 425, with its tip 5 units lower at x 25 +
                // offset1; the body spans y 5 to 425.
                Point[] points = new Point[]
                {
                new Point(30+offset1,425),
                new Point(25+offset1,430),
                new Point(20+offset1,425),
                new Point(5,425),
                };
                PolyLineSegment polyline = new PolyLineSegment();
                polyline.Points = new PointCollection(points);
                pathFigure.Segments.Add(polyline);
                pathFigure.Segments.Add(new ArcSegment(new Point(0, 421), new Size(4, 4), 0, false, SweepDirection.Clockwise, isStroked: true));
                pathFigure.Segments.Add(new LineSegment(new Point(0, 9), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, isStroked: true));
                PathGeometry pathGe = new PathGeometry();
                pathGe.Figures.Add(pathFigure);
                BorderPath.Data = pathGe;
            }
            #endregion
            else
            {
                //下箭头
                PathFigure pathFigure = new PathFigure();

                pathFigure.StartPoint = new Point(5, 5);
                // The top-edge notch rises to y 0, followed by the same clockwise run of edges and
                // radius-4 corners.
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
                pathFigure.Segments.Add(new LineSegment(new Point(271, 421), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(267, 425), new Size(4, 4), 0, false, SweepDirection.Clockwise, isStroked: true));
                pathFigure.Segments.Add(new LineSegment(new Point(5, 425), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(0, 421), new Size(4, 4), 0, false, SweepDirection.Clockwise, isStroked: true));
                pathFigure.Segments.Add(new LineSegment(new Point(0, 9), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, isStroked: true));
                PathGeometry pathGe = new PathGeometry();
                pathGe.Figures.Add(pathFigure);
                BorderPath.Data = pathGe;
            }
        }

        public void SetSelectedColorBorder(string brushKey)
        {
            CotPLColor.SetSelectedColorBorder(brushKey);
        }

        public void SelectLineThickness(int thickness)
        {
            // Only Border children count, each compared by its Tag converted to int, so a Border
            // with no Tag matches thickness 0. Matching borders get F4 and all others get F1,
            // which clears any previous highlight.
            foreach (var item in LineStackPanel.Children)
            {
                if (item is Border)
                {
                    Border bdLine = item as Border;
                    if (Convert.ToInt32(bdLine.Tag) == thickness)
                    {
                        bdLine.Background = Theme.Brushes[BrushKeys.F4];
                    }
                    else
                    {
                        bdLine.Background = Theme.Brushes[BrushKeys.F1];
                    }
                }
            }
        }

        /// <summary>
        /// Hover feedback for the rectangles; MouseLeave restores C2.
        /// </summary>
        private void Rectangle_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Rectangle).Fill = Theme.Brushes[BrushKeys.Gray10];
        }

        private void Rectangle_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Rectangle).Fill = Theme.Brushes[BrushKeys.C2];
        }

        /// <summary>
        /// The clicked Border's Tag carries its thickness, so a Tag of 3 raises
        /// LineBorderMouseUp(3). ColorOpacityThicknessButton then sets LineThickness, which calls
        /// SelectLineThickness back here.
        /// </summary>
        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            int thickness = Convert.ToInt32((sender as Border).Tag);
            LineBorderMouseUp?.Invoke(thickness);
        }
    }
}

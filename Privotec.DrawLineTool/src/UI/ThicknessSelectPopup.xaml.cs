/*
 * A popup whose list reports a chosen integer and whose outline is redrawn as a callout pointing
 * at an anchor Border. Selecting a list item raises LineTypeSelectedEvent with the item's Tag
 * parsed as an int. ShowPopup toggles the open state and finds the screen under the anchor. It
 * then rebuilds BorderPath as a rounded rectangle with a small triangular notch, placed on the top
 * or bottom edge by the room left below the anchor and shifted right near the screen's right edge.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using PointHC = System.Drawing.Point;

namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    /// ThicknessSelectPopup.xaml 的交互逻辑
    /// </summary>
    public partial class ThicknessSelectPopup : System.Windows.Controls.Primitives.Popup
    {

        public event Action<int> LineTypeSelectedEvent;


        public ThicknessSelectPopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raises the event only when the selection is a ListBoxItem whose Tag parses as an int.
        /// Reselecting the item that is already selected raises no SelectionChanged, so the event
        /// does not fire again.
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((sender as System.Windows.Controls.ListBox).SelectedItem is ListBoxItem item)
            {
                if (item.Tag != null && Int32.TryParse(item.Tag.ToString(), out int value))
                {
                    this.LineTypeSelectedEvent?.Invoke(value);
                }
            }
        }


        /// <summary>
        /// 显示框
        /// </summary>
        /// <param name="border"></param>
        public void ShowPopup(Border border)
        {
            // This toggles, so a second call closes the popup; the outline below is rebuilt either
            // way.
            this.IsOpen = !this.IsOpen;
            // Screen position of a point 24 units below the Border's top-left corner;
            // Screen.FromPoint then picks the monitor that holds it.
            Point point = border.PointToScreen(new Point(0, 24));
            Screen screen = Screen.FromPoint(new PointHC((int)point.X, (int)point.Y));
            double xr = screen.Bounds.Width;
            double yb = screen.Bounds.Height;
            double offset = this.HorizontalOffset + 102;
            // This works out to HorizontalOffset + 102 minus the distance from the point to the
            // screen's right edge. Example: with a monitor at X 0 of width 1920, offset 0 and
            // point.X 1900, the result is 102 − 20 = 82. With point.X 1000 it is −818, which is
            // clamped to 0.
            double xstart = offset - screen.Bounds.X - (xr - point.X);

            if (xstart < 0)
            {
                xstart = 0;
            }

            // The space below the point on its screen. Under 110, the notch goes on the bottom
            // edge pointing down (height 1080 with point.Y 1000 leaves 80); otherwise it goes on
            // the top edge pointing up.
            if ((yb - (point.Y - screen.Bounds.Y)) < 110)
            {
                // A rounded rectangle from (0,5) to (96,104) with 4-unit corner arcs, traced
                // clockwise from (5,5).
                PathFigure figure = new PathFigure
                {
                    StartPoint = new Point(5, 5)
                };

                figure.Segments.Add(new LineSegment(new Point(92, 5), true));
                figure.Segments.Add(new ArcSegment(new Point(96, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                figure.Segments.Add(new LineSegment(new Point(96, 100), true));
                figure.Segments.Add(new ArcSegment(new Point(92, 104), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                // The bottom notch is 10 wide and 5 deep, with its apex at x 20 + xstart; the edge
                // then continues to (5,104).
                Point[] T_point = new Point[4];
                T_point[0] = new Point(25 + xstart, 104);
                T_point[1] = new Point(20 + xstart, 109);
                T_point[2] = new Point(15 + xstart, 104);

                T_point[3] = new Point(5, 104);
                PolyLineSegment triangle = new PolyLineSegment();
                triangle.Points = new PointCollection(T_point);
                figure.Segments.Add(triangle);

                figure.Segments.Add(new ArcSegment(new Point(0, 100), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(0, 9), true));

                figure.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                PathGeometry geo = new PathGeometry();
                geo.Figures.Add(figure);
                this.BorderPath.Data = geo;
                return;
            }
            {
                PathFigure figure = new PathFigure
                {
                    StartPoint = new Point(5, 5)
                };

                // The top notch has its apex at (25 + xstart, 0) and its base on the top edge at y
                // 5; the edge then runs on to (92,5).
                Point[] T_point = new Point[4];
                T_point[0] = new Point(20 + xstart, 5);
                T_point[1] = new Point(25 + xstart, 0);
                T_point[2] = new Point(30 + xstart, 5);
                T_point[3] = new Point(92, 5);

                PolyLineSegment triangle = new PolyLineSegment();
                triangle.Points = new PointCollection(T_point);
                figure.Segments.Add(triangle);

                figure.Segments.Add(new ArcSegment(new Point(96, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(96, 100), true));
                figure.Segments.Add(new ArcSegment(new Point(92, 104), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(5, 104), true));
                figure.Segments.Add(new ArcSegment(new Point(0, 100), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(0, 9), true));
                figure.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                PathGeometry geo = new PathGeometry();
                geo.Figures.Add(figure);
                this.BorderPath.Data = geo;
            }
        }

    }
}

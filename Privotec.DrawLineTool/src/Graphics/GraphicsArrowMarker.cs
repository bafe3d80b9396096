/*
 * Draws a trend arrow as a filled outline from _firstPoint (the tail) to _secondPoint (the tip),
 * with a text label in a padded box placed by the tail. Draw rebuilds the outline through
 * GetPathGeometry, keeps it in _pathGeometry and fills it with the background brush, then lays out
 * the label and optional key-point indices before the base drawing runs. GetPathGeometry picks a
 * head length and corner radius from the segment length, finds the two barbs with GetPoint1 and
 * GetPoint4 and the inner notches with GetPoint2 and GetPoint3, and trims every rounded corner
 * through GetAngleRoundPoints, which reads the shared _radius. Contains hit-tests against the
 * geometry and label rectangle left by the last Draw.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Privotec.DrawLineTool.Util;
using Privotec.DrawLineTool.Model;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    ///     绘制趋势箭头，就是一个带有箭头和文字带有背景的线图形，还带有两个KeyPoint,代表起始点和终点，文字相关代码来自GraphicsTextBase
    /// </summary>
    internal class GraphicsArrowMarker : GraphicsTextBase
    {
        /// <summary>
        /// Both handles start at the origin, which Contains treats as an unfinished arrow that
        /// cannot be hit.
        /// </summary>
        public GraphicsArrowMarker() : this(string.Empty, new Point(), new Point())
        {
        }

        /// <summary>
        /// Top-left corner of the label box; Draw recomputes it after the text is formatted, and it
        /// is kept between draws.
        /// </summary>
        private Point _rectanglePoistion;
        /// <summary>
        /// Corner radius of the rounded joints; GetPathGeometry sets it to 1, 2 or 3 from the
        /// segment length before any GetAngleRoundPoints call reads it, so that choice must stay
        /// ahead of the rounding steps.
        /// </summary>
        private double _radius = 2.0;

        public override int ID { get; } = (int)ToolType.ArrowMarker;

        public override string Name { get; } = "趋势箭头";

        /// <summary>
        /// Two handles: the tail (_firstPoint) and the arrow tip (_secondPoint).
        /// </summary>
        public override int HandleCount => 2;

        /// <summary>
        /// Takes the ArrowMarker defaults from the shared property manager; an empty text makes
        /// Draw show a placeholder only while the arrow is selected.
        /// </summary>
        public GraphicsArrowMarker(string text, Point start, Point end) : base(start, end)
        {
            TextContent = text;
            TextFontBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextFontBrushKey;
            TextFontFamilyName = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextFontFamilyName;
            TextBold = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextBold;
            TextFontSize = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextFontSize;
            TextUnderline = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextUnderline;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.BackgroundOpacity;
            // The line brush key is set to the background key, so the key-point indices and the
            // filled outline use the same brush key.
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.BackgroundBrushKey;
        }


        public override void Draw(DrawingContext drawingContext)
        {
            try
            {
                IsPointInPlotArea();
                //计算最重要的一点，如果超出区域过多那么直接不画出来了
                if (HalfGraphicsIsOutArea(_firstPoint, _secondPoint))
                {
                    // Nothing is drawn, so _pathGeometry and the label box keep the values from
                    // the last draw that got past this check.
                    return;
                }

                Shareable = true;

                // Fills the outline with no pen; this also refreshes _pathGeometry for Contains.
                DrawArrow(drawingContext);
                //带签名文字
                if (string.IsNullOrEmpty(TextContent))
                {
                    // An empty label shows a placeholder prompt only while selected; otherwise
                    // only the base drawing runs and the label box and key-point indices are
                    // skipped.
                    if (IsSelected)
                    {
                        // The placeholder is formatted with the box position from the previous
                        // draw; the box is moved below once FormattedText has a size.
                        CreateFormattedText("双击输入文字", _rectanglePoistion);
                    }
                    else
                    {
                        base.Draw(drawingContext);
                        return;
                    }
                }
                else
                {
                    CreateFormattedText(TextContent, _rectanglePoistion);
                }

                // Screen Y grows downward, so a tail below the tip puts the box 3 units under the
                // tail; otherwise the box sits above it with its bottom edge 3 units over the
                // tail.
                if (_firstPoint.Y > _secondPoint.Y)
                {
                    // The box is text width plus 16 wide, so shifting left by half the text width
                    // plus 8 centres it on the tail's X; text 40 wide at tail X 100 gives a box
                    // from 72 to 128.
                    _rectanglePoistion =
                        new Point(_firstPoint.X - FormattedText.Width / 2 - 8, _firstPoint.Y + 3);
                }
                else
                {
                    _rectanglePoistion =
                        new Point(_firstPoint.X - FormattedText.Width / 2 - 8,
                            _firstPoint.Y - 3 - FormattedText.Height - 11);
                }

                // The box pads the text by 8 on each side, 5 above and 6 below; Contains tests
                // this rectangle as well as the outline.
                TextTargetRectangle = new Rect(_rectanglePoistion,
                    new Size(FormattedText.Width + 16, FormattedText.Height + 11));

                TextLocation = new Point(_rectanglePoistion.X + 8, _rectanglePoistion.Y + 5);
                drawingContext.DrawText(FormattedText, TextLocation);

                //关键点的描画
                if (SettingKeyPoints)
                {
                    // Index 1 goes on the side of the tail away from the label box, and index 2
                    // just below the tip.
                    if (_firstPoint.Y > _secondPoint.Y)
                    {
                        DrawKeyPointIndex(drawingContext, 1,
                            new Point(_firstPoint.X - 5, _firstPoint.Y - 20), _lineBrush);
                    }
                    else
                    {
                        DrawKeyPointIndex(drawingContext, 1,
                            new Point(_firstPoint.X - 5, _firstPoint.Y + 6), _lineBrush);
                    }

                    DrawKeyPointIndex(drawingContext, 2,
                        new Point(_secondPoint.X - 5, _secondPoint.Y + 6), _lineBrush);
                }

                // Base drawing runs after the arrow, label and indices.
                base.Draw(drawingContext);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so a drawing failure does not reach the
                // caller.
                LogHelper.Quote.LogError("趋势箭头画线出错：" + ex.ToString());
            }
        }

        /// <summary>
        /// Determines if the Graphic contains the mouse point.
        /// </summary>
        /// <param name="point">The coord to check for inclusion in this shape.</param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            //判断如果没有画完全
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }

            // An arrow skipped by Draw for being out of area cannot be hit either.
            if (HalfGraphicsIsOutArea(_firstPoint, _secondPoint))
            {
                return false;
            }

            // Builds the outline on demand when Contains runs before any Draw; afterwards the
            // geometry from the last Draw is reused.
            if (_pathGeometry == null)
            {
                _pathGeometry = GetPathGeometry();
            }

            //由于中间是被截掉了所以确定有点不一样
            if (_pathGeometry.FillContains(point, LineHitTestWidth, ToleranceType.Absolute))
            {
                return true;
            }

            // Outside the outline, a point inside the label box from the last Draw still counts as
            // a hit.
            return TextTargetRectangle.Contains(point);
        }

        /// <summary>
        /// Draws an arrow.
        /// </summary>
        private void DrawArrow(DrawingContext drawingContext)
        {
            _pathGeometry = GetPathGeometry();
            drawingContext.DrawGeometry(_backgroundBrush, null, _pathGeometry);
        }

        private PathGeometry GetPathGeometry()
        {
            //1. 首先确认了整体的箭头的样式
            PathFigure paths = new PathFigure();

            // Tail-to-tip length, which decides the head length and corner radius.
            double distance = Math.Sqrt((_secondPoint.Y - _firstPoint.Y) * (_secondPoint.Y - _firstPoint.Y) +
                                        (_secondPoint.X - _firstPoint.X) * (_secondPoint.X - _firstPoint.X));

            // Quadratic head length: at distance 200 it gives -13.29 + 88.8 - 10.5 = 65.0, at 80
            // about 22.9; it peaks near 138 around distance 668, so the cap below takes over
            // there.
            double distanceTemp = -0.0003323 * distance * distance + 0.444 * distance - 10.5;

            // Long or peaked arrows get a 130 head with radius 3, arrows shorter than 80 a fixed
            // 22 head with radius 1, all others the formula with radius 2; the distance>900 test
            // comes first, so very long arrows always take the cap.
            if (distance>900||distanceTemp>130)
            {
                distanceTemp = 130;
                _radius = 3.0;
            }
            else if (distance<80)
            {
                distanceTemp = 22;
                _radius = 1;
            }
            else
            {
                _radius = 2.0;
            }
          
            //R为长度,g传进来其实并没有用
            double ktemp = distanceTemp / 3;
            // g carries the angle in degrees that GetPoint1 computes on to GetPoint2; GetPoint4
            // then overwrites it for GetPoint3, so this call order matters.
            double g = 0;
            // First barb, distanceTemp away from the tip.
            Point point1 =GetPoint1(distanceTemp,ref g);

            Point round1;
            Point round2;
            // Trims _radius off both ends of the tip-to-barb edge so arcs can round the tip and
            // barb corners.
            GetAngleRoundPoints(_secondPoint, point1, out round1, out round2);


            // The figure runs from just inside the tip: tip to barb 1, round barb 1, to notch 1,
            // to the tail, round the tail, to notch 2, to barb 2, round barb 2, back to the tip,
            // round the tip to the start; the notches stay sharp.
            paths.StartPoint = round1;

            paths.Segments.Add(new LineSegment(round2, true));//辅助图像,2结束点

            // Inner notch on the first side, ktemp (a third of the head length, 21.7 for a 65
            // head) from the barb.
            Point point5 = GetPoint2(point1,ktemp,g);

            Point round3;
            Point round4;
            // The arc from the trimmed edge end to the start of the barb-to-notch edge rounds the
            // corner at point1; every arc uses _radius in both axes and a clockwise sweep.
            GetAngleRoundPoints(point1, point5, out round3, out round4);
            paths.Segments.Add(new ArcSegment(round3, new Size(_radius, _radius), 0,
                false, SweepDirection.Clockwise, true));//辅助图像开启第二个弧开始点
            paths.Segments.Add(new LineSegment(point5, true));
            //3.增加贝塞尔垂线坐标1
            Point round3temp;
            Point round4temp;
            // Only round4temp, _radius short of the tail, is used, so the next arc can round the
            // tail.
            GetAngleRoundPoints(point5, _firstPoint, out round3temp, out round4temp);
            paths.Segments.Add(new LineSegment(round4temp, true));

            //4.增加贝塞尔垂线坐标2
            Point point4 = GetPoint4(distanceTemp,ref g);
            // Second notch, from the second barb, using the angle GetPoint4 just wrote into g.
            Point point3 =GetPoint3(point4,ktemp,g);

            Point round5;
            Point round6;
            GetAngleRoundPoints(_firstPoint, point3, out round5, out round6);

            paths.Segments.Add(new ArcSegment(round5, new Size(_radius, _radius), 0,
                false, SweepDirection.Clockwise, true));//辅助图像第二个弧结束点
            paths.Segments.Add(new LineSegment(point3, true));
            //最后一根线效果为空心三角形的长线的效果
            Point round7;
            Point round8;
            // Only round8, _radius before point4, is used, ending the notch-to-barb edge where the
            // barb arc starts.
            GetAngleRoundPoints(point3, point4, out round7, out round8);
            paths.Segments.Add(new LineSegment(round8, true));
            //最后一根线突然转弯
            Point round9;
            Point round10;
            GetAngleRoundPoints(point4, _secondPoint, out round9, out round10);
            paths.Segments.Add(new ArcSegment(round9, new Size(_radius, _radius), 0,
                false, SweepDirection.Clockwise, true));//辅助图像结束第三个弧开始点
            paths.Segments.Add(new LineSegment(round10, true));

            // The closing arc rounds the tip and lands exactly on round1, so the figure ends where
            // it began.
            paths.Segments.Add(new ArcSegment(round1, new Size(_radius, _radius), 0,
                false, SweepDirection.Clockwise, true));//辅助图像结束第三个弧结束点


            // The same geometry object is drawn by DrawArrow and, through _pathGeometry,
            // hit-tested by Contains.
            var skeletonGeometry = new PathGeometry
            {
                Figures = {paths}
            };

            return skeletonGeometry;
        }

        /// <summary>
        /// 第一个点坐标,用来划横线的
        /// </summary>
        /// <param name="r"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        private Point GetPoint1( double r,ref double angle)
        {
            // Four direction cases from tail to tip, with screen Y down; each measures the shaft
            // angle with Atan of a positive ratio, subtracts 30 degrees and places the barb r from
            // the tip along that rotated direction back toward the tail. Tip up-right at 45
            // degrees: angle 15, barb at (tip.X - 0.259r, tip.Y + 0.966r).
            if (_secondPoint.Y < _firstPoint.Y && _secondPoint.X > _firstPoint.X)
            {
                var k = (_secondPoint.X - _firstPoint.X) / (_firstPoint.Y - _secondPoint.Y);
                // The angle stays in degrees and is handed back through the ref parameter for
                // GetPoint2.
                angle = Math.Atan(k) / Math.PI * 180 - 30;
                var d = angle * Math.PI / 180;
                var newX = _secondPoint.X - Math.Sin(d) * r;
                var newY = _secondPoint.Y + Math.Cos(d) * r;
                return new Point(newX, newY);
            }

            // Tip to the right and level or lower: the ratio is a slope against the X axis, so Cos
            // and Sin swap roles compared with the case above.
            if (_secondPoint.Y >= _firstPoint.Y && _secondPoint.X > _firstPoint.X)
            {
                var k = (_secondPoint.Y - _firstPoint.Y) / (_secondPoint.X - _firstPoint.X);
                angle = Math.Atan(k) / Math.PI * 180 - 30;
                var d = angle * Math.PI / 180;
                var newX = _secondPoint.X - Math.Cos(d) * r;
                var newY = _secondPoint.Y - Math.Sin(d) * r;
                return new Point(newX, newY);
            }

            // Tip lower and to the left, or straight below.
            if (_secondPoint.Y > _firstPoint.Y && _secondPoint.X <= _firstPoint.X)
            {
                var k = (_firstPoint.X - _secondPoint.X) / (_secondPoint.Y - _firstPoint.Y);
                angle = Math.Atan(k) / Math.PI * 180 - 30;
                var d = angle * Math.PI / 180;
                var newX = _secondPoint.X + Math.Sin(d) * r;
                var newY = _secondPoint.Y - Math.Cos(d) * r;
                return new Point(newX, newY);
            }

            // Remaining case, tip level or higher and to the left or straight above; straight
            // above makes the ratio infinite, and Atan of it gives 90 degrees.
            var k1 = (_firstPoint.Y - _secondPoint.Y) / (_firstPoint.X - _secondPoint.X);
            angle = Math.Atan(k1) / Math.PI * 180 - 30;
            var d1 = angle * Math.PI / 180;
            var newX1 = _secondPoint.X + Math.Cos(d1) * r;
            var newY1 = _secondPoint.Y + Math.Sin(d1) * r;
            return new Point(newX1, newY1);
        }

        private Point GetPoint2(Point Point, double r, double angle)
        {
            // Steps r from the barb along (53 + angle) degrees in the up-right case and (37 -
            // angle) degrees in the others, with signs set per case; the case tests match
            // GetPoint1, so the angle passed in comes from the same case.
            if (_secondPoint.Y < _firstPoint.Y && _secondPoint.X > _firstPoint.X)
            {
                var d = (53 + angle) * Math.PI / 180;
                var newX = Point.X - Math.Cos(d) * r;
                var newY = Point.Y - Math.Sin(d) * r;
                return new Point(newX, newY);
            }

            if (_secondPoint.Y >= _firstPoint.Y && _secondPoint.X > _firstPoint.X)
            {
                var d = (37 - angle) * Math.PI / 180;
                var newX = Point.X + Math.Cos(d) * r;
                var newY = Point.Y - Math.Sin(d) * r;
                return new Point(newX, newY);
            }

            if (_secondPoint.Y > _firstPoint.Y && _secondPoint.X <= _firstPoint.X)
            {
                var d = (37 - angle) * Math.PI / 180;
                var newX = Point.X + Math.Sin(d) * r;
                var newY = Point.Y + Math.Cos(d) * r;
                return new Point(newX, newY);
            }
            var dtemp = (37 - angle) * Math.PI / 180;
            var newXtemp = Point.X - Math.Cos(dtemp) * r;
            var newYtemp = Point.Y + Math.Sin(dtemp) * r;
            return new Point(newXtemp, newYtemp);
        }

        /// <summary>
        /// Mirror of GetPoint2 for the second barb, using the angle from GetPoint4 and the same
        /// case tests.
        /// </summary>
        private Point GetPoint3(Point Point, double r, double angle)
        {
            if (_secondPoint.Y < _firstPoint.Y && _secondPoint.X > _firstPoint.X)
            {
                var d = (53 + angle) * Math.PI / 180;
                var newX = Point.X + Math.Sin(d) * r;
                var newY = Point.Y + Math.Cos(d) * r;
                return new Point(newX, newY);
            }

            if (_secondPoint.Y >= _firstPoint.Y && _secondPoint.X > _firstPoint.X)
            {
                var d = (37 - angle) * Math.PI / 180;
                var newX = Point.X - Math.Sin(d) * r;
                var newY = Point.Y + Math.Cos(d) * r;
                return new Point(newX, newY);
            }

            if (_secondPoint.Y > _firstPoint.Y && _secondPoint.X <= _firstPoint.X)
            {
                var d = (37 - angle) * Math.PI / 180;
                var newX = Point.X - Math.Cos(d) * r;
                var newY = Point.Y - Math.Sin(d) * r;
                return new Point(newX, newY);
            }
            var dtemp = (37 - angle) * Math.PI / 180;
            var newXtemp = Point.X + Math.Sin(dtemp) * r;
            var newYtemp = Point.Y - Math.Cos(dtemp) * r;
            return new Point(newXtemp, newYtemp);
        }

        /// <summary>
        /// 点4的坐标
        /// </summary>
        /// <param name="r"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        private Point GetPoint4(double r, ref double angle)
        {
            // Second barb, r from the tip on the other side of the shaft; the right-and-down case
            // measures from the vertical as 90 - atan - 30.
            if (_secondPoint.Y < _firstPoint.Y && _secondPoint.X > _firstPoint.X)
            {
                var k = (_firstPoint.Y - _secondPoint.Y) / (_secondPoint.X - _firstPoint.X);
                angle = Math.Atan(k) / Math.PI * 180 - 30;
                var d = angle * Math.PI / 180;
                var newX = _secondPoint.X - Math.Cos(d) * r;
                var newY = _secondPoint.Y + Math.Sin(d) * r;
                return new Point(newX, newY);
            }

            if (_secondPoint.Y >= _firstPoint.Y && _secondPoint.X > _firstPoint.X)
            {
                var k = (_secondPoint.Y - _firstPoint.Y) / (_secondPoint.X - _firstPoint.X);
                angle = 90 - Math.Atan(k) / Math.PI * 180- 30;
                var d = angle * Math.PI / 180;
                var newX = _secondPoint.X - Math.Sin(d) * r;
                var newY = _secondPoint.Y - Math.Cos(d) * r;
                return new Point(newX, newY);
            }

            if (_secondPoint.Y > _firstPoint.Y && _secondPoint.X <= _firstPoint.X)
            {
                var k = (_secondPoint.Y - _firstPoint.Y) / (_firstPoint.X - _secondPoint.X);
                angle = Math.Atan(k) / Math.PI * 180 - 30;
                var d = angle * Math.PI / 180;
                var newX = _secondPoint.X + Math.Cos(d) * r;
                var newY = _secondPoint.Y - Math.Sin(d) * r;
                return new Point(newX, newY);
            }
            {
                // Fallback for a tip level or higher and to the left; a level tip makes the ratio
                // infinite, and Atan gives 90 degrees.
                var k = (_firstPoint.X - _secondPoint.X) / (_firstPoint.Y - _secondPoint.Y);
                angle = Math.Atan(k) / Math.PI * 180 - 30;
                var d = angle * Math.PI / 180;
                var newX = _secondPoint.X + Math.Sin(d) * r;
                var newY = _secondPoint.Y + Math.Cos(d) * r;
                return new Point(newX, newY);
            }

          
        }

        /// <summary>
        /// 获取弧所用到的两个点，第一个是外面点，第二个是交集点
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="round1"></param>
        /// <param name="round2"></param>
        private void GetAngleRoundPoints(
            Point point1, Point point2, out Point round1, out Point round2)
        {
            // realLength is the squared length; each offset is |delta| * _radius / length, so
            // round1 moves _radius from point1 toward point2 and round2 _radius from point2 toward
            // point1. Example, (0,0) to (3,4) with radius 2: offsets 1.2 and 1.6, giving (1.2,1.6)
            // and (1.8,2.4).
            var realLength = (point1.X - point2.X) * (point1.X - point2.X) +
                             (point1.Y - point2.Y) * (point1.Y - point2.Y);
            //正x正y
            if (point2.X > point1.X)
            {
                var x = Math.Sqrt((point1.X - point2.X) * (point1.X - point2.X) * _radius * _radius / realLength);
                var y = Math.Sqrt((point1.Y - point2.Y) * (point1.Y - point2.Y) * _radius * _radius / realLength);
             
                var xRound1 = point1.X + x;
                var xRound2 = point2.X - x;

                // The Y offsets follow the direction in Y; with equal Y the offset is zero either
                // way.
                if (point2.Y > point1.Y)
                {
                    var yRound1 = point1.Y + y;
                    round1 = new Point(xRound1, yRound1);
                    var yRound2 = point2.Y - y;
                    round2 = new Point(xRound2, yRound2);
                    return;
                }

                var yRound1t = point1.Y - y;
                round1 = new Point(xRound1, yRound1t);
                var yRound2t = point2.Y + y;
                round2 = new Point(xRound2, yRound2t);
                return;
            }

            // A vertical segment is handled without the division, which also covers two identical
            // points, where realLength is zero.
            if (point2.X == point1.X)
            {
                if (point2.Y > point1.Y)
                {
                    round1 = new Point(point1.X, point1.Y + _radius);
                    round2 = new Point(point2.X, point2.Y - _radius);
                    return;
                }

                round1 = new Point(point1.X, point1.Y - _radius);
                round2 = new Point(point2.X, point2.Y + _radius);
                return;
            }

            //其他情况(point2.X < point1.X)
            var xtemp = Math.Sqrt((point1.X - point2.X) * (point1.X - point2.X) * _radius * _radius / realLength);
            var ytemp = Math.Sqrt((point1.Y - point2.Y) * (point1.Y - point2.Y) * _radius * _radius / realLength);
            // Mirror of the first branch for a segment pointing left, with the X offsets applied
            // the opposite way.
            var xRound1t = point1.X - xtemp;
            var xRound2t = point2.X + xtemp;

            if (point2.Y > point1.Y)
            {
                var yRound1 = point1.Y + ytemp;
                round1 = new Point(xRound1t, yRound1);
                var yRound2 = point2.Y - ytemp;
                round2 = new Point(xRound2t, yRound2);
                return;
            }

            var yRound1t1 = point1.Y - ytemp;
            round1 = new Point(xRound1t, yRound1t1);
            var yRound2t1 = point2.Y + ytemp;
            round2 = new Point(xRound2t, yRound2t1);
        }
    }
}

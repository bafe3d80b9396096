/*
 * Draws a polyline whose vertices live in one list, mirrored in KeyPoints, with one handle per
 * vertex. It starts with two vertices, and AddLinePoint and RemoveLastLinePoint grow or shrink
 * both lists together while drawing. Draw and Contains skip the shape when all vertices lie past
 * one plot edge. Otherwise Draw paints each segment and can label every vertex with its price, its
 * index, or both. Dragging moves every vertex, a handle move changes one vertex, and
 * ReSetKeyPoints copies restored key points back into the vertex list.
 */
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.UI;
using Privotec.DrawLineTool.Util;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// A polyline with any number of vertices. Each vertex is a handle, and KeyPoints mirrors
    /// _linePoints one to one.
    /// </summary>
    public class GraphicsPathLine : GraphicsBase
    {
        public override int HandleCount
        {
            get
            {
                // The handle count follows the vertex count, so it grows with each added point.
                return _linePoints.Count;
            }
        }

        public override int ID { get; } = (int)ToolType.PathLine;

        public override string Name { get; } = "折线";

        /// <summary>
        /// Vertices in screen coordinates, in drawing order; index i is handle i + 1.
        /// </summary>
        private List<Point> _linePoints = new List<Point>();

        public GraphicsPathLine() : this(new Point(), new Point()) { }

        public GraphicsPathLine(Point first, Point second)
        {
            _linePoints.Add(first);
            _linePoints.Add(second);
            // KeyPoints is filled right after the two vertices are added, so both lists start out
            // equal.
            this.ReloadKeyPointsList();

            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.DashLineType;
            this.IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.PathLine.IsShowTextMark;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            if (this.IsOutArea())
                return;

            // One digit format serves every price label in this pass.
            var digit = ChartFunction.GetDigit();
            //画线
            for (int i = 0; i < _linePoints.Count - 1; i++)
            {
                //修正相同点的情况
                if (_linePoints[i] == _linePoints[i + 1])
                {
                    // Equal neighbours are nudged by one pixel diagonally so the segment has
                    // length. This changes the stored point during drawing.
                    _linePoints[i + 1] = new Point(_linePoints[i + 1].X + 1, _linePoints[i + 1].Y + 1);
                }

                // Each segment is drawn after any nudge, so it always has nonzero length.
                this.DrawTwoPointLine(drawingContext, _linePen, _linePoints[i], _linePoints[i + 1]);

                // Labels show the price, the vertex index, or both. A vertex is labelled on the
                // side away from the next segment: below when the line rises, above otherwise.
                if (IsShowTextMark == true || SettingKeyPoints)
                {
                    // Each segment labels its own start vertex, so vertices 1 to n-1 are labelled
                    // here and the last vertex in the branch further down.
                    string text = string.Empty;
                    if (IsShowTextMark == true && SettingKeyPoints)
                    {
                        text = this.ChartFunction.GetYValueByMouseY(_linePoints[i].Y).ToString(digit);
                        // Example: the third vertex at a price of 12.5, with a two-decimal digit
                        // format, shows as #3：12.50.
                        text = string.Format("#{0}：{1}", i + 1, text);
                    }
                    else if (IsShowTextMark == true)
                    {
                        text = this.ChartFunction.GetYValueByMouseY(_linePoints[i].Y).ToString(digit);
                    }
                    else if (SettingKeyPoints)
                    {
                        text = string.Format("#{0}", i + 1);
                    }

                    FormattedText formattedTextSize = DrawLineChartHelpers.GetFormattedText(
                    text,
                    this._lineBrush,
                    Theme.Fonts[FontKeys.Smaller]);

                    //显示文本的位置
                    //上面显示文本
                    if (_linePoints[i + 1].Y < _linePoints[i].Y)
                    {
                        // Screen Y grows downward, so a smaller next Y means the line rises, and
                        // the label goes 5 px below the vertex, centred on its X.
                        var point = new Point(_linePoints[i].X - formattedTextSize.Width / 2, _linePoints[i].Y + 5);
                        drawingContext.DrawText(formattedTextSize, point);
                    }
                    //显示文本在下面
                    else
                    {
                        var point = new Point(_linePoints[i].X - formattedTextSize.Width / 2, _linePoints[i].Y - formattedTextSize.Height - 5);
                        drawingContext.DrawText(formattedTextSize, point);
                    }

                    //结束点的tag显示
                    if (i == _linePoints.Count - 2)
                    {
                        // The final vertex is labelled only on the last segment, where i = Count -
                        // 2, and is numbered i + 2. Example: with four vertices this runs at i = 2
                        // and shows #4.
                        string text1 = string.Empty;
                        if (IsShowTextMark == true && SettingKeyPoints)
                        {
                            text1 = this.ChartFunction.GetYValueByMouseY(_linePoints[i + 1].Y).ToString(digit);
                            text1 = string.Format("#{0}：{1}", i + 2, text1);
                        }
                        else if (IsShowTextMark == true)
                        {
                            text1 = this.ChartFunction.GetYValueByMouseY(_linePoints[i + 1].Y).ToString(digit);
                        }
                        else if (SettingKeyPoints)
                        {
                            text1 = string.Format("#{0}", i + 2);
                        }

                        System.Windows.Media.FormattedText formattedTextSize1 = DrawLineChartHelpers.GetFormattedText(
                        text1,
                        this._lineBrush,
                        Theme.Fonts[FontKeys.Smaller]);

                        // The end label goes on the side away from the incoming segment: below
                        // when the previous vertex is higher on screen, above otherwise. Example:
                        // (0,100) to (10,50) puts it above, at 50 minus the text height minus 5.
                        if (_linePoints[i].Y < _linePoints[i + 1].Y)
                        {
                            var point = new Point(_linePoints[i + 1].X - formattedTextSize1.Width / 2, _linePoints[i + 1].Y + 5);
                            drawingContext.DrawText(formattedTextSize1, point);
                        }
                        else
                        {
                            var point = new Point(_linePoints[i + 1].X - formattedTextSize1.Width / 2, _linePoints[i + 1].Y - formattedTextSize1.Height - 5);
                            drawingContext.DrawText(formattedTextSize1, point);
                        }
                    }
                }
            }

            // Any polyline that gets this far is marked shareable, with no crossing test of the
            // kind the straight-line tools use.
            this.Shareable = true;

            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // With an empty list the area test is skipped. With one vertex the loop runs zero
            // times and the result is false.
            if (_linePoints.Count > 0)
            {
                if (this.IsOutArea())
                    return false;

                for (int i = 0; i < _linePoints.Count - 1; i++)
                {
                    // Segments are tested in order, and the first hit returns.
                    if (IsContainsPoint(point, _linePoints[i], _linePoints[i + 1]))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            //增加移动边界逻辑
            var pointsX = new System.Collections.Generic.List<double>();
            // Every vertex X goes into the boundary check, so a drag is refused as a whole and
            // never partly applied.
            foreach (var point in this._linePoints)
            {
                pointsX.Add(point.X);
            }
            if (!CanMove(pointsX, deltaX, true))
            {
                return;
            }

            for (int i = 0; i < this._linePoints.Count; i++)
            {
                this._linePoints[i] = new Point(this._linePoints[i].X + deltaX, this._linePoints[i].Y + deltaY);
            }

            // KeyPoints is rebuilt from the moved vertices.
            this.ReloadKeyPointsList();
        }


        /// <summary>
        /// Handle numbers start at 1, and a number above the vertex count throws.
        /// </summary>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            // Example: handle 1 maps to vertex index 0.
            AnchorPoint.Point = this._linePoints[handleNumber - 1];
            return AnchorPoint;
        }

        public override System.Windows.Input.Cursor GetHandleCursor(int handleNumber)
        {
            // Every positive handle number gets the diagonal resize cursor; 0 or below gets the
            // default cursor.
            if (handleNumber > 0)
            {
                return Cursors.SizeNWSE;
            }

            return HelperFunctions.DefaultCursor;
        }

        public override void MoveHandleTo(System.Windows.Point point, int handleNumber)
        {
            // Only handles that exist can move. The point is corrected first, and KeyPoints is
            // rebuilt whole if the two lists have drifted apart.
            if (this._linePoints.Count > handleNumber - 1)
            {
                //修正mouse point
                point = this.FixMousePoint(point, true);
                _linePoints[handleNumber - 1] = point;

                if (_linePoints.Count != this.KeyPoints.Count)
                {
                    this.ReloadKeyPointsList();
                }
                else
                {
                    KeyPoints[handleNumber - 1] = point;
                }
            }
        

        }

        public override void ReloadKeyPointsList()
        {
            // KeyPoints is cleared and refilled in vertex order, so index i means the same vertex
            // in both lists.
            this.KeyPoints.Clear();
            this.KeyPoints.AddRange(this._linePoints);
        }

        /// <summary>
        /// Restored key points overwrite or append vertices but never remove extra ones. For a
        /// cross-period line with more vertices than key points, the last vertex is corrected
        /// again.
        /// </summary>
        public override bool ReSetKeyPoints()
        {
            if (this.KeyPoints.Count > 0)
            {
                for (int i = 0; i < this.KeyPoints.Count; i++)
                {
                    if (this._linePoints.Count > i)
                    {
                        this._linePoints[i] = this.KeyPoints[i];
                    }
                    else
                    {
                        this._linePoints.Add(this.KeyPoints[i]);
                    }
                }

                // Example: three vertices and two restored key points overwrite vertices 1 and 2
                // and keep vertex 3. With IsCrossPeriodLine set, vertex 3 then goes through
                // FixMousePoint again.
                if (this.IsCrossPeriodLine && this.KeyPoints.Count < this._linePoints.Count)
                {
                    this._linePoints[this._linePoints.Count - 1] = this.FixMousePoint(this._linePoints[this._linePoints.Count - 1], true);
                }

                // KeyPoints then takes the full vertex list, so it can end up longer than what was
                // restored.
                this.ReloadKeyPointsList();
                return true;
            }

            // With no key points the vertices stay as they are and the method returns false.
            return false;
        }

        /// <summary>
        /// 判断图形是否超出边界
        /// </summary>
        /// <returns></returns>
        private bool IsOutArea()
        {
            // The shape counts as outside only when every vertex is past the same edge. With no
            // vertices, Min and Max throw.
            var plotArea = this.ChartFunction.PlotAreaData().GetPlotArea();

            // A smallest X beyond the right edge means every vertex lies right of the plot. The
            // next three checks do the same for below, left and above.
            if (this._linePoints.Min(x => x.X) > plotArea.Right)
            {
                return true;
            }

            if (this._linePoints.Min(x => x.Y) > plotArea.Bottom)
            {
                return true;
            }

            if (this._linePoints.Max(x => x.X) < plotArea.Left)
            {
                return true;
            }

            if (this._linePoints.Max(x => x.Y) < plotArea.Top)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 添加折线点
        /// </summary>
        /// <param name="point"></param>
        public void AddLinePoint(Point point)
        {
            // The new vertex goes into both lists without FixMousePoint, which keeps the two lists
            // the same length.
            this._linePoints.Add(point);
            this.KeyPoints.Add(point);
        }

        /// <summary>
        ///  移出上一个点
        /// </summary>
        public void RemoveLastLinePoint()
        {
            // Both lists lose their last entry. On empty lists RemoveAt throws
            // ArgumentOutOfRangeException, and nothing here stops the count falling below two.
            this._linePoints.RemoveAt(_linePoints.Count - 1);
            this.KeyPoints.RemoveAt(KeyPoints.Count - 1);
        }
    }
}

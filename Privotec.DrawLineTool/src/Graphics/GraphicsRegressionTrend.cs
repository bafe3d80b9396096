/*
 * Fits a least-squares line to the price series between the two anchors' x positions and replaces
 * the anchors with that line's end points. It then draws a band of parallel lines offset from the
 * fitted line by multiples of the fit's residual spread. SetRegressionPoint chooses candle or
 * intraday trend data, computes the fit in screen coordinates and stores the root-mean-square
 * residual in _offsetY. It is called whenever a handle moves, the drawing is dragged or key points
 * are reset. Draw rebuilds _regressionLinePoints from _offsetY and the checked line configs, and
 * Contains hit-tests against that list, so hit results reflect the last Draw. Until a fit has
 * produced a non-zero _offsetY, the shape is drawn and hit-tested as a plain segment.
 */
using Drawing.Abstraction.Interface;
using Privotec.Core;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.UI;
using Privotec.DrawLineTool.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Privotec.DrawLineTool.Graphics
{
    /// <summary>
    /// 线性回归带(两组平行线)
    /// </summary>
    class GraphicsRegressionTrend : GraphicsMultiScaleLinesBase
    {
        public override int ID => (int)ToolType.RegressionTrend;
        public override string Name => "线性回归带";

        /// <summary>
        /// Root-mean-square vertical distance, in screen pixels, between the price points and the
        /// fitted line. It is multiplied by each config's Scale to place the band lines. It stays 0
        /// until a fit runs.
        /// </summary>
        private double _offsetY;//偏移量
        /// <summary>
        /// The x of the last handle move that was accepted. MoveHandleTo ignores moves whose
        /// corrected x equals this value.
        /// </summary>
        private double _lastMouseX;

        public GraphicsRegressionTrend() : this(new Point(), new Point())
        {
        }

        /// <summary>
        /// 回归线画法需要
        /// </summary>
        private List<LinePropertyConfig> _regressionLinePoints = new List<LinePropertyConfig>();
        /// <summary>
        /// Seeds _lastMouseX with the end x and loads the shared RegressionLine defaults. If the
        /// shared config list is empty, it is first filled, which changes the shared defaults for
        /// later instances too.
        /// </summary>
        public GraphicsRegressionTrend(Point start, Point end) : base(start, end)
        {
            _lastMouseX = end.X;
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LineThickness;
            IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.IsExtendLeftLine;
            IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.IsExtendRightLine;

            if (NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LinePropertyConfigs.Count == 0)
            {
                NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.InitLinePropertyConfigs();
            }
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LinePropertyConfigs);
        }

        #region IGraphics成员
        /// <summary>
        /// Without any extension, the shape is skipped when its anchors lie outside the area.
        /// </summary>
        public override void Draw(DrawingContext drawingContext)
        {
            if (!IsExtendLeftLine && !IsExtendRightLine)
            {
                if (FixedGraphicsIsOutArea(_firstPoint, _secondPoint))
                {
                    return;
                }
            }
            // The band list is rebuilt on every draw. Contains reads whatever this pass leaves in
            // it.
            _regressionLinePoints.Clear();

            // NaN or 0 means no fit has been stored yet, for example on a deputy chart or before
            // the data allowed a fit. In that case only the raw segment between the anchors is
            // drawn.
            if (double.IsNaN(_offsetY) || _offsetY == 0)
            {
                DrawLineSegment(drawingContext);
            }
            else
            {
                // The order matters: the band list must be built before the background and lines
                // are drawn from it.
                UpdateCheckedLineConfigPoint(_offsetY, _firstPoint, _secondPoint);
                DrawBackground(drawingContext);
                DrawLines(drawingContext);
                DrawKeyPointIndexMark(drawingContext);
            }
            base.Draw(drawingContext);
        }

        /// <summary>
        /// An anchor at the origin is treated as a drawing that has not been placed yet.
        /// </summary>
        public override bool Contains(Point point)
        {
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }
            // Before a fit exists, hit testing matches the plain-segment drawing path.
            if (double.IsNaN(_offsetY) || _offsetY == 0)
            {
                return IsLineSegementContain(point);
            }
            // An empty list means Draw has not built the band since the fit, so nothing can be hit
            // yet.
            if (_regressionLinePoints.Count == 0)
            {
                return false;
            }
            // Tests every band line, including the centre line, as last built by Draw.
            foreach (var item in _regressionLinePoints)
            {
                if (IsContainsPoint(point, item.FirstPoint, item.SecondPoint))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion


        /// <summary>
        /// Resets to a freshly initialised RegressionTrend config list, not to the shared defaults
        /// that the constructor uses.
        /// </summary>
        public override void ResetDefaultValue()
        {
            var regressionLine = new RegressionTrend();
            regressionLine.InitLinePropertyConfigs();
            SetDefaultValue(regressionLine.LinePropertyConfigs);
        }

        /// <summary>
        /// Moves one handle and refits the line. On success the key points are reloaded. On failure
        /// the anchors keep their previous values.
        /// </summary>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // A move that does not change x is ignored, so a purely vertical drag does not trigger
            // a refit.
            point = FixMousePoint(point);
            if (_lastMouseX != point.X)
            {
                _lastMouseX = point.X;
            }
            else
            {
                return;
            }
            // Keeps the moved handle at least one candle spacing away from the other anchor in x.
            // For example, with the other anchor at x = 100, a spacing of 8 and a new x of 103,
            // the handle is pushed to 108.
            var minSpace = GetSingleKLineSpace();
            if (handleNumber == 1)
            {
                if (Math.Abs(point.X - _secondPoint.X) < minSpace)
                {
                    if (point.X > _secondPoint.X)
                    {
                        point.X = _secondPoint.X + minSpace;
                    }
                    else
                    {
                        point.X = _secondPoint.X - minSpace;
                    }

                }
            }
            else
            {
                // For handle 2 an exact tie is pushed to the right. For handle 1 an exact tie goes
                // to the left.
                if (Math.Abs(point.X - _firstPoint.X) < minSpace)
                {
                    if (point.X >= _firstPoint.X)
                    {
                        point.X = _firstPoint.X + minSpace;
                    }
                    else
                    {
                        point.X = _firstPoint.X - minSpace;
                    }
                }
            }
            bool isSetPointSuccess;
            if (handleNumber == 1)
            {
                isSetPointSuccess = SetRegressionPoint(point, _secondPoint);
            }
            else
            {
                isSetPointSuccess = SetRegressionPoint(_firstPoint, point);
            }
            if (isSetPointSuccess)
            {
                ReloadKeyPointsList();
            }
        }

        /// <summary>
        /// Refits only when the base reset succeeds, and the result is true only if both the reset
        /// and the fit succeed.
        /// </summary>
        public override bool ReSetKeyPoints() => base.ReSetKeyPoints() && SetRegressionPoint(_firstPoint, _secondPoint);

        /// <summary>
        /// When the fit succeeds, the new anchor y values come from the fitted line, so deltaY has
        /// no lasting effect on the main chart. The shift in x changes which data points are
        /// fitted.
        /// </summary>
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            if (!CanMove(new List<double>() { _firstPoint.X, _secondPoint.X}, deltaX))
            {
                return;
            }
            _firstPoint.X += deltaX;
            _firstPoint.Y += deltaY;
            _secondPoint.X += deltaX;
            _secondPoint.Y += deltaY;
            SetRegressionPoint(_firstPoint, _secondPoint);
            ReloadKeyPointsList();
        }

        /// <summary>
        /// Runs the fit for the x span from start to end and writes the fitted anchors. It returns
        /// false, leaving the anchors unchanged, when the span is out of data range or covers fewer
        /// than three points.
        /// </summary>
        private bool SetRegressionPoint(Point start, Point end)
        {
            // On a deputy chart the points are stored as given, with no fit, and _offsetY is left
            // unchanged.
            if (ChartFunction.IsDeputyChart)
            {
                _firstPoint = start;
                _secondPoint = end;
                return true;
            }
            // The fit needs the anchors in left-to-right order. The switched flag lets
            // CalcParameter give each handle back its original point.
            bool switched = false;
            if (start.X > end.X)
            {
                Point tmp = start;
                start = new Point(end.X, end.Y);
                end = new Point(tmp.X, tmp.Y);
                switched = true;
            }
            if (ChartFunction.IsCandle())
            {
                // On-screen width of one candle slot, used to turn pixel distances into candle
                // counts.
                double ItemWidth = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
                SortedDictionary<DateTime, Dictionary<Field, FieldValue>> allData = ChartFunction.DataProvider.CandleDataCollection.GetAllCandleCacheData();
                // The keys of a SortedDictionary are in ascending time order, so list positions
                // are candle indices across the full cache.
                var allDateTimes = allData.Keys.ToList();

                DateTime firstTime = ChartFunction.GetDateTimeByIndex(0);

                double firstMouseX = ChartFunction.GetMouseXByIndex(0);
                // zeroIndex is the full-cache position of the first visible candle, whose screen x
                // is firstMouseX.
                int zeroIndex = allDateTimes.FindIndex(x => x == firstTime);
                // Counts whole slots back from the first visible candle. For example, zeroIndex
                // 50, firstMouseX 20, start.X −60 and ItemWidth 8 give 50 − 10 = 40. The cast
                // truncates toward zero.
                int startIndex = zeroIndex - (int)((firstMouseX - start.X) / ItemWidth);
                if (startIndex < 0)
                {
                    return false;
                }
                if (startIndex > allDateTimes.Count - 1)
                {
                    // Here startIndex becomes the cache count while endIndex is at most count − 1,
                    // so the span check below refuses the fit.
                    startIndex = allDateTimes.Count;
                }

                int endIndex = zeroIndex - (int)((firstMouseX - end.X) / ItemWidth);
                if (endIndex < 0)
                {
                    return false;
                }

                if (endIndex > allDateTimes.Count - 1)
                {
                    endIndex = allDateTimes.Count - 1;
                }

                // The span must include at least three candles for a fit.
                if ((endIndex - startIndex) < 2)
                    return false;

                CalculatoCandleRegression(switched, startIndex, endIndex, allData, allDateTimes, start, end, ItemWidth);
                return true;
            }
            // Intraday trend data instead maps screen x straight to a cache index.
            List<TrendReplyDataItem> trendCachedData = ChartFunction.DataProvider.TrendDataCollection.GetCachedTrendRepliedData();
            if (trendCachedData == null || trendCachedData.Count == 0)
            {
                return false;
            }
            int startIndexTmp = ChartFunction.GetIndexByMouseX(start.X);
            int endIndexTmp = ChartFunction.GetIndexByMouseX(end.X);

            // Indices past the cached data are clamped to the last item. Negative indices mean the
            // anchor is before the data, and the fit is refused.
            if (startIndexTmp >= trendCachedData.Count)
            {
                startIndexTmp = trendCachedData.Count - 1;
            }
            if (endIndexTmp >= trendCachedData.Count)
            {
                endIndexTmp = trendCachedData.Count - 1;
            }

            if (startIndexTmp < 0 || endIndexTmp < 0)
            {
                return false;
            }

            if ((endIndexTmp - startIndexTmp) < 2)
                return false;
            CalculatoTrendRegression(switched, startIndexTmp, endIndexTmp, trendCachedData, start, end);
            return true;
        }

        /// <summary>
        /// Fits y = a + b·x to the latest prices in screen coordinates, using each index's screen
        /// x, then stores the residual spread in _offsetY.
        /// </summary>
        private void CalculatoTrendRegression(bool switched, int startIndex, int endIndex, List<TrendReplyDataItem> trendCachedData, Point start, Point end)
        {
            double sumX = 0, sumY = 0, sumXX = 0, sumXY = 0;

            int n = 0;

            for (int i = startIndex; i <= endIndex; i++)
            {
                TrendReplyDataItem dataItem = trendCachedData[i];

                double x = ChartFunction.GetMouseXByIndex(i);
                dataItem.field_values.TryGetValue(QuoteFields.Latest, out FieldValue value);
                double yValue = value.ValueAsDouble();

                ChartFunction.GetMouseYbyYValue(yValue, out double y);
                // Points that map to no finite screen y are left out of the sums, and n counts
                // them for now.
                if (double.IsNaN(y) || double.IsInfinity(y))
                {
                    n++;
                    continue;
                }
                sumX += x;
                sumY += y;
                sumXY += x * y;
                sumXX += x * x;

            }
            // Converts the skip count into the number of points actually used in the fit.
            n = endIndex - startIndex + 1 - n;
            CalcParameter(switched, sumX, sumY, sumXX, sumXY, n, start, end, out double a, out double b);

            //偏移量
            double sumOffset = 0;
            for (int i = startIndex; i <= endIndex; i++)
            {
                TrendReplyDataItem dataItem = trendCachedData[i];
                double mouseX = ChartFunction.GetMouseXByIndex(i);
                dataItem.field_values.TryGetValue(QuoteFields.Latest, out FieldValue value);
                double yValue = value.ValueAsDouble();

                ChartFunction.GetMouseYbyYValue(yValue, out double y);

                if (double.IsNaN(y) || double.IsInfinity(y))
                {
                    continue;
                }
                // Squared vertical distance from each valid point to the fitted line.
                double yEval = a + b * mouseX;
                sumOffset += (y - yEval) * (y - yEval);
            }
            // The mean is taken over the whole index range, including skipped points. For example,
            // residuals 1, −2 and 1 over three points give √(6/3) ≈ 1.41.
            _offsetY = Math.Sqrt(sumOffset / (endIndex - startIndex + 1));
        }

        /// <summary>
        /// Same fit for candles, using closing prices. The x values are laid out from start.X at
        /// one ItemWidth per candle, so the first candle in the span sits exactly at the left
        /// anchor.
        /// </summary>
        private void CalculatoCandleRegression(bool switched, int startIndex, int endIndex, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> allData, List<DateTime> allDateTimes, Point start, Point end, double ItemWidth)
        {
            double sumX = 0, sumY = 0, sumXX = 0, sumXY = 0;

            int n = 0;

            for (int i = startIndex; i <= endIndex; i++)
            {
                DateTime time = allDateTimes[i];

                double x = start.X + ItemWidth * (i - startIndex);

                double yValue = allData[time][QuoteFields.Close].ValueAsDouble();

                ChartFunction.GetMouseYbyYValue(yValue, out double y);
                // As in the intraday fit, a skipped candle adds nothing to any sum.
                if (double.IsNaN(y) || double.IsInfinity(y) || double.IsNaN(yValue))
                {
                    n++;
                    continue;
                }
                sumX += x;
                sumY += y;
                sumXY += x * y;
                sumXX += x * x;
            }
            n = endIndex - startIndex + 1 - n;
            CalcParameter(switched, sumX, sumY, sumXX, sumXY, n, start, end, out double a, out double b);

            //偏移量
            double sumOffset = 0;
            for (int i = startIndex; i <= endIndex; i++)
            {

                DateTime time = allDateTimes[i];

                double yValue = allData[time][QuoteFields.Close].ValueAsDouble();

                ChartFunction.GetMouseYbyYValue(yValue, out double y);

                if (double.IsNaN(y) || double.IsInfinity(y))
                {
                    continue;
                }

                double x = start.X + ItemWidth * (i - startIndex);

                double yEval = a + b * x;
                sumOffset += (y - yEval) * (y - yEval);
            }
            // As in the intraday fit, the divisor is the full span length, not the count of valid
            // candles.
            _offsetY = Math.Sqrt(sumOffset / (endIndex - startIndex + 1));
        }


        /// <summary>
        /// Ordinary least squares: b = (Σxy − n·x̄·ȳ) / (Σxx − n·x̄²) and a = ȳ − b·x̄. For
        /// example, (0,10), (1,12) and (2,14) give x̄ = 1, ȳ = 12, Σxy = 40 and Σxx = 5, so b = 2
        /// and a = 10.
        /// </summary>
        private void CalcParameter(bool switched, double sumX, double sumY, double sumXX, double sumXY, int n, Point start, Point end, out double a, out double b)
        {

            //y = a + bx
            double xAvg = sumX / n;
            double yAvg = sumY / n;

            b = (sumXY - n * xAvg * yAvg) / (sumXX - n * xAvg * xAvg);
            a = yAvg - b * xAvg;

            // The anchors keep their x values and take their y values from the fitted line, so the
            // centre line is the regression line itself.
            double startMouseY = a + b * start.X;
            double endMouseY = a + b * end.X;
            if (switched)
            {
                _firstPoint = new Point(end.X, endMouseY);
                _secondPoint = new Point(start.X, startMouseY);
            }
            else
            {
                _firstPoint = new Point(start.X, startMouseY);
                _secondPoint = new Point(end.X, endMouseY);
            }
        }

        /// <summary>
        /// Adds exactly one entry to _regressionLinePoints for the line from left to right, clipped
        /// or extended to the plot area according to the extend flags.
        /// </summary>
        private void UpdateExtendLines(Rect plotArea, Point left, Point right, int i, double scale, string brushKey, double opacity)
        {
            if (IsExtendLeftLine || IsExtendRightLine)
            {
                Point leftExtendPoint = left;
                Point rightExtendPoint = right;
                DrawlineUtil.GetSeglineByTwoPoints(plotArea, left, right, ref leftExtendPoint, ref rightExtendPoint);
                // Both flags set: the whole line is clipped across the plot area.
                if (IsExtendLeftLine && IsExtendRightLine)
                {
                    _regressionLinePoints.Add(new LinePropertyConfig()
                    {
                        Index = i,
                        Brushkey = brushKey,
                        Scale = scale,
                        IsChecked = true,
                        FirstPoint = leftExtendPoint,
                        SecondPoint = rightExtendPoint,
                        Opacity = opacity
                    });
                    return;
                }
                else if (IsExtendLeftLine)
                {
                    // Left only: the segment keeps whichever anchor-derived end lies farther right
                    // and takes its other end from leftExtendPoint.
                    if (_firstPoint.X <= _secondPoint.X)
                    {
                        _regressionLinePoints.Add(new LinePropertyConfig()
                        {
                            Index = i,
                            Brushkey = brushKey,
                            Scale = scale,
                            IsChecked = true,
                            FirstPoint = leftExtendPoint,
                            SecondPoint = right,
                            Opacity = opacity
                        });
                    }
                    else
                    {
                        _regressionLinePoints.Add(new LinePropertyConfig()
                        {
                            Index = i,
                            Brushkey = brushKey,
                            Scale = scale,
                            IsChecked = true,
                            FirstPoint = leftExtendPoint,
                            SecondPoint = left,
                            Opacity = opacity
                        });
                    }
                }
                if (IsExtendRightLine)
                {
                    // Right only: the segment keeps whichever anchor-derived end lies farther left
                    // and runs to rightExtendPoint.
                    if (_firstPoint.X <= _secondPoint.X)
                    {
                        _regressionLinePoints.Add(new LinePropertyConfig()
                        {
                            Index = i,
                            Brushkey = brushKey,
                            Scale = scale,
                            IsChecked = true,
                            FirstPoint = left,
                            SecondPoint = rightExtendPoint,
                            Opacity = opacity
                        });
                        return;
                    }
                    else
                    {
                        _regressionLinePoints.Add(new LinePropertyConfig()
                        {
                            Index = i,
                            Brushkey = brushKey,
                            Scale = scale,
                            IsChecked = true,
                            FirstPoint = right,
                            SecondPoint = rightExtendPoint,
                            Opacity = opacity
                        });
                        return;
                    }
                }
            }
            else
            {
                // No extension: the band line spans exactly the anchors' x range.
                _regressionLinePoints.Add(new LinePropertyConfig()
                {
                    Index = i,
                    Brushkey = brushKey,
                    Scale = scale,
                    IsChecked = true,
                    FirstPoint = left,
                    SecondPoint = right,
                    Opacity = opacity
                });
            }
        }


        /// <param name="offset">偏移量</param>
        private void UpdateCheckedLineConfigPoint(double offset, Point left, Point right)
        {
            // When the price axis is flipped, the offset is negated so positive scales still move
            // the line the same visual way relative to prices.
            if (DrawLineToolInit.Instance.KLineAxisOverTurn)
            {
                offset = -1 * offset;
            }
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // The regression line itself is entered first, with Index 0 and Scale 0.
            UpdateExtendLines(plotArea, _firstPoint, _secondPoint, 0, 0, string.Empty, 0);
            foreach (var item in LineConfigs)
            {
                if (item == null || item.IsChecked == false)
                {
                    continue;
                }
                Point leftPoint = new Point(left.X, left.Y - offset * item.Scale);
                Point rightPoint = new Point(right.X, right.Y - offset * item.Scale);
                UpdateExtendLines(plotArea, leftPoint, rightPoint, item.Index, item.Scale, item.Brushkey, item.Opacity);
            }
            // Sorting by descending Scale places the centre line between positive and negative
            // offsets. The last entry has the smallest scale.
            _regressionLinePoints = _regressionLinePoints.OrderByDescending(x => x.Scale).ToList();
        }

        private void DrawBackground(DrawingContext drawingContext)
        {
            // The list always holds at least the centre line. The flag is false when the
            // lowest-scale entry is the centre line and true otherwise.
            if (_regressionLinePoints[_regressionLinePoints.Count - 1].Index == 0)
            {
                DrawExtrendBackground(drawingContext, _firstPoint, _secondPoint, _regressionLinePoints, false);
            }
            else
            {
                DrawExtrendBackground(drawingContext, _firstPoint, _secondPoint, _regressionLinePoints, true);
            }
        }

        private void DrawLines(DrawingContext drawingContext)
        {
            foreach (var item in _regressionLinePoints)
            {
                if (item == null || item.IsChecked == false)
                {
                    continue;
                }
                // The centre line is drawn solid and every offset line dotted.
                if (item.Index == 0)
                {
                    drawingContext.DrawLine(_solidPen, item.FirstPoint, item.SecondPoint);
                }
                else
                {
                    drawingContext.DrawLine(_dottedPen, item.FirstPoint, item.SecondPoint);
                }
                // The drawing becomes shareable as soon as any band line crosses the plot area.
                if (DrawlineUtil.IsLineCrossPlotArea(ChartFunction.PlotAreaData().GetPlotArea(), item.FirstPoint, item.SecondPoint))
                {
                    Shareable = true;
                }
            }
        }

    }
}

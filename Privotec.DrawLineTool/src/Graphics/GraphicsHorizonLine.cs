/*
 * Draws a horizontal line across the full width of the plot area at the first key point's Y,
 * labels it with the Y-axis value at that height, and hit-tests along the same span. Before the
 * base class turns saved XML points into key points, every point is passed through
 * GetOnlyPriceKeyPointData.
 */
using Drawing.Abstraction.Interface;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.UI;
using Privotec.DrawLineTool.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Privotec.DrawLineTool.Graphics
{
    public class GraphicsHorizonLine : GraphicsCommon
    {
        public override int ID { get; } = (int)ToolType.HorizonLine;

        public override string Name => "水平线";


        public GraphicsHorizonLine(Point start) : base(start)
        {
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.HorizonLine.DashLineType;
        }

        public GraphicsHorizonLine() : this(new Point()) { }

        public override void Draw(DrawingContext drawingContext)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // A line above or below the plot area draws nothing and is not marked shareable; only
            // the point's Y matters, and its X is ignored.
            if (_firstPoint.Y > plotArea.Bottom || _firstPoint.Y < plotArea.Top)
            {
                return;
            }

            this.Shareable = true;

            var startPoint = new Point(plotArea.Left, _firstPoint.Y);
            var endPoint = new Point(plotArea.Right, _firstPoint.Y);

            // The label shows the chart value at this Y, formatted with the chart's digit setting,
            // and is drawn 10 px right of the plot's left edge and 20 px above the line.
            var ydata = ChartFunction.GetYValueByMouseY(_firstPoint.Y);

            FormattedText formattedTextSize = DrawLineChartHelpers.GetFormattedText(
            ydata.ToString(ChartFunction.GetDigit()),
            this._lineBrush,
            Theme.Fonts[FontKeys.Smallest]);

            var point = new Point(startPoint.X + 10, this._firstPoint.Y - 20);

            drawingContext.DrawText(formattedTextSize, point);

            this.DrawTwoPointLine(drawingContext, this._linePen, startPoint, endPoint);


            if (SettingKeyPoints)
            {
                // The index marker sits 15 px left of the first point and 6 px below it.
                this.DrawKeyPointIndex(drawingContext, 1, new Point(this._firstPoint.X - 15, this._firstPoint.Y + 6), this._lineBrush);
            }

            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // A first point at (0,0) counts as not placed.
            if (this._firstPoint.X == 0 && this._firstPoint.Y == 0) return false;

            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();

            if (this._firstPoint.Y > plotArea.Bottom || this._firstPoint.Y < plotArea.Top)
                return false;

            //创建一条直线，穿过绘图区域
            var startPoint = new Point(plotArea.Left, _firstPoint.Y);
            var endPoint = new Point(plotArea.Right, _firstPoint.Y);

            // Hits are tested against the whole visible span, so a click anywhere across the plot
            // width at that height can select the line.
            return IsContainsPoint(point, startPoint, endPoint);
        }

        public override bool XmlPointToKeyPoint(List<DateTime> allDateTimes, double firstScreenPointMouseX, DateTime firstScreenPointDate, int firstScreenPointInAllDataIndex)
        {
            // The base point and each entry of XmlPointData are replaced by
            // GetOnlyPriceKeyPointData results before the base conversion runs; the list is
            // rebuilt rather than edited in place.
            if (this.XmlBasePoint != null)
            {
                XmlBasePoint = GetOnlyPriceKeyPointData(this.XmlBasePoint);
            }

            List<KeyPointData> newKeyPoint = new List<KeyPointData>();
            foreach (var keyPointData in this.XmlPointData)
            {
                newKeyPoint.Add(GetOnlyPriceKeyPointData(keyPointData));
            }
            this.XmlPointData = newKeyPoint;

            return base.XmlPointToKeyPoint(allDateTimes, firstScreenPointMouseX, firstScreenPointDate, firstScreenPointInAllDataIndex);
        }
    }
}

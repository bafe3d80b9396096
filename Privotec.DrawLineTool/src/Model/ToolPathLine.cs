/*
 * Implements the multi-segment path line. The first click after choosing the tool creates the path
 * and enters Drawing. Each further single click appends a point, and mouse moves move one handle
 * to the cursor. A double click trims the path's last point, saves the chart's drawings to XML,
 * and then either returns to Pointer or, in continuous mode, waits for a new path. Every handler
 * finds the path being edited as the selected item in the chart's graphics list, so the selection
 * flag is what links them.
 */
using System.IO;
using System.Windows;
using System.Windows.Input;
using Drawing.Abstraction.Interface;
using Privotec.DrawLineTool.DrawLineResources;
using Privotec.DrawLineTool.Graphics;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.Model
{
    class ToolPathLine : Tool
    {
        public ToolPathLine()
        {
            CurToolType = ToolType.PathLine;
            try
            {
                MemoryStream ms = new MemoryStream(DrawLineResource.Line);
                ToolCursor = new Cursor(ms);
                ms.Close();
            }
            catch (System.Exception e)
            {
                LogHelper.Quote.LogError(string.Format("Load DrawLine Cursor error! Tooltype = {0}, error={1}", CurToolType, e.ToString()));
                DrawLineToolInit.Instance.UploadException("画线", "鼠标样式", e);
            }
        }

        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            // 双击事件
            if (e.ClickCount > 1)
            {
                return;
            }
            Point startPoint = StartMouseDown(e);
            // 如果处于“鼠标点击道具，但还没有开始画图的状态”
            if (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart)
            {
                AddNewVisual(startPoint); 
                // 现在处于画图状态
                CurChartFunction.CurrentState = DrawLineState.Drawing;
            }
            else if (CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                GraphicsBase curPathLine = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                // Only a selected GraphicsPathLine is extended; another selected graphic, or none,
                // is ignored.
                if (curPathLine != null && curPathLine is GraphicsPathLine) 
                {
                    (curPathLine as GraphicsPathLine).AddLinePoint(startPoint);
                    if (curPathLine.IsCrossPeriodLine)
                    {
                        // The new point's index is KeyPoints.Count - 1, so the third point gets
                        // index 2; cross-period lines use their own conversion for it.
                        curPathLine.KeyPointToXmlPointCrossPeriod((curPathLine as GraphicsPathLine).KeyPoints.Count - 1);
                    }
                    else
                        curPathLine.KeyPointToXmlPoint((curPathLine as GraphicsPathLine).KeyPoints.Count - 1);
                }
            }
            // 当可点击多下时 只用双击事件（和单击一致） 离开当状态
            if (CurChartFunction.CurrentState == DrawLineState.OverAndSelected)
            {
                CurChartFunction.CurrentState = DrawLineState.None;
            }
            
        }
        

        public override void OnMouseMove(ChartEventArgs e)
        {
            Point movePoint = (e.RealEventArgs as MouseEventArgs).GetPosition(CurChartFunction.CurrentCanvas);

            if (CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                GraphicsBase curPathLine = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (curPathLine == null || !(curPathLine is GraphicsPathLine)) return;
                // HandleCount is passed as the handle index, so the handle at that index follows
                // the cursor while drawing, and the chart is redrawn on each move.
                int pointIndex = curPathLine.HandleCount; 
                curPathLine.MoveHandleTo(movePoint, pointIndex);
                CurChartFunction.RefreshDrawing();
            }

            // 慈溪线 光标要吸附到K线上
            if (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart &&
                DrawlineManager.GetInstance().IsCixiState)
            {
                CurChartFunction.DrawCiXiLine(movePoint, false);
            }
        }

        public override void OnMouseDoubleClick(ChartEventArgs e)
        {
            if (CurChartFunction.CurrentState == DrawLineState.Drawing)
            {
                Point startPoint = (e.RealEventArgs as MouseButtonEventArgs).GetPosition(CurChartFunction.CurrentCanvas);
                // 改善精度后。此处获取慈溪线是新的获取方式
                if (DrawlineManager.GetInstance().IsCixiState && CurChartFunction.IsCandle())
                {
                    Point cixiPoint = CurChartFunction.GetCixiPoint(startPoint);
                    // A negative X from GetCixiPoint means no snap point was found, so the raw
                    // mouse position is kept.
                    if (cixiPoint.X >= 0)
                    {
                            startPoint = cixiPoint;
                    }
                }

                // LastPoint takes the point as it is before being clamped to the plot area.
                LastPoint = startPoint;
                var canvas = CurChartFunction.PlotAreaData().GetPlotArea();
                if (startPoint.X < canvas.Left)
                {
                    // Clamps X into the plot area, with the left edge pushed one unit inward: with
                    // Left = 10, an X of 4 becomes 11.
                    startPoint.X = canvas.Left + 1;
                }
                else if (startPoint.X > canvas.Right)
                {
                    startPoint.X = canvas.Right;
                }
                if (startPoint.Y < canvas.Top)
                {
                    // Y is clamped to Top and Bottom without any offset.
                    startPoint.Y = canvas.Top;
                }
                else if (startPoint.Y > canvas.Bottom)
                {
                    startPoint.Y = canvas.Bottom;
                }

                var time = CurChartFunction.GetDatetimeByMouseX(startPoint.X);
                // Year 1 is the year of default(DateTime), so this catches an X that maps to no
                // time; X is then set to the plot area's width.
                if (time.Year == 1)
                {
                    startPoint.X = CurChartFunction.PlotAreaData().PlotAreaWidth;
                }

                // The first press of the double click arrives with ClickCount 1 and appends a
                // point in OnMouseDown; below, the last point is removed from the path and the
                // chart is redrawn.
                GraphicsBase curPathLine = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (curPathLine == null || !(curPathLine is GraphicsPathLine))
                {
                    return;
                }
                (curPathLine as GraphicsPathLine).RemoveLastLinePoint();
                CurChartFunction.RefreshDrawing();

                // 如果现在是处于“连续画线状态”
                if (DrawlineManager.GetInstance().IsContinueState)
                {
                    CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                    // Deselecting keeps the finished path from matching the IsSelected lookups
                    // used while the next path is drawn.
                    curPathLine.IsSelected = false;
                }
                else
                {
                    CurChartFunction.CurrentState = DrawLineState.None;
                    DrawlineManager.GetInstance().UnCheckZiZhuButton(string.Empty);
                    DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                }
                // Both branches end by saving the chart's drawings to XML and marking the event as
                // handled.
                DrawlineCloudStorageManager.GetInstance().SaveDataToXml(CurChartFunction, true, true, true);
                e.IsDone = true;
            }
        }
    }
}

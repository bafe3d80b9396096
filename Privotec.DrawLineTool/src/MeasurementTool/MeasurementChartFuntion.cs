/*
 * Connects the measuring tool to one chart pane, main or deputy. It takes host chart events and
 * turns a left press, drag and release into a measurement held by its MeasureToolGraphic. It
 * converts between screen coordinates and price/time through whichever data collection
 * DataProvider holds. Each instance registers with MeasureToolManager when built and leaves it in
 * RemoveComponent, and the manager arms or clears all instances together. Containers must be set
 * before the mouse handlers or the coordinate helpers run, because GetPlotArea and CurCanvas read
 * it.
 */
using Drawing.Abstraction.Interface;
using Drawing.Abstraction.Manager;
using Privotec.Core;
using Privotec.DrawLineTool.DrawLineResources;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.UI;
using Privotec.DrawLineTool.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CursorArgs = Drawing.Abstraction.Interface.CursorArgs;

namespace Privotec.DrawLineTool.MeasurementTool
{
    public class MeasurementChartFuntion : IChartFunction
    {
        /// <summary>
        /// Both cursors are built on first use and cached. RemoveComponent drops them so they are
        /// rebuilt if needed again.
        /// </summary>
        Cursor _whiteCursor;
        Cursor _blackCursor;
        private IGetContainer _containers;
        private Canvas _currentCanvas;

        /// <summary>
        /// Picks the ruler cursor that matches the theme flag. The cursor is created from embedded
        /// resource bytes only the first time that theme is requested.
        /// </summary>
        private Cursor _currentCursor
        {
            get
            {
                if (DrawLineToolInit.Instance.IsDarkThemeColor)
                {
                    if (_blackCursor == null)
                    {
                        MemoryStream ms = new MemoryStream(DrawLineResource.Ruler_Black);
                        _blackCursor = new Cursor(ms);
                    }
                    return _blackCursor;
                }
                else
                {
                    if (_whiteCursor == null)
                    {
                        MemoryStream ms = new MemoryStream(DrawLineResource.Ruler_White);
                        _whiteCursor = new Cursor(ms);
                    }
                    return _whiteCursor;
                }
            }
        }
        /// <summary>
        /// This instance owns this graphic; the Containers setter attaches it to the master chart
        /// and RemoveComponent detaches it.
        /// </summary>
        MeasureToolGraphic _measureToolGraphic = new MeasureToolGraphic();
        public ComponentType componentType { get; } = ComponentType.MeasureTool;
        public IOuterDataProvider DataProvider { get; set; }
        public IGetContainer Containers
        {
            get
            {
                return _containers;
            }
            // Assigning containers adds the graphic to the master chart's HistoryTool layer and
            // caches the element-mask canvas used for mouse positions. Assigning null does neither
            // and keeps any earlier canvas.
            set
            {
                _containers = value;
                if (_containers != null)
                {
                    _containers.MasterChart.AdjustVisuals(_measureToolGraphic, VisualType.Grip, VisualLevelType.HistoryTool, CurdType.Create);
                    _currentCanvas = Containers.MasterChart.GetElementMask().AsCanvas();
                }
            }
        }
        public event ChartNotifyHostEventHandler NotifyHostEvent;
        public string IndicatorKey { get; set; }
        public bool IsDeputyChart { get; set; }
        public bool IsNeedReverseNotify { get; set; } = true;
        /// <summary>
        /// These are the events every pane needs; the constructor adds the main-pane or deputy-pane
        /// specific ones.
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>() { EventType.KeyDown, EventType.MouseLeftButtonDown, EventType.MeasureTool, EventType.ChildElementMouseDown, EventType.MouseMove, EventType.CheckdRadioButton };
        public DrawLineState CurrentState { get; set; }

        /// <summary>
        /// If the canvas was never cached, the mask is fetched on every access, which requires
        /// Containers to be set.
        /// </summary>
        public Canvas CurCanvas
        {
            get
            {
                if (_currentCanvas == null)
                {
                    return Containers.MasterChart.GetElementMask().AsCanvas();
                }
                else
                {
                    return _currentCanvas;
                }
            }
        }

        /// <summary>
        /// Deputy panes listen to the Deputy/R press and escape events, and the main pane to the
        /// Kline and R click/escape ones; both get KeyUp. The constructor also links the graphic
        /// back to this instance and adds the instance to the shared manager list.
        /// </summary>
        public MeasurementChartFuntion(bool isDeputyChart)
        {
            IsDeputyChart = isDeputyChart;
            if (isDeputyChart)
            {
                NeededEvents.Add(EventType.DeputyMouseDown);
                NeededEvents.Add(EventType.DeputyMouseUp);
                NeededEvents.Add(EventType.ROnMouseDown);
                NeededEvents.Add(EventType.RMouseEscape);
                NeededEvents.Add(EventType.ChildElementMouseDown);
            }
            else
            {
                NeededEvents.Add(EventType.KlineMouseDown);
                NeededEvents.Add(EventType.KlineMouseUp);
                NeededEvents.Add(EventType.ROnMouseClick);
                NeededEvents.Add(EventType.ROnMouseEscape);
            }

            NeededEvents.Add(EventType.KeyUp);
            _measureToolGraphic.ChartFunction = this;
            MeasureToolManager.GetInstance().MeasureChartfuntions.Add(this);
        }

        /// <summary>
        /// A measurement subscribes to no quote fields, so the list is empty.
        /// </summary>
        public List<Privotec.Core.QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }
        /// <summary>
        /// Redraw events rebuild screen points from stored price/time. Key, left-button and escape
        /// events turn the tool off in all panes. Press, move and release are handled only while
        /// the active mode is cross tool or measurement tool.
        /// </summary>
        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            switch (type)
            {
                case EventType.MeasureTool:
                case EventType.ROnMouseClick:
                case EventType.ROnMouseDown:
                    {
                        ReDraw();
                        break;
                    }
                case EventType.KeyDown:
                case EventType.MouseLeftButtonDown:
                case EventType.ROnMouseEscape:
                case EventType.RMouseEscape:
                    {
                        CancelMeasureTool();
                        break;
                    }
                case EventType.KlineMouseDown:
                case EventType.DeputyMouseDown:
                    {
                        if (ChartFunctionManager.GetInstance().CurrentChartFuntion == ChartFunctionManager.ChartFunctionName.CrossTool || ChartFunctionManager.GetInstance().CurrentChartFuntion == ChartFunctionManager.ChartFunctionName.MeasurementTool)
                        {
                            ChartMouseDown(e);
                        }
                        break;
                    }
                case EventType.MouseMove:
                    {
                        if (ChartFunctionManager.GetInstance().CurrentChartFuntion == ChartFunctionManager.ChartFunctionName.CrossTool || ChartFunctionManager.GetInstance().CurrentChartFuntion == ChartFunctionManager.ChartFunctionName.MeasurementTool)
                        {
                            ChartMouseMove(e);
                        }
                        break;
                    }
                case EventType.KlineMouseUp:
                case EventType.DeputyMouseUp:
                    {
                        if (ChartFunctionManager.GetInstance().CurrentChartFuntion == ChartFunctionManager.ChartFunctionName.CrossTool || ChartFunctionManager.GetInstance().CurrentChartFuntion == ChartFunctionManager.ChartFunctionName.MeasurementTool)
                        {
                            ChartMouseUp(e);
                        }
                        break;
                    }
                // KeyUp is handled only for measure-tool key args while measurement mode is
                // active. IsDone marks the args as consumed so another pane that gets the same
                // object does not repeat the action.
                case EventType.KeyUp:
                    {
                        if (e != null)
                        {
                            KeyResultArgs keyArgs = e as KeyResultArgs;
                            if (keyArgs != null && keyArgs.ComponentType == ComponentType.MeasureTool && ChartFunctionManager.GetInstance().CurrentChartFuntion == ChartFunctionManager.ChartFunctionName.MeasurementTool)
                            {
                                if (keyArgs.IsDone)
                                {
                                    return;
                                }

                                MeasureToolManager.GetInstance().MeasureBtnIsChecked = false;
                                keyArgs.IsDone = true;
                            }
                        }
                        break;
                    }
                // The first pane to see the unconsumed args flips the shared flag and marks them
                // done; without that, a second pane would flip the flag back. The new state is
                // then reported with the tool name and an on/off label.
                case EventType.CheckdRadioButton:
                    {
                        if (e != null)
                        {
                            ChartEventArgs args = e as ChartEventArgs;
                            if (args != null)
                            {
                                if (!args.IsDone)
                                {
                                    args.IsDone = true;
                                    MeasureToolManager.GetInstance().MeasureBtnIsChecked = !MeasureToolManager.GetInstance().MeasureBtnIsChecked;
                                    string measureBtnIsChecked = MeasureToolManager.GetInstance().MeasureBtnIsChecked ? "开启" : "关闭";
                                    DrawlineCbasControl.SendActionInPage(new string[] { "测量工具", measureBtnIsChecked });
                                }
                            }
                        }
                        break;
                    }
            }
            return;
        }
        public void RegistComponent()
        {
        }
        /// <summary>
        /// Undoes the constructor and the Containers setter: it detaches the graphic, unregisters,
        /// and releases CurrentFunc if this pane holds it.
        /// </summary>
        public void RemoveComponent()
        {
            if (_containers != null)
            {
                _containers.MasterChart.AdjustVisuals(_measureToolGraphic, VisualType.Grip, VisualLevelType.HistoryTool, CurdType.Remove);
            }
            MeasureToolManager.GetInstance().MeasureChartfuntions.Remove(this);
            if (MeasureToolManager.GetInstance().CurrentFunc == this)
            {
                MeasureToolManager.GetInstance().CurrentFunc = null;
            }
            _blackCursor = null;
            _whiteCursor = null;
        }

        private void CancelMeasureTool()
        {
            MeasureToolManager.GetInstance().MeasureBtnIsChecked = false;
        }

        /// <summary>
        /// A press is ignored while another pane is mid-measurement, so only one pane draws at a
        /// time. Only single left clicks inside the plot area count. From ButtonClickNotStart it
        /// starts drawing; from OverAndSelected it hides the graphic and rearms.
        /// </summary>
        private void ChartMouseDown(EventArgs e)
        {
            if (MeasureToolManager.GetInstance().CurrentFunc != null && MeasureToolManager.GetInstance().CurrentFunc != this)
            {
                if (MeasureToolManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.Drawing)
                {
                    return;
                }

            }
            var mouseArgs = e as MouseButtonEventArgs;
            if (mouseArgs.ChangedButton != MouseButton.Left || mouseArgs.ClickCount > 1)
            {
                return;
            }

            if (!InsideCurrentChart(mouseArgs))
            {
                return;
            }

            MeasureToolManager.GetInstance().CurrentFunc = this;
            if (CurrentState == DrawLineState.ButtonClickNotStart)
            {
                CurrentState = DrawLineState.Drawing;
                Point targetPt = mouseArgs.GetPosition(CurCanvas);
                // X snaps to the candle or trend point center, and the price/time at that spot is
                // stored for later redraws.
                targetPt.X = FixPointX(targetPt.X);
                _measureToolGraphic.FirstPoint = targetPt;
                _measureToolGraphic.FirstKeyPoint.Price = GetYValueByMouseY(targetPt.Y);
                _measureToolGraphic.FirstKeyPoint.RealTime = GetDatetimeByMouseX(targetPt.X);
                // (0,0) marks the second point as unset, so RefreshDrawing shows nothing until the
                // mouse moves.
                _measureToolGraphic.SecondPoint = new Point(0, 0);
                _measureToolGraphic.Visible = true;
                NotifyCrossLine();
            }
            else if (CurrentState == DrawLineState.OverAndSelected)
            {
                CurrentState = DrawLineState.ButtonClickNotStart;
                _measureToolGraphic.Visible = false;
                _measureToolGraphic.RefreshDrawing();
                NotifyCrossLine();
            }
        }

        /// <summary>
        /// Move events arrive as ChartEventArgs wrapping the mouse args. While drawing, the second
        /// point follows the snapped cursor and IsDone marks the move as consumed.
        /// </summary>
        private void ChartMouseMove(EventArgs e)
        {
            if (MeasureToolManager.GetInstance().CurrentFunc != null && MeasureToolManager.GetInstance().CurrentFunc != this)
            {
                if (MeasureToolManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.Drawing)
                {
                    return;
                }
            }
            var chartArgs = e as ChartEventArgs;
            MouseEventArgs mouseArgs = chartArgs.RealEventArgs as MouseEventArgs;
            if (!InsideCurrentChart(mouseArgs))
            {
                return;
            }

            Point curPt = mouseArgs.GetPosition(CurCanvas);
            if (CurrentState == DrawLineState.Drawing)
            {
                curPt.X = FixPointX(curPt.X);
                _measureToolGraphic.SecondPoint = curPt;
                _measureToolGraphic.RefreshDrawing();
                chartArgs.IsDone = true;
            }
        }

        /// <summary>
        /// A release from any button ends the measurement. It finishes only if the second point has
        /// been set and differs from the first; a click with no drag stays in Drawing, so later
        /// moves keep extending the line.
        /// </summary>
        private void ChartMouseUp(EventArgs e)
        {
            if (MeasureToolManager.GetInstance().CurrentFunc != null && MeasureToolManager.GetInstance().CurrentFunc != this)
            {
                if (MeasureToolManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.Drawing)
                {
                    return;
                }

            }
            var mouseArgs = e as MouseButtonEventArgs;
            if (mouseArgs.ClickCount > 1)
            {
                return;
            }

            if (!InsideCurrentChart(mouseArgs))
            {
                return;
            }

            if (CurrentState == DrawLineState.Drawing)
            {
                if (_measureToolGraphic.SecondPoint.X != 0 || _measureToolGraphic.SecondPoint.Y != 0)
                {
                    if (_measureToolGraphic.SecondPoint.X == _measureToolGraphic.FirstPoint.X && _measureToolGraphic.SecondPoint.Y == _measureToolGraphic.FirstPoint.Y)
                    {
                        return;
                    }
                    // On finishing, the second price/time is stored, the pane returns to armed,
                    // and the overlay is hidden, so the readout shows only while dragging.
                    SetCursor(_currentCursor);
                    _measureToolGraphic.SecondKeyPoint.Price = GetYValueByMouseY(_measureToolGraphic.SecondPoint.Y);
                    _measureToolGraphic.SecondKeyPoint.RealTime = GetDatetimeByMouseX(_measureToolGraphic.SecondPoint.X);
                    CurrentState = DrawLineState.ButtonClickNotStart;
                    _measureToolGraphic.Visible = false;
                    _measureToolGraphic.RefreshDrawing();
                    NotifyCrossLine();
                    // A right-button release is marked handled, so other handlers can see it was
                    // already used.
                    if (mouseArgs.ChangedButton == MouseButton.Right)
                    {
                        mouseArgs.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// The position is taken relative to CurCanvas, the same frame as the plot area, so the
        /// Contains test compares like with like.
        /// </summary>
        private bool InsideCurrentChart(MouseEventArgs e)
        {
            if (e == null || Containers == null)
            {
                return false;
            }

            if (CurCanvas.IsVisible == false)
            {
                return false;
            }

            Point mousePt = e.GetPosition(CurCanvas);
            if (!GetPlotArea().Contains(mousePt))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds screen points from the stored price and time so the overlay follows scrolling
        /// and rescaling. The update is skipped for a hidden canvas or a zero-height plot area, but
        /// the refresh still runs.
        /// </summary>
        private void ReDraw()
        {
            if (CurCanvas.IsVisible)
            {
                if (GetPlotArea().Height > 0)
                {
                    var firstPtX = GetMouseXByDatetime(_measureToolGraphic.FirstKeyPoint.RealTime);
                    var firstPtY = GetMouseYbyData(_measureToolGraphic.FirstKeyPoint.Price);
                    _measureToolGraphic.FirstPoint = new Point(firstPtX, firstPtY);
                    var secondPtX = GetMouseXByDatetime(_measureToolGraphic.SecondKeyPoint.RealTime);
                    var secondPtY = GetMouseYbyData(_measureToolGraphic.SecondKeyPoint.Price);
                    _measureToolGraphic.SecondPoint = new Point(secondPtX, secondPtY);
                }
            }
            _measureToolGraphic.RefreshDrawing();
        }
        /// <summary>
        /// When candles exist, X snaps to the nearest candle center; otherwise the trend collection
        /// does the snapping.
        /// </summary>
        public Double FixPointX(double x)
        {
            if (DataProvider.CandleDataCollection == null)
            {
                return DataProvider.TrendDataCollection.AddCrossLineToCenter(x);
            }
            return DataProvider.CandleDataCollection.FixPointToKLineCenter(x);
        }
        public void NotifyCrossLine()
        {
            NotifyHostEvent?.Invoke(EventType.TechnicalIndicatorToMasterChart, null, null);
        }

        public void SetCursor(Cursor cursor)
        {
            NotifyHostEvent?.Invoke(EventType.ChangeCursor, this, new CursorArgs(cursor));
        }
        /// <summary>
        /// Plot area in canvas coordinates; it drives hit-testing, clipping, label clamping and the
        /// Y conversions.
        /// </summary>
        public Rect GetPlotArea()
        {
            return Containers.MasterChart.GetPlotAreaData().GetPlotArea();
        }

        /// <summary>
        /// Arms the pane for a first click and shows the ruler cursor for the current theme.
        /// </summary>
        internal void StartDrawGraphic()
        {
            CurrentState = DrawLineState.ButtonClickNotStart;
            SetCursor(_currentCursor);
            return;
        }

        /// <summary>
        /// State None means presses are ignored until the tool is armed again; the graphic is
        /// cleared and the arrow cursor restored.
        /// </summary>
        internal void RemoveGraphic()
        {
            CurrentState = DrawLineState.None;
            _measureToolGraphic.Visible = false;
            _measureToolGraphic.RefreshDrawing();
            SetCursor(Cursors.Arrow);
        }
        /// <summary>
        /// The indicator collection takes priority. Otherwise Y maps linearly to a ratio of 1 at
        /// the plot top and 0 at the bottom: with top 100, height 200 and mouseY 150, the ratio is
        /// 0.75, which the axis turns into a price. With no collection, the result is 0.
        /// </summary>
        public double GetYValueByMouseY(double mouseY)
        {
            double value = 0;
            if (DataProvider.IndicatorCollection != null)
            {
                return DataProvider.IndicatorCollection.GetYValueByMouseY(mouseY);
            }
            if (DataProvider.CandleDataCollection != null)
            {
                double ratio = 1 - (mouseY - GetPlotArea().TopLeft.Y) / GetPlotArea().Height;
                value = DataProvider.CandleDataCollection.GetYAxis().ConvertRatioToPrice(ratio);
            }
            else if (DataProvider.TrendDataCollection != null)
            {
                double ratio = 1 - (mouseY - GetPlotArea().TopLeft.Y) / GetPlotArea().Height;
                value = DataProvider.TrendDataCollection.GetYAxis().ConvertRatioToPrice(ratio);
            }
            return value;
        }

        public DateTime GetDatetimeByMouseX(double ptX)
        {
            if (DataProvider.CandleDataCollection != null)
            {
                return DataProvider.CandleDataCollection.GetDatetimeByMouseX(ptX);
            }
            else if (DataProvider.TrendDataCollection != null)
            {
                return DataProvider.TrendDataCollection.GetDatetimeByMouseX(ptX);
            }
            // With neither collection, the result is the default DateTime, which
            // GetMouseXByDatetime passes back to whichever collection exists.
            return new DateTime();
        }

        public double GetMouseXByDatetime(DateTime dateTime)
        {
            if (DataProvider.CandleDataCollection != null)
            {
                return DataProvider.CandleDataCollection.GetMouseXByDatetime(dateTime);
            }
            else if (DataProvider.TrendDataCollection != null)
            {
                return DataProvider.TrendDataCollection.GetMouseXByDatetime(dateTime);
            }
            return 0;
        }
        /// <summary>
        /// This is the inverse of GetYValueByMouseY, using the same priority order. Indicator and
        /// candle axes return the pixel through an out parameter.
        /// </summary>
        public double GetMouseYbyData(double yData)
        {
            double val = 0;
            if (DataProvider.IndicatorCollection != null)
            {
                DataProvider.IndicatorCollection.GetMouseYbyYValue(yData, out double mouseY);
                val = mouseY;
            }
            else if (DataProvider.CandleDataCollection != null)
            {
                DataProvider.CandleDataCollection.GetMouseYbyYValue(yData, out double mouseY);
                val = mouseY;
            }
            else if (DataProvider.TrendDataCollection != null)
            {
                // For a trend value outside the axis range, the first range's scale is extended
                // linearly. With top 0, height 200, max 110 and min 90 there are 10 px per unit,
                // so 115 maps to -50, above the plot area.
                if (DataProvider.TrendDataCollection.GetYAxis().is_in_range(yData) == false && DataProvider.TrendDataCollection.GetYAxis().ranges.Count > 0)
                {
                    var z = DataProvider.TrendDataCollection.GetYAxis().ranges[0].max;
                    var g = DataProvider.TrendDataCollection.GetYAxis().ranges[0].min;
                    var f = GetPlotArea().Height / (z - g);
                    return GetPlotArea().Top - (yData - z) * f;
                }
                double ratio = DataProvider.TrendDataCollection.GetYAxis().ConvertValueToRatio(yData);
                // The ratio is flipped because screen Y grows downward: ratio 1 lands on the plot
                // top and 0 on the bottom.
                val = (1 - ratio) * GetPlotArea().Height + GetPlotArea().TopLeft.Y;
            }
            return val;
        }
        /// <summary>
        /// The trend collection is checked before the candle collection here, unlike the other
        /// helpers. "F2" (two decimals) is used when no collection is present.
        /// </summary>
        public string GetDigit()
        {
            if (DataProvider.IndicatorCollection != null)
            {
                return DataProvider.IndicatorCollection.GetDigit();
            }
            else if (DataProvider.TrendDataCollection != null)
            {
                return DataProvider.TrendDataCollection.GetDigit();
            }
            else if (DataProvider.CandleDataCollection != null)
            {
                return DataProvider.CandleDataCollection.GetDigit();
            }
            return "F2";
        }
    }
}

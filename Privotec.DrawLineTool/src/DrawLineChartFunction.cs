/*
 * Drawing-line component for one main or deputy chart: the host forwards events to
 * OnNotifyCustomizedEvent, which sends mouse input to the Tool for the manager's shared tool type,
 * hotkeys to undo, copy, hide, delete, lock and property actions, and data events to reloading.
 * Shapes live in GraphicsList and are painted through two visuals registered on the master chart
 * when Containers is set. Screen points are converted to times and prices through the
 * DataProvider's candle, trend or indicator collection. Each instance registers with the
 * DrawlineManager singleton, whose CurrentFunc receives hotkeys and Esc. Undo pairs an operation
 * stack with per-line XML snapshot stacks.
 */
using Drawing.Abstraction.Interface;
using Drawing.Abstraction.Manager;
using Privotec.Core;
using Privotec.DrawLineTool.Graphics;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.UIControl;
using Privotec.DrawLineTool.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;

namespace Privotec.DrawLineTool
{
    /// <summary>
    /// 图表画线功能（主图、副图）
    /// </summary>
    public class DrawLineChartFunction : IChartFunction
    {
        #region 变量
        /// <summary>
        /// 实际绘画的temp可视化对象
        /// </summary>
        private GraphicsOwnerVisual _drawlineOwnerVisual;
        /// <summary>
        /// 辅助线temp可视化对象
        /// </summary>
        private GraphicsCixi _ciXiVisual;
        /// <summary>
        /// 切换本地方案的提示
        /// </summary>
        private ChangeLocalPlanTipBox _tipBox;
        /// <summary>
        /// Backing field for Containers; assign through the property, because its setter also
        /// registers the two visuals on the master chart and caches the drawing canvas.
        /// </summary>
        private IGetContainer _containers;
        /// <summary>
        /// 图形列表
        /// </summary>
        public List<GraphicsBase> GraphicsList = new List<GraphicsBase>();
        /// <summary>
        /// 画线附图接口
        /// </summary>
        public IGetContainer Containers
        {
            get { return _containers; }
            set
            {
                // Assigning null only stores the null: visuals registered on an earlier chart and
                // the cached canvas are left as they were.
                _containers = value;
                if (_containers != null)
                {
                    // Each visual is sent a Delete and then a Create at the Middle level of the
                    // newly assigned master chart, in that order, for the owner visual first and
                    // then the snap-guide visual. The Delete is sent to the new chart, not to any
                    // chart assigned before.
                    _containers.MasterChart.AdjustVisuals(_drawlineOwnerVisual, VisualType.DrawingVisual, VisualLevelType.Middle, CurdType.Delete);
                    _containers.MasterChart.AdjustVisuals(_drawlineOwnerVisual, VisualType.DrawingVisual, VisualLevelType.Middle, CurdType.Create);
                    _containers.MasterChart.AdjustVisuals(_ciXiVisual, VisualType.DrawingVisual, VisualLevelType.Middle, CurdType.Delete);
                    _containers.MasterChart.AdjustVisuals(_ciXiVisual, VisualType.DrawingVisual, VisualLevelType.Middle, CurdType.Create);
                    // The element mask is cached here so CurrentCanvas does not have to query the
                    // chart on every event; the constructor has already built both visuals, so
                    // they exist by the time this setter runs.
                    _currentCanvas = Containers.MasterChart.GetElementMask().AsCanvas();
                }

            }
        }
        /// <summary>
        /// 用来标识是否需要反向通知
        /// </summary>
        public bool IsNeedReverseNotify { get; set; } = true;

        /// <summary>
        /// 承载画图的画布
        /// </summary>
        private Canvas _currentCanvas;

        /// <summary>
        /// 承载画图的画布
        /// </summary>
        public Canvas CurrentCanvas
        {
            get
            {
                // When no canvas has been cached the getter asks Containers directly on every
                // call, so Containers must be set before anything reads CurrentCanvas; many
                // handlers read IsVisible from it to decide whether to act at all.
                if (_currentCanvas != null)
                {
                    return _currentCanvas;
                }
                else
                {
                    return Containers.MasterChart.GetElementMask().AsCanvas();
                }
            }
        }
        /// <summary>
        /// Always returns a new, empty list; isOnlySubQuotes has no effect on the result.
        /// </summary>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            var data = new List<QuoteField>();

            return data;
        }
        /// <summary>
        /// 通知宿主的事件
        /// </summary>
        public event ChartNotifyHostEventHandler NotifyHostEvent;
        /// <summary>
        /// 上次加载的商品信息（商品_周期_指标）
        /// </summary>
        private string _lastSecurityInfo = string.Empty;
        /// <summary>
        /// 指标类型
        /// </summary>
        public string IndicatorKey { get; set; } = string.Empty;
        /// <summary>
        /// 所需Event事件集合
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>()
        {
            EventType.StartDataFeed,
            EventType.SecurityChanged,
            EventType.LanguageChanged,
            EventType.SecurityRefreshed,
            EventType.CandleMouseMove,
            EventType.IndicatorValueChanged,
            EventType.DrawLineColorChange
        };
        /// <summary>
        /// 所属组件类型
        /// </summary>
        public ComponentType componentType { get; } = ComponentType.DrawLine;

        #endregion

        #region 属性
        /// <summary>
        /// The visuals are created first so that a later Containers assignment has objects to
        /// register. NeededEvents is an instance property initializer, so the additions below
        /// change only this instance's subscription list.
        /// </summary>
        public DrawLineChartFunction(bool onlyDisplay, bool isDeputyChart) : base()
        {
            _drawlineOwnerVisual = new GraphicsOwnerVisual(this);
            _ciXiVisual = new GraphicsCixi(this);
            this.OnlyDisplay = onlyDisplay;
            IsDeputyChart = isDeputyChart;
            // A display-only instance keeps just the base data events from the initializer and
            // receives no mouse, keyboard, Esc or hotkey events, so it can show lines but never
            // edit them.
            if (!onlyDisplay)
            {
                // Main and deputy charts subscribe to separate mouse, button-load and visibility
                // events, so each instance only reacts to input from its own chart area; the move,
                // key and hotkey events added after this branch are shared by both.
                if (isDeputyChart)
                {
                    //副图
                    NeededEvents.Add(EventType.MouseDownSec);
                    NeededEvents.Add(EventType.MouseUpSec);
                    NeededEvents.Add(EventType.MouseDoubleClickSec);
                    NeededEvents.Add(EventType.TrendButtonLoad);
                    NeededEvents.Add(EventType.ChartVisibleChanged);
                }
                else
                {
                    //主图
                    NeededEvents.Add(EventType.MouseDownMain);
                    NeededEvents.Add(EventType.MouseUpMain);
                    NeededEvents.Add(EventType.MouseDoubleClickMain);
                    NeededEvents.Add(EventType.CandleButtonLoad);
                    NeededEvents.Add(EventType.VisibleChanged);
                }
                NeededEvents.Add(EventType.MouseMove);
                NeededEvents.Add(EventType.KeyDown);
                NeededEvents.Add(EventType.EscKeyDown);
                NeededEvents.Add(EventType.HotKeyOpreationUndo);
                NeededEvents.Add(EventType.HotKeyOpreationCopy);
                NeededEvents.Add(EventType.HotKeyOpreationFold);
                NeededEvents.Add(EventType.HotKeyOpreationDelete);
                NeededEvents.Add(EventType.HotKeyOpreationLock);
                NeededEvents.Add(EventType.HotKeyOpreationSet);
                NeededEvents.Add(EventType.HotKeyOpreationContinue);
            }
            // The timer handler is attached once here. The instance then joins the manager's list
            // of chart functions, which RemoveComponent leaves again.
            _timer.Elapsed += Timer_Elapsed;
            DrawlineManager.GetInstance().DrawLineChartFunctions.Add(this);
        }
        /// <summary>
        /// Undo stack of operation units, each holding a set of CloudIDs and an operation type.
        /// DeleteGraphics pushes Delete units through AddDrawlineOperation, and the parameterless
        /// UndoDrawlineOperation pops one unit per call.
        /// </summary>
        public ConcurrentStack<OperationUnit> OperationRecord = new ConcurrentStack<OperationUnit>();

        /// <summary>
        /// Per-line history keyed by CloudID; each stack holds XML snapshots with the newest on
        /// top. Undoing a Delete reads the top entry, and undoing a Modify reads the entry beneath
        /// it.
        /// </summary>
        public Dictionary<long, ConcurrentStack<string>> DrawLineHistoryXml = new Dictionary<long, ConcurrentStack<string>>();



        #endregion

        #region IChartFunction实现方法

        /// <summary>
        /// 压入栈顶
        /// </summary>
        /// <param name="id"></param>
        /// <param name="xml"></param>
        public void AddDrawLineXmlToStack(long id, string xml)
        {
            // A fresh stack holding only xml replaces whatever stack id had, so every earlier
            // snapshot for that line is dropped; use UpdateDrawLineHistoryXml to keep older
            // entries.
            ConcurrentStack<string> stack = new ConcurrentStack<string>();
            stack.Push(xml);
            if (DrawLineHistoryXml.ContainsKey(id))
            {
                DrawLineHistoryXml[id] = stack;
            }
            else
            {
                DrawLineHistoryXml.Add(id, stack);
            }
        }
        /// <summary>
        /// 更新画线历史记录
        /// </summary>
        /// <param name="id"></param>
        /// <param name="xml"></param>
        public void UpdateDrawLineHistoryXml(long id, string xml)
        {
            // An existing id gets xml pushed on top of its stack, and a null entry is first
            // replaced by an empty stack. An unknown id is routed to AddDrawLineXmlToStack, which
            // starts a one-entry stack. Example: pushing A then B for id 7 leaves B on top, and a
            // later Modify undo restores A.
            if (DrawLineHistoryXml.ContainsKey(id))
            {
                if (DrawLineHistoryXml[id] == null)
                {
                    DrawLineHistoryXml[id] = new ConcurrentStack<string>();
                }
                DrawLineHistoryXml[id].Push(xml);
            }
            else
            {
                AddDrawLineXmlToStack(id, xml);
            }
        }
        /// <summary>
        /// 每一次画线操作压栈
        /// </summary>
        /// <param name="IDs"></param>
        /// <param name="operation"></param>
        public void AddDrawlineOperation(HashSet<long> IDs, OperationType operation)
        {
            // The IDs set is stored by reference. The New undo path later removes entries from
            // it as lines are matched.
            OperationUnit unit = new OperationUnit();
            unit.DrawLineIDs = IDs;
            unit.OperationType = operation;
            {
                OperationRecord.Push(unit);
            }
        }
        /// <summary>
        /// 指标值改变
        /// </summary>
        /// <param name="e"></param>
        private void SetIndicateInfo(EventArgs e)
        {
            // Only IndicatorArgs are handled; any other argument type leaves the state untouched.
            if (e != null)
            {
                IndicatorArgs ea = e as IndicatorArgs;
                if (ea == null)
                {
                    return;
                }
                CurrentSecurity = ea.security;
                // The pack name is lower-cased before being stored, so it is the lower-case form
                // that goes into the security key built in StartDataFeed.
                IndicatorKey = ea.PackName.ToLower();
                // An indicator change marks the instance as a deputy chart even if it was built as
                // a main chart, and the old lines are cleared before the new security is even
                // validated.
                IsDeputyChart = true;
                GraphicsList.Clear();
                if (Security.IsNullOrBad(CurrentSecurity))
                {
                    return;
                }
                // The unfinished line removed here belongs to the manager's CurrentFunc, which may
                // be another chart, so an in-progress shape anywhere is dropped before this chart
                // reloads.
                DrawlineManager.GetInstance().CurrentFunc?.RemoveUnfinishedLine();
                this.StartDataFeed();
            }
        }
        /// <summary>
        /// 需要上报的订阅
        /// </summary>
        /// <param name="type">消息类型</param>
        /// <param name="e">参数对象</param>
        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            // Dispatches every subscribed event type. Events not listed fall through to the
            // default branch and are ignored.
            switch (type)
            {
                //按钮加载
                case EventType.CandleButtonLoad:
                // On button load any half-drawn shape is discarded first, so ReDraw only lays out
                // finished lines.
                case EventType.TrendButtonLoad:
                    RemoveUnfinishedLine();
                    ReDraw();
                    break;
                //开始加载数据
                case EventType.StartDataFeed:
                    StartDataFeed();
                    break;
                case EventType.SecurityChanged:
                    SecurityChanged(e);
                    break;
                case EventType.MouseDownMain:
                case EventType.MouseDownSec:
                    // Mouse events reach the drawing logic only while no other chart function has
                    // claimed the chart, that is, when the current one is the empty function or
                    // this drawing function; the same gate is repeated for up, move and
                    // double-click.
                    if (ChartFunctionManager.GetInstance().CurrentChartFuntion == ChartFunctionManager.ChartFunctionName.EmptyChartFunction
                        || ChartFunctionManager.GetInstance().CurrentChartFuntion == ChartFunctionManager.ChartFunctionName.DrawLineChartFunction)
                    {
                        ChartMouseDown(e);
                    }
                    break;
                case EventType.MouseUpMain:
                case EventType.MouseUpSec:
                    if (ChartFunctionManager.GetInstance().CurrentChartFuntion == ChartFunctionManager.ChartFunctionName.EmptyChartFunction
                        || ChartFunctionManager.GetInstance().CurrentChartFuntion == ChartFunctionManager.ChartFunctionName.DrawLineChartFunction)
                    {
                        ChartMouseUp(e);
                    }
                    break;
                case EventType.MouseMove:
                    if (ChartFunctionManager.GetInstance().CurrentChartFuntion == ChartFunctionManager.ChartFunctionName.EmptyChartFunction
                        || ChartFunctionManager.GetInstance().CurrentChartFuntion == ChartFunctionManager.ChartFunctionName.DrawLineChartFunction)
                    {
                        ChartMouseMove(e);
                    }
                    break;
                case EventType.MouseDoubleClickMain:
                case EventType.MouseDoubleClickSec:
                    if (ChartFunctionManager.GetInstance().CurrentChartFuntion == ChartFunctionManager.ChartFunctionName.EmptyChartFunction
                        || ChartFunctionManager.GetInstance().CurrentChartFuntion == ChartFunctionManager.ChartFunctionName.DrawLineChartFunction)
                    {
                        ChartDoubleClick(e);
                    }
                    break;
                case EventType.KeyDown:
                    // Delete is only honoured on a local plan; on a shared plan any KeyDown event
                    // pops the switch-to-local prompt instead.
                    if (IsAppliedLocalPlan)
                    {
                        DeleteKeyDown(e);
                    }
                    else
                    {
                        ShowChangeLocalPlanTip();
                    }
                    break;
                case EventType.EscKeyDown:
                    // Esc is ignored entirely on a shared plan, with no prompt shown.
                    if (IsAppliedLocalPlan)
                    {
                        ESCKeyDown(e);
                    }
                    break;
                case EventType.VisibleChanged:
                case EventType.ChartVisibleChanged:
                    VisibleChanged(e);
                    break;
                case EventType.HotKeyOpreationUndo:
                case EventType.HotKeyOpreationCopy:
                case EventType.HotKeyOpreationFold:
                case EventType.HotKeyOpreationDelete:
                case EventType.HotKeyOpreationLock:
                case EventType.HotKeyOpreationSet:
                    HandleHotKeyDown(type, e);
                    break;
                case EventType.HotKeyOpreationContinue:
                    // The continue-drawing toggle is skipped while a shape is being placed, so the
                    // mode cannot change between the points of one shape.
                    if (this.CurrentState == DrawLineState.Drawing
                        || this.CurrentState == DrawLineState.DrawingThirdPoint
                        || this.CurrentState == DrawLineState.DrawingFourthPoint)
                    {
                        break;
                    }
                    HandleHotKeyDown(type, e);
                    break;
                //数据源改变
                case EventType.IndicatorValueChanged:
                    SetIndicateInfo(e);
                    break;
                //修改语言
                case EventType.LanguageChanged:
                    ReDraw();
                    break;
                //改变颜色
                case EventType.DrawLineColorChange:
                    RefreshDrawingWhenChangeColor();
                    break;
                //十字线移动
                case EventType.CandleMouseMove:
                    // Cross-period visibility is recomputed on each crosshair move, but only when
                    // there are lines and the canvas is shown.
                    if (GraphicsList.Count > 0 && CurrentCanvas.IsVisible)
                    {
                        this.SetCrossPeriodLineVisible();
                    }
                    break;
                //商品刷新
                case EventType.SecurityRefreshed:
                    Privotec.DrawLineTool.UIControl.AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 订阅
        /// </summary>
        public void RegistComponent()
        {
        }
        /// <summary>
        /// 释放
        /// </summary>
        public void RemoveComponent()
        {
            // Teardown order: the timer is stopped and disposed, floating windows are hidden, both
            // visuals are deleted from the chart, the lines are cleared, and the instance leaves
            // the manager. Clearing CurrentFunc last keeps later hotkeys and Esc from being routed
            // to this instance.
            _timer.Stop();
            _timer.Dispose();
            DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
            Privotec.DrawLineTool.UIControl.AnchorPointValueWindow.GetInstance().HidePointValueWindow();
            if (Containers != null)
            {
                Containers.MasterChart.AdjustVisuals(_drawlineOwnerVisual, VisualType.DrawingVisual, VisualLevelType.Middle, CurdType.Delete);
                Containers.MasterChart.AdjustVisuals(_ciXiVisual, VisualType.DrawingVisual, VisualLevelType.Middle, CurdType.Delete);
            }
            GraphicsList.Clear();
            DrawlineManager.GetInstance().DrawLineChartFunctions.Remove(this);
            if (DrawlineManager.GetInstance().CurrentFunc == this)
            {
                DrawlineManager.GetInstance().CurrentFunc = null;
            }
        }
        /// <summary>
        /// 商品改变
        /// </summary>
        /// <param name="e"></param>
        private void SecurityChanged(EventArgs e)
        {
            // Only SecurityChangedArgs are handled. OpenTime and CloseTime go back to
            // default(DateTime), whose Year is 1; GetTrendIndexOfContainedDatetime and
            // GetCandleContainedIndex test Year != 1 to tell whether trade hours have been loaded
            // by GetSecurityTradeInfoAsync.
            if (e != null)
            {
                SecurityChangedArgs ea = e as SecurityChangedArgs;
                if (ea == null)
                {
                    return;
                }
                this.OpenTime = default(DateTime);
                this.CloseTime = default(DateTime);
                CurrentSecurity = ea.NewSecurity;
                // Lines are only cleared when this canvas is visible; a hidden chart keeps its old
                // list until a data feed reloads it.
                if (CurrentCanvas.IsVisible)
                {
                    GraphicsList.Clear();
                    RemoveUnfinishedLine();
                }
            }
        }
        #endregion

        #region 方法

        /// <summary>
        /// 加载撤销的数据
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="xml"></param>
        /// <param name="id"></param>
        /// <param name="allDateTimes"></param>
        /// <param name="firstPtX"></param>
        /// <param name="firstTime"></param>
        /// <param name="firstInAllDataIndex"></param>
        private void UndoDrawlineOperation(XmlDocument xmlDoc, string xml, long id, List<DateTime> allDateTimes,
    double firstPtX, DateTime firstTime, int firstInAllDataIndex)
        {
            // The shared XmlDocument is reloaded with this snapshot, replacing anything from a
            // previous item; a snapshot with no first child is skipped.
            xmlDoc.LoadXml(xml);
            if (xmlDoc.FirstChild == null)
            {
                return;
            }
            // The snapshot is rebuilt into a graphics object laid out against the current candle
            // times and first on-screen point, so it lands where the chart is scrolled now.
            GraphicsBase undoLine = DrawLineCommon.GetDrawLineFromXml(this, xmlDoc.FirstChild,
                allDateTimes, firstPtX, firstTime, firstInAllDataIndex);
            if (undoLine != null)
            {
                // The first existing line with the same CloudID is replaced by the rebuilt one,
                // which keeps that id and is flagged Modified so it is saved as a change.
                GraphicsBase tmpline = null;
                foreach (var line in GraphicsList)
                {
                    if (line.CloudID == id)
                    {
                        tmpline = line;
                        break;
                    }
                }
                if (tmpline != null)
                {
                    GraphicsList.Remove(tmpline);
                    undoLine.Modified = true;
                    undoLine.CloudID = id;
                }
                else
                {
                    // With no matching line the restored shape gets CloudID -1 and is appended as
                    // a new line.
                    undoLine.CloudID = -1;
                }
                GraphicsList.Add(undoLine);
            }
        }
        /// <summary>
        /// 显示切换本地方案的弹窗
        /// </summary>
        public void ShowChangeLocalPlanTip()
        {
            // The tip box is built once, with the market, code and compatible period current at
            // that moment, and reused afterwards; later calls only reposition and reopen it.
            if (_tipBox == null)
            {
                _tipBox = new ChangeLocalPlanTipBox(CurrentSecurity.Market.ToString(), CurrentSecurity.Code.ToString(), this.GetPeriodID(true));
            }
            _tipBox.Placement = PlacementMode.Center;
            _tipBox.PlacementTarget = Containers.ChartGrid;
            // Centred on the chart grid and then moved up by a third of the grid height; for a
            // 600-pixel grid the offset is -200.
            _tipBox.VerticalOffset = -1 * Containers.ChartGrid.ActualHeight / 3.0;
            _tipBox.IsOpen = true;
        }
        /// <summary>
        /// 初始化加载画线数据
        /// </summary>
        public async Task StartLoadDrawlineDataAsync()
        {
            // Market and code are read before the await, while CurrentSecurity still refers to the
            // security that triggered the load.
            string marketPro = CurrentSecurity.Market.ToString();
            string codePro = CurrentSecurity.Code.ToString();
            //本地方案时先检查画线元数据
            if (IsAppliedLocalPlan == true)
            {
                // Metadata is only checked for the local plan. Because of ConfigureAwait(false)
                // the code after this await may run off the UI thread, which is why
                // ResetDrawlineData marshals its work through the dispatcher.
                await DrawlineCloudStorageManager.GetInstance().CheckDrawLineMetaData(marketPro, codePro).ConfigureAwait(false);
            }
            ResetDrawlineData();
        }
        /// <summary>
        /// 异步 获取行情交易基础数据
        /// </summary>
        private async Task GetSecurityTradeInfoAsync()
        {
            // OpenTime is taken from the start of the first trading span and CloseTime from the
            // stop of the last, so a session split into several spans is treated as one
            // open-to-close range. A null result leaves both times unchanged.
            TradeTimeSpanCollection result = await DrawLineToolInit.Instance.GetTradeTimeAsync(CurrentSecurity);
            if (result != null)
            {
                OpenTime =
                    result.First()
                        .start;
                CloseTime =
                    result.Last().stop;
            }
            // Price step and trade unit are fetched one after the other, each awaited, after the
            // trading hours.
            await DrawlineManager.GetInstance().SetPriceStepAsync(CurrentSecurity);
            await DrawlineManager.GetInstance().SetTradeUnitAsync(CurrentSecurity);
        }
        /// <summary>
        /// 重新加载画线数据
        /// </summary>
        private void ResetDrawlineData()
        {
            // Dispatcher.Invoke runs the load synchronously on the UI thread, since the loaders
            // fill GraphicsList and draw, and the caller may be on a pool thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                //普通画线
                if (IsAppliedLocalPlan)
                {
                    /*  本地线需要重新加载文件之后再绘画*/
                    DrawlineCloudStorageManager.GetInstance().LoadGraphicsFromFile(this, true);
                }
                //共享画线不需要重新从文件加载，从缓存拿
                else
                {
                    DrawlinePlanShareManager.GetInstance().LoadSharedGraphics(this);
                }
            });
        }
        /// <summary>
        /// 获取偏移后的KeyPoint列表，保证不超出绘图区域
        /// </summary>
        /// <param name="baseKeyPoints">待处理的数组原始数据</param>
        /// <param name="offsetX">偏移的X值</param>
        /// <param name="offsetY">偏移的Y值</param>
        /// <param name="i">出现第几次</param>
        /// <returns></returns>
        private List<Point> GetKeyPoints(List<Point> baseKeyPoints, double offsetX, double offsetY, int i)
        {
            // Shifts every point by (offsetX, offsetY) while keeping the result at least 2 pixels
            // inside the plot area. Adjustments on the first point (i is 0) only change the
            // offsets used for the remaining points; any adjustment on a later point discards the
            // partial result and restarts from the first point with the changed offsets.
            List<Point> result = new List<Point>();
            var allPointsPlaced = true;
            foreach (var pt in baseKeyPoints)
            {
                // A point closer to the left edge than offsetX flips the shift to the right.
                // Example: left edge 100, point X 120, offset 50: 120 < 150, so offsetX becomes
                // -50 and the point goes to 170.
                if (pt.X < this.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Left + offsetX && offsetX > 0)
                {
                    offsetX = -offsetX;
                    if (i > 0)
                    {
                        allPointsPlaced = false;
                        break;
                    }
                }
                if (pt.Y < this.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Top + offsetY && offsetY > 0)
                {
                    offsetY = -offsetY;
                    if (i > 0)
                    {
                        allPointsPlaced = false;
                        break;
                    }
                }
                // Subtracting the offset moves the point left when offsetX is positive and right
                // when it is negative.
                double xValue = pt.X - offsetX;
                if (offsetX > 0)
                {
                    // Clamping also shrinks the offset to what this point can take. Example: left
                    // 100, point X 130, offset 50: xValue 80 is clamped to 102 and offsetX becomes
                    // 28.
                    if (xValue < this.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Left + 2)
                    {
                        xValue = this.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Left + 2;
                        offsetX = pt.X - this.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Left - 2;
                        if (i > 0)
                        {
                            allPointsPlaced = false;
                            break;
                        }
                    }
                }
                if (offsetX < 0)
                {
                    if (xValue > this.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Right - 2)
                    {
                        // Clamped 2 pixels inside the right edge with the offset shrunk to match.
                        // Example: right 160, point X 120, offset -50: xValue 170 becomes 158 and
                        // offsetX becomes -38.
                        xValue = this.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Right - 2;
                        offsetX = pt.X - this.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Right + 2;
                        if (i > 0)
                        {
                            allPointsPlaced = false;
                            var min = baseKeyPoints.Min(t => t.X);
                            var newMin = min - offsetX;
                            // On a restart the horizontal shift is dropped to zero when the
                            // shape's leftmost X, moved by the shrunk offset, still sits at least
                            // 2 pixels inside the left edge.
                            if (newMin >= this.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Left + 2)
                            {
                                offsetX = 0;
                            }
                            break;
                        }
                    }
                }
                // The vertical pass mirrors the horizontal one, using Top and Bottom instead of
                // Left and Right.
                double yValue = pt.Y - offsetY;
                if (offsetY > 0)
                {
                    if (yValue < this.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Top + 2)
                    {
                        yValue = this.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Top + 2;
                        offsetY = pt.Y - this.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Top - 2;
                        if (i > 0)
                        {
                            allPointsPlaced = false;
                            break;
                        }
                    }
                }
                if (offsetY < 0)
                {
                    if (yValue > this.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Bottom - 2)
                    {
                        yValue = this.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Bottom - 2;
                        offsetY = pt.Y - this.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Bottom + 2;
                        if (i > 0)
                        {
                            allPointsPlaced = false;
                            var min = baseKeyPoints.Min(t => t.Y);
                            var newMin = min - offsetY;
                            if (newMin >= this.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Top + 2)
                            {
                                offsetY = 0;
                            }
                            break;
                        }
                    }
                }
                Point newPoint = new Point(xValue, yValue);
                result.Add(newPoint);
                i++;
            }
            // The restart passes i = 0, so the first point may again adjust the offsets without
            // forcing yet another pass.
            if (!allPointsPlaced)
            {
                return GetKeyPoints(baseKeyPoints, offsetX, offsetY, 0);
            }
            else
            {
                return result;
            }
        }
        /// <summary>
        /// 判断是否在当前页面范围内
        /// </summary>
        /// <param name="e">参数对象</param>
        /// <returns></returns>
        private bool InsideCurrentChart(MouseEventArgs e)
        {
            // A point counts as inside when it lies strictly within the whole chart box measured
            // from the canvas origin: axes and right tag included in the width, title bar and
            // bottom band in the height. Example: left axis 50, plot width 600, right axis 60, tag
            // 40 accept X between 0 and 750, exclusive.
            if (e != null && Containers != null)
            {
                if (!CurrentCanvas.IsVisible)
                {
                    return false;
                }
                var point = e.GetPosition(this.CurrentCanvas);
                var plotArea = Containers.MasterChart.GetPlotAreaData();
                if (point.X > 0 && point.Y > 0 && point.X < plotArea.PlotAreaWidth + plotArea.LeftAxisWidth + plotArea.RightAxisWidth + plotArea.RightTagWidth
                    && point.Y < plotArea.PlotAreaHeight + plotArea.TitleBarHeight + plotArea.BottomHeight)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 重新绘画
        /// </summary>
        private void ReDraw()
        {
            // Nothing is laid out when there are no lines, the canvas is hidden, or the plot area
            // has no height.
            if (GraphicsList.Count == 0 || !CurrentCanvas.IsVisible || PlotAreaData().PlotAreaHeight <= 0)
            {
                return;
            }

            double firstScreenPointMouseX;
            DateTime firstScreenPointDate;
            int firstScreenPointInAllDataIndex;
            // Candle times and the first visible bar's X, time and index are read once and shared
            // by every line below.
            List<DateTime> allDateTimes = GetAllCandleDateTimes(out firstScreenPointMouseX, out firstScreenPointDate,
                out firstScreenPointInAllDataIndex);
            for (int i = 0; i < GraphicsList.Count; i++)
            {
                GraphicsBase temp = GraphicsList[i];
                // While the selection is being dragged the key points are left as they are, so the
                // drag is not overwritten with positions from the stored times.
                if (!DrawlineManager.GetInstance().IsSelectedMoving)
                {
                    {
                        // A text shape that is being edited keeps its key points; every other line
                        // has its screen points rebuilt from its stored XML points, and CanDraw
                        // records whether that succeeded.
                        if (!(temp is GraphicsTextBase) || !((GraphicsTextBase)temp).IsEdittingText)
                        {
                            temp.CanDraw = temp.XmlPointToKeyPoint(allDateTimes, firstScreenPointMouseX, firstScreenPointDate, firstScreenPointInAllDataIndex);
                        }
                    }
                }
            }
            RefreshDrawing();
        }

        /// <summary>
        /// ESC排除特殊情况后执行操作的方法
        /// </summary>
        /// <returns></returns>
        private bool EscExcute()
        {
            //隐藏提示框
            HideDrawlineLineTipPopup();
            // Returns true when Esc was consumed so ESCKeyDown can mark the key handled. With a
            // drawing tool active it cancels the shape in progress or, when idle, drops the
            // selection and returns to the pointer; with the pointer it only closes the all-tools
            // popup when open.
            if (this.CurrentToolType != ToolType.Pointer)
            {
                if (this.CurrentState == DrawLineState.Drawing || this.CurrentState == DrawLineState.DrawingThirdPoint
                    || this.CurrentState == DrawLineState.DrawingFourthPoint)
                {
                    //画图中按ESC，用户取消掉画的线
                    GraphicsBase currentGraphics = GraphicsList.Find(g => g.IsSelected);
                    if (currentGraphics != null)
                    {
                        GraphicsList.Remove(currentGraphics);
                    }
                    this.CurrentState = DrawLineState.ButtonClickNotStart;
                    // Writes the manager's current tool type back to the manager, leaving the tool
                    // armed so the next click starts a new shape.
                    DrawlineManager.GetInstance().ToolType = this.CurrentToolType;
                }
                else
                {
                    DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
                    Privotec.DrawLineTool.UIControl.AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                    GraphicsList.ForEach(g => g.IsSelected = false);
                    this.CurrentState = DrawLineState.None;
                    DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                    DrawlineManager.GetInstance().UnCheckZiZhuButton();
                    // With snapping active, a clear request removes the dashed snap guide; the
                    // point passed with it is ignored in that case.
                    if (DrawlineManager.GetInstance().IsCixiState)
                    {
                        DrawCiXiLine(new Point(0, 0), true);
                    }
                }
                RefreshDrawing();
                return true;
            }
            else
            {
                if (DrawlineAllToolPopup.GetInstance().AllToolPopupVisible)
                {
                    DrawlineAllToolPopup.GetInstance().AllToolPopupVisible = false;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 取最近的X-Y轴距离的方法
        /// </summary>
        /// <param name="curPt">mouseDown时的坐标点</param>
        /// <param name="candlePt">k线数据</param>
        /// <param name="ptX">k线的X坐标</param>
        /// <param name="yValue">要返回的距离最近该点的Y轴值</param>
        /// <returns></returns>
        private double GetMinDistance(Point curPt, Dictionary<Field, FieldValue> candlePt, double ptX, ref double yValue)
        {
            // Converts the high, open, low and close of one candle into screen Y values through
            // the candle collection and measures the squared distance from curPt to each of them
            // at the candle's X.
            FieldValue fieldValue;
            candlePt.TryGetValue((Field)QuoteFields.High, out fieldValue);
            double highValue;

            this.DataProvider.CandleDataCollection.GetMouseYbyYValue(fieldValue.ValueAsDouble(), out highValue);

            candlePt.TryGetValue((Field)QuoteFields.Open, out fieldValue);
            double openValue;
            this.DataProvider.CandleDataCollection.GetMouseYbyYValue(fieldValue.ValueAsDouble(), out openValue);

            candlePt.TryGetValue((Field)QuoteFields.Low, out fieldValue);
            double lowValue;
            this.DataProvider.CandleDataCollection.GetMouseYbyYValue(fieldValue.ValueAsDouble(), out lowValue);

            candlePt.TryGetValue((Field)QuoteFields.Close, out fieldValue);
            double closeValue;
            this.DataProvider.CandleDataCollection.GetMouseYbyYValue(fieldValue.ValueAsDouble(), out closeValue);

            // The X term is the same in all four sums, so the choice is decided by Y. Distances
            // stay squared, so GetCixiPoint compares them with 2500, that is 50 pixels squared.
            double value1 = Math.Pow(curPt.X - ptX, 2) + Math.Pow(curPt.Y - highValue, 2);
            double value2 = Math.Pow(curPt.X - ptX, 2) + Math.Pow(curPt.Y - openValue, 2);
            double value3 = Math.Pow(curPt.X - ptX, 2) + Math.Pow(curPt.Y - lowValue, 2);
            double value4 = Math.Pow(curPt.X - ptX, 2) + Math.Pow(curPt.Y - closeValue, 2);

            // Ties go to high, then open, then low, then close. Example: cursor (10,100), candle X
            // 10, screen Ys high 90, open 105, low 130, close 98 give 100, 25, 900 and 4, so close
            // is chosen with distance 4.
            if (value1 <= value2 && value1 <= value3 && value1 <= value4)
            {
                yValue = highValue;
                return value1;
            }
            else if (value2 <= value1 && value2 <= value3 && value2 <= value4)
            {
                yValue = openValue;
                return value2;
            }
            else if (value3 <= value1 && value3 <= value2 && value3 <= value4)
            {
                yValue = lowValue;
                return value3;
            }
            else if (value4 <= value1 && value4 <= value2 && value4 <= value3)
            {
                yValue = closeValue;
                return value4;
            }
            // Reached only when none of the comparisons holds, as when a distance is NaN; yValue
            // is then left as the caller set it.
            return 0;
        }

        /// <summary>
        /// 判断早于数据源第一个时间的点是否归入第一个周期
        /// </summary>
        /// <param name="dateTime">用户选中的时间</param>
        /// <param name="firstTime">数据源中的第一个时间</param>
        /// <returns></returns>
        private int IsFirstIndexContained(DateTime dateTime, DateTime firstTime)
        {
            // Returns 0, meaning the first candle, when dateTime precedes firstTime by less than
            // one period, and -1 otherwise. The period length is derived from how far the period's
            // real id lies above the lower bound of its range, with an offset of 0 read as 1 in
            // every range except the first.
            int realId = this.GetPeriod().GetRealId();
            // In this range the offset above 12544 is used as a number of seconds and the
            // comparison is inclusive, so a gap exactly equal to the offset still counts as the
            // first candle.
            if (realId >= 12544 && realId < 16384)
            {
                int diff = realId - 12544;
                if (firstTime - dateTime <= new TimeSpan(0, 0, diff))
                {
                    return 0;
                }
            }
            else if (realId >= 12288 && realId < 12544)
            {
                // The offset above 12288 is used as minutes. Example: offset 5, first candle
                // 10:00, point 9:57: the gap of 3 minutes is under 5, so index 0 is returned.
                int diff = realId - 12288;
                if (diff == 0)
                {
                    diff = 1;
                }
                if (firstTime - dateTime < new TimeSpan(0, diff, 0))
                {
                    return 0;
                }
            }
            else if (realId >= 16384 && realId < DrawlineConfigSetting.WEEKPERIODID)
            {
                // The offset above 16384 is used as days, up to the week period id.
                int diff = realId - 16384;
                if (diff == 0)
                {
                    diff = 1;
                }
                if (firstTime - dateTime < new TimeSpan(diff, 0, 0, 0))
                {
                    return 0;
                }
            }
            else if (realId >= DrawlineConfigSetting.WEEKPERIODID && realId < DrawlineConfigSetting.MONTHPERIODID)
            {
                // Week range: the offset counts weeks of 7 days each.
                int diff = realId - DrawlineConfigSetting.WEEKPERIODID;
                if (diff == 0)
                {
                    diff = 1;
                }
                if (firstTime - dateTime < new TimeSpan(diff * 7, 0, 0, 0))
                {
                    return 0;
                }
            }
            else if (realId >= DrawlineConfigSetting.MONTHPERIODID && realId < DrawlineConfigSetting.YEARPERIODID)
            {
                // Month range: each month is taken as 30 days, so a point 31 days before a
                // one-month first candle gets -1.
                int diff = realId - DrawlineConfigSetting.MONTHPERIODID;
                if (diff == 0)
                {
                    diff = 1;
                }
                if (firstTime - dateTime < new TimeSpan(diff * 30, 0, 0, 0))
                {
                    return 0;
                }
            }
            else if (realId >= DrawlineConfigSetting.YEARPERIODID)
            {
                // Year range: each year is taken as 365 days.
                int diff = realId - DrawlineConfigSetting.YEARPERIODID;
                if (diff == 0)
                {
                    diff = 1;
                }
                if (firstTime - dateTime < new TimeSpan(diff * 365, 0, 0, 0))
                {
                    return 0;
                }
            }
            return -1;
        }
        /// <summary>
        /// 隐藏提示框
        /// </summary>
        private void HideDrawlineLineTipPopup()
        {
            // Closes the graffiti tip in the all-tools popup and the cancel tip of the graffiti
            // tool, each only when it is currently visible.
            if (DrawlineAllToolPopup.GetInstance().PupopCurrentVisible)
            {
                DrawlineAllToolPopup.GetInstance().HideGraffitiPopup();
            }

            if (ToolGraffitiLine.PopupCurrentVisible)
            {
                ToolGraffitiLine.CancelTipPopup.IsOpen = false;
            }
        }
        /// <summary>
        /// 取消当前画线
        /// </summary>
        /// <returns></returns>
        private bool CancelCurrentDrawline()
        {
            // Used by right-click in ChartMouseUp; it only acts while a shape is being placed with
            // a drawing tool. Returning true tells the caller to mark the mouse event handled so
            // the click does nothing else.
            if (this.CurrentToolType != ToolType.Pointer && GraphicsList.Count > 0)
            {
                if (this.CurrentState == DrawLineState.Drawing || this.CurrentState == DrawLineState.DrawingThirdPoint
                    || this.CurrentState == DrawLineState.DrawingFourthPoint)
                {
                    GraphicsBase currentGraphics = GraphicsList.Find(g => g.IsSelected);
                    if (currentGraphics != null)
                    {
                        GraphicsList.Remove(currentGraphics);
                    }
                    this.CurrentState = DrawLineState.ButtonClickNotStart;
                    DrawlineManager.GetInstance().ToolType = this.CurrentToolType;
                    this.RefreshDrawing();
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 删除键被按下
        /// </summary>
        /// <param name="e">参数对象</param>
        private void DeleteKeyDown(EventArgs e)
        {
            // The key is only consumed when the component type is DrawLine and nothing has handled
            // it yet; IsDone becomes true only when something was actually deleted.
            if (e != null)
            {
                KeyResultArgs ea = e as KeyResultArgs;
                // 判断参数是否已经正确并且判断是不是画线组件的按键
                if (ea != null && !ea.IsDone && ea.ComponentType == ComponentType.DrawLine)
                {
                    //判断是否删除完成
                    ea.IsDone = DeleteGraphics(true);
                }
            }
        }
        /// <summary>
        /// ESC键被按下
        /// </summary>
        /// <param name="e">参数对象</param>
        private void ESCKeyDown(EventArgs e)
        {
            // Esc is forwarded to the manager's CurrentFunc, the chart last clicked, when there is
            // one, so pressing Esc over any chart cancels the drawing in the active one; only
            // without a CurrentFunc does this instance handle it.
            if (e != null)
            {
                KeyResultArgs ea = e as KeyResultArgs;
                if (ea != null && ea.ComponentType == ComponentType.DrawLine)
                {
                    if (ea.IsDone)
                    {
                        return;
                    }
                    if (DrawlineManager.GetInstance().CurrentFunc != null)
                    {
                        if (DrawlineManager.GetInstance().CurrentFunc.EscExcute())
                        {
                            ea.IsDone = true;
                        }
                    }
                    else
                    {
                        if (EscExcute())
                        {
                            ea.IsDone = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 可视改变
        /// </summary>
        /// <param name="e"></param>
        private void VisibleChanged(EventArgs e)
        {
            // Only IsVisibleChangedArgs are handled.
            if (e != null)
            {
                IsVisibleChangedArgs ea = e as IsVisibleChangedArgs;
                if (ea != null)
                {
                    if (!ea.IsVisible)
                    {
                        // Hiding discards any half-drawn shape and clears the last security key,
                        // so the next StartDataFeed sees a different key and reloads the lines.
                        RemoveUnfinishedLine();
                        _lastSecurityInfo = string.Empty;
                        return;
                    }
                    //元数据改变后重新加载
                    if (CurrentSecurity != null
                         && !string.IsNullOrEmpty(IndicatorKey) && MetaDataChanged)
                    {
                        ResetDrawlineData();
                        MetaDataChanged = false;
                    }
                    HideDrawlineLineTipPopup();
                }
            }
        }
        /// <summary>
        /// 热键被按下
        /// </summary>
        /// <param name="type">事件类型</param>
        /// <param name="e">参数对象</param>
        private void HandleHotKeyDown(EventType type, EventArgs e)
        {
            // Only unhandled ChartEventArgs are processed. On a shared plan the prompt is shown
            // and IsDone stays false, so other components can still take the key.
            if (e != null)
            {
                ChartEventArgs ea = e as ChartEventArgs;
                if (ea != null && !ea.IsDone)
                {
                    if (!IsAppliedLocalPlan)
                    {
                        this.ShowChangeLocalPlanTip();
                        return;
                    }
                    // The key is marked handled before dispatch, even when CurrentFunc turns out
                    // to be null and nothing runs.
                    ea.IsDone = true;
                    switch (type)
                    {
                        case EventType.HotKeyOpreationUndo:
                            // Each action runs on the manager's CurrentFunc, the chart last
                            // clicked, not necessarily this instance; the plan check above was
                            // made on this instance.
                            DrawlineManager.GetInstance().CurrentFunc?.UndoDrawlineOperation();
                            break;
                        case EventType.HotKeyOpreationCopy:
                            DrawlineManager.GetInstance().CurrentFunc?.CopyDrawline();
                            break;
                        case EventType.HotKeyOpreationFold:
                            DrawlineManager.GetInstance().CurrentFunc?.HideDrawline();
                            break;
                        case EventType.HotKeyOpreationDelete:
                            DrawlineManager.GetInstance().CurrentFunc?.DeleteGraphics();
                            break;
                        case EventType.HotKeyOpreationLock:
                            DrawlineManager.GetInstance().CurrentFunc?.LockDrawline();
                            break;
                        case EventType.HotKeyOpreationSet:
                            DrawlineManager.GetInstance().CurrentFunc?.ShowDrawlineProperty();
                            break;
                        case EventType.HotKeyOpreationContinue:
                            // The continue toggle flips the manager's shared state, so it affects
                            // every chart.
                            DrawlineManager.GetInstance().SetDrawlineContinue(!DrawlineManager.GetInstance().IsContinueState);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// 定时加载画线数据
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">参数对象</param>
        private async void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first makes the 300 ms timer fire once per Start; StartDataFeed restarts it
            // whenever the metadata cache is still missing.
            _timer.Stop();

            //获取当前共享id
            GetAppliedPlanShareID();

            //获取加载数据
            await GetSecurityTradeInfoAsync();
            StartLoadDrawlineDataAsync();
        }
        /// <summary>
        /// 开始数据推送
        /// </summary>
        private async void StartDataFeed()
        {
            // No security means nothing to load; without Containers the call is ignored as well.
            if (CurrentSecurity == null)
            {
                return;
            }
            if (Containers != null)
            {
                // The key joins security text, raw period id and indicator key with underscores,
                // so a change in any of the three triggers a reload.
                string currFullCodeOld = $"{CurrentSecurity.ToString()}_{GetPeriodID(false)}_{IndicatorKey}";
                // A trend chart reloads on every call, even when the key is unchanged.
                if (currFullCodeOld != _lastSecurityInfo || !IsCandle())
                {
                    //商品信息，格式：市场_商品代码
                    string securityInfo = string.Format("{0}_{1}", CurrentSecurity.Market, CurrentSecurity.Code);
                    // The key is stored before the reload, so a repeated StartDataFeed for the
                    // same candle chart does nothing.
                    _lastSecurityInfo = currFullCodeOld;
                    //处理以前的画线
                    GraphicsList.Clear();
                    // Old lines and any drawing state are cleared and the tool is put back to the
                    // pointer before the new lines load.
                    CurrentState = DrawLineState.None;
                    DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                    HideDrawlineLineTipPopup();
                    //隐藏点的数值表格
                    DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
                    Privotec.DrawLineTool.UIControl.AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                    DrawlineManager.GetInstance().UnCheckZiZhuButton();


                    // The metadata cache is keyed by "Market_Code" without the period, so one
                    // cached entry serves every period of a security.
                    if (DrawlineCloudStorageManager.GetInstance().AllLinesMateDataDic.ContainsKey(securityInfo))
                    {
                        //已有元数据缓存，直接加载
                        GetAppliedPlanShareID();

                        await GetSecurityTradeInfoAsync();
                        StartLoadDrawlineDataAsync();
                    }
                    else
                    {
                        //缓存中没有，延时后再加载
                        RefreshDrawing();

                        _timer.Stop();
                        _timer.Start();
                    }
                }
            }
        }
        /// <summary>
        /// 获取共享画线的共享id
        /// </summary>
        private void GetAppliedPlanShareID()
        {
            // The compatible period id is used, so week, month and year charts query with their id
            // plus one.
            string marketPro = CurrentSecurity.Market.ToString();
            string codePro = CurrentSecurity.Code.ToString();
            string periodPro = this.GetPeriodID(true);
            /*根据市场 代码 周期 取得共享id*/
            long applyPlanIDPro = DrawlinePlanShareManager.GetInstance().GetAppliedPlanShareID(marketPro, codePro, periodPro);
            AppliedPlanShareID = applyPlanIDPro;
        }
        /// <summary>
        /// 鼠标点击事件
        /// </summary>
        /// <param name="e"></param>
        private void ChartMouseDown(EventArgs e)
        {
            // While another chart is in the middle of placing a shape, clicks here are ignored so
            // the other shape can be finished.
            if (DrawlineManager.GetInstance().CurrentFunc != null
                && DrawlineManager.GetInstance().CurrentFunc != this)
            {
                if (DrawlineManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.Drawing
                    || DrawlineManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.DrawingThirdPoint
                    || DrawlineManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.DrawingFourthPoint)
                {
                    return;
                }
            }
            if (e != null)
            {
                MouseButtonEventArgs ea = e as MouseButtonEventArgs;
                if (ea != null)
                {
                    // Multi-clicks are left to ChartDoubleClick, and clicks outside the chart box
                    // are ignored.
                    if (ea.ClickCount > 1 || !InsideCurrentChart(ea))
                    {
                        return;
                    }
                    // A right click is ignored while a drawing tool is armed; ChartMouseUp uses
                    // the right-button release to cancel the shape instead.
                    if (ea.ChangedButton == MouseButton.Right && this.CurrentToolType != ToolType.Pointer)
                    {
                        return;
                    }
                    //当前点击图形用来进行一键删除
                    DrawlineManager.GetInstance().CurrentFunc = this;
                    DrawlineManager.GetInstance().IsSelectedMoving = false;
                    // On a shared plan an armed tool is disarmed before the first point is placed
                    // and the prompt is shown; the click still goes on to the pointer tool below,
                    // so existing lines can be selected.
                    if (!IsAppliedLocalPlan && CurrentSecurity != null &&
                        this.CurrentState == DrawLineState.ButtonClickNotStart)
                    {
                        //工具型置为指针
                        DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                        //将点击的按钮弹起
                        DrawlineManager.GetInstance().UnCheckZiZhuButton();
                        //绘画状态清0
                        this.CurrentState = DrawLineState.None;
                        ShowChangeLocalPlanTip();
                    }

                    // The tool comes from the manager's shared tool type and is pointed at this
                    // chart before it handles the click.
                    Tool tool = HelperFunctions.GetToolByType(CurrentToolType);
                    tool.CurChartFunction = this;
                    tool.OnMouseDown(ea);

                    // Once a shape is being drawn or selected, the host is asked to clear its
                    // mouse position marker on the main chart.
                    if (this.CurrentState != DrawLineState.None)
                    {
                        this.NotifyCrossLine();
                    }
                    string toolTitile = string.Empty;
                    //回归线不支持副图
                    if (CurrentToolType == ToolType.RegressionTrend)
                    {
                        toolTitile = DrawlineConfigSetting.AllZiZhuDic[DrawlineConfigNames.Regressionline];
                    }
                    else if (CurrentToolType == ToolType.BullProfitLine)//牛线不支持
                    {
                        toolTitile = DrawlineConfigSetting.AllZiZhuDic[DrawlineConfigNames.BullProfitLossLine];
                    }
                    else if (CurrentToolType == ToolType.BearProfitLine)//熊线不支持
                    {
                        toolTitile = DrawlineConfigSetting.AllZiZhuDic[DrawlineConfigNames.BearProfitLossLine];
                    }
                    else if (CurrentToolType == ToolType.NewBoxLine)//n字线不支持
                    {
                        toolTitile = DrawlineConfigSetting.AllZiZhuDic[DrawlineConfigNames.NewboxLine];
                    }
                    //提示主界面，副图
                    if (!string.IsNullOrEmpty(toolTitile) && this.IsDeputyChart)
                    {
                        DrawLineToolInit.Instance.ShowTipOnMainWindow(toolTitile + "不支持副图画线");
                    }
                }
            }
        }
        /// <summary>
        /// 移动时画线的处理方法
        /// </summary>
        /// <param name="e"></param>
        private void ChartMouseMove(EventArgs e)
        {
            // Moves follow the same rule as clicks: ignored while another chart is placing a
            // shape.
            if (DrawlineManager.GetInstance().CurrentFunc != null
                && DrawlineManager.GetInstance().CurrentFunc != this)
            {
                if (DrawlineManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.Drawing
                    || DrawlineManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.DrawingThirdPoint
                    || DrawlineManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.DrawingFourthPoint)
                {
                    return;
                }
            }
            if (e != null)
            {
                ChartEventArgs ea = e as ChartEventArgs;

                if (ea != null && ea.RealEventArgs != null)
                {
                    MouseEventArgs realArgs = ea.RealEventArgs as MouseEventArgs;
                    if (realArgs != null)
                    {
                        // The graffiti tool keeps receiving moves outside the chart box so a
                        // stroke can leave the plot and return; other tools stop at its border.
                        if (!InsideCurrentChart(realArgs) && this.CurrentToolType != ToolType.Graffiti)
                        {
                            return;
                        }
                        Tool tool = HelperFunctions.GetToolByType(this.CurrentToolType);
                        tool.CurChartFunction = this;
                        tool.OnMouseMove(ea);
                    }
                }
            }
        }
        /// <summary>
        /// 鼠标抬起时画线的处理方法
        /// </summary>
        /// <param name="e"></param>
        private void ChartMouseUp(EventArgs e)
        {
            if (DrawlineManager.GetInstance().CurrentFunc != null
                && DrawlineManager.GetInstance().CurrentFunc != this)
            {
                if (DrawlineManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.Drawing
                    || DrawlineManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.DrawingThirdPoint
                    || DrawlineManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.DrawingFourthPoint)
                {
                    return;
                }
            }
            if (e != null)
            {
                MouseButtonEventArgs ea = e as MouseButtonEventArgs;
                if (ea != null)
                {
                    // A right release during drawing cancels the shape and marks the event
                    // handled; otherwise it falls through like any other release.
                    if (ea.ChangedButton == MouseButton.Right)
                    {
                        if (CancelCurrentDrawline())
                        {
                            ea.Handled = true;
                            return;
                        }
                    }
                    // Because && binds tighter than ||, the graffiti exemption applies only to the
                    // inside-chart test; double clicks and an empty list always stop here.
                    if (ea.ClickCount > 1 || GraphicsList.Count == 0 || !InsideCurrentChart(ea) && this.CurrentToolType != ToolType.Graffiti)
                    {
                        return;
                    }
                    Tool tool = HelperFunctions.GetToolByType(this.CurrentToolType);
                    tool.CurChartFunction = this;
                    tool.OnMouseUp(ea);
                    //连续画线或荧光笔画完一笔时保存
                    if (this.CurrentState == DrawLineState.ButtonClickNotStart && (DrawlineManager.GetInstance().IsContinueState || this.CurrentToolType == ToolType.Graffiti))
                    {
                        SaveContinueStateNewLine(tool);
                    }
                    else if (CurrentState == DrawLineState.OverAndSelected)
                    {
                        this.CurrentState = DrawLineState.None;
                        ChartFunctionManager.GetInstance().CurrentChartFuntion = ChartFunctionManager.ChartFunctionName.EmptyChartFunction;
                        DrawlineCloudStorageManager.GetInstance().SaveDataToXml(this, true);
                    }
                    //在画线完成过后当状态为none时指针设为空
                    else if (this.CurrentState == DrawLineState.None)
                    {
                        ChartFunctionManager.GetInstance().CurrentChartFuntion = ChartFunctionManager.ChartFunctionName.EmptyChartFunction;
                    }

                    // Drag tracking is cleared on every release that reaches the tool, so ReDraw
                    // resumes rebuilding key points.
                    DrawlineManager.GetInstance().IsSelectedMoving = false;
                }
            }
        }
        /// <summary>
        /// 鼠标双击时的处理方法
        /// </summary>
        /// <param name="e"></param>
        private void ChartDoubleClick(EventArgs e)
        {
            if (e != null)
            {
                ChartEventArgs ea = e as ChartEventArgs;
                if (ea != null)
                {
                    if (DrawlineManager.GetInstance().CurrentFunc != null
                        && DrawlineManager.GetInstance().CurrentFunc != this)
                    {
                        if (DrawlineManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.Drawing
                            || DrawlineManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.DrawingThirdPoint
                            || DrawlineManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.DrawingFourthPoint)
                        {
                            // While another chart is placing a shape, the double click is marked
                            // handled so nothing else reacts to it.
                            ea.IsDone = true;
                            return;
                        }
                    }
                    if (ea.RealEventArgs != null)
                    {
                        MouseEventArgs eaRealArgd = ea.RealEventArgs as MouseEventArgs;
                        if (eaRealArgd != null)
                        {
                            if (GraphicsList.Count == 0 || !InsideCurrentChart(eaRealArgd))
                            {
                                return;
                            }
                            // On a shared plan a double click disarms the tool and shows the
                            // prompt instead of editing.
                            if (!IsAppliedLocalPlan)
                            {
                                //工具型置为指针
                                DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                                //将点击的按钮弹起
                                DrawlineManager.GetInstance().UnCheckZiZhuButton();
                                //绘画状态清0
                                this.CurrentState = DrawLineState.None;

                                ShowChangeLocalPlanTip();
                                return;
                            }
                            // With the pointer, a double click only edits a selected text-type
                            // shape; the first such shape in the list is used.
                            if (this.CurrentToolType == ToolType.Pointer)
                            {
                                GraphicsBase graphics = GraphicsList.Find(p => p is GraphicsTextBase && p.IsSelected);
                                if (graphics == null)
                                {
                                    return;
                                }

                                this.NotifyCrossLine();
                                Tool tool = HelperFunctions.GetToolByType(ToolType.Text);
                                // The Text tool is the default, replaced by the callout or arrow
                                // tool matching the shape's type, so the right editor opens for
                                // the shape.
                                if (graphics is GraphicsCallout)
                                {
                                    tool = HelperFunctions.GetToolByType(ToolType.Callout);
                                }
                                //文字箭头
                                else if (graphics is GraphicsArrowMarkUp)
                                {
                                    tool = HelperFunctions.GetToolByType(ToolType.ArrowMarkUp);
                                }
                                else if (graphics is GraphicsArrowMarkDown)
                                {
                                    tool = HelperFunctions.GetToolByType(ToolType.ArrowMarkDown);
                                }
                                else if (graphics is GraphicsArrowMarker)
                                {
                                    tool = HelperFunctions.GetToolByType(ToolType.ArrowMarker);
                                }
                                tool.CurChartFunction = this;
                                tool.OnMouseDoubleClick(ea);
                            }
                            else
                            {
                                // With a drawing tool armed, the double click goes to that tool
                                // and the crosshair marker is cleared after it.
                                Tool tool = HelperFunctions.GetToolByType(CurrentToolType);
                                tool.CurChartFunction = this;
                                tool.OnMouseDoubleClick(ea);
                                this.NotifyCrossLine();
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region 公共方法、属性

        /// <summary>
        /// 连续画线状态下保存新画的线
        /// </summary>
        /// <param name="tool">当前画线工具</param>
        public void SaveContinueStateNewLine(Tool tool)
        {
            // Deselecting every line before saving leaves no selection behind, so the next click
            // starts a fresh shape, and the cursor is reset to the armed tool's cursor.
            GraphicsList.ForEach(x => x.IsSelected = false);
            SetCursor(tool.ToolCursor);
            RefreshDrawing();
            DrawlineCloudStorageManager.GetInstance().SaveDataToXml(this, true);
        }

        /// <summary>
        /// 设置跨周期画线的可见性
        /// </summary>
        public void SetCrossPeriodLineVisible()
        {
            // Visibility is computed once for the current period, and the period id is compared as
            // text with each line's SourcePeriodID.
            bool visible = GetCrossPeriodLineVisible();
            string periodID = GetPeriod().GetRealId().ToString();
            foreach (GraphicsBase graphics in GraphicsList)
            {
                // Only cross-period lines from other periods are changed, and only while lines are
                // globally shown, so a global hide is not undone by the crosshair.
                if (graphics.IsCrossPeriodLine && graphics.SourcePeriodID != periodID && DrawlineManager.GetInstance().IsVisibleState)
                {
                    graphics.IsVisible = visible;
                }
            }
            RefreshDrawing();
        }

        /// <summary>
        /// 获取当前周期下跨周期画线是否可见
        /// </summary>
        /// <returns></returns>
        public bool GetCrossPeriodLineVisible()
        {
            // The answer comes from the host init for the period's real id.
            Period period = GetPeriod();
            if (!DrawLineToolInit.Instance.GetCrossPeriodLineVisible(period.GetRealId()))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 画线操作撤销
        /// </summary>
        public void UndoDrawlineOperation()
        {
            // One call undoes one recorded step; an empty stack or a null unit does nothing.
            OperationUnit unit;
            if (OperationRecord.TryPop(out unit))
            {
                if (unit == null)
                {
                    return;
                }
                // Undo runs the inverse of the recorded step. Undoing a New removes the lines
                // again. A Delete or Modify restores earlier snapshots from the per-line history.
                switch (unit.OperationType)
                {
                    case OperationType.New:
                        // Every line is deselected first, so DeleteGraphics below removes exactly
                        // the lines this step created.
                        foreach (GraphicsBase gb in GraphicsList)
                        {
                            gb.IsSelected = false;
                            // Matched IDs are removed from the unit and their history is dropped,
                            // so a later undo cannot restore a line this step removed.
                            if (unit.DrawLineIDs.Contains(gb.CloudID))
                            {
                                gb.IsSelected = true;
                                unit.DrawLineIDs.Remove(gb.CloudID);
                                DrawLineHistoryXml.Remove(gb.CloudID);
                            }
                        }
                        // DeleteGraphics(false) records no new undo step and shows no cross-period
                        // prompt.
                        DeleteGraphics(false);
                        DrawlineManager.GetInstance().UnCheckZiZhuButton();
                        RefreshDrawing();
                        break;
                    case OperationType.Delete:
                    case OperationType.Modify:
                        //用于绘画出当前被撤销之前的画线
                        double firstScreenPointMouseX;
                        DateTime firstScreenPointDate;
                        int firstScreenPointInAllDataIndex;
                        // Restored lines are laid out against the candle times and first visible
                        // bar read once here.
                        List<DateTime> allDateTimes = GetAllCandleDateTimes(out firstScreenPointMouseX, out firstScreenPointDate,
                            out firstScreenPointInAllDataIndex);
                        // One XmlDocument is reused for every restored line; each snapshot
                        // replaces the previous content when it is loaded.
                        XmlDocument xmlDoc = new XmlDocument();
                        //有可能多条线同时被撤销
                        bool canDrawUndoLine = false;
                        foreach (long item in unit.DrawLineIDs)
                        {
                            string xml;
                            // Ids with no history or an empty snapshot are skipped, and the popped
                            // entry is gone either way.
                            if (DrawLineHistoryXml.ContainsKey(item)
                                && DrawLineHistoryXml[item].TryPop(out xml)
                                && !string.IsNullOrEmpty(xml))
                            {
                                // A deleted line is restored from the snapshot on top, which is
                                // its state when it was deleted.
                                if (unit.OperationType == OperationType.Delete)
                                {
                                    UndoDrawlineOperation(xmlDoc, xml, item, allDateTimes,
                                        firstScreenPointMouseX,
                                        firstScreenPointDate,
                                        firstScreenPointInAllDataIndex);
                                }
                                else//其他需要再取一次数据
                                {
                                    // For Modify the top snapshot holds the state after the
                                    // change, so one more pop reaches the state before it. With
                                    // only one snapshot left, the entry already popped is used.
                                    string xmlCopy;
                                    if (DrawLineHistoryXml[item].TryPop(out xmlCopy))
                                    {
                                        xml = xmlCopy;
                                    }
                                    if (!string.IsNullOrEmpty(xml))
                                    {
                                        UndoDrawlineOperation(xmlDoc, xml, item, allDateTimes,
                                        firstScreenPointMouseX,
                                        firstScreenPointDate,
                                        firstScreenPointInAllDataIndex);
                                    }
                                }
                                canDrawUndoLine = true;
                            }
                        }
                        // The lines are redrawn and saved only when at least one of them was
                        // restored.
                        if (canDrawUndoLine)
                        {
                            this.RefreshDrawing();
                            DrawlineCloudStorageManager.GetInstance().SaveDataToXml(this, true, true, false);
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// 复制画线
        /// </summary>
        public void CopyDrawline()
        {
            // Copying is refused while a shape is being placed.
            if (this.CurrentState == DrawLineState.Drawing || this.CurrentState == DrawLineState.DrawingThirdPoint
                || this.CurrentState == DrawLineState.DrawingFourthPoint)
            {
                return;
            }
            //批量操作集合
            List<GraphicsBase> copyGraphicses = new List<GraphicsBase>();
            foreach (GraphicsBase temp in GraphicsList)
            {
                //不支持荧光笔
                if (temp.IsSelected && !(temp is GraphicsGraffitiLine))
                {
                    GraphicsBase copyGraphics = HelperFunctions.CreateGraphicsById(temp.ID);
                    copyGraphics.LineBrushKey = temp.LineBrushKey;
                    copyGraphics.LineOpacity = temp.LineOpacity;
                    copyGraphics.LineThickness = temp.LineThickness;
                    //跨周期
                    copyGraphics.IsCrossPeriodLine = temp.IsCrossPeriodLine;

                    // The object colour is copied only when the source uses it, so the copy
                    // otherwise keeps the default its constructor gave it.
                    if (temp.UsingObjectColor)
                    {
                        copyGraphics.ObjectColor = temp.ObjectColor;
                    }
                    copyGraphics.DashLineType = temp.DashLineType;
                    copyGraphics.BackgroundBrushKey = temp.BackgroundBrushKey;
                    copyGraphics.BackgroundOpacity = temp.BackgroundOpacity;
                    copyGraphics.BackgroundVisible = temp.BackgroundVisible;
                    if (temp is GraphicsTextBase)
                    {
                        GraphicsTextBase text = temp as GraphicsTextBase;
                        (copyGraphics as GraphicsTextBase).TextContent =
                            text.TextContent;
                        (copyGraphics as GraphicsTextBase).TextFontBrushKey =
                            text.TextFontBrushKey;
                        (copyGraphics as GraphicsTextBase).TextFontSize =
                            text.TextFontSize;
                        (copyGraphics as GraphicsTextBase).BorderVisible =
                            text.BorderVisible;
                        (copyGraphics as GraphicsTextBase).TextBold =
                           text.TextBold;
                        (copyGraphics as GraphicsTextBase).TextFontFamilyName =
                          text.TextFontFamilyName;
                        (copyGraphics as GraphicsTextBase).TextUnderline =
                            text.TextUnderline;
                    }
                    // Per-level settings of multi-scale lines are copied entry by entry, so the
                    // copy does not share LinePropertyConfig objects with the source.
                    if (temp is GraphicsMultiScaleLinesBase)
                    {
                        (copyGraphics as GraphicsMultiScaleLinesBase).LineConfigs.Clear();
                        foreach (LinePropertyConfig item in
                            (temp as GraphicsMultiScaleLinesBase).LineConfigs)
                        {
                            LinePropertyConfig newLine = new LinePropertyConfig()
                            {
                                Index = item.Index,
                                FirstPoint = item.FirstPoint,
                                Scale = item.Scale,
                                Brushkey = item.Brushkey,
                                Opacity = item.Opacity,
                                IsChecked = item.IsChecked,
                                Price = item.Price
                            };
                            (copyGraphics as GraphicsMultiScaleLinesBase).LineConfigs.Add(newLine);
                        }
                    }
                    copyGraphics.ChartFunction = this;
                    //1.转换数据，保证超出屏幕后不复制到原始点
                    copyGraphics.KeyPoints = this.GetKeyPoints(temp.KeyPoints, 50, 50, 0);
                    copyGraphics.ReSetKeyPoints();
                    //2.KeyPoint点转为Xml格式
                    if (copyGraphics.IsCrossPeriodLine)
                    {
                        copyGraphics.KeyPointToXmlPointCrossPeriod(-1);
                    }
                    else
                    {
                        copyGraphics.KeyPointToXmlPoint(-1);
                    }
                    copyGraphics.IsSelected = true;

                    copyGraphicses.Add(copyGraphics);
                    // Only the copies end up selected, so the toolbar and a following delete or
                    // lock act on them.
                    temp.IsSelected = false;
                }
            }
            // The window is looked up from the canvas so the floating toolbar opens next to this
            // chart; allowing initialization first lets the toolbar be shown for the copies.
            if (copyGraphicses.Count > 0)
            {
                GraphicsList.AddRange(copyGraphicses);
                var window = Window.GetWindow(CurrentCanvas);
                //显示复制后图线的悬浮工具栏
                DrawlineHoverToolBarWindow.AllowInitialization = true;
                DrawlineHoverToolBarWindow.GetInstance()?.ShowToolBar(copyGraphicses, this, window);
                this.RefreshDrawing();
                DrawlineCloudStorageManager.GetInstance().SaveDataToXml(this, true);
            }
        }
        /// <summary>
        /// 隐藏画线
        /// </summary>
        public void HideDrawline()
        {
            // Hiding is refused while a shape is being placed.
            if (this.CurrentState == DrawLineState.Drawing || this.CurrentState == DrawLineState.DrawingThirdPoint
                || this.CurrentState == DrawLineState.DrawingFourthPoint)
            {
                return;
            }

            // Visibility is global: the manager shows or hides the lines of every chart and syncs
            // the control state, so this toggles between the two states.
            if (DrawlineManager.GetInstance().IsVisibleState)
            {
                DrawlineManager.GetInstance().HideAllDrawlines();
                DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(null, DrawlineControlStateType.DrawlineVisibleChanged)
                {
                    IsVisible = false
                });
            }
            else
            {
                DrawlineManager.GetInstance().ShowAllDrawlines();
                DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(null, DrawlineControlStateType.DrawlineVisibleChanged)
                {
                    IsVisible = true
                });
            }
            DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
            Privotec.DrawLineTool.UIControl.AnchorPointValueWindow.GetInstance().HidePointValueWindow();
        }
        /// <summary>
        /// 锁定画线
        /// </summary>
        public void LockDrawline()
        {
            // Locking is refused while a shape is being placed.
            if (this.CurrentState == DrawLineState.Drawing || this.CurrentState == DrawLineState.DrawingThirdPoint
                || this.CurrentState == DrawLineState.DrawingFourthPoint)
            {
                return;
            }
            // Each selected line has its lock flipped separately, so a mixed selection swaps
            // states rather than all becoming locked. Nothing is redrawn or saved when nothing was
            // selected.
            bool anyToggled = false;
            foreach (GraphicsBase temp in GraphicsList)
            {
                if (temp.IsSelected)
                {
                    temp.Locked = !temp.Locked;
                    temp.Modified = true;
                    anyToggled = true;
                }
            }
            if (anyToggled)
            {
                this.RefreshDrawing();
                /*浮动工具栏收拢*/
                DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
                Privotec.DrawLineTool.UIControl.AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                DrawlineCloudStorageManager.GetInstance().SaveDataToXml(this, true);
            }
        }
        /// <summary>
        /// 显示画线属性
        /// </summary>
        public void ShowDrawlineProperty()
        {
            // Only the first selected line in list order gets the property window.
            if (this.CurrentState == DrawLineState.Drawing || this.CurrentState == DrawLineState.DrawingThirdPoint
                || this.CurrentState == DrawLineState.DrawingFourthPoint)
            {
                return;
            }
            foreach (GraphicsBase gb in GraphicsList)
            {
                if (gb.IsSelected)
                {
                    SetDrawlineProperty(gb);
                    break;
                }
            }
        }

        /// <summary>
        /// 设置画线属性
        /// </summary>
        /// <param name="graphicsBase">待设置的图形</param>
        public void SetDrawlineProperty(GraphicsBase graphicsBase)
        {
            // The point-value window and floating toolbar are hidden before the property window
            // opens.
            if (graphicsBase == null)
            {
                return;
            }
            Privotec.DrawLineTool.UIControl.AnchorPointValueWindow.GetInstance().HidePointValueWindow();
            DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
            //判断属性设置界面的KeyPoints选项卡是否要被选择
            if (DrawlinePropertySettingWindow.GetInstance().KeyPointsSettingTabSelected)
            {
                graphicsBase.SettingKeyPoints = true;
            }
            else
            {
                graphicsBase.SettingKeyPoints = false;
            }
            this.RefreshDrawing();

            // The chart's window is activated before the property window opens; ShowDialogResult
            // is read right after SetGraphicsProperty returns.
            var window = Window.GetWindow(CurrentCanvas);
            window.Activate();
            DrawlinePropertySettingWindow.GetInstance().SetGraphicsProperty(graphicsBase, graphicsBase.SelectedHandleNumber);
            DrawlineHoverToolBarWindow.AllowInitialization = true;
            // On confirm the line is flagged Modified, the new-line defaults are updated and
            // written to their file, and the toolbar reappears for this line.
            if (DrawlinePropertySettingWindow.GetInstance().ShowDialogResult)
            {
                graphicsBase.Modified = true;
                NewLinePropertyManger.SetNewLineProperty(graphicsBase, DrawlinePropertySettingWindow.GetInstance().ApplyNewLineSetting);
                NewLinePropertyManger.SaveNewLinePropertyFile();
                graphicsBase.SettingKeyPoints = false;
                this.RefreshDrawing();
                /*设置完成后重新显示浮动工具栏*/
                DrawlineHoverToolBarWindow.GetInstance()?.ShowToolBar(new List<GraphicsBase>() { graphicsBase }, this, window);
                // The save goes through the manager's CurrentFunc, not through this instance.
                DrawlineCloudStorageManager.GetInstance().SaveDataToXml(DrawlineManager.GetInstance().CurrentFunc, true);
            }
            else
            {
                // On cancel the key-point editing flag is still cleared and the toolbar reappears,
                // but nothing is saved.
                graphicsBase.SettingKeyPoints = false;
                this.RefreshDrawing();
                /*取消设置后重新显示浮动工具栏*/
                DrawlineHoverToolBarWindow.GetInstance()?.ShowToolBar(new List<GraphicsBase>() { graphicsBase }, this, window);
            }
        }

        #region 画线属性

        /// <summary>
        /// Set outside this component; VisibleChanged reloads the lines when it is true and then
        /// clears it.
        /// </summary>
        public bool MetaDataChanged { get; set; }

        /// <summary>
        /// 获取K线全部时间，以及屏幕第一个点的坐标、时间和在全部数据中的索引
        /// </summary>
        /// <param name="firstScreenPointMouseX">屏幕第一个点的X坐标</param>
        /// <param name="firstScreenPointDate">屏幕第一个点的时间</param>
        /// <param name="firstScreenPointInAllDataIndex">屏幕第一个点在全部数据中的索引</param>
        public System.Collections.Generic.List<System.DateTime> GetAllCandleDateTimes(out double firstScreenPointMouseX, out DateTime firstScreenPointDate, out int firstScreenPointInAllDataIndex)
        {
            try
            {
                // Without candle data the defaults are returned: an empty list, X 0, a default
                // time and index -1.
                if (this.DataProvider != null && this.DataProvider.CandleDataCollection != null)
                {
                    List<DateTime> allDateTimes = this.DataProvider.CandleDataCollection.GetAllCandleCacheData().Keys.ToList();
                    firstScreenPointMouseX = this.GetMouseXByIndex(0);
                    firstScreenPointDate = this.GetDateTimeByIndex(0);
                    // List.BinarySearch returns a negative value when the first visible time is
                    // not among the cached keys.
                    firstScreenPointInAllDataIndex = allDateTimes.BinarySearch(firstScreenPointDate);
                    return allDateTimes;
                }
                else
                {
                    firstScreenPointMouseX = 0;
                    firstScreenPointDate = new DateTime();
                    firstScreenPointInAllDataIndex = -1;
                    return new List<DateTime>();
                }
            }
            catch (Exception)
            {
                firstScreenPointMouseX = 0;
                firstScreenPointDate = new DateTime();
                firstScreenPointInAllDataIndex = -1;
                return new List<DateTime>();
            }
        }
        #endregion

        /// <summary>
        /// 删除当前用户选中的图形
        /// </summary>
        /// <param name="recordOperte">待删除线是否需要记录到撤销栈</param>
        public bool DeleteGraphics(bool recordOperte = true)
        {
            // During drawing the tool button is released first; the shape in progress is selected,
            // so it is deleted along with the rest of the selection.
            if (this.CurrentState == DrawLineState.Drawing || this.CurrentState == DrawLineState.DrawingThirdPoint
                || this.CurrentState == DrawLineState.DrawingFourthPoint)
            {
                DrawlineManager.GetInstance().UnCheckZiZhuButton();
            }
            //删除结果
            bool isDeleteRslt = false;
            var removeGraphicsList = new List<GraphicsBase>();
            bool continueDeleteCrossPeriodLine = true;
            bool hasCrossPeriodLine = false;
            // Every selected line is gathered, noting whether any of them is cross-period.
            foreach (GraphicsBase temp in GraphicsList)
            {
                if (temp.IsSelected)
                {
                    if (temp.IsCrossPeriodLine)
                    {
                        hasCrossPeriodLine = true;
                    }
                    removeGraphicsList.Add(temp);
                }
            }
            //有跨周期线则会告知
            if (removeGraphicsList.Count > 0)
            {
                // Only a recorded delete asks for confirmation of cross-period lines, with a
                // singular or plural message.
                if (hasCrossPeriodLine && recordOperte)
                {
                    //所属window
                    var currentTabWindow = DrawlineUtil.GetOwnerWindow(Containers.ChartGrid);
                    if (removeGraphicsList.Count == 1)
                    {
                        continueDeleteCrossPeriodLine = DrawlineManager.GetInstance()
                            .ShowDeleteLineNotify("该画线为跨周期画线，删除后其他周期将不再显示，是否删除？",
                                currentTabWindow);
                    }
                    else
                    {
                        continueDeleteCrossPeriodLine = DrawlineManager.GetInstance()
                            .ShowDeleteLineNotify("待删除画线包括跨周期画线，删除后其他周期将不再显示，是否删除？",
                                currentTabWindow);
                    }
                }
                // The result is true whenever something was selected, even if the user then
                // declines the cross-period prompt; DeleteKeyDown then treats the key as handled.
                isDeleteRslt = true;
                if (continueDeleteCrossPeriodLine)
                {
                    // The undo unit stores the CloudIDs of the deleted lines, and undo later
                    // restores them from DrawLineHistoryXml.
                    if (recordOperte)
                    {
                        HashSet<long> ids = new HashSet<long>();
                        foreach (GraphicsBase item in removeGraphicsList)
                        {
                            ids.Add(item.CloudID);
                        }
                        AddDrawlineOperation(ids, OperationType.Delete);
                    }
                    // Market, code and compatible period are passed on, but DeleteLines uses them
                    // only when it splits the request into batches.
                    string market = CurrentSecurity.Market.ToString();
                    string code = CurrentSecurity.Code.ToString();
                    string period = this.GetPeriodID(true);
                    DeleteLines(removeGraphicsList, market, code, period, true);
                    DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                    DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
                    Privotec.DrawLineTool.UIControl.AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                    // After deletion the manager is asked to refresh other charts' lines with this
                    // instance as the source.
                    DrawlineManager.GetInstance().UpdateOtherChartLines(this);
                }
            }
            return isDeleteRslt;
        }
        /// <summary>
        /// 删除一个或者批量线
        /// </summary>
        /// <param name="removeGraphics"></param>
        /// <param name="market"></param>
        /// <param name="code"></param>
        /// <param name="period"></param>
        /// <param name="updateOtherChartFunction"></param>
        public void DeleteLines(List<GraphicsBase> removeGraphics, string market, string code, string period, bool updateOtherChartFunction)
        {
            // An empty list does nothing. Up to DrawlineRequestBatchSize lines go out in one
            // request with empty keys; larger lists are split into batches.
            if (removeGraphics.Count > 0)
            {
                //支持最大请求量
                if (removeGraphics.Count < (DrawlineManager.GetInstance().DrawlineRequestBatchSize + 1))
                {
                    Dictionary<DrawLineChartFunction, List<GraphicsBase>> dic = new Dictionary<DrawLineChartFunction, List<GraphicsBase>>()
                        {
                            { this ,removeGraphics}
                        };
                    DrawlineCloudStorageManager.GetInstance().DeleteChartDrawlines(dic,
                       string.Empty, string.Empty, updateOtherChartFunction,
                        false, false);
                }
                else//大于支持最大请求量则分批请求
                {
                    //根据指标断定K线还是副图
                    string indicatorID = IndicatorKeyHelper.GetInditorID(IsCandle(), IndicatorKey);
                    string curCodeIndicator = market + "_" + code + "_" + period + "_" + indicatorID;
                    string curCodeK = market + "_" + code + "_69632_" + IndicatorKey;
                    //通过状态字典标识是否上传中
                    DrawlineCloudStorageManager.GetInstance().UploadingStateDic[curCodeIndicator] = true;
                    DrawlineCloudStorageManager.GetInstance().UploadingStateDic[curCodeK] = true;
                    int takedCount = 0;
                    int takeCount = DrawlineManager.GetInstance().DrawlineRequestBatchSize;
                    // Example: batch size 20 and 45 lines give 3 batches of 20, 20 and 5.
                    int batchCount = (int)Math.Ceiling(removeGraphics.Count * 1.0 / takeCount);
                    bool needReset = true;
                    bool isLastGroup = false;
                    for (int i = 0; i < batchCount; i++)
                    {
                        List<GraphicsBase> dealWithGroup = removeGraphics.Skip(takedCount).Take(takeCount).ToList();
                        takedCount += takeCount;
                        Dictionary<DrawLineChartFunction, List<GraphicsBase>> dic = new Dictionary<DrawLineChartFunction, List<GraphicsBase>>()
                        {
                            { this ,dealWithGroup}
                        };
                        // Only the final batch is flagged as last, and needReset is passed as true
                        // for every batch.
                        if ((i + 1) == batchCount)
                        {
                            //最后一组 删除成功后置状态
                            isLastGroup = true;
                        }
                        DrawlineCloudStorageManager.GetInstance().DeleteChartDrawlines(dic,
                            curCodeIndicator, curCodeK, updateOtherChartFunction,
                            needReset, isLastGroup);
                    }
                }
            }
        }


        /// <summary>
        /// 获取当前状态的主区域的属性
        /// </summary>
        /// <returns></returns>
        internal IPlotArea PlotAreaData()
        {
            // Throws when Containers is not set; callers reach it only after the chart is
            // attached.
            return Containers.MasterChart.GetPlotAreaData();
        }
        /// <summary>
        /// 获取当前状态的数值自定义格式
        /// </summary>
        /// <returns>数值自定义格式</returns>
        public string GetDigit()
        {
            // The number format is taken from the indicator collection first, then trend, then
            // candle, so on a deputy chart the indicator's format wins; "F2" is the standard
            // two-decimal fallback.
            if (this.DataProvider.IndicatorCollection != null)
            {
                return this.DataProvider.IndicatorCollection.GetDigit();
            }
            else if (this.DataProvider.TrendDataCollection != null)
            {
                return this.DataProvider.TrendDataCollection.GetDigit();
            }
            else if (this.DataProvider.CandleDataCollection != null)
            {
                return this.DataProvider.CandleDataCollection.GetDigit();
            }
            return "F2";
        }
        /// <summary>
        /// 根据画线点的横坐标获取其所在坐标的日期时间
        /// </summary>
        /// <param name="pt_x">画线点横坐标</param>
        /// <returns>画线点横坐标所在坐标日期时间</returns>
        public DateTime GetDatetimeByMouseX(double pt_x)
        {
            // Candle data is preferred over trend data; with neither, a default DateTime is
            // returned.
            if (this.DataProvider.CandleDataCollection != null)
            {
                return this.DataProvider.CandleDataCollection.GetDatetimeByMouseX(pt_x);
            }
            else if (this.DataProvider.TrendDataCollection != null)
            {
                return this.DataProvider.TrendDataCollection.GetDatetimeByMouseX(pt_x);
            }
            return new DateTime();
        }


        public double FixPointX(double x)
        {
            // On a trend chart X is clamped between the left axis width and the plot's right edge
            // and then snapped by the trend collection; on a candle chart it is snapped to the
            // centre of the nearest candle.
            if (this.DataProvider.CandleDataCollection == null)
            {
                if (x < this.PlotAreaData().LeftAxisWidth)
                {
                    x = this.PlotAreaData().LeftAxisWidth;
                }
                else if (x > this.PlotAreaData().GetPlotArea().Right)
                {
                    x = this.PlotAreaData().GetPlotArea().Right;
                }
                return this.DataProvider.TrendDataCollection.AddCrossLineToCenter(x);
            }
            else
            {
                return this.DataProvider.CandleDataCollection.FixPointToKLineCenter(x);
            }
        }
        /// <summary>
        /// 将点的y值根据价格转换为Y坐标
        /// </summary>
        /// <param name="price">价格</param>
        /// <param name="pointY">y坐标</param>
        /// <returns></returns>
        public bool GetMouseYbyYValue(double price, out double pointY)
        {
            // Returns false when there is no plot area or the result is NaN; pointY is 0 when no
            // collection matched.
            pointY = 0;
            if (this.PlotAreaData() == null)
            {
                return false;
            }
            else if (this.DataProvider.IndicatorCollection != null)
            {
                // For the indicator key "成交量" the value is divided by the market's shares per unit
                // before conversion; GetYValueByMouseY multiplies by the same factor on the way
                // back.
                if (this.IndicatorKey == "成交量")
                {
                    uint sharePerUnit = this.CurrentSecurity.Market.Info.ShareCountPerUnit;
                    price = price / sharePerUnit;
                }
                this.DataProvider.IndicatorCollection.GetMouseYbyYValue(price, out pointY);
            }
            else if (this.DataProvider.CandleDataCollection != null)
            {
                this.DataProvider.CandleDataCollection.GetMouseYbyYValue(price, out pointY);
            }
            else if (this.DataProvider.TrendDataCollection != null)
            {
                this.DataProvider.TrendDataCollection.GetMouseYbyYValue(price, out pointY);
            }

            if (double.IsNaN(pointY))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 获取屏幕中当前y坐标所对应的y值
        /// </summary>
        /// <param name="mouseY"></param>
        /// <returns></returns>
        public double GetYValueByMouseY(double mouseY)
        {
            // Ratio 1 is the top of the plot and 0 the bottom. Example: top 20, height 200, mouseY
            // 70 gives 1 - 50/200 = 0.75.
            double ratio = 1 - (mouseY - this.PlotAreaData().GetPlotArea().TopLeft.Y) / this.PlotAreaData().PlotAreaHeight;
            double price = 0;

            if (this.DataProvider.IndicatorCollection != null)
            {
                // The indicator axis is used first, then candle, then trend; with none of them the
                // price stays 0.
                price = this.DataProvider.IndicatorCollection.GetYAxis().ConvertRatioToPrice(ratio);
                if (this.IndicatorKey == "成交量")
                {
                    uint sharePerUnit = this.CurrentSecurity.Market.Info.ShareCountPerUnit;
                    price = price * sharePerUnit;
                }
            }
            else if (this.DataProvider.CandleDataCollection != null)
            {
                price = this.DataProvider.CandleDataCollection.GetYAxis().ConvertRatioToPrice(ratio);
            }
            else if (this.DataProvider.TrendDataCollection != null)
            {
                //y坐标价格转换 
                price = this.DataProvider.TrendDataCollection.GetYAxis().ConvertRatioToPrice(ratio);
            }
            return price;
        }

        /// <summary>
        /// 获取当前x坐标轴总数
        /// </summary>
        /// <returns></returns>
        public int GetXAxisCount()
        {
            // Candle count is preferred to trend count; with neither the result is 0.
            int XAxisCount = 0;
            if (this.DataProvider.CandleDataCollection != null)
            {
                XAxisCount = this.DataProvider.CandleDataCollection.GetXAxisCount();
            }
            else if (this.DataProvider.TrendDataCollection != null)
            {
                XAxisCount = this.DataProvider.TrendDataCollection.GetXAxisCount();
            }
            return XAxisCount;
        }
        /// <summary>
        /// 根据index获取对应的X坐标
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>X坐标</returns>
        public double GetMouseXByIndex(int index)
        {
            if (this.DataProvider.CandleDataCollection != null)
            {
                return this.DataProvider.CandleDataCollection.GetMouseXByIndex(index);
            }
            else if (this.DataProvider.TrendDataCollection != null)
            {
                return this.DataProvider.TrendDataCollection.GetMouseXByIndex(index);
            }
            // Returns -1 when there is neither candle nor trend data.
            return -1;
        }
        /// <summary>
        /// 根据时间获取其所属坐标的X值
        /// </summary>
        /// <param name="dateTime">日期时间</param>
        /// <returns>日期时间所属坐标X值</returns>
        public double GetMouseXByDatetime(DateTime dateTime)
        {
            if (this.DataProvider.CandleDataCollection != null)
            {
                return this.DataProvider.CandleDataCollection.GetMouseXByDatetime(dateTime);
            }
            else if (this.DataProvider.TrendDataCollection != null)
            {
                return this.DataProvider.TrendDataCollection.GetMouseXByDatetime(dateTime);
            }
            // Returns 0 when there is neither candle nor trend data.
            return 0;
        }
        /// <summary>
        /// 根据坐标的时间获取坐标的Index
        /// </summary>
        /// <param name="dateTime">日期时间</param>
        /// <returns>日期时间所属Index</returns>
        public int GetIndexByDatetime(DateTime dateTime)
        {
            // Returns -1 when there is neither candle nor trend data.
            int indexNum = -1;
            if (this.DataProvider.CandleDataCollection != null)
            {
                indexNum = this.DataProvider.CandleDataCollection.GetIndexByDatetime(dateTime);
            }
            else if (this.DataProvider.TrendDataCollection != null)
            {
                indexNum = this.DataProvider.TrendDataCollection.GetIndexByDatetime(dateTime);
            }
            return indexNum;
        }
        /// <summary>
        /// 根据鼠标横坐标获取其对应坐标的Index
        /// </summary>
        /// <param name="mouseX">鼠标横坐标</param>
        /// <returns>鼠标横坐标对应坐标的Index</returns>
        public int GetIndexByMouseX(double mouseX)
        {
            // Returns -1 when there is neither candle nor trend data.
            int IndexValue = -1;
            if (this.DataProvider.CandleDataCollection != null)
            {
                IndexValue = this.DataProvider.CandleDataCollection.GetIndexByMouseX(mouseX);
            }
            else if (this.DataProvider.TrendDataCollection != null)
            {
                IndexValue = this.DataProvider.TrendDataCollection.GetIndexByMouseX(mouseX);
            }

            return IndexValue;
        }
        /// <summary>
        /// 根据index获取对应坐标的时间
        /// </summary>
        /// <param name="index">索引</param>
        /// <returns>时间</returns>
        public DateTime GetDateTimeByIndex(int index)
        {
            // A default DateTime comes back when there is neither candle nor trend data.
            if (this.DataProvider.CandleDataCollection != null)
            {
                return this.DataProvider.CandleDataCollection.GetDatetimeByIndex(index);
            }
            else if (this.DataProvider.TrendDataCollection != null)
            {
                return this.DataProvider.TrendDataCollection.GetDatetimeByIndex(index);
            }
            return new DateTime();
        }
        /// <summary>
        /// 获取包含时间的走势索引
        /// </summary>
        /// <param name="pt">key点对象</param>
        /// <param name="dateTime">包含的时间</param>
        /// <param name="XmlPointData">画线点集合</param>
        /// <returns>包含时间的坐标的Index</returns>
        public int GetTrendIndexOfContainedDatetime(KeyPointData pt, DateTime dateTime, List<KeyPointData> XmlPointData)
        {
            //走势图0点数据处理
            if (dateTime.TimeOfDay == new TimeSpan(0) && !this.GetPeriod().IsOverDay)
            {
                // Midnight on an intraday chart is mapped to a session time, which needs the trade
                // hours; Year 1 means they are not loaded yet, so -1 is returned.
                if (this.OpenTime.Year != 1 && this.CloseTime.Year != 1)
                {
                    // The earliest point of the line is moved to the opening time of its day, or
                    // of the previous trading day when the session runs past midnight and the
                    // market is not forex.
                    if (dateTime == XmlPointData.Min(x => x.RealTime))
                    {
                        DateTime replaceTime = dateTime;
                        //前一天展示的后一天
                        if (this.OpenTime.TimeOfDay > this.CloseTime.TimeOfDay && !MarketHelper.IsForeignExchange(this.CurrentSecurity.Market))
                        {
                            var preTime = this.DataProvider.TrendDataCollection.XAxisDataHandler.GetPreTradeDateTime(dateTime);
                            if (preTime.Year != 1)
                            {
                                replaceTime = preTime;
                            }
                        }
                        dateTime =
                            new DateTime(replaceTime.Date.Year, replaceTime.Date.Month, replaceTime.Date.Day, this.OpenTime.Hour, this.OpenTime.Minute, 0);
                    }
                    else if (dateTime.Date == DateTime.Today && dateTime < this.CloseTime)
                    {
                        //走势图上显示的最后一个点才有这个问题
                        dateTime = DrawLineToolInit.Instance.GetCurrentTime();
                    }
                    else
                    {
                        //外汇跨夜，默认换成后一天
                        if (MarketHelper.IsForeignExchange(this.CurrentSecurity.Market)
                            && this.OpenTime.TimeOfDay > this.CloseTime.TimeOfDay)
                        {
                            var preTime = dateTime.AddDays(1);
                            dateTime =
                                new DateTime(preTime.Date.Year, preTime.Date.Month, preTime.Date.Day, this.CloseTime.Hour, this.CloseTime.Minute, 0);
                        }
                        else
                        {
                            dateTime =
                              new DateTime(dateTime.Date.Year, dateTime.Date.Month, dateTime.Date.Day, this.CloseTime.Hour, this.CloseTime.Minute, 0);
                        }
                    }
                }
                else
                {
                    return -1;
                }

            }
            // The adjusted time is written back to the point for display, and the trend collection
            // finds the index containing it.
            pt.CurrentDisplayTime = dateTime;
            return this.DataProvider.TrendDataCollection.GetIndexOfContainedDatetime(dateTime);
        }
        /// <summary>
        /// 获取包含时间的k线图Index
        /// </summary>
        /// <param name="dateTimes"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public int GetCandleContainedIndex(List<DateTime> dateTimes, DateTime value)
        {
            // An empty list gives -1, and a time before the first entry is settled by
            // IsFirstIndexContained.
            if (dateTimes.Count == 0)
            {
                return -1;
            }
            DateTime firstTime = dateTimes[0];
            if (value.Ticks < firstTime.Ticks)
            {
                return IsFirstIndexContained(value, firstTime);
            }
            // An exact match returns its index. For a value inside a gap, an intraday chart
            // returns the later neighbour. Example: times 9:30, 9:35, 9:40 and value 9:33 give
            // index 1.
            for (int i = 0; i < dateTimes.Count; i++)
            {
                if (value.Ticks == dateTimes[i].Ticks)
                {
                    return i;
                }
                else if (value.Ticks > dateTimes[i].Ticks)
                {
                    if (i < dateTimes.Count - 1)
                    {
                        if (value.Ticks < dateTimes[i + 1].Ticks)
                        {
                            //跨日周期
                            if (this.GetPeriod().IsOverDay && (value.TimeOfDay > new TimeSpan(0)))
                            {
                                if (OpenTime.Year != 1)
                                {
                                    if (dateTimes[i].Date == value.Date)
                                    {
                                        // For forex, when the session closes on a later date than
                                        // it opens, an early-morning value belongs to the day
                                        // before, one index back.
                                        if (MarketHelper.IsForeignExchange(this.CurrentSecurity.Market))
                                        {
                                            //第一天的数据
                                            if (CloseTime.Date > OpenTime.Date)
                                            {
                                                /*判断是否在前一天显示*/
                                                if (value.TimeOfDay <= CloseTime.TimeOfDay)
                                                {
                                                    return i - 1;
                                                }
                                                else
                                                {
                                                    return i;
                                                }
                                            }
                                        }

                                        //第二天的数据
                                        if (value.TimeOfDay <= CloseTime.TimeOfDay)
                                        {
                                            return i;
                                        }
                                        else
                                        {
                                            return i + 1;
                                        }
                                    }
                                    else
                                    {
                                        return i + 1;
                                    }
                                }
                                else
                                {
                                    // Without loaded trade hours, a value between two over-day
                                    // candles gives -1.
                                    return -1;
                                }
                            }
                            return i + 1;
                        }
                    }
                    else
                    {
                        // A value after the last entry returns the last index, except a forex
                        // early-morning value on an over-day chart whose session closes on a later
                        // date, which goes one index back.
                        if (MarketHelper.IsForeignExchange(this.CurrentSecurity.Market))
                        {
                            if (CloseTime.Date > OpenTime.Date && (this.GetPeriod().IsOverDay) &&
                                (value.TimeOfDay > new TimeSpan(0)))
                            {
                                if (OpenTime.Year != 1)
                                {
                                    if (dateTimes[i].Date == value.Date)
                                    {
                                        //第一天的数据
                                        if (value.TimeOfDay <= CloseTime.TimeOfDay)
                                        {
                                            return i - 1;
                                        }
                                    }
                                }
                            }
                        }
                        return i;
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// 当用户未完成图形绘制时删除当前未完成的画线
        /// </summary>
        public void RemoveUnfinishedLine()
        {
            // Nothing happens when there are no lines, no Containers, or the canvas is hidden, so
            // a half-drawn shape on a hidden chart survives until the chart is shown.
            if (GraphicsList.Count == 0 || Containers == null || !CurrentCanvas.IsVisible)
            {
                return;
            }

            if (this.CurrentState == DrawLineState.Drawing || this.CurrentState == DrawLineState.DrawingThirdPoint
                  || this.CurrentState == DrawLineState.DrawingFourthPoint)
            {
                foreach (GraphicsBase gb in GraphicsList)
                {
                    if (gb.IsSelected)
                    {
                        // The loop stops right after Remove, because continuing a foreach over a
                        // list that was just changed would throw.
                        GraphicsList.Remove(gb);
                        this.RefreshDrawing();
                        break;
                    }
                }
                // The state, tool button and floating windows are reset even if no selected shape
                // was found.
                this.CurrentState = DrawLineState.None;
                //不显示提示框
                HideDrawlineLineTipPopup();
                DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                DrawlineManager.GetInstance().UnCheckZiZhuButton();
                DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
                //隐藏查看价格的框
                Privotec.DrawLineTool.UIControl.AnchorPointValueWindow.GetInstance().HidePointValueWindow();
            }
        }

        /// <summary>
        /// 获取K线宽度
        /// </summary>
        /// <returns>K线图单个坐标宽度</returns>
        public double GetStickWidth()
        {
            // Without candle data fixed defaults are returned: width 5 and interval 2.
            if (this.DataProvider.CandleDataCollection != null)
            {
                return this.DataProvider.CandleDataCollection.GetCandleSeriesData().stickWidth;
            }
            return 5;
        }
        /// <summary>
        /// 获取K线间隔
        /// </summary>
        /// <returns>K线图单个坐标间隔</returns>
        public double GetStickInterval()
        {
            if (this.DataProvider.CandleDataCollection != null)
            {
                return this.DataProvider.CandleDataCollection.GetCandleSeriesData().stickInterval;
            }
            return 2;
        }
        /// <summary>
        /// 根据画线点坐标获取其附近五根K线上最近的价格点
        /// </summary>
        /// <param name="pt">画线点坐标</param>
        /// <returns>吸附后的点坐标</returns>
        public Point GetCixiPoint(Point pt)
        {
            // Snapping only works on candle charts and over a valid candle index; otherwise the
            // point is returned unchanged.
            if (!this.IsCandle())
            {
                return pt;
            }
            int index = this.DataProvider.CandleDataCollection.GetIndexByMouseX(pt.X);//获取坐标数据
            if (index < 0)
            {
                return pt;
            }
            List<Dictionary<Field, FieldValue>> candlePtList =
                this.DataProvider.CandleDataCollection.GetPartialCacheData(0).Values.ToList();//根据坐标数据获取K线图数据
            if (candlePtList.Count == 0)
            {
                return pt;
            }
            var curCandlePt = candlePtList[index];
            // The two candles on each side are clamped to the list ends, so at index 0 the
            // previous candles repeat the current one.
            var preCandlePt = candlePtList[index - 1 >= 0 ? index - 1 : 0];
            var prepreCandlePt = candlePtList[index - 2 >= 0 ? index - 2 : 0];
            var nextCandlePt = candlePtList[index + 1 < candlePtList.Count ? index + 1 : candlePtList.Count - 1];
            var nextnextCandlePt = candlePtList[index + 2 < candlePtList.Count ? index + 2 : candlePtList.Count - 1];
            double curYValue = 0, preYValue = 0, prepreYValue = 0, nextYValue = 0, nextnextYValue = 0;
            double curXValue = this.DataProvider.CandleDataCollection.GetMouseXByIndex(index);
            double curMinDistance = GetMinDistance(pt, curCandlePt, curXValue, ref curYValue);
            double preXValue = this.DataProvider.CandleDataCollection.GetMouseXByIndex(index - 1 >= 0 ? index - 1 : 0);
            double preMinDistance = GetMinDistance(pt, preCandlePt, preXValue, ref preYValue);
            double prepreXValue = this.DataProvider.CandleDataCollection.GetMouseXByIndex(index - 2 >= 0 ? index - 2 : 0);
            double prepreMinDistance = GetMinDistance(pt, prepreCandlePt, prepreXValue, ref prepreYValue);
            double nextXValue = this.DataProvider.CandleDataCollection.GetMouseXByIndex(index + 1 < candlePtList.Count ? index + 1 : candlePtList.Count - 1);
            double nextMinDistance = GetMinDistance(pt, nextCandlePt, nextXValue, ref nextYValue);
            double nextnextXValue = this.DataProvider.CandleDataCollection.GetMouseXByIndex(index + 2 < candlePtList.Count ? index + 2 : candlePtList.Count - 1);
            double nextnextMinDistance = GetMinDistance(pt, nextnextCandlePt, nextnextXValue, ref nextnextYValue);
            // When every candidate is farther than 50 pixels, 2500 in squared distance, the point
            // is not snapped.
            if (curMinDistance > 2500 && preMinDistance > 2500 && nextMinDistance > 2500 && prepreMinDistance > 2500 && nextnextMinDistance > 2500)
            {
                return pt;
            }
            double finalXValue = 0;
            double finalYValue = 0;
            // The nearest candle wins, with ties going to current, previous, the one before it,
            // next, and then the one after it.
            if (curMinDistance <= preMinDistance && curMinDistance <= prepreMinDistance && curMinDistance <= nextMinDistance && curMinDistance <= nextnextMinDistance)
            {
                finalXValue = curXValue;
                finalYValue = curYValue;
            }
            else if (preMinDistance <= curMinDistance && preMinDistance <= prepreMinDistance && preMinDistance <= nextMinDistance && preMinDistance <= nextnextMinDistance)
            {
                finalXValue = preXValue;
                finalYValue = preYValue;
            }
            else if (prepreMinDistance <= curMinDistance && prepreMinDistance <= preMinDistance && prepreMinDistance <= nextMinDistance && prepreMinDistance <= nextnextMinDistance)
            {
                finalXValue = prepreXValue;
                finalYValue = prepreYValue;
            }
            else if (nextMinDistance <= curMinDistance && nextMinDistance <= preMinDistance && nextMinDistance <= prepreMinDistance && nextMinDistance <= nextnextMinDistance)
            {
                finalXValue = nextXValue;
                finalYValue = nextYValue;
            }
            else
            {
                finalXValue = nextnextXValue;
                finalYValue = nextnextYValue;
            }

            return new Point(finalXValue, finalYValue);
        }

        /// <summary>
        /// 获取当前窗口的周期对象
        /// </summary>
        /// <returns></returns>
        public Period GetPeriod()
        {

            // Candle charts report their own period, trend charts the trend period, and anything
            // else the day period.
            if (this.DataProvider.CandleDataCollection != null)
            {
                return this.DataProvider.CandleDataCollection.KlinePeriod;
            }
            else if (this.DataProvider.TrendDataCollection != null)
            {
                return Periods.trend;
            }
            return Periods.day;
        }
        /// <summary>
        /// 获取当前窗口的周期ID
        /// </summary>
        /// <returns></returns>
        public string GetPeriodID(bool needCompat)
        {
            // Trend charts use TRENDPERIODID, since only candle charts have a period of their own.
            int realId = this.IsCandle() ? this.DataProvider.CandleDataCollection.KlinePeriod.GetRealId() :
                                DrawlineConfigSetting.TRENDPERIODID;
            if (needCompat)
            {
                //兼容处理
                switch (realId)
                {
                    // With needCompat, the week, month and year ids are raised by one, so these
                    // are the forms used with share-plan lookups, the local-plan prompt and
                    // deletions; all other ids are unchanged.
                    case DrawlineConfigSetting.WEEKPERIODID:
                    case DrawlineConfigSetting.MONTHPERIODID:
                    case DrawlineConfigSetting.YEARPERIODID:
                        realId++;
                        break;
                }
            }
            return realId.ToString();
        }
        /// <summary>
        /// 获取当前画线点的开盘价
        /// </summary>
        /// <param name="date">当前日期</param>
        /// <returns>当前画线点的开盘价</returns>
        public double getYOpenPriceFromPoint(DateTime date)
        {
            // Returns the open price at date on candle charts, and -1 on other charts or when the
            // price is NaN.
            if (this.IsCandle())
            {
                double open = this.DataProvider.CandleDataCollection.GetOpenPriceByDateTime(date);
                if (!double.IsNaN(open))
                {
                    return open;
                }
            }
            return -1;
        }

        /// <summary>
        /// 判断控件类型是否是k线图
        /// </summary>
        /// <returns>控件类型是否是k线图</returns>
        public bool IsCandle()
        {
            // Without a data provider the chart counts as not a candle chart.
            if (this.DataProvider == null)
            {
                return false;
            }
            return this.DataProvider.CandleDataCollection != null;
        }
        /// <summary>
        /// 更新图形的画线
        /// </summary>
        public void RefreshDrawing()
        {
            // Repaints every line through the owner visual; the colour-change variant passes true
            // to the same call.
            this._drawlineOwnerVisual.DrawAllVisual();
        }
        /// <summary>
        /// 更新画线
        /// 当切换配色的时候
        /// </summary>
        public void RefreshDrawingWhenChangeColor()
        {
            this._drawlineOwnerVisual.DrawAllVisual(true);
        }

        /// <summary>
        /// 绘制吸附辅助线
        /// </summary>
        /// <param name="point"></param>
        /// <param name="isClear"></param>
        public void DrawCiXiLine(Point point, bool isClear = false)
        {
            // The dashed snap guide lives on its own visual, so clearing it does not repaint the
            // lines.
            this._ciXiVisual.DrawDashedLine(point, isClear);
        }

        /// <summary>
        /// 更新光标形状
        /// </summary>
        /// <param name="cursor">需要设置的鼠标</param>
        public void SetCursor(Cursor cursor)
        {
            //向容器发送更新光标请求
            NotifyHostEvent?.Invoke(EventType.SetCusor, this, new CursorArgs(cursor));
        }
        /// <summary>
        /// 截图
        /// </summary>
        /// <param name="saveDir"></param>
        /// <param name="fileName"></param>
        public void ScreenShot(string saveDir, string fileName)
        {
            // Screenshot, period and security requests are only raised to the host through
            // NotifyHostEvent; nothing happens when no handler is attached.
            NotifyHostEvent?.Invoke(EventType.DrawLineScreenShot, this, new DrawLineScreenShotArgs(saveDir, fileName));
        }

        /// <summary>
        /// 通知宿主切换周期
        /// </summary>
        /// <param name="name">周期名称</param>
        /// <param name="periodID">切换后的周期id</param>
        public void SetOwnerPeriod(string name, int periodID)
        {
            NotifyHostEvent?.Invoke(EventType.DrawLineSetPeriod, this, new DrawLinePeriodChangedArgs(name, periodID));
        }

        /// <summary>
        /// 通知宿主切换商品
        /// </summary>
        /// <param name="security">商品</param>
        public void SetOwnerSecurity(Security security)
        {
            NotifyHostEvent?.Invoke(EventType.DrawLineSetSecurity, this, new SecurityChangedArgs(security));
        }

        /// <summary>
        /// 当新建画线之后(去掉鼠标标记位置)
        /// </summary>
        public void NotifyCrossLine()
        {
            //需要清除主图上的鼠标位置
            NotifyHostEvent?.Invoke(EventType.ClearMasterChartPosition, null, null);
        }
        #endregion

        #region 属性

        /// <summary>
        /// 商品开盘时间
        /// </summary>
        public DateTime OpenTime { get; set; }

        /// <summary>
        /// 商品收盘时间
        /// </summary>
        public DateTime CloseTime { get; set; }

        /// <summary>
        /// 数据接口
        /// </summary>
        public IOuterDataProvider DataProvider { get; set; }

        /// <summary>
        /// 商品
        /// </summary>
        public Security CurrentSecurity { get; set; }
        /// <summary>
        /// 当前画图工具类型
        /// </summary>
        public ToolType CurrentToolType
        {
            // The tool type is shared through the manager, so every chart sees the same tool. The
            // setter only changes this chart's cursor and does not change the manager's tool type.
            get { return DrawlineManager.GetInstance().ToolType; }
            set
            {
                // The pointer gets the arrow cursor; any other tool shows its own cursor.
                if (value == ToolType.Pointer)
                {
                    SetCursor(Cursors.Arrow);
                    return;
                }
                Tool tool = HelperFunctions.GetToolByType(value);
                SetCursor(tool.ToolCursor);
            }
        }

        /// <summary>
        /// 当前画线函数的画线状态
        /// </summary>
        public DrawLineState CurrentState
        {
            get { return _currentState; }
            set
            {
                _currentState = value;
            }
        }
        private DrawLineState _currentState;

        /// <summary>
        /// The timer
        /// </summary>
        private Timer _timer = new Timer(300);
        #endregion

        #region 是否启用本地画线

        /// <summary>
        /// 是否是本地画线方案
        /// </summary>
        public bool IsAppliedLocalPlan
        {
            get
            {
                // A chart is on the local plan exactly when its share id equals LOCALPLANID; only
                // then are editing keys and hotkeys allowed.
                return AppliedPlanShareID == DrawlinePlanShareManager.LOCALPLANID;
            }
        }

        /// <summary>
        /// 当前功能加载的分享ID，-1则不是分享(默认-1)
        /// </summary>
        public long AppliedPlanShareID { get => _appliedPlanShareID; set => _appliedPlanShareID = value; }

        /// <summary>
        /// Starts at LOCALPLANID, so a new instance counts as local until GetAppliedPlanShareID
        /// runs during loading.
        /// </summary>
        private long _appliedPlanShareID = DrawlinePlanShareManager.LOCALPLANID;
        #endregion

        #region 主副图
        /// <summary>
        /// Set by the constructor and forced to true by an indicator change; it selects the events
        /// subscribed at construction and triggers the warning for tools shown as unsupported on
        /// deputy charts.
        /// </summary>
        public bool IsDeputyChart { get; set; }
        public bool OnlyDisplay { get; set; }
        #endregion
    }
}

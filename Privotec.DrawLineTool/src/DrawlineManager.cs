/*
 * A single shared manager coordinates the line-drawing tool across every registered chart function
 * and toolbar control. It holds the shared tool state: the selected tool type and the magnetic,
 * continuous, cross-period and visibility flags. It loads these flags from saved settings when it
 * is built and pushes later changes out to the chart functions and controls in its two public
 * lists. It also caches the price step and trade unit for each security, fetched asynchronously.
 * It deletes unlocked lines in bulk, grouping the storage delete requests into batches. Controls
 * must be registered through AddDrawlineControl to receive state syncs and visibility handling.
 */
using Drawing.Abstraction.Manager;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using Privotec.Core;
using Privotec.DrawLineTool.Graphics;
using Privotec.DrawLineTool.Manager;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.UI;
using Privotec.DrawLineTool.UIControl;
using Privotec.DrawLineTool.Util;
using System.Threading.Tasks;

namespace Privotec.DrawLineTool
{
    public class DrawlineManager
    {
        /// <summary>
        /// Created as soon as the type is first used, so the constructor's settings load and event
        /// subscription happen once; GetInstance always returns this object.
        /// </summary>
        private static DrawlineManager instance = new DrawlineManager();

        /// <summary>
        /// 后台请求画线的size
        /// </summary>
        public int DrawlineRequestBatchSize { get { return 299; } }

        /// <summary>
        /// 后台下载画线的size
        /// </summary>
        public int DrawlineDownloadBatchSize { get { return 1999; } }

#region 画线右键菜单属性
        /// <summary>
        /// 是否选中移动
        /// </summary>
        public bool IsSelectedMoving { get; set; }

        /// <summary>
        /// 画线是否显示
        /// </summary>
        public bool IsVisibleState { get; set; } = true;

        /// <summary>
        /// 是否选中磁性
        /// </summary>
        public bool IsCixiState { get; set; }

        /// <summary>
        /// 是否开启跨周期画线
        /// </summary>
        public bool EnableCrossPeriodDrawline { get; set; }

        /// <summary>
        /// 是否选中连续
        /// </summary>
        public bool IsContinueState { get; set; }
#endregion

        #region
        /// <summary>
        /// Every chart function the manager broadcasts to; tool type, selection, visibility and
        /// deletion all iterate this list, so a chart function not added here is not affected by
        /// them.
        /// </summary>
        public List<DrawLineChartFunction> DrawLineChartFunctions = new List<DrawLineChartFunction>();
        #endregion


        /// <summary>
        /// Raised by OnCurrentFunctionChanged whenever CurrentFunc is assigned a non-null value.
        /// </summary>
        public event Action<DrawLineChartFunction> CurrentFunctionChangedEvent;


        private DrawLineChartFunction _currentFunc;
        public DrawLineChartFunction CurrentFunc
        {
            get { return _currentFunc; }
            // The event fires on every assignment, even when the same function is set again;
            // assigning null stores null but raises nothing.
            set
            {
                _currentFunc = value;
                OnCurrentFunctionChanged(value);
            }
        }


        public DrawLineControl CurrentControl { get; set; }

        private ToolType _toolType;

        /// <summary>
        /// 当前选中的画线类型
        /// </summary>
        public ToolType ToolType
        {
            get { return _toolType; }
            set
            {
                // Nothing happens when the value is unchanged, so setting Pointer while already
                // Pointer neither resets the chart function state nor updates the chart functions'
                // tool types.
                if (_toolType != value)
                {
                    _toolType = value;

                    // 右键菜单切换，图区点击状态初始化
                    if (_toolType == ToolType.Pointer)
                    {
                        ChartFunctionManager.GetInstance().CurrentChartFuntion = ChartFunctionManager.ChartFunctionName.None; //设置为默认状态（默认鼠标拖拽画布）
                    }
                    else
                    {
                        ChartFunctionManager.GetInstance().CurrentChartFuntion = ChartFunctionManager.ChartFunctionName.Drawline; //设置为鼠标不拖拽画布状态
                    }

                    DrawLineChartFunctions.ForEach(item => item.CurrentToolType = _toolType); //画线的窗口中切换鼠标状态
                }
            }
        }
        /// <summary>
        /// Toolbar controls registered through AddDrawlineControl; the sync and button-uncheck
        /// methods walk this list.
        /// </summary>
        public List<DrawLineControl> DrawLineControls = new List<DrawLineControl>();

        /// <summary>
        /// 商品的priceStep
        /// </summary>
        private ConcurrentDictionary<string, double> _securityPriceStep = new ConcurrentDictionary<string, double>();
        /// <summary>
        /// 商品的交易单位
        /// </summary>
        private ConcurrentDictionary<string, double> _securityUnit = new ConcurrentDictionary<string, double>();

        /// <summary>
        /// Runs once from the static initializer: the custom tool list first, then the saved button
        /// flags, then the subscription to cancel notifications, which lasts as long as the
        /// singleton.
        /// </summary>
        private DrawlineManager()
        {
            DrawlineConfigSetting.LoadCustomDrawlineToolList();
            LoadDrawlineToolBtnState();
            ChartFunctionManager.InvokeCancelStateNotifyHost += ChartFunctionManager_InvokeCancelStateNotifyHost;
        }

        /// <summary>
        /// 根据控件的可见性设置右键菜单的贴顶的状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DrawLineTool_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The handler is attached only to DrawLineControl instances, but the cast still
            // filters out any other sender.
            var drawlineControl = sender as DrawLineControl;
            if (drawlineControl != null)
            {
                // Only the hide transition matters: the tool returns to Pointer and the ZiZhu
                // buttons on every registered control are unchecked; becoming visible changes
                // nothing.
                if (!drawlineControl.IsVisible)
                {
                    ToolType = ToolType.Pointer;
                    UnCheckZiZhuButton();
                }
            }
        }

        /// <summary>
        /// 当其它功能取消鼠标状态时，还原画线工具的鼠标状态
        /// </summary>
        /// <param name="chartFunctionName"></param>
        private void ChartFunctionManager_InvokeCancelStateNotifyHost(ChartFunctionManager.ChartFunctionName chartFunctionName)
        {
            // When another chart function cancels the mouse state while a drawing tool is
            // selected, every chart function is switched back to the pointer and the current
            // function drops any line still being drawn. When the cancelled function is the
            // drawline one itself, the measuring tool's button is unchecked instead.
            if (chartFunctionName != ChartFunctionManager.ChartFunctionName.Drawline)
            {
                //还原当前画线状态为指针状态
                if (_toolType != ToolType.Pointer)
                {
                    //画线的窗口中切换鼠标状态
                    DrawLineChartFunctions.ForEach(item => item.CurrentToolType = ToolType.Pointer);

                    if (CurrentFunc != null)
                    {
                        CurrentFunc.RemoveUnfinishedLine();
                    }
                }

            }
            else if (chartFunctionName != ChartFunctionManager.ChartFunctionName.ElementToolTip)
            {
                //关闭测量工具
                Privotec.DrawLineTool.MeasurementTool.MeasureToolManager.GetInstance().MeasureBtnIsChecked = false;
            }
        }

        /// <summary>
        /// Skips the event when the function is null or nothing has subscribed.
        /// </summary>
        public void OnCurrentFunctionChanged(DrawLineChartFunction drawLineChartFunction)
        {
            if (drawLineChartFunction != null && CurrentFunctionChangedEvent != null)
            {
                CurrentFunctionChangedEvent.Invoke(drawLineChartFunction);
            }
        }

        public static DrawlineManager GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// 设置商品的priceStep
        /// </summary>
        /// <param name="security"></param>
        public async Task SetPriceStepAsync(Security security)
        {
            // The cache key joins market and code with a hyphen, e.g. market M and code C give
            // "M-C"; GetPriceStep and GetTradeUnit build the same key.
            string securityKey = $"{security.Market}-{security.Code}";
            // The fetch completes before the cache is touched, so for a new security GetPriceStep
            // returns the default 1 until this await finishes.
            var newPriceStep = await DrawLineToolInit.Instance.GetPriceStepAsync(security);
            // An existing entry is overwritten only when the fetched value differs; a security
            // with no entry is added.
            if (_securityPriceStep.TryGetValue(securityKey, out var priceStep))
            {
                if (priceStep != newPriceStep)
                {
                    _securityPriceStep[securityKey] = newPriceStep;
                }
            }
            else
            {
                _securityPriceStep.TryAdd(securityKey, newPriceStep);
            }
        }

        /// <summary>
        /// 设置交易单位
        /// </summary>
        /// <param name="security"></param>
        public async Task SetTradeUnitAsync(Security security)
        {
            string securityKey = $"{security.Market}-{security.Code}";
            // Same pattern as SetPriceStepAsync, applied to the trade unit cache.
            var newUnit = await DrawLineToolInit.Instance.GetTradeUnitAsync(security);
            if (_securityUnit.TryGetValue(securityKey, out var unit))
            {
                if (unit != newUnit)
                {
                    _securityUnit[securityKey] = newUnit;
                }
            }
            else
            {
                _securityUnit.TryAdd(securityKey, newUnit);
            }
        }

        /// <summary>
        /// Returns the cached step, or 1 when SetPriceStepAsync has not yet stored one for this
        /// security.
        /// </summary>
        public double GetPriceStep(Security security)
        {
            string securityKey = $"{security.Market}-{security.Code}";
            if (_securityPriceStep.TryGetValue(securityKey, out var priceStep))
            {
                return priceStep;
            }
            return 1;
        }
        /// <summary>
        /// Returns the cached trade unit, or 1 when none has been stored.
        /// </summary>
        public double GetTradeUnit(Security security)
        {
            string securityKey = $"{security.Market}-{security.Code}";
            if (_securityUnit.TryGetValue(securityKey, out var unit))
            {
                return unit;
            }
            return 1;
        }
        /// <summary>
        /// Reads saved settings and only turns flags on, or visibility off; it never resets a flag,
        /// so the values set here act as the construction defaults. Values are compared
        /// case-insensitively, e.g. "True" enables magnetic mode, and only "hide" turns visibility
        /// off.
        /// </summary>
        public void LoadDrawlineToolBtnState()
        {
            //加载选中状态
            if (DrawlineConfigSetting.GetInitProfile(DrawlineConfigNames.CiXi.ToString()).ToLower() == "true")
            {
                IsCixiState = true;
            }
            if (DrawlineConfigSetting.GetInitProfile(DrawlineConfigNames.CrossPeriodTool.ToString()).ToLower() == "true")
            {
                EnableCrossPeriodDrawline = true;
                // Enabling cross-period drawing at startup also sends a status message carrying
                // the two labels.
                DrawlineCbasControl.SendStatusAnyWhere(new string[]{"跨周期", "开启"});
            }
            if (DrawlineConfigSetting.GetInitProfile(DrawlineConfigNames.LianXu.ToString()).ToLower() == "true")
            {
                IsContinueState = true;
            }
            if (DrawlineConfigSetting.GetInitProfile(DrawlineConfigNames.Visible.ToString()).ToLower() == "hide")
            {
                IsVisibleState = false;
            }            
        }
#region 画线同步状态
        /// <summary>
        /// Keeps all registered controls consistent after one of them changes; the args'
        /// DrawlineControl identifies the source and is consulted only for ButtonDisplayChanged.
        /// </summary>
        public void DrawlineContorlStateSync(DrawlineControlStateChartEventArgs args)
        {
            switch(args.DrawlineButtonStateType)
            {
                case DrawlineControlStateType.ButtonDisplayChanged:
                    foreach(var item in DrawLineControls)
                    {
                        // The source control already shows its new layout, so only the other
                        // controls reload their custom buttons.
                        if (item != args.DrawlineControl)
                        {
                            item.LoadCutsomSelectedLineButton();
                        }
                    }
                    break;
                       
                case DrawlineControlStateType.SelectedChanged:
                    // Every control, including the source, gets the check state; in each button
                    // list only the first button whose name matches is updated.
                    foreach(var item in DrawLineControls)
                    {
                        foreach(var zizhuBtn in item.BtnZiZhuList)
                        {
                            if (zizhuBtn.Name == args.SelectedButtonName)
                            {
                                zizhuBtn.IsChecked = args.IsChecked; 
                                break;
                            }
                        }
                        foreach (var toolbarBtn in item.BtnToolBarList)
                        {
                            if (toolbarBtn.Name == args.SelectedButtonName)
                            {
                                toolbarBtn.IsChecked = args.IsChecked;
                                break;
                            }
                        }
                    }
                    break;

                case DrawlineControlStateType.DrawlineVisibleChanged:
                    foreach (var item in DrawLineControls)
                    {
                        // The two buttons are mutually exclusive: while lines are visible the hide
                        // button is offered, and while they are hidden the show button is offered.
                        if(args.IsVisible)
                        {
                            item._hideBtn.Visibility = Visibility.Visible;
                            item._visibleBtn.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            item._hideBtn.Visibility = Visibility.Collapsed;
                            item._visibleBtn.Visibility = Visibility.Visible;
                        }
                    }
                    break;
                default:
                    break;
            }
        }
#endregion
        public void AddDrawlineControl(DrawLineControl drawlineControl)
        {
            // The Contains check keeps a control from being listed or subscribed twice.
            if (!DrawLineControls.Contains(drawlineControl))
            {
                DrawLineControls.Add(drawlineControl);
                drawlineControl.IsVisibleChanged += DrawLineTool_IsVisibleChanged;
            }
        }
        public void RemoveDrawlineControl(DrawLineControl drawlineControl)
        {
            if (DrawLineControls.Contains(drawlineControl))
            {
                // Clears CurrentControl so the manager holds no reference to a control it no
                // longer tracks.
                if(CurrentControl == drawlineControl)
                {
                    CurrentControl = null;
                }
                DrawLineControls.Remove(drawlineControl);
                // Unsubscribing matches the subscription in AddDrawlineControl, so a removed
                // control no longer resets the tool type when it is hidden.
                drawlineControl.IsVisibleChanged -= DrawLineTool_IsVisibleChanged;
            }
        }
        /// <summary>
        /// Deselects graphics on every other chart function whose master chart mask canvas is
        /// visible, leaving the given one untouched.
        /// </summary>
        public void UnselectedOtherGraphics(DrawLineChartFunction chartFunction)
        {
            foreach (DrawLineChartFunction item in DrawLineChartFunctions)
            {
                if (item != chartFunction)
                {
                    if(item.Containers != null && item.Containers.MasterChart.GetElementMask().AsCanvas().IsVisible)
                    {
                        bool anyDeselected = false;
                        foreach (var gb in item.GraphicsList)
                        {
                            if (gb.IsSelected)
                            {
                                gb.IsSelected = false;
                                anyDeselected = true;
                            }
                        }
                        // Redraws only the charts where something was actually deselected, so
                        // charts with no selection are not refreshed.
                        if(anyDeselected)
                        {
                            item.RefreshDrawing();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Passes exceptBtnName, empty by default, to each control, then restores the cross-line
        /// button in the all-tools popup.
        /// </summary>
        public void UnCheckZiZhuButton(string exceptBtnName="")
        {
            foreach(var item in DrawLineControls)
            {
                item.UnCheckZiZhuButton(exceptBtnName);
            }
            DrawlineAllToolPopup.GetInstance().RestoreCrossLineButton();
        }

        /// <summary>
        /// Sets the global flag first, then updates only charts that have graphics and a visible
        /// master chart mask; hidden charts keep their items' current visibility.
        /// </summary>
        public void ShowAllDrawlines()
        {
            IsVisibleState = true;
            foreach (DrawLineChartFunction drawLineChartFunction in DrawLineChartFunctions)
            {
                if (drawLineChartFunction.GraphicsList.Count > 0 && drawLineChartFunction.Containers.MasterChart.GetElementMask().AsCanvas().IsVisible)
                {
                    //获取跨周期画线是否隐藏
                    bool isCrossPeriodLineVisible = drawLineChartFunction.GetCrossPeriodLineVisible();
                    //当前周期
                    string currentPeriodid = drawLineChartFunction.GetPeriod().GetRealId().ToString();
                    //画线的显示，跨周期是否隐藏
                    foreach (var item in drawLineChartFunction.GraphicsList)
                    {
                        // A cross-period line drawn on another period stays hidden when the chart
                        // hides cross-period lines. For example, a line with SourcePeriodID "B" on
                        // a chart whose current period id is "A", with the chart's cross-period
                        // visibility off, is set invisible, while the same line on period "B" is
                        // shown.
                        if (item.IsCrossPeriodLine && item.SourcePeriodID != currentPeriodid && !isCrossPeriodLineVisible)
                        {
                            item.IsVisible = false;
                            continue;
                        }
                        item.IsVisible = true;
                    }

                    drawLineChartFunction.RefreshDrawing();
                }
            }
        }

        /// <summary>
        /// Mirror of ShowAllDrawlines: every graphic on visible charts that have graphics is
        /// hidden, with no cross-period distinction.
        /// </summary>
        public void HideAllDrawlines()
        {
            IsVisibleState = false;
            foreach (DrawLineChartFunction drawLineChartFunction in DrawLineChartFunctions)
            {

                if (drawLineChartFunction.GraphicsList.Count > 0 && drawLineChartFunction.Containers.MasterChart.GetElementMask().AsCanvas().IsVisible)
                {
                    foreach (var item in drawLineChartFunction.GraphicsList)
                    {
                        item.IsVisible = false;
                    }

                    drawLineChartFunction.RefreshDrawing();
                }
            }
        }
        /// <summary>
        /// Turning continuous mode off resets the tool to the pointer and drops unfinished lines
        /// and selections on visible charts. It also unchecks the ZiZhu buttons, puts every chart
        /// function back to DrawLineState.None, and hides the hover toolbar and anchor value
        /// window. In both directions the continuous button's check state is synced to all
        /// controls, and the flag is stored last.
        /// </summary>
        public void SetDrawlineContinue(bool isContinueState)
        {
            if (!isContinueState)
            {
                //隐藏悬浮框
                ToolType = ToolType.Pointer;
                foreach (DrawLineChartFunction drawLineChartFunction in DrawLineChartFunctions)
                {
                    if (drawLineChartFunction.Containers.MasterChart.GetElementMask().AsCanvas().IsVisible)
                    {
                        drawLineChartFunction.RemoveUnfinishedLine();
                        drawLineChartFunction.GraphicsList.ForEach(item => item.IsSelected = false);
                    }
                }
                UnCheckZiZhuButton();
                DrawLineChartFunctions.ForEach(fun => fun.CurrentState = DrawLineState.None);
                DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
                AnchorPointValueWindow.GetInstance().HidePointValueWindow();
            }

            // A null control is acceptable here because SelectedChanged matches buttons by name
            // only.
            DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(null, DrawlineControlStateType.SelectedChanged) { IsChecked = isContinueState, SelectedButtonName = DrawlineConfigNames.LianXu });
            IsContinueState = isContinueState;
        }
        /// <summary>
        /// Deletes the unlocked lines of every chart function showing the same security and period
        /// as the current function, after the user confirms.
        /// </summary>
        public void DeleteAllDrawline(Window ownerWindow)
        {
            // 未应用方案
            if (CurrentFunc != null && CurrentFunc.Containers != null && CurrentFunc.Containers.MasterChart.GetElementMask().AsCanvas().IsVisible)
            {
                // Bulk deletion runs only once the local plan is applied; otherwise a tip is shown
                // and nothing is deleted.
                if (!CurrentFunc.IsAppliedLocalPlan)
                {
                    CurrentFunc.ShowChangeLocalPlanTip();
                    return;
                }

                Security security = CurrentFunc.CurrentSecurity;
                Period period = CurrentFunc.GetPeriod();
                var unlockedGraphicsByChart = new Dictionary<DrawLineChartFunction, List<GraphicsBase>>();
                var hasCrossPeriodLine = false; //是否有跨周期画线
                var hasLocked = false; //是否有被锁定的画线

                // For each chart function with the same security and period, collects the unlocked
                // graphics. It also notes whether any unlocked graphic is cross-period and whether
                // any locked graphic was skipped.
                foreach (DrawLineChartFunction drawLineChartFunction in DrawLineChartFunctions)
                {
                    if (drawLineChartFunction.CurrentSecurity == security && drawLineChartFunction.GetPeriod() == period)
                    {
                        var unlockedGraphics = new List<GraphicsBase>();
                        foreach (GraphicsBase graphicsBase in drawLineChartFunction.GraphicsList)
                        {
                            if (!graphicsBase.Locked)
                            {
                                if (graphicsBase.IsCrossPeriodLine)
                                {
                                    //如果是跨周期画线
                                    hasCrossPeriodLine = true;
                                }
                                unlockedGraphics.Add(graphicsBase);
                            }
                            else
                            {
                                hasLocked = true;
                            }
                        }
                        if (unlockedGraphics.Count > 0)
                        {
                            unlockedGraphicsByChart.Add(drawLineChartFunction, unlockedGraphics);
                        }
                    }
                }
                // With nothing unlocked, the only feedback is the unlock tip, shown only if locked
                // lines exist; a chart with no lines returns silently.
                if (unlockedGraphicsByChart.Count == 0)
                {
                    if (hasLocked)
                    {
                        DrawLineToolInit.Instance.ShowTipOnMainWindow("请先解锁画线");
                    }
                    return;
                }
                var confirmed = true;
                // The confirmation text warns separately when cross-period lines are included,
                // since those also disappear from other periods.
                if (hasCrossPeriodLine)
                {
                    confirmed = ShowDeleteLineNotify("是否删除包括跨周期画线内的所有画线？跨周期画线删除后其他周期中不再显示。", ownerWindow);
                }
                else
                {
                    confirmed = ShowDeleteLineNotify("是否删除当前走势图所有未锁定画线？", ownerWindow);
                }

                if (confirmed)
                {
                    // Locked lines are skipped rather than blocking the deletion; the tip is shown
                    // and the unlocked lines are still removed.
                    if (hasLocked)
                    {
                        DrawLineToolInit.Instance.ShowTipOnMainWindow("请先解锁画线");
                    }

                    if (unlockedGraphicsByChart.Count > 0)
                    {
                        string marketCode = CurrentFunc.CurrentSecurity.Market.ToString();
                        string code = CurrentFunc.CurrentSecurity.Code.ToString();
                        var drawlinePeriodId = CurrentFunc.GetPeriodID(true);
                        {
                            // Chart functions are packed into storage delete requests of at most
                            // DrawlineRequestBatchSize graphics. E.g. with charts holding 100, 250
                            // and 400 unlocked lines: 100 goes into the group; 100 + 250 exceeds
                            // 299, so the first group is sent and a new one starts with 250. The
                            // 400 alone exceeds 299 and is deleted through its own DeleteLines
                            // call, and the remaining group of 250 is sent after the loop.
                            var groupDict = new Dictionary<DrawLineChartFunction, List<GraphicsBase>>();
                            var graphicsCount = 0;
                            foreach (var pair in unlockedGraphicsByChart)
                            {
                                // The operation record and history XML of each affected chart are
                                // cleared before its lines are deleted.
                                pair.Key.OperationRecord.Clear();
                                pair.Key.DrawLineHistoryXml.Clear();

                                // A chart whose own count exceeds the batch size bypasses grouping
                                // and is deleted by DeleteLines, leaving the current group and its
                                // count unchanged.
                                if (pair.Value.Count > DrawlineRequestBatchSize)
                                {
                                    pair.Key.DeleteLines(pair.Value, marketCode, code, drawlinePeriodId, false);
                                }
                                else if (graphicsCount + pair.Value.Count > DrawlineRequestBatchSize)
                                {
                                    var lastGroupDict = new Dictionary<DrawLineChartFunction, List<GraphicsBase>>();
                                    foreach (var kv in groupDict)
                                    {
                                        lastGroupDict.Add(kv.Key, kv.Value);
                                    }
                                    // 执行上一组请求
                                    DrawlineCloudStorageManager.GetInstance().DeleteChartDrawlines(lastGroupDict, string.Empty, string.Empty, false, false, false);
                                    //请求字典重置
                                    groupDict = new Dictionary<DrawLineChartFunction, List<GraphicsBase>>();
                                    //重置画线数量
                                    graphicsCount = pair.Value.Count;
                                    groupDict.Add(pair.Key, pair.Value);
                                }
                                else
                                {
                                    groupDict.Add(pair.Key, pair.Value);
                                    graphicsCount += pair.Value.Count;
                                }
                            }
                            // The last partial group is sent here, since the loop sends a group
                            // only when the next chart would overflow it.
                            if (groupDict.Count > 0)
                            {
                                // 执行剩余请求
                                DrawlineCloudStorageManager.GetInstance().DeleteChartDrawlines(groupDict, string.Empty, string.Empty, false, false, false);
                            }
                        }

                        // Visible chart functions that took no part in the deletion reload their
                        // graphics from file through the storage manager.
                        DrawLineChartFunctions.ForEach(fun =>
                        {
                            if (!unlockedGraphicsByChart.ContainsKey(fun))
                            {
                                if(fun.Containers.MasterChart.GetElementMask().AsCanvas().IsVisible)
                                {
                                    DrawlineCloudStorageManager.GetInstance().LoadGraphicsFromFile(fun, false);
                                }
                            }
                        });
                    }
                    // After a confirmed deletion the tool returns to the pointer, and the ZiZhu
                    // buttons, hover toolbar and anchor value window are reset.
                    UnCheckZiZhuButton();
                    ToolType = ToolType.Pointer;
                    DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();

                    AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                }
            }
            else
            {
                // With no current function or a hidden master chart, the prompt is still shown,
                // but its answer is not used and nothing is deleted.
                ShowDeleteLineNotify("是否删除当前走势图所有未锁定画线？", ownerWindow);
            }


        }

        /// <summary>
        /// Callers treat a true result as the user's confirmation to delete.
        /// </summary>
        public bool ShowDeleteLineNotify(string text, Window ownerWindow)
        {
            return DrawLineToolInit.Instance.ShowNotifyBox(text, "删除", "取消", ownerWindow);
        }
        /// <summary>
        /// Reloads graphics from file on every other chart function that has containers and a
        /// visible current canvas, leaving the given one as it is.
        /// </summary>
        public void UpdateOtherChartLines(DrawLineChartFunction drawLineChartFunction)
        {
            foreach (DrawLineChartFunction otherChartFunction in DrawLineChartFunctions)
            {
                if (otherChartFunction != drawLineChartFunction && otherChartFunction.Containers != null && otherChartFunction.CurrentCanvas.IsVisible)
                {
                    DrawlineCloudStorageManager.GetInstance().LoadGraphicsFromFile(otherChartFunction, false);
                }
            }
        }
    }
}

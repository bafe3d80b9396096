/*
 * Implements two chart drawing tools. ToolPointer selects, moves and resizes existing drawn
 * graphics: mouse down hit-tests for a handle to resize or a body to move and records the result
 * in _selectMode. Mouse move then either updates the hover cursor when no button is held, or drags
 * the chosen graphics by the clamped delta from LastPoint. Mouse up writes the changed key points
 * back, shows the hover toolbar and resets the mode, while a right-button release over a selected
 * graphic opens a context menu instead. ToolProfitLossBase creates a new profit/loss graphic
 * through a click-driven state machine on CurChartFunction.CurrentState: the first click places it
 * and the second finishes it.
 */
using ScreenHelper = Privotec.Util.ScreenHelper;
namespace Privotec.DrawLineTool.Model {
    using global::Drawing.Abstraction.Interface;
    using global::Drawing.Abstraction.Manager;
    using Privotec.DrawLineTool.DrawLineResources;
    using Privotec.DrawLineTool.Graphics;
    using Privotec.DrawLineTool.UIControl;
    using Privotec.DrawLineTool.Util;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    /// <summary>
    /// Calls must come in the order mouse down, move, up: the flags and mode set on mouse down are
    /// read by mouse move and cleared on mouse up.
    /// </summary>
    public class ToolPointer : Tool {
        private MenuItem _copyMenu;
        private MenuItem _lockMenu;
        private MenuItem _deleteMenu;
        private MenuItem _propertyMenu;
        private ActionMode _selectMode;
        /// <summary>
        /// Graphic and handle number captured on mouse down when a handle is hit; mouse move feeds
        /// this handle to MoveHandleTo until mouse up resets the mode.
        /// </summary>
        private GraphicsBase _resizedObject;
        private int _resizedObjectHandle;
        /// <summary>
        /// Hover result of the last MoveSetCursor call, used to skip SetCursor when neither the
        /// hovered graphic nor the chosen cursor has changed.
        /// </summary>
        private GraphicsBase _lastOverLine;
        private Cursor _lastSetCursor;
        /// <summary>
        /// Set while dragging so mouse up knows to mark graphics modified and write their key
        /// points back; both are cleared on every mouse down and mouse up.
        /// </summary>
        private bool _graphicMoved;
        private bool _graphicResized;
        /// <summary>
        /// Set by selection or highlight changes during mouse down and consumed at the end of
        /// OnMouseDown, so the chart redraws once per click rather than once per change.
        /// </summary>
        private bool _needRedraw;
        private Separator _separator = new Separator();
        /// <summary>
        /// Snapshot of all selected graphics taken when a body is hit; each is dragged by the same
        /// delta, so a Ctrl multi-selection moves together.
        /// </summary>
        private List<GraphicsBase> _movedObjects = new List<GraphicsBase>();

        public ToolPointer() {
        }

        public override void OnMouseDown(MouseButtonEventArgs e) {
            if (!CurChartFunction.CurrentCanvas.IsVisible) {
                return;
            }
            // Per-gesture state is cleared first; mouse move only drags when one of the handlers
            // below sets _selectMode again.
            _graphicResized = false;
            _graphicMoved = false;
            _selectMode = ActionMode.None;
            CurChartFunction.CurrentState = DrawLineState.None;
            Point point = e.GetPosition(CurChartFunction.CurrentCanvas);
            double bottom = CurChartFunction.PlotAreaData().GetPlotArea().Bottom;
            double top = CurChartFunction.PlotAreaData().GetPlotArea().Top;
            // Only the vertical range of the plot area is checked here, and the flags above are
            // already reset when a click outside it returns, leaving the selection untouched.
            if (point.Y < top || point.Y > bottom) {
                return;
            }
            if (e.ChangedButton == MouseButton.Left) {
                // With a selection already present, the cross line is notified before this click
                // can change it.
                if (CurChartFunction.GraphicsList.Find(x => x.IsSelected) != null) {
                    CurChartFunction.NotifyCrossLine();
                }
                // Order matters: resize is tried first and, on a handle hit, sets _selectMode to
                // ReSize, which makes OnMouseDownHandleMove skip its body hit test.
                OnMouseDownHandleResize(point);
                OnMouseDownHandleMove(point);
                HideHoverWindows();
                DrawlineManager.GetInstance().UnselectedOtherGraphics(CurChartFunction);
                // LastPoint is the origin for the first drag delta computed in OnMouseMove.
                LastPoint = point;
                if (_needRedraw) {
                    _needRedraw = false;
                    CurChartFunction.RefreshDrawing();
                }
            }
        }

        public override void OnMouseMove(ChartEventArgs e) {
            MouseEventArgs args = e.RealEventArgs as MouseEventArgs;
            if (CurChartFunction.GraphicsList.Count == 0) {
                return;
            }
            Point point = args.GetPosition(CurChartFunction.CurrentCanvas);
            // A move to the same position as the last one would give a zero delta, so it is
            // dropped before any cursor or drag work.
            if (point.Equals(LastPoint)) {
                return;
            }
            // Middle or right drags never move graphics; the cursor is forced back to the default.
            if (args.MiddleButton == MouseButtonState.Pressed || args.RightButton == MouseButtonState.Pressed) {
                CurChartFunction.SetCursor(HelperFunctions.DefaultCursor);
                return;
            }
            // MoveSetCursor returns true whenever left and right are both released, so the drag
            // code below runs only while the left button is held.
            if (MoveSetCursor(args, point)) {
                return;
            }
            // Clamping happens before the delta is taken. Example: plot area left edge 50,
            // LastPoint.X 60, mouse at X 30 gives point.X 51 and dx -9, so the graphic stops just
            // inside the area.
            FixOutofPlotArea(ref point);
            double dx = point.X - LastPoint.X;
            double dy = point.Y - LastPoint.Y;
            LastPoint = point;
            // Resizing needs the local plan applied and the graphic unlocked; otherwise a tip is
            // shown and nothing changes.
            if (_selectMode == ActionMode.ReSize && _resizedObject != null) {
                if (CurChartFunction.IsAppliedLocalPlan) {
                    if (!_resizedObject.Locked) {
                        _resizedObject.SelectedHandleNumber = -1;
                        DrawlineManager.GetInstance().IsSelectedMoving = true;
                        // Graffiti lines are not reshaped by a handle drag: the whole line is
                        // shifted and recorded as a move rather than a resize.
                        if (_resizedObject is GraphicsGraffitiLine) {
                            _graphicMoved = true;
                            _graphicResized = false;
                            _resizedObject.DragWholeDrawline(dx, dy);
                        } else {
                            _graphicResized = true;
                            _resizedObject.MoveHandleTo(point, _resizedObjectHandle);
                        }
                        AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                    } else {
                        DrawlineManager.GetInstance().IsSelectedMoving = false;
                        CurChartFunction.ShowChangeLocalPlanTip();
                        CurChartFunction.SetCursor(HelperFunctions.DefaultCursor);
                    }
                } else {
                    CurChartFunction.ShowChangeLocalPlanTip();
                }
            }
            // Every snapshot graphic is dragged by the same dx and dy; locked ones are skipped
            // with a tip, so a mixed selection moves only its unlocked members.
            if (_selectMode == ActionMode.Move) {
                if (CurChartFunction.IsAppliedLocalPlan) {
                    foreach (GraphicsBase graphic in _movedObjects) {
                        if (!graphic.Locked) {
                            DrawlineManager.GetInstance().IsSelectedMoving = true;
                            _graphicMoved = true;
                            graphic.DragWholeDrawline(dx, dy);
                            AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                        } else {
                            DrawlineManager.GetInstance().IsSelectedMoving = false;
                            DrawLineToolInit.Instance.ShowTipOnMainWindow("请先解锁画线");
                            CurChartFunction.SetCursor(HelperFunctions.DefaultCursor);
                        }
                    }
                } else {
                    CurChartFunction.ShowChangeLocalPlanTip();
                }
            }
            // Redraw only when something actually moved or resized in this event.
            if (_graphicResized || _graphicMoved) {
                CurChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// Finishes the gesture. A right-button release over a selected graphic is handled by the
        /// context menu and stops here; otherwise changed selected graphics are persisted and the
        /// hover toolbar is shown for the selection.
        /// </summary>
        public override void OnMouseUp(MouseButtonEventArgs e) {
            Point point = e.GetPosition(CurChartFunction.CurrentCanvas);
            if (OnMouseDownShowContextMenu(e, point)) {
                e.Handled = true;
                return;
            }
            bool profitLossCorrected = false;
            List<GraphicsBase> selectedGraphics = new List<GraphicsBase>();
            Window window;
            for (int i = 0; i < CurChartFunction.GraphicsList.Count; i++) {
                GraphicsBase graphic = CurChartFunction.GraphicsList[i];
                if (graphic.IsSelected) {
                    // Only graphics changed in this gesture are marked modified and have their key
                    // points written back, called with -1 as ToolProfitLossBase does when storing
                    // a finished graphic.
                    if (_graphicMoved || _graphicResized) {
                        if (_graphicMoved) {
                            // Profit/loss graphics get a Y correction only after a move, and a
                            // single redraw afterwards covers all corrected graphics.
                            GraphicsProfitLossbase profitLoss = graphic as GraphicsProfitLossbase;
                            if (profitLoss != null) {
                                profitLoss.CorrectMouseY();
                                profitLossCorrected = true;
                            }
                        }
                        graphic.Modified = true;
                        if (graphic.IsCrossPeriodLine) {
                            graphic.KeyPointToXmlPointCrossPeriod(-1);
                        } else {
                            graphic.KeyPointToXmlPoint(-1);
                        }
                    }
                    // Graphics still being drawn are left out of the list handed to the toolbar.
                    if (CurChartFunction.CurrentState != DrawLineState.Drawing && CurChartFunction.CurrentState != DrawLineState.DrawingThirdPoint) {
                        selectedGraphics.Add(graphic);
                    }
                }
            }
            if (profitLossCorrected) {
                CurChartFunction.RefreshDrawing();
            }
            if (_graphicMoved || _graphicResized) {
                // A completed drag with no other drawing state in progress leaves the chart in
                // OverAndSelected and reports the move action.
                if (CurChartFunction.CurrentState == DrawLineState.None) {
                    CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
                    DrawlineCbasControl.SendActionInPage(new string[] { "画线", "移动" });
                }
            }
            window = Window.GetWindow(CurChartFunction.CurrentCanvas);
            // AllowInitialization is set to true right before GetInstance, whose result may be
            // null, hence the null-conditional call.
            DrawlineHoverToolBarWindow.AllowInitialization = true;
            DrawlineHoverToolBarWindow.GetInstance()?.ShowToolBar(selectedGraphics, CurChartFunction, window);
            // Reset so the next mouse down starts a fresh gesture.
            _graphicResized = false;
            _graphicMoved = false;
            _selectMode = ActionMode.None;
        }

        /// <summary>
        /// On a right-button release, each selected graphic loses its handle highlight. If the
        /// pointer lies on a selected graphic, the menu is built for it, or a tip is shown, and
        /// true is returned so mouse up stops. Right clicks on empty space or on unselected
        /// graphics return false and fall through to normal mouse-up handling.
        /// </summary>
        public bool OnMouseDownShowContextMenu(MouseButtonEventArgs e, Point point) {
            if (e.ChangedButton == MouseButton.Right) {
                List<GraphicsBase> selectedGraphics = new List<GraphicsBase>();
                GraphicsBase hitGraphic = null;
                for (int i = 0; i < CurChartFunction.GraphicsList.Count; i++) {
                    GraphicsBase graphic = CurChartFunction.GraphicsList[i];
                    if (graphic.IsSelected) {
                        selectedGraphics.Add(graphic);
                        // If several selected graphics contain the point, the last one in list
                        // order becomes the menu target.
                        if (graphic.Contains(point)) {
                            hitGraphic = graphic;
                        }
                        // A redraw is issued for each graphic whose handle highlight is cleared.
                        if (graphic.SelectedHandleNumber > 0) {
                            graphic.SelectedHandleNumber = -1;
                            CurChartFunction.RefreshDrawing();
                        }
                    }
                }
                AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                if (hitGraphic != null) {
                    if (CurChartFunction.IsAppliedLocalPlan) {
                        InitMenuItems(hitGraphic, selectedGraphics);
                    } else {
                        CurChartFunction.ShowChangeLocalPlanTip();
                    }
                    return true;
                }
            }
            return false;
        }

        private void _copyMenu_Click(object sender, RoutedEventArgs e) {
            CurChartFunction.CopyDrawline();
        }

        /// <summary>
        /// Lock or unlock is chosen by comparing the clicked header with the exact lock label, so
        /// the single-selection unlock header, which carries the graphic's name, always means
        /// unlock. Every selected graphic gets the same state and is marked modified, and the
        /// result is saved at once.
        /// </summary>
        private void _lockMenu_Click(object sender, RoutedEventArgs e) {
            bool lockSelected = false;
            List<GraphicsBase> unlockedGraphics = new List<GraphicsBase>();
            if ((sender as MenuItem).Header.ToString() == "锁定") {
                lockSelected = true;
            } else {
                lockSelected = false;
            }
            Window window;
            foreach (GraphicsBase graphic in CurChartFunction.GraphicsList) {
                if (graphic.IsSelected) {
                    if (lockSelected) {
                        graphic.Locked = true;
                    } else {
                        graphic.Locked = false;
                        unlockedGraphics.Add(graphic);
                    }
                    graphic.Modified = true;
                }
            }
            CurChartFunction.RefreshDrawing();
            DrawlineCloudStorageManager.GetInstance().SaveDataToXml(CurChartFunction, true, true, true);
            window = Window.GetWindow(CurChartFunction.CurrentCanvas);
            DrawlineHoverToolBarWindow.AllowInitialization = true;
            // Only graphics that were just unlocked are handed to the toolbar; a lock action
            // passes an empty list.
            DrawlineHoverToolBarWindow.GetInstance()?.ShowToolBar(unlockedGraphics, CurChartFunction, window);
        }

        /// <summary>
        /// The target graphic comes from the Tag set in InitMenuItems.
        /// </summary>
        private void PropertyMenu_Click(object sender, RoutedEventArgs e) {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null) {
                GraphicsBase graphic = menuItem.Tag as GraphicsBase;
                CurChartFunction.SetDrawlineProperty(graphic);
            }
        }

        private void DeleteLineMenu_Click(object sender, RoutedEventArgs e) {
            CurChartFunction.DeleteGraphics(true);
        }

        /// <summary>
        /// Scans from the end of the list down to index 0 and considers only selected, unlocked
        /// graphics. A handle hit (result above zero) highlights the handle and shows its anchor
        /// value, and a miss clears an old highlight. Without Ctrl, a hit also starts resize mode
        /// and deselects the rest. Lower-index graphics checked afterwards are then no longer
        /// selected, so the first hit from the end keeps the resize.
        /// </summary>
        private void OnMouseDownHandleResize(Point point) {
            int handleNumber = -1;
            for (int i = CurChartFunction.GraphicsList.Count - 1; i >= 0; i--) {
                GraphicsBase graphic = CurChartFunction.GraphicsList[i];
                if (graphic.IsSelected && !graphic.Locked) {
                    handleNumber = graphic.MakeHitTest(point);
                    if (handleNumber > 0) {
                        AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                        graphic.SelectedHandleNumber = handleNumber;
                        SetAnchorPointValue(handleNumber, graphic);
                    } else if (graphic.SelectedHandleNumber > 0) {
                        graphic.SelectedHandleNumber = -1;
                        _needRedraw = true;
                    }
                    // A Ctrl-click on a handle only highlights it; resizing needs a plain click.
                    if (handleNumber > 0 && Keyboard.Modifiers != ModifierKeys.Control) {
                        _selectMode = ActionMode.ReSize;
                        _resizedObject = graphic;
                        _resizedObjectHandle = handleNumber;
                        UnSelectedOtherGraphics(graphic);
                        _needRedraw = true;
                        ChartFunctionManager.GetInstance().CurrentChartFuntion = ChartFunctionManager.ChartFunctionName.DrawLine;
                    }
                }
            }
        }

        /// <summary>
        /// Runs its search only when no handle was hit. It finds the first graphic from the end
        /// whose body is hit (result zero), selected or not, and with Ctrl toggles its selection or
        /// without Ctrl makes it the only one selected. It then snapshots every selected graphic
        /// for dragging. Ctrl on an already selected graphic deselects it but still enters Move
        /// with the remaining selection.
        /// </summary>
        private void OnMouseDownHandleMove(Point point) {
            GraphicsBase hitGraphic = null;
            if (_selectMode == ActionMode.None) {
                _movedObjects.Clear();
                for (int i = CurChartFunction.GraphicsList.Count - 1; i >= 0; i--) {
                    GraphicsBase graphic = CurChartFunction.GraphicsList[i];
                    if (graphic.MakeHitTest(point) == 0) {
                        hitGraphic = graphic;
                        break;
                    }
                }
                if (hitGraphic != null) {
                    _selectMode = ActionMode.Move;
                    if (hitGraphic.IsSelected) {
                        if (Keyboard.Modifiers == ModifierKeys.Control) {
                            hitGraphic.IsSelected = false;
                            _needRedraw = true;
                        }
                    } else {
                        hitGraphic.IsSelected = true;
                        if (Keyboard.Modifiers != ModifierKeys.Control) {
                            UnSelectedOtherGraphics(hitGraphic);
                        }
                        _needRedraw = true;
                    }
                    CurChartFunction.SetCursor(Cursors.SizeAll);
                    _movedObjects = CurChartFunction.GraphicsList.FindAll(g => g.IsSelected);
                    ChartFunctionManager.GetInstance().CurrentChartFuntion = ChartFunctionManager.ChartFunctionName.DrawLine;
                    return;
                }
                // Nothing was hit and hitGraphic is null, so no graphic equals the argument and
                // every selected graphic is deselected unless Ctrl is held.
                if (Keyboard.Modifiers != ModifierKeys.Control) {
                    UnSelectedOtherGraphics(hitGraphic);
                }
            }
        }

        /// <summary>
        /// Builds a new ContextMenu each time from cached MenuItem fields. A WPF element can have
        /// only one logical parent, so each cached item is detached by clearing the Items of the
        /// menu it sat in before being added again. Every item carries the hit graphic in Tag.
        /// </summary>
        private void InitMenuItems(GraphicsBase graphics, List<GraphicsBase> selectedGraphics) {
            ContextMenu contextMenu = new ContextMenu();
            if (_copyMenu == null) {
                _copyMenu = new MenuItem();
                _copyMenu.Click += _copyMenu_Click;
            }
            if (_copyMenu.Parent != null) {
                (_copyMenu.Parent as ContextMenu).Items.Clear();
            }
            // Copy is hidden only when every selected graphic is a graffiti line.
            bool allGraffiti = true;
            foreach (GraphicsBase graphic in selectedGraphics) {
                if (!(graphic is GraphicsGraffitiLine)) {
                    allGraffiti = false;
                }
            }
            if (!allGraffiti) {
                // The header names the graphic only for a single selection.
                if (graphics != null && selectedGraphics.Count == 1) {
                    _copyMenu.Header = "复制“" + graphics.Name + "”";
                } else {
                    _copyMenu.Header = "复制";
                }
                _copyMenu.Tag = graphics;
                contextMenu.Items.Add(_copyMenu);
            }
            if (_lockMenu == null) {
                _lockMenu = new MenuItem();
                _lockMenu.Click += _lockMenu_Click;
            }
            // With one graphic the header follows its lock state; with several, lock is offered if
            // any is unlocked and unlock only when all are locked. Example: three selected with
            // one unlocked shows the lock label, and clicking it locks all three.
            if (graphics != null && selectedGraphics.Count == 1) {
                if (graphics.Locked) {
                    _lockMenu.Header = "解锁“" + graphics.Name + "”";
                } else {
                    _lockMenu.Header = "锁定";
                }
            } else {
                bool hasUnlocked = false;
                foreach (GraphicsBase graphic in selectedGraphics) {
                    if (!graphic.Locked) {
                        _lockMenu.Header = "锁定";
                        hasUnlocked = true;
                        break;
                    }
                }
                if (!hasUnlocked) {
                    _lockMenu.Header = "解锁";
                }
            }
            if (_lockMenu.Parent != null) {
                (_lockMenu.Parent as ContextMenu).Items.Clear();
            }
            _lockMenu.Tag = graphics;
            contextMenu.Items.Add(_lockMenu);
            if (_deleteMenu == null) {
                _deleteMenu = new MenuItem();
                _deleteMenu.Header = "删除";
                _deleteMenu.Click += DeleteLineMenu_Click;
            }
            if (_deleteMenu.Parent != null) {
                (_deleteMenu.Parent as ContextMenu).Items.Clear();
            }
            _deleteMenu.Tag = graphics;
            contextMenu.Items.Add(_deleteMenu);
            contextMenu.Items.Add(_separator);
            if (_propertyMenu == null) {
                _propertyMenu = new MenuItem();
                _propertyMenu.Header = "画线属性";
                _propertyMenu.Click += PropertyMenu_Click;
            }
            if (_propertyMenu.Parent != null) {
                (_propertyMenu.Parent as ContextMenu).Items.Clear();
            }
            _propertyMenu.Tag = graphics;
            contextMenu.Items.Add(_propertyMenu);
            // With more than one graphic selected, the property item and its separator are taken
            // out again.
            if (selectedGraphics.Count > 1) {
                contextMenu.Items.Remove(_propertyMenu);
                contextMenu.Items.Remove(_separator);
            }
            contextMenu.Placement = PlacementMode.MousePoint;
            contextMenu.IsOpen = true;
        }

        /// <summary>
        /// Runs on every left mouse down before other graphics are deselected: with nothing
        /// selected the hover toolbar and anchor window are hidden, otherwise the cross line is
        /// notified.
        /// </summary>
        private void HideHoverWindows() {
            List<GraphicsBase> selectedGraphics = new List<GraphicsBase>();
            foreach (GraphicsBase graphic in CurChartFunction.GraphicsList) {
                if (graphic.IsSelected && !selectedGraphics.Contains(graphic)) {
                    selectedGraphics.Add(graphic);
                }
            }
            if (selectedGraphics.Count == 0) {
                DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
                AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                return;
            }
            CurChartFunction.NotifyCrossLine();
        }

        /// <summary>
        /// Shows the value/time popup next to a handle. It is skipped on deputy charts and while
        /// the popup is already visible, so the first handle shown keeps it until it is hidden. The
        /// value uses the chart's digit format. The time uses yyyy-MM-dd when
        /// KlinePeriod.IsOverDay, seconds for second periods, and time only for a trend with a
        /// single trend count.
        /// </summary>
        private void SetAnchorPointValue(int handleNumber, GraphicsBase graphic) {
            try {
                if (CurChartFunction.IsDeputyChart || AnchorPointValueWindow.GetInstance().IsVisible) {
                    return;
                }
                Point handlePoint = graphic.GetHandle(handleNumber).Point;
                string valueText = CurChartFunction.GetYValueByMouseY(handlePoint.Y).ToString(CurChartFunction.GetDigit());
                DateTime time = CurChartFunction.DataProvider.CurDataCollection.XAxisDataHandler.GetDatetimeByMouseX(handlePoint.X);
                string timeText = time.ToString("MM-dd HH:mm");
                if (CurChartFunction.DataProvider.IsTrend && CurChartFunction.DataProvider.TrendDataCollection.GetGlobalMultipleTrendCount() == 1) {
                    timeText = time.ToString("HH:mm");
                }
                if (CurChartFunction.DataProvider.IsCandle) {
                    if (CurChartFunction.DataProvider.CandleDataCollection.KlinePeriod.IsOverDay) {
                        timeText = time.ToString("yyyy-MM-dd");
                    } else if (CurChartFunction.DataProvider.CandleDataCollection.KlinePeriod.IsSecond) {
                        timeText = time.ToString("HH:mm:ss");
                    } else {
                        timeText = time.ToString("MM-dd HH:mm");
                    }
                }
                AnchorPointValueWindow.GetInstance().SetValue(timeText, valueText);
                Canvas canvas = CurChartFunction.CurrentCanvas;
                // PointToScreen yields device pixels, and dividing by DpiX / 96 converts them to
                // 96-DPI units. Example: at 144 DPI the scale is 1.5, so a screen X of 300 becomes
                // 200.
                float dpiScale = System.Drawing.Graphics.FromHwnd(IntPtr.Zero).DpiX / 96f;
                Point screenPoint = new Point(canvas.PointToScreen(handlePoint).X / dpiScale, canvas.PointToScreen(handlePoint).Y / dpiScale);
                // Before the window is first measured its actual size is zero, so 140 by 50 is
                // assumed.
                double windowWidth = AnchorPointValueWindow.GetInstance().ActualWidth == 0d ? 140d : AnchorPointValueWindow.GetInstance().ActualWidth;
                double windowHeight = AnchorPointValueWindow.GetInstance().ActualHeight == 0d ? 50d : AnchorPointValueWindow.GetInstance().ActualHeight;
                // If the graphic covers the handle or the spots where the popup's right corners
                // would sit, the popup moves above the handle by its height plus 5. If the graphic
                // also reaches the spot above and to the right, the popup shifts left by its width
                // plus 15. The second branch repeats this with points only 10 to the right.
                if (graphic.Contains(handlePoint) || graphic.Contains(new Point(handlePoint.X + windowWidth, handlePoint.Y + windowHeight)) || graphic.Contains(new Point(handlePoint.X + windowWidth, handlePoint.Y))) {
                    screenPoint.Y = screenPoint.Y - windowHeight - 5d;
                    if (graphic.Contains(new Point(handlePoint.X + windowWidth, handlePoint.Y - 5d))) {
                        screenPoint.X = screenPoint.X - windowWidth - 15d;
                    }
                } else if (graphic.Contains(new Point(handlePoint.X + 10d, handlePoint.Y + windowHeight))) {
                    screenPoint.Y = screenPoint.Y - windowHeight - 5d;
                    if (graphic.Contains(new Point(handlePoint.X + 10d, handlePoint.Y - 5d))) {
                        screenPoint.X = screenPoint.X - windowWidth - 15d;
                    }
                }
                // Keeps the popup inside the monitor's working area with a 10-unit margin.
                // Example: right edge 1920, width 140, X 1800 becomes 1770.
                System.Drawing.Rectangle workingArea = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(new System.Drawing.Point((int)screenPoint.X, (int)screenPoint.Y));
                if (screenPoint.X + windowWidth > workingArea.Right) {
                    screenPoint.X = workingArea.Right - windowWidth - 10d;
                }
                if (screenPoint.Y + windowHeight > workingArea.Bottom) {
                    screenPoint.Y = workingArea.Bottom - windowHeight - 10d;
                }
                AnchorPointValueWindow.GetInstance().ShowPointValueWindow(screenPoint.X, screenPoint.Y);
            } catch {
                AnchorPointValueWindow.GetInstance().HidePointValueWindow();
            }
        }

        /// <summary>
        /// Deselects every graphic except the argument and flags a redraw if anything changed; a
        /// null argument deselects all of them.
        /// </summary>
        private void UnSelectedOtherGraphics(GraphicsBase graphics) {
            foreach (GraphicsBase graphic in CurChartFunction.GraphicsList) {
                if (graphic != graphics && graphic.IsSelected) {
                    graphic.IsSelected = false;
                    _needRedraw = true;
                }
            }
        }

        /// <summary>
        /// Hover handling runs only while left and right are both released, and returns true in
        /// that case. Any unlocked graphic with a highlighted handle stops the anchor popup from
        /// changing. Graphics are tested from index 0 and the first handle or body hit wins, the
        /// reverse of the mouse-down search order. With no hit, the cursor is the default and
        /// overLine is null.
        /// </summary>
        private bool MoveSetCursor(MouseEventArgs e, Point point) {
            if (e.LeftButton == MouseButtonState.Released && e.RightButton == MouseButtonState.Released) {
                Cursor cursor = null;
                GraphicsBase overLine = null;
                bool hasSelectedHandle = false;
                for (int i = 0; i < CurChartFunction.GraphicsList.Count; i++) {
                    GraphicsBase graphic = CurChartFunction.GraphicsList[i];
                    if (!graphic.Locked && graphic.SelectedHandleNumber > -1) {
                        hasSelectedHandle = true;
                    }
                }
                for (int i = 0; i < CurChartFunction.GraphicsList.Count; i++) {
                    GraphicsBase graphic = CurChartFunction.GraphicsList[i];
                    int hitResult = graphic.MakeHitTest(point);
                    if (hitResult > 0) {
                        cursor = graphic.GetHandleCursor(hitResult);
                        if (!hasSelectedHandle) {
                            SetAnchorPointValue(hitResult, graphic);
                        }
                    } else if (hitResult == 0) {
                        cursor = Cursors.SizeAll;
                        if (!hasSelectedHandle) {
                            AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                        }
                    } else {
                        cursor = HelperFunctions.DefaultCursor;
                        if (!hasSelectedHandle) {
                            AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                        }
                    }
                    if (hitResult >= 0) {
                        overLine = graphic;
                        break;
                    }
                    overLine = null;
                }
                // SetCursor is called only when the hovered graphic or the cursor differs from the
                // previous call.
                if (overLine != _lastOverLine || _lastSetCursor != cursor) {
                    CurChartFunction.SetCursor(cursor);
                    _lastSetCursor = cursor;
                }
                _lastOverLine = overLine;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies only during a resize or move drag. A point outside the plot area is pulled one
        /// unit inside each edge it crossed, and the system cursor is moved there so the mouse
        /// cannot leave the area while dragging.
        /// </summary>
        private void FixOutofPlotArea(ref Point point) {
            if (_selectMode == ActionMode.ReSize || _selectMode == ActionMode.Move) {
                Rect plotArea = CurChartFunction.PlotAreaData().GetPlotArea();
                if (point.X < plotArea.Left || point.X > plotArea.Right || point.Y < plotArea.Top || point.Y > plotArea.Bottom) {
                    if (point.X < plotArea.Left) {
                        point.X = plotArea.Left + 1d;
                    }
                    if (point.X > plotArea.Right) {
                        point.X = plotArea.Right - 1d;
                    }
                    if (point.Y < plotArea.Top) {
                        point.Y = plotArea.Top + 1d;
                    }
                    if (point.Y > plotArea.Bottom) {
                        point.Y = plotArea.Bottom - 1d;
                    }
                    // SetCursorPos takes screen coordinates, hence the canvas-to-screen
                    // conversion.
                    Point screenPoint = CurChartFunction.CurrentCanvas.PointToScreen(point);
                    WinApi.SetCursorPos((int)screenPoint.X, (int)screenPoint.Y);
                }
            }
        }

        /// <summary>
        /// Current pointer gesture: None between gestures, Move when a body was hit, ReSize when a
        /// handle was hit.
        /// </summary>
        private enum ActionMode {
            None,
            Move,
            ReSize
        }
    }
    
    /// <summary>
    /// Creates profit/loss graphics with one click to start and one to finish, then either rearms
    /// in continue mode or hands control back to the pointer tool.
    /// </summary>
    public class ToolProfitLossBase : Tool {
        /// <summary>
        /// The cursor image is loaded from an embedded resource; on failure the error is logged and
        /// reported, and this constructor leaves ToolCursor unset.
        /// </summary>
        public ToolProfitLossBase(ToolType tool) {
            CurToolType = tool;
            try {
                MemoryStream stream = new MemoryStream(DrawLineResource.Line);
                ToolCursor = new Cursor(stream);
                stream.Close();
            } catch (Exception ex) {
                LogHelper.Quote.LogError(string.Format("Load DrawLine Cursor error! Tooltype = {0}, error={1}", CurToolType, ex.ToString()));
                DrawLineToolInit.Instance.UploadException("画线", "鼠标样式", ex, "");
            }
        }

        /// <summary>
        /// Advances the drawing state one step per click: ButtonClickNotStart to Drawing, Drawing
        /// to OverAndSelected, and OverAndSelected to None. Any other state is left unchanged.
        /// </summary>
        public override void MouseDownStateChanged() {
            if (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart) {
                CurChartFunction.CurrentState = DrawLineState.Drawing;
                return;
            }
            if (CurChartFunction.CurrentState == DrawLineState.Drawing) {
                CurChartFunction.CurrentState = DrawLineState.OverAndSelected;
                return;
            }
            if (CurChartFunction.CurrentState == DrawLineState.OverAndSelected) {
                CurChartFunction.CurrentState = DrawLineState.None;
            }
        }

        public override void OnMouseDown(MouseButtonEventArgs e) {
            // StartMouseDown runs before the transition, so the state checked below is the state
            // after this click.
            Point point = StartMouseDown(e);
            MouseDownStateChanged();
            if (CurChartFunction.CurrentState == DrawLineState.Drawing) {
                // First click: the new visual is added at the click point and KeyPointToXmlPoint
                // is called on it with 1.
                AddNewVisual(point).KeyPointToXmlPoint(1);
                return;
            }
            if (CurChartFunction.CurrentState == DrawLineState.OverAndSelected) {
                GraphicsBase selected = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (selected != null) {
                    if (selected.IsCrossPeriodLine) {
                        selected.KeyPointToXmlPointCrossPeriod(-1);
                    } else {
                        selected.KeyPointToXmlPoint(-1);
                    }
                }
                // In continue mode the tool rearms for another graphic; otherwise the button is
                // unchecked and the pointer tool takes over.
                if (DrawlineManager.GetInstance().IsContinueState) {
                    CurChartFunction.CurrentState = DrawLineState.ButtonClickNotStart;
                    return;
                }
                DrawlineManager.GetInstance().UnCheckZiZhuButton("");
                DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
            }
        }

        /// <summary>
        /// While drawing, the selected profit/loss graphic follows the mouse through
        /// InitProfitLossPoint, with a redraw on every move; other selected types are ignored.
        /// </summary>
        public override void OnMouseMove(ChartEventArgs e) {
            Point point = (e.RealEventArgs as MouseEventArgs).GetPosition(CurChartFunction.CurrentCanvas);
            if (CurChartFunction.CurrentState == DrawLineState.Drawing) {
                GraphicsBase selected = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                if (selected == null || !(selected is GraphicsProfitLossbase)) {
                    return;
                }
                (selected as GraphicsProfitLossbase).InitProfitLossPoint(point);
                CurChartFunction.RefreshDrawing();
            }
            // Before the first click, with IsCixiState set, a preview line is drawn at the mouse
            // position.
            if (CurChartFunction.CurrentState == DrawLineState.ButtonClickNotStart && DrawlineManager.GetInstance().IsCixiState) {
                CurChartFunction.DrawCiXiLine(point, false);
            }
        }
    }
}

/*
 * Edits one chart drawing's style, flags and key points in a single modal WPF window, applying
 * every change to the live graphic at once and undoing them on cancel. SetGraphicsProperty centres
 * the window, and InitProperties copies the graphic's style into the snapshot fields and shows one
 * settings control chosen by tool ID. InitKeyPoints then builds editable rows plus an unrounded
 * copy, and ShowDialog blocks. Checkbox handlers and key point events write to the graphic and
 * redraw, so OK only commits open time editors and hides, while CancelSetting writes every
 * snapshot back before hiding. _currentGraph is shared by all handlers and is null while the
 * controls are refilled, which keeps setup from writing to the graphic.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Privotec.DrawLineTool.Graphics;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.Util;
using Privotec.DrawLineTool.UI;
using ScreenHelper = Privotec.Util.ScreenHelper;

#endregion

namespace Privotec.DrawLineTool.UIControl
{
    /// <summary>
    ///     Interaction logic for DrawlinePropertySettingWindow.xaml
    /// </summary>
    public partial class DrawlinePropertySettingWindow
    {
        #region Fields

        /// <summary>
        /// The one window every caller shares. Because it is hidden rather than closed, its fields
        /// and controls carry over from one edit to the next until SetGraphicsProperty refills
        /// them.
        /// </summary>
        private static readonly DrawlinePropertySettingWindow _drawlinePropertySettingWindow;

        /// <summary>
        /// The graphic being edited. Each handler that writes to the graphic reads it from here,
        /// and InitProperties nulls it until SetGraphicsProperty assigns the new graphic.
        /// </summary>
        private GraphicsBase _currentGraph;
        /// <summary>
        /// This field and those below it up to _extrendDown hold the graphic's values as they were
        /// when the dialog opened. CancelSetting writes them back, and DefaultSetting leaves them
        /// untouched, so Cancel can undo a reset.
        /// </summary>
        private string _lineBrushKey;
        private double _lineOpacity;
        private double _lineThickness;
        private int _lineDashType;
        private bool _backgroundVisible;
        private string _backgroundBrushKey;
        private double _backgroundOpacity;
        /// <summary>
        /// The text fields from here to _bold are filled only for text tools, and CancelSetting
        /// reads them only when the graphic is a GraphicsTextBase, so values left over from an
        /// earlier text graphic are never applied to another kind.
        /// </summary>
        private string _textBrushKey;
        private bool _borderVisible;
        private double _fontSize;
        private string _fontFamilyName;
        private bool _underline;
        private bool _bold;
        /// <summary>
        /// Nullable to match IsShowTextMark on the graphic, so CancelSetting can restore a null
        /// state exactly.
        /// </summary>
        private bool? _showMark;
        private bool _extrendLine;
        private bool _extrendLeft;
        private bool _extrendRight;
        private bool _extrendUp;
        private bool _extrendDown;
        /// <summary>
        /// Saved only for profit-loss graphics and restored only for them, so a stale value from an
        /// earlier graphic has no effect on other kinds.
        /// </summary>
        private bool _isPercentageMode;
        /// <summary>
        /// Backing field for KeyPointsSettingTabSelected, whose setter also updates the graphic.
        /// </summary>
        private bool _keyPointsSettingTabSelected;

        /// <summary>
        /// Copies of each multi-level line config made by SaveTempPropertyValue at open.
        /// SetTempPropertyValue matches them to the live configs by Index on cancel.
        /// </summary>
        private List<LinePropertyConfig> _tempLineConfigs = new List<LinePropertyConfig>();
        /// <summary>
        /// Snapshot rows built alongside KeyPointList by InitKeyPoints. CancelSetting passes them
        /// to SetKeyPoints to put the key points back.
        /// </summary>
        private List<KeyPointSettingModel> _keyPointsInitList = new List<KeyPointSettingModel>();

        #endregion

        #region Constructors

        /// <summary>
        /// One window is created when the class is first used and is shared by every caller through
        /// GetInstance.
        /// </summary>
        static DrawlinePropertySettingWindow()
        {
            // WPF windows belong to the thread that creates them, so whichever thread first
            // touches this class owns this instance.
            _drawlinePropertySettingWindow = new DrawlinePropertySettingWindow();
        }

        #endregion

        #region Private constructors

        /// <summary>
        /// Private, so the static constructor makes the only instance and callers reach it through
        /// GetInstance.
        /// </summary>
        private DrawlinePropertySettingWindow()
        {
            // Has to run first, because the lines after it use controls declared in XAML.
            InitializeComponent();
            KeyDown += _drawlinePropertySettingWindow_KeyDown;
            Closing += DrawlinePropertySettingWindow_Closing;
            // The list control is bound to this collection once, for the life of the window. Later
            // code clears and refills the same collection instead of replacing it, so the binding
            // keeps showing the current rows.
            KeyPointsCtl.ItemsSource = KeyPointList;
        }

        /// <summary>
        /// Escape cancels, in the same way as the Cancel button.
        /// </summary>
        private void _drawlinePropertySettingWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Escape is acted on; every other key passes through to the focused control.
            if (e.Key == Key.Escape)
            {
                CancelSetting();
                // Marking the event handled stops it from travelling further along the routed
                // event path after the window has already hidden.
                e.Handled = true;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the same instance on every call. Callers then use SetGraphicsProperty on it and
        /// read ShowDialogResult after that call returns.
        /// </summary>
        public static DrawlinePropertySettingWindow GetInstance()
        {
#pragma warning disable 618
            return _drawlinePropertySettingWindow;
#pragma warning restore 618
        }

        #endregion

        #region Event Hanlders

        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws when the left button is not down, so the drag starts only when the
            // left button both caused the event and is still pressed.
            if (e.ChangedButton == MouseButton.Left && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                // Moves the shared window, which is this same object.
                _drawlinePropertySettingWindow.DragMove();
            }
        }

        /// <summary>
        /// The custom close button goes through the same rollback as Cancel.
        /// </summary>
        private void CloseButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            CancelSetting();
        }

        /// <summary>
        /// The close is cancelled and turned into a cancel-and-hide, so the single instance is
        /// never destroyed while containers exist.
        /// </summary>
        private void DrawlinePropertySettingWindow_Closing(object sender, CancelEventArgs e)
        {
            // When Containers is null the close goes ahead without restoring anything.
            if (_currentGraph.ChartFunction.Containers != null)
            {
                e.Cancel = true;
                CancelSetting();
            }
        }

        /// <summary>
        /// A click on this text resets the graphic to its defaults without closing the dialog.
        /// </summary>
        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DefaultSetting();
        }

        /// <summary>
        /// Marking the preview double click as handled stops the routed double click before it
        /// reaches the caption bar's handlers, so double-clicking the title does nothing.
        /// </summary>
        private void CaptionBar_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Click and MouseUp on the close controls both lead to CancelSetting.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            CancelSetting();
        }

        /// <summary>
        /// The time of each point is committed from its editor before the lists are cleared. The
        /// graphic already holds the edited values.
        /// </summary>
        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            // Commits the percentage text in the two-config control before the dialog hides,
            // because that control may still hold uncommitted text.
            TwoConfigLineSettingCtl.UpdatePercentText();
            foreach (KeyPointSettingModel keyModel in KeyPointList)
            {
                keyModel.UpdateTime();
            }
            // Only the lists are emptied; the snapshot fields are left alone. They no longer
            // matter once ShowDialogResult is true, since nothing restores them after OK.
            _keyPointsInitList.Clear();
            KeyPointList.Clear();
            // Set before Hide so the caller sees true once ShowDialog returns; CancelSetting sets
            // it to false on the same path.
            ShowDialogResult = true;
            // Hiding a window shown with ShowDialog makes ShowDialog return, which ends the
            // blocking call in SetGraphicsProperty.
            Hide();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            CancelSetting();
        }

        /// <summary>
        /// Each checkbox handler from here on follows the same pattern: write one flag to the
        /// graphic, redraw, and report the action with the graphic's name. The null check makes it
        /// do nothing while InitProperties and InitCheckBoxVisibility are setting IsChecked.
        /// </summary>
        private void ShowMarkCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsShowTextMark = true;
                _currentGraph.ChartFunction.RefreshDrawing();
                // The first and last string arguments are fixed labels and are passed as they
                // stand; only the graphic's name varies.
                DrawlineCbasControl.SendActionInPage("画线",_currentGraph.Name, "勾选显示标注");
            }
        }

        /// <summary>
        /// The unchecked half of the mark pair. WPF raises Checked or Unchecked only when IsChecked
        /// actually changes, so setting a box to its current value fires neither.
        /// </summary>
        private void ShowMarkCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsShowTextMark = false;
                _currentGraph.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线",_currentGraph.Name, "取消勾选显示标注");
            }
        }

        /// <summary>
        /// Left extension, shown for the line and profit-loss tool groups in SetCheckBox.
        /// </summary>
        private void ExtendLefLineCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendLeftLine = true;
                _currentGraph.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线",_currentGraph.Name, "勾选向左延伸");
            }
        }

        private void ExtendLefLineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendLeftLine = false;
                _currentGraph.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线",_currentGraph.Name, "取消勾选向左延伸");
            }
        }

        /// <summary>
        /// Right extension, shown in the same SetCheckBox groups as the left one.
        /// </summary>
        private void ExtendRightLineCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendRightLine = true;
                _currentGraph.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线",_currentGraph.Name, "勾选向右延伸");
            }
        }

        private void ExtendRightLineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendRightLine = false;
                _currentGraph.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线",_currentGraph.Name, "取消勾选向右延伸");
            }
        }

        /// <summary>
        /// Up extension, shown only for TimeRuler in SetCheckBox.
        /// </summary>
        private void ExtendUpLineCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendUpLine = true;
                _currentGraph.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线",_currentGraph.Name, "勾选向上延伸");
            }
        }

        private void ExtendUpLineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendUpLine = false;
                _currentGraph.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线",_currentGraph.Name, "取消勾选向上延伸");
            }
        }

        /// <summary>
        /// Down extension, shown alongside the up extension for TimeRuler.
        /// </summary>
        private void ExtendDownLineCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendDownLine = true;
                _currentGraph.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线",_currentGraph.Name, "勾选向下延伸");
            }
        }

        private void ExtendDownLineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendDownLine = false;
                _currentGraph.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线",_currentGraph.Name, "取消勾选向下延伸");
            }
        }

        /// <summary>
        /// Has no _currentGraph guard, so it also runs when InitProperties or DefaultSetting sets
        /// IsChecked to true, and it reports its label each time.
        /// </summary>
        private void NewLineSettingCb_Checked(object sender, RoutedEventArgs e)
        {
            ApplyNewLineSetting = true;
            // This report has no graphic name, because the setting is kept per tool by
            // NewLinePropertyManger rather than on the graphic.
            DrawlineCbasControl.SendActionInPage("画线", "勾选应用设置");
        }

        /// <summary>
        /// Plain extension, shown for HalfLine and AndrewPichforkLine in SetCheckBox.
        /// </summary>
        private void ExtendLineCb_Checked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendLine = true;
                _currentGraph.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线", _currentGraph.Name, "勾选延长");
            } 
        }

        private void ExtendLineCb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentGraph != null)
            {
                _currentGraph.IsExtendLine = false;
                _currentGraph.ChartFunction.RefreshDrawing();
                DrawlineCbasControl.SendActionInPage("画线", _currentGraph.Name, "先取消勾选延长");
            }
        }

        /// <summary>
        /// The other half of the apply-setting pair; like the checked handler it has no null guard.
        /// </summary>
        private void NewLineSettingCb_Unchecked(object sender, RoutedEventArgs e)
        {
            ApplyNewLineSetting = false;
            DrawlineCbasControl.SendActionInPage("画线", "取消勾选应用设置");
        }

        //设定Index - 1的节点为激活状态，可以显示十字线和拖动
        private void KeyPoint_SelectedPointIndexChanged(int index)
        {
            // The remapping applies only to rectangle-based graphics. For every other graphic the
            // list index is used directly as the handle number.
            if (_currentGraph is GraphicsRectangleBase)
            {
                if (index == 2)
                {
                    // Index 2 from the key point list maps to handle 5 for rectangle shapes,
                    // because handles 1, 3 and 6 all come from the first key point's xml data and
                    // only handle 5, the top-left corner, takes the highest and lowest price.
                    index = 5; //1、3、6节点都为第一定位点的xml数据,5是左上角节点，只有它可以接受最高价格和最低价格
                }
            }
            // The chart is redrawn only when the selected handle actually changes.
            if (_currentGraph.SelectedHandleNumber != index)
            {
                // Selecting the handle lets the chart draw it as the active point, using the list
                // index or its remapped value.
                _currentGraph.SelectedHandleNumber = index;
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        //设定SelectedPoint的DateTime
        private void KeyPoint_KeyPointChanged()
        {
            // Copies every row of the list into the graphic's stored points, then converts their
            // times into chart positions using the current candle axis.
            SetKeyPoints(KeyPointList.ToList());
            double step;
            DateTime firstTime;
            int count;
            // Returns the candle times and reports the time step, the first time and the count
            // through out parameters, which XmlPointToKeyPoint needs.
            var allTimes = _currentGraph.ChartFunction.GetAllCandleDateTimes(out step, out firstTime, out count);
            // The redraw and the percentage update happen only when the conversion reports
            // success; otherwise the stored points are changed but the chart is not redrawn.
            if (_currentGraph.XmlPointToKeyPoint(allTimes, step, firstTime, count))
            {
                _currentGraph.ChartFunction.RefreshDrawing();
                // Called whatever the graphic's kind, so the profit-loss percentages follow the
                // moved points even when another control is visible.
                TwoConfigLineSettingCtl.UpdateProfotLossPercentConfig();
            }
        }

        private void Control_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Every control wired to this handler is expected to carry a KeyPointSettingModel as
            // its DataContext.
            var keyModel = (sender as Control).DataContext as KeyPointSettingModel;
            keyModel.PointFocused = true;
            // Committing the time on focus means the row's time is current before the user starts
            // editing a price.
            keyModel.UpdateTime();
        }

        private void TimeTbx_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Unlike Control_GotKeyboardFocus, this marks the row focused but does not commit the
            // time, because the time box itself is being edited.
            var keyModel = (sender as Control).DataContext as KeyPointSettingModel;
            keyModel.PointFocused = true;
        }

        private void hourTbx_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Each wheel handler copies whatever text the box holds when the event reaches it into
            // the matching time part of the row's model.
            var hourTb = sender as NumbiricTextBox;
            var keyModel = hourTb.DataContext as KeyPointSettingModel;
            keyModel.Hour = hourTb.Text;
        }

        private void minuteTbx_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            var minuteTb = sender as NumbiricTextBox;
            var keyModel = minuteTb.DataContext as KeyPointSettingModel;
            keyModel.Minute = minuteTb.Text;
        }

        private void secondTbx_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            var secondTb = sender as NumbiricTextBox;
            var keyModel = secondTb.DataContext as KeyPointSettingModel;
            keyModel.Second = secondTb.Text;
        }

        /// <summary>
        /// A zero-size label takes focus so that a click on empty space makes the open editor lose
        /// focus and commit its value.
        /// </summary>
        private void ConfigGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The label is made focusable just before the call, because Focus returns without
            // effect on an element that cannot take focus.
            FoucsLB.Focusable = true;
            FoucsLB.Focus();
        }

        private void KeyPointBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the key point area commits the times of every row, not only the one in use.
            foreach (KeyPointSettingModel keyModel in KeyPointList)
            {
                keyModel.UpdateTime();
            }
        }

        /// <summary>
        /// Focus is set again at Background priority, after layout, because the first Focus call
        /// can happen before the control is ready to take keyboard focus.
        /// </summary>
        private void FlightDoubleOnlyTextBoxSpin_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs as each price spinner loads. Only the row that InitKeyPoints marked with
            // InitFocus grabs focus.
            var onlyText = sender as DoubleOnlyTextBoxSpin;
            var keyModel = onlyText.DataContext as KeyPointSettingModel;
            if (keyModel.InitFocus)
            {
                onlyText.Focus();
                // The delayed call runs after layout and rendering, so keyboard focus lands on the
                // spinner even if the direct Focus call came too early.
                Dispatcher.BeginInvoke(DispatcherPriority.Background,
                                       new Action(() => Keyboard.Focus(onlyText))
                    );
            }
        }
        #endregion

        #region Private methods

        private void InitProperties(GraphicsBase graphic)
        {
            // The same caption goes into the custom title bar and into the window Title.
            TitleTb.Text = graphic.Name + "设置";
            Title = graphic.Name + "设置";
            // _currentGraph is cleared here so that checkbox and style handlers fired while the
            // controls are being refilled see null and skip writing to the graphic;
            // SetGraphicsProperty assigns it only after this method returns.
            _currentGraph = null;

            // The apply-to-new-lines choice is looked up by tool ID, so it is shared by every
            // graphic of the same kind.
            ApplyNewLineSetting = NewLinePropertyManger.GetPropertyApplyNewLineValue(graphic.ID);
            NewLineSettingCb.IsChecked = ApplyNewLineSetting;
            // Saved before the switch, so IDs that match no case still have style values for
            // CancelSetting to restore. Each case saves the same values again.
            _lineBrushKey = graphic.LineBrushKey;
            _lineOpacity = graphic.LineOpacity;
            _lineThickness = graphic.LineThickness;
            _lineDashType = graphic.DashLineType;
            _backgroundVisible = graphic.BackgroundVisible;
            _backgroundBrushKey = graphic.BackgroundBrushKey;
            _backgroundOpacity = graphic.BackgroundOpacity;
            // Each ID group shows exactly one settings control and saves the values that Cancel
            // will restore. IDs in no group show none of the five controls.
            switch (graphic.ID)
            {
                case (int)ToolType.Line:
                case (int)ToolType.PeriodLine:
                case (int)ToolType.FibPeriodLine:
                case (int)ToolType.ParallelLine:
                case (int)ToolType.ChannelLine:
                case (int)ToolType.HalfLine:
                case (int)ToolType.StraightLine:
                case (int)ToolType.HorizonLine:
                case (int)ToolType.VerticalLine:
                case (int)ToolType.Lang8Line:
                case (int)ToolType.Lang5Line:
                case (int)ToolType.Lang3Line:
                case (int)ToolType.PathLine:
                case (int)ToolType.ArrowLine:
                case (int)ToolType.FenceLine:
                case (int)ToolType.Graffiti:
                    // Exactly one of the five settings controls is made visible in each case; the
                    // other four are collapsed.
                    LineSettingCtl.Visibility = Visibility.Visible;
                    GraphSettingCtl.Visibility = Visibility.Collapsed;
                    TextSettingCtl.Visibility = Visibility.Collapsed;
                    MultiLinesSettingCtl.Visibility = Visibility.Collapsed;
                    TwoConfigLineSettingCtl.Visibility = Visibility.Collapsed;
                    _lineBrushKey = graphic.LineBrushKey;
                    _lineOpacity = graphic.LineOpacity;
                    _lineThickness = graphic.LineThickness;
                    _lineDashType = graphic.DashLineType;
                    // Filling the control goes through its own setters while _currentGraph is
                    // still null.
                    LineSettingCtl.SetProperties(graphic);
                    break;
                case (int)ToolType.Ellipse:
                case (int)ToolType.Rectangle:
                case (int)ToolType.TrueCircle:
                case (int)ToolType.TimeRuler:
                case (int)ToolType.Triangle:
                case (int)ToolType.AmplitudeRuler:
                case (int)ToolType.NewBoxLine:
                case (int)ToolType.FlagChannelLine:
                    LineSettingCtl.Visibility = Visibility.Collapsed;
                    GraphSettingCtl.Visibility = Visibility.Visible;
                    TextSettingCtl.Visibility = Visibility.Collapsed;
                    MultiLinesSettingCtl.Visibility = Visibility.Collapsed;
                    TwoConfigLineSettingCtl.Visibility = Visibility.Collapsed;
                    _lineBrushKey = graphic.LineBrushKey;
                    _lineOpacity = graphic.LineOpacity;
                    _lineThickness = graphic.LineThickness;
                    _lineDashType = graphic.DashLineType;
                    _backgroundVisible = graphic.BackgroundVisible;
                    _backgroundBrushKey = graphic.BackgroundBrushKey;
                    _backgroundOpacity = graphic.BackgroundOpacity;
                    GraphSettingCtl.SetProperties(graphic);
                    break;
                case (int)ToolType.ArrowMarkUp:
                case (int)ToolType.ArrowMarkDown:
                case (int)ToolType.Text:
                case (int)ToolType.Callout:
                case (int)ToolType.ArrowMarker:
                    LineSettingCtl.Visibility = Visibility.Collapsed;
                    GraphSettingCtl.Visibility = Visibility.Collapsed;
                    TextSettingCtl.Visibility = Visibility.Visible;
                    MultiLinesSettingCtl.Visibility = Visibility.Collapsed;
                    TwoConfigLineSettingCtl.Visibility = Visibility.Collapsed;
                    // Every ID in this case is expected to be a GraphicsTextBase, because its
                    // members are read without a null check.
                    var graphicsText = graphic as GraphicsTextBase;
                    _textBrushKey = graphicsText.TextFontBrushKey;
                    _borderVisible = graphicsText.BorderVisible;
                    _fontSize = graphicsText.TextFontSize;
                    _fontFamilyName = graphicsText.TextFontFamilyName;
                    _underline = graphicsText.TextUnderline;
                    _bold = graphicsText.TextBold;
                    _lineBrushKey = graphic.LineBrushKey;
                    _lineOpacity = graphic.LineOpacity;
                    _lineThickness = graphic.LineThickness;
                    _lineDashType = graphic.DashLineType;
                    _backgroundVisible = graphic.BackgroundVisible;
                    _backgroundBrushKey = graphic.BackgroundBrushKey;
                    _backgroundOpacity = graphic.BackgroundOpacity;
                    TextSettingCtl.SetProperties(graphicsText);
                    break;
                case (int)ToolType.GoldenSectionLine:
                case (int)ToolType.PercentageLine:
                case (int)ToolType.ResistanceArchLine:
                case (int)ToolType.SpeedResistance:
                case (int)ToolType.JiangEnAngleLine:
                case (int)ToolType.TargetMeasureLine:
                case (int)ToolType.WaveRuler:
                case (int)ToolType.AndrewPichforkLine:
                    LineSettingCtl.Visibility = Visibility.Collapsed;
                    GraphSettingCtl.Visibility = Visibility.Collapsed;
                    TextSettingCtl.Visibility = Visibility.Collapsed;
                    MultiLinesSettingCtl.Visibility = Visibility.Visible;
                    TwoConfigLineSettingCtl.Visibility = Visibility.Collapsed;
                    _lineBrushKey = graphic.LineBrushKey;
                    _lineOpacity = graphic.LineOpacity;
                    _lineThickness = graphic.LineThickness;
                    _lineDashType = graphic.DashLineType;
                    // Each ID in this group is expected to be a GraphicsMultiScaleLinesBase,
                    // because the copy loop reads its LineConfigs.
                    SaveTempPropertyValue(graphic as GraphicsMultiScaleLinesBase);
                    MultiLinesSettingCtl.SetProperties(graphic as GraphicsMultiScaleLinesBase);
                    break;
                case (int)ToolType.RegressionTrend:
                case (int)ToolType.BullProfitLine:
                case (int)ToolType.BearProfitLine:
                    LineSettingCtl.Visibility = Visibility.Collapsed;
                    GraphSettingCtl.Visibility = Visibility.Collapsed;
                    TextSettingCtl.Visibility = Visibility.Collapsed;
                    MultiLinesSettingCtl.Visibility = Visibility.Collapsed;
                    TwoConfigLineSettingCtl.Visibility = Visibility.Visible;
                    _lineBrushKey = graphic.LineBrushKey;
                    _lineOpacity = graphic.LineOpacity;
                    _lineThickness = graphic.LineThickness;
                    _lineDashType = graphic.DashLineType;
                    // RegressionTrend shares this case but is not a profit-loss graphic, so the
                    // percentage mode is saved only when the type check passes.
                    if (graphic is GraphicsProfitLossbase)
                    {
                        _isPercentageMode = (graphic as GraphicsProfitLossbase).IsPercentageMode;
                    }
                    // The two-config tools keep their multi-level configs in the same base type,
                    // so they are snapshotted the same way as the multi-line group.
                    SaveTempPropertyValue(graphic as GraphicsMultiScaleLinesBase);
                    TwoConfigLineSettingCtl.SetProperties(graphic as GraphicsMultiScaleLinesBase);
                    break;
            }
            // Runs for every ID, including ones outside the switch, so the flags are always
            // snapshotted.
            InitCheckBoxVisibility(graphic);
        }

        /// <summary>
        /// Records the mark and extension flags for CancelSetting, then sets the checkboxes. This
        /// happens while _currentGraph is null, so the checkbox handlers do not write back.
        /// </summary>
        private void InitCheckBoxVisibility(GraphicsBase graphic)
        {
            _showMark = graphic.IsShowTextMark;
            _extrendLine = graphic.IsExtendLine;
            _extrendDown = graphic.IsExtendDownLine;
            _extrendRight = graphic.IsExtendRightLine;
            _extrendUp = graphic.IsExtendUpLine;
            _extrendLeft = graphic.IsExtendLeftLine;
            SetCheckBox(graphic);
        }

        /// <summary>
        /// Builds one editable row per stored point, plus a second list of unrounded copies used to
        /// undo the edits.
        /// </summary>
        private void InitKeyPoints(GraphicsBase graphic, int selectedNumber)
        {
            // Both lists are cleared first, so rows from the previous graphic, or from a show that
            // ended without OK or Cancel, do not remain.
            _keyPointsInitList.Clear();
            KeyPointList.Clear();
            if (graphic is GraphicsRectangleBase)
            {
                // For rectangle shapes the handle number is mapped back to a list index: handle 2
                // becomes 3 and handle 5 becomes 2. This is the reverse of the mapping in
                // KeyPoint_SelectedPointIndexChanged, so the two must be changed together.
                if (selectedNumber == 2)
                {
                    selectedNumber = 3; //1、3、6节点都为第一定位点的xml数据，5暂时没有对应的xml数据
                }
                if (selectedNumber == 5)
                {
                    selectedNumber = 2;
                }
            }
            // Rows are numbered from 1, the same numbering as the handle numbers passed in as
            // selectedNumber, so the index == selectedNumber test picks the matching row.
            int index = 1;
            // For a string such as "F2", the part after the first character is "2", so intPoint
            // becomes 2.
            var digit = graphic.ChartFunction.GetDigit();
            // The price step for the chart's current security is handed to every row.
            var priceStep = DrawlineManager.GetInstance().GetPriceStep(graphic.ChartFunction.CurrentSecurity);
            int intPoint;
            // The digit string is read as one leading character followed by the number of
            // decimals. If the rest does not parse, intPoint stays 0 and prices are rounded to
            // whole numbers.
            int.TryParse(digit.Remove(0, 1), out intPoint);
            double highestPrice;
            double lowestPrice;
            // The chart's highest and lowest prices are computed once and shared by every row.
            DrawlineUtil.GetPriceRange(graphic.ChartFunction, out highestPrice, out lowestPrice);
            var allDates = new List<DateTime>();
            // Candle charts take their dates from the keys of the candle cache, and other charts
            // from the trend data, so the date picker offers only times the chart holds.
            allDates = graphic.ChartFunction.IsCandle()
                           ? graphic.ChartFunction.DataProvider.CandleDataCollection.GetAllCandleCacheData().Keys.ToList()
                           : graphic.ChartFunction.DataProvider.TrendDataCollection.GetAllTrendCacheData();
            foreach (KeyPointData xmlPoint in graphic.XmlPointData)
            {
                // The row is first built from the stored real time; cross-period lines replace it
                // with a row built from the display time.
                var keyModel = new KeyPointSettingModel(index, xmlPoint.RealTime);
                // Cross-period lines show the time for the current display period instead of the
                // stored real time.
                if (graphic.IsCrossPeriodLine)
                {
                    keyModel = new KeyPointSettingModel(index, xmlPoint.CurrentDisplayTime);
                }
                // Each row receives the same price range, digit string and date list.
                keyModel.HighestPrice = highestPrice;
                keyModel.LowestPrice = lowestPrice;
                keyModel.Digit = digit;
                // Only the row matching the selected handle gets InitFocus; with a selectedNumber
                // of -1 no row does.
                if (index == selectedNumber)
                {
                    keyModel.InitFocus = true;
                }
                // With a base point, each row also keeps the base time and its distance from it,
                // and SetKeyPoints writes that distance back.
                if (graphic.XmlBasePoint != null)
                {
                    keyModel.BasePointDateTime = graphic.XmlBasePoint.RealTime;
                    keyModel.Distance = xmlPoint.Distance;
                }
                keyModel.AllDateTimes = allDates;
                // A RealTime whose year is 1 is the DateTime default, taken as a point with no
                // time; its date row gets zero height.
                if (xmlPoint.RealTime.Year == 1)
                {
                    keyModel.DateHeight = 0;
                }
                else
                {
                    // Rows with a real time show the date row at a height of 32.
                    keyModel.DateHeight = 32;
                    var period = graphic.ChartFunction.GetPeriod();
                    // Periods of a day or more hide the time picker completely; shorter periods
                    // show it, and the seconds part appears only for second-based periods.
                    if (period.IsOverDay)
                    {
                        keyModel.TimePickerVisibilty = Visibility.Collapsed;
                    }
                    else
                    {
                        keyModel.TimePickerVisibilty = Visibility.Visible;
                        keyModel.SecondVisibility = period.IsSecond ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
                // The price step is set on every row, whether or not its price field is visible.
                keyModel.PriceStep = priceStep;
                // Prices shown for editing are rounded away from zero to the chart's decimal
                // count, for example 12.345 with two decimals becomes "12.35". The snapshot in
                // _keyPointsInitList keeps the unrounded price, so cancelling restores the exact
                // value.
                keyModel.Price = Math.Round(xmlPoint.Price, intPoint, MidpointRounding.AwayFromZero).ToString();

                // These two graphic types hide the price field on every row, so only times can be
                // edited.
                if (graphic is GraphicsNewBoxLine || graphic is GraphicsRegressionTrend)
                {
                    keyModel.PriceVisibility = Visibility.Collapsed;
                }

                // For profit-loss graphics, only the second key point hides its price field.
                if (graphic is GraphicsProfitLossbase && index == 2)
                {
                    keyModel.PriceVisibility = Visibility.Collapsed;
                }

                // The row is added to the bound list before its events are wired, and edits made
                // after this point go straight to the graphic through KeyPoint_KeyPointChanged.
                KeyPointList.Add(keyModel);
                keyModel.KeyPointChanged += KeyPoint_KeyPointChanged;
                // Selecting a row moves the graphic's active handle through
                // KeyPoint_SelectedPointIndexChanged.
                keyModel.SelectedPointIndexChanged += KeyPoint_SelectedPointIndexChanged;

                // This separate copy records each point as it was when the dialog opened.
                // CancelSetting writes it back, because edits to KeyPointList are applied to the
                // graphic as they happen.
                var initKeyModel = new KeyPointSettingModel(index, xmlPoint.RealTime)
                    {
                        HighestPrice = highestPrice,
                        LowestPrice = lowestPrice,
                        Digit = digit,
                        Price = xmlPoint.Price.ToString(),
                        Distance = xmlPoint.Distance
                    };
                // The copy is built from RealTime even for cross-period lines, so cancelling
                // restores the stored time rather than the display time.
                _keyPointsInitList.Add(initKeyModel);
                // The counter advances once per stored point, so the last index equals
                // XmlPointData.Count.
                index++;
            }
            // A handle number beyond the key point count has no row to focus, so the selection on
            // the chart is cleared and the chart redrawn.
            if (selectedNumber > graphic.XmlPointData.Count)
            {
                // A value of -1 clears the handle selection on the graphic.
                graphic.SelectedHandleNumber = -1;
                graphic.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// Every edit is written to the graphic as soon as it is made, so cancelling has to write
        /// back each value saved when the dialog opened, then redraw and hide the window. The
        /// window is hidden, not closed, because the single instance is reused.
        /// </summary>
        private void CancelSetting()
        {
            //恢复当前对象的属性为编辑前的属性
            if (!_currentGraph.UsingObjectColor)
            {
                _currentGraph.LineBrushKey = _lineBrushKey;
            }
            _currentGraph.LineOpacity = _lineOpacity;
            _currentGraph.LineThickness = _lineThickness;
            _currentGraph.DashLineType = _lineDashType;
            // Background values are restored for every kind of graphic, using the general snapshot
            // taken before the switch in InitProperties.
            _currentGraph.BackgroundVisible = _backgroundVisible;
            _currentGraph.BackgroundBrushKey = _backgroundBrushKey;
            _currentGraph.BackgroundOpacity = _backgroundOpacity;

            // Font settings are restored only for text graphics, which are the only ones whose
            // text fields InitProperties filled.
            if (_currentGraph is GraphicsTextBase)
            {
                var graphicsText = _currentGraph as GraphicsTextBase;
                graphicsText.TextFontBrushKey = _textBrushKey;
                graphicsText.BorderVisible = _borderVisible;
                graphicsText.TextFontSize = _fontSize;
                graphicsText.TextFontFamilyName = _fontFamilyName;
                graphicsText.TextUnderline = _underline;
                graphicsText.TextBold = _bold;
            }

            // Multi-level configs must be restored by Index before the flags and key points, which
            // come next.
            SetTempPropertyValue();
            // Writing these properties directly does not change the checkboxes; the next
            // SetCheckBox call brings them in line.
            _currentGraph.IsShowTextMark = _showMark;
            _currentGraph.IsExtendDownLine = _extrendDown;
            _currentGraph.IsExtendLeftLine = _extrendLeft;
            _currentGraph.IsExtendLine = _extrendLine;
            _currentGraph.IsExtendRightLine = _extrendRight;
            _currentGraph.IsExtendUpLine = _extrendUp;

            // Percentage mode is restored only for profit-loss graphics, matching when
            // InitProperties saved it.
            if (_currentGraph is GraphicsProfitLossbase)
            {
                var profitLossBase = _currentGraph as GraphicsProfitLossbase;
                profitLossBase.IsPercentageMode = _isPercentageMode;
            }
            // Key points are reverted from the opening snapshot, then converted back to chart
            // positions before the redraw.
            SetKeyPoints(_keyPointsInitList);
        
            double step;
            DateTime firstTime;
            int count;
            // The same conversion as in KeyPoint_KeyPointChanged, but here the result only decides
            // whether the chart is redrawn.
            var allTimes = _currentGraph.ChartFunction.GetAllCandleDateTimes(out step, out firstTime, out count);
            if (_currentGraph.XmlPointToKeyPoint(allTimes, step, firstTime, count))
            {
                _currentGraph.ChartFunction.RefreshDrawing();
            }

            // Both lists are emptied so that the next SetGraphicsProperty starts from clean lists.
            _keyPointsInitList.Clear();
            // Clearing the bound list empties the key point tab before the window hides.
            KeyPointList.Clear();
            ShowDialogResult = false;
            // Hiding returns control to the caller of SetGraphicsProperty, which reads
            // ShowDialogResult as false.
            Hide();
        }

        /// <summary>
        /// Entries are copied by position. Entries past the graphic's point count are ignored. A
        /// price that does not parse is written as 0.
        /// </summary>
        private void SetKeyPoints(List<KeyPointSettingModel> keyPointSettings)
        {
            // For example, with two stored points and three entries, the first two are copied and
            // the third is skipped because Count is not greater than 2.
            int index = 0;
            foreach (KeyPointSettingModel keyModel in keyPointSettings)
            {
                if (_currentGraph.XmlPointData.Count > index)
                {
                    double price;
                    // The price text is parsed with the current culture; a failed parse leaves
                    // price at 0, and that 0 is written to the point.
                    double.TryParse(keyModel.Price, out price);
                    _currentGraph.XmlPointData[index].Price = price;
                    // The row's selected time is written as the real time, so the rows and the
                    // copies both drive the stored time.
                    _currentGraph.XmlPointData[index].RealTime = keyModel.SelectedDateTime;
                    _currentGraph.XmlPointData[index].Distance = keyModel.Distance;
                    index++;
                }
            }
        }

        /// <summary>
        ///     保存属性编辑前的对象属性
        /// </summary>
        /// <param name="graphicsMulti"></param>
        private void SaveTempPropertyValue(GraphicsMultiScaleLinesBase graphicsMulti)
        {
            // The snapshot holds copies rather than references, because the settings controls
            // change the live LineConfigs objects in place.
            _tempLineConfigs.Clear();
            // Each config becomes a new object, so later edits to the live configs do not alter
            // the copy.
            for (int i = 0; i < graphicsMulti.LineConfigs.Count; i++)
            {
                var tempConfig = new LinePropertyConfig
                    {
                        Index = graphicsMulti.LineConfigs[i].Index,
                        Scale = graphicsMulti.LineConfigs[i].Scale,
                        Brushkey = graphicsMulti.LineConfigs[i].Brushkey,
                        IsChecked = graphicsMulti.LineConfigs[i].IsChecked,
                        Opacity = graphicsMulti.LineConfigs[i].Opacity,
                        Price = graphicsMulti.LineConfigs[i].Price,
                        Content = graphicsMulti.LineConfigs[i].Content
                    };
                _tempLineConfigs.Add(tempConfig);
            }
        }

        /// <summary>
        /// Puts the configs saved by SaveTempPropertyValue back into the graphic's live configs.
        /// </summary>
        private void SetTempPropertyValue()
        {
            if (_currentGraph is GraphicsMultiScaleLinesBase)
            {
                // Only the live configs are walked, so a saved copy whose Index is no longer
                // present is dropped.
                foreach (LinePropertyConfig config in (_currentGraph as GraphicsMultiScaleLinesBase).LineConfigs)
                {
                    // Configs are matched by Index, not by position, so a config with no saved
                    // counterpart is left as it is.
                    LinePropertyConfig tempSetting =
                        _tempLineConfigs.Find(x => x.Index == config.Index);
                    if (tempSetting != null)
                    {
                        config.Scale = tempSetting.Scale;
                        config.Brushkey = tempSetting.Brushkey;
                        config.Opacity = tempSetting.Opacity;
                        config.IsChecked = tempSetting.IsChecked;
                        config.Price = tempSetting.Price;
                    }
                }
            }
        }

        /// <summary>
        /// Restores defaults on the live graphic while the dialog stays open. Cancel can still undo
        /// this, because the opening values stay in the fields.
        /// </summary>
        private void DefaultSetting()
        {
            // The general defaults are written first for every kind of graphic; the text branch
            // below then overrides some of them.
            _currentGraph.LineBrushKey = DrawlineConfigSetting.DefaultLineBrushKey;
            _currentGraph.LineOpacity = DrawlineConfigSetting.DefaultLineOpacity;
            _currentGraph.LineThickness = DrawlineConfigSetting.DefaultLineThickness;
            _currentGraph.DashLineType = DrawlineConfigSetting.DefaultDashLineType;
            _currentGraph.BackgroundVisible = DrawlineConfigSetting.DefaultBackgroundVisible;
            _currentGraph.BackgroundBrushKey = DrawlineConfigSetting.DefaultBackgroundBrushKey;
            _currentGraph.BackgroundOpacity = DrawlineConfigSetting.DefaultBackgroundOpacity;
            if (_currentGraph is GraphicsTextBase)
            {
                // Each text subtype overrides the shared defaults it set above with its own brush
                // and background. The order matters: the general assignments have to come first.
                if (_currentGraph is GraphicsCallout)
                {
                    (_currentGraph as GraphicsTextBase).TextFontBrushKey = DrawlineConfigSetting.DefaultCalloutFontBrushKey;
                    _currentGraph.BackgroundBrushKey = DrawlineConfigSetting.DefaultCalloutBackgroundBrushKey;
                    _currentGraph.BackgroundOpacity = DrawlineConfigSetting.DefaultCalloutBackgroundOpacity;
                    _currentGraph.LineBrushKey = DrawlineConfigSetting.DefaultCalloutBorderBrushKey;
                }
                else if (_currentGraph is GraphicsText)
                {
                    (_currentGraph as GraphicsTextBase).TextFontBrushKey = DrawlineConfigSetting.DefaultTextFontBrushKey;
                    _currentGraph.BackgroundBrushKey = DrawlineConfigSetting.DefaultTextBackgroundBrushKey;
                    _currentGraph.BackgroundOpacity = DrawlineConfigSetting.DefaultTextBackgroundOpacity;
                    _currentGraph.LineBrushKey = DrawlineConfigSetting.DefaultTextBorderBrushKey;
                }
                else if (_currentGraph is GraphicsArrowMarkUp)
                {
                    (_currentGraph as GraphicsTextBase).TextFontBrushKey = DrawlineConfigSetting.DefaultArrowMarkUpFontBrushKey;
                    _currentGraph.BackgroundBrushKey = DrawlineConfigSetting.DefaultArrowMarkUpBackgroundBrushKey;
                    _currentGraph.BackgroundOpacity = DrawlineConfigSetting.DefaultArrowMarkUpBackgroundOpacity;
                }
                else if (_currentGraph is GraphicsArrowMarkDown)
                {
                    (_currentGraph as GraphicsTextBase).TextFontBrushKey = DrawlineConfigSetting.DefaultArrowMarkDownFontBrushKey;
                    _currentGraph.BackgroundBrushKey = DrawlineConfigSetting.DefaultArrowMarkDownBackgroundBrushKey;
                    _currentGraph.BackgroundOpacity = DrawlineConfigSetting.DefaultArrowMarkDownBackgroundOpacity;
                }
                else if (_currentGraph is GraphicsArrowMarker)
                {
                    (_currentGraph as GraphicsTextBase).TextFontBrushKey = DrawlineConfigSetting.DefaultArrowMarkerFontBrushKey;
                    _currentGraph.BackgroundBrushKey = DrawlineConfigSetting.DefaultArrowMarkerBackgroundBrushKey;
                    _currentGraph.BackgroundOpacity = DrawlineConfigSetting.DefaultArrowMarkerBackgroundOpacity;
                }
                (_currentGraph as GraphicsTextBase).BorderVisible = DrawlineConfigSetting.DefaultTextBorderVisible;
                (_currentGraph as GraphicsTextBase).TextFontSize = DrawlineConfigSetting.DefaultTextFontSize;
                (_currentGraph as GraphicsTextBase).TextFontFamilyName = DrawlineConfigSetting.DefaultTextFamilyName;
                (_currentGraph as GraphicsTextBase).TextUnderline = DrawlineConfigSetting.DefaultTextUnderline;
                (_currentGraph as GraphicsTextBase).TextBold = DrawlineConfigSetting.DefaultTextBold;
            }

            // Multi-level graphics reset their own configs; the null check repeats the type test
            // above.
            if (_currentGraph is GraphicsMultiScaleLinesBase)
            {
                var multiLineBase = _currentGraph as GraphicsMultiScaleLinesBase;
                if (multiLineBase != null) multiLineBase.ResetDefaultValue();
            }

            // Every extension flag is cleared and the mark is turned on, whatever the graphic
            // type.
            _currentGraph.IsExtendDownLine = false;
            _currentGraph.IsExtendLeftLine = false;
            _currentGraph.IsExtendLine = false;
            _currentGraph.IsExtendRightLine = false;
            _currentGraph.IsExtendUpLine = false;
            _currentGraph.IsShowTextMark = true;
            // Setting the checkbox fires NewLineSettingCb_Checked, which also sets
            // ApplyNewLineSetting to true.
            NewLineSettingCb.IsChecked = true;

            // The chart is redrawn first, and then the controls are refilled from the graphic's
            // new values.
            _currentGraph.ChartFunction.RefreshDrawing();
            // Refreshes only the control that matches the graphic's ID group.
            SetDefaultUI();
            // By now _currentGraph is set, so any checkbox whose state changes fires its handler,
            // which writes the same value again and redraws.
            SetCheckBox(_currentGraph);
        }

        /// <summary>
        /// The ID groups here must match the ones in InitProperties, so that the visible control is
        /// the one that gets refreshed.
        /// </summary>
        private void SetDefaultUI()
        {
            // IDs that match no case leave every control untouched.
            switch (_currentGraph.ID)
            {
                case (int)ToolType.Line:
                case (int)ToolType.PeriodLine:
                case (int)ToolType.FibPeriodLine:
                case (int)ToolType.ParallelLine:
                case (int)ToolType.ChannelLine:
                case (int)ToolType.HalfLine:
                case (int)ToolType.StraightLine:
                case (int)ToolType.HorizonLine:
                case (int)ToolType.VerticalLine:
                case (int)ToolType.Lang8Line:
                case (int)ToolType.Lang5Line:
                case (int)ToolType.Lang3Line:
                case (int)ToolType.PathLine:
                case (int)ToolType.ArrowLine:
                case (int)ToolType.FenceLine:
                case (int)ToolType.Graffiti:
                    // Each case hands the graphic, cast where needed, to the control
                    // InitProperties made visible for that ID.
                    LineSettingCtl.SetProperties(_currentGraph);
                    break;
                case (int)ToolType.Ellipse:
                case (int)ToolType.Rectangle:
                case (int)ToolType.TrueCircle:
                case (int)ToolType.TimeRuler:
                case (int)ToolType.Triangle:
                case (int)ToolType.AmplitudeRuler:
                case (int)ToolType.NewBoxLine:
                case (int)ToolType.FlagChannelLine:
                    GraphSettingCtl.SetProperties(_currentGraph);
                    break;
                case (int)ToolType.ArrowMarkUp:
                case (int)ToolType.ArrowMarkDown:
                case (int)ToolType.Text:
                case (int)ToolType.Callout:
                case (int)ToolType.ArrowMarker:
                    TextSettingCtl.SetProperties(_currentGraph as GraphicsTextBase);
                    break;
                case (int)ToolType.GoldenSectionLine:
                case (int)ToolType.PercentageLine:
                case (int)ToolType.ResistanceArchLine:
                case (int)ToolType.SpeedResistance:
                case (int)ToolType.JiangEnAngleLine:
                case (int)ToolType.TargetMeasureLine:
                case (int)ToolType.WaveRuler:
                case (int)ToolType.AndrewPichforkLine:
                    MultiLinesSettingCtl.SetProperties(_currentGraph as GraphicsMultiScaleLinesBase);
                    break;
                case (int)ToolType.RegressionTrend:
                case (int)ToolType.BullProfitLine:
                case (int)ToolType.BearProfitLine:
                    TwoConfigLineSettingCtl.SetProperties(_currentGraph as GraphicsMultiScaleLinesBase);
                    break;
            }
        }

        /// <summary>
        /// Shows or hides the mark and extension checkboxes by graphic ID. Setting IsChecked fires
        /// the Checked and Unchecked handlers, which write to _currentGraph only when it is not
        /// null.
        /// </summary>
        private void SetCheckBox(GraphicsBase graphic)
        {
            // The groups here differ from InitProperties: they follow which flags a tool supports,
            // not which style control it uses.
            switch (graphic.ID)
            {
                case (int)ToolType.GoldenSectionLine:
                case (int)ToolType.PercentageLine:
                case (int)ToolType.TargetMeasureLine:
                case (int)ToolType.WaveRuler:
                case (int)ToolType.BullProfitLine:
                case (int)ToolType.BearProfitLine:
                    // Tools in this first case show the mark checkbox and the left and right
                    // extensions.
                    ExtendDock.Visibility = Visibility.Visible;
                    ShowMarkCb.Visibility = Visibility.Visible;
                    // A null IsShowTextMark is shown as unchecked.
                    ShowMarkCb.IsChecked = graphic.IsShowTextMark.HasValue && graphic.IsShowTextMark.Value;
                    ExtendLeftLineCb.Visibility = Visibility.Visible;
                    ExtendLeftLineCb.IsChecked = graphic.IsExtendLeftLine;
                    ExtendRightLineCb.Visibility = Visibility.Visible;
                    ExtendRightLineCb.IsChecked = graphic.IsExtendRightLine;
                    ExtendUpLineCb.Visibility = Visibility.Collapsed;
                    ExtendDownLineCb.Visibility = Visibility.Collapsed;
                    ExtendLineCb.Visibility = Visibility.Collapsed;
                    break;
                // These tools show only the mark checkbox; the extension area is collapsed, and
                // the extension checkboxes themselves are not set.
                case (int)ToolType.PeriodLine:
                case (int)ToolType.FibPeriodLine:
                case (int)ToolType.Lang8Line:
                case (int)ToolType.Lang5Line:
                case (int)ToolType.Lang3Line:
                case (int)ToolType.PathLine:
                case (int)ToolType.ResistanceArchLine:
                case (int)ToolType.SpeedResistance:
                case (int)ToolType.JiangEnAngleLine:
                case (int)ToolType.Triangle:
                case (int)ToolType.FlagChannelLine:
                    ShowMarkCb.Visibility = Visibility.Visible;
                    ShowMarkCb.IsChecked = graphic.IsShowTextMark.HasValue && graphic.IsShowTextMark.Value;
                    ExtendDock.Visibility = Visibility.Collapsed;
                    break;
                // These tools extend left and right but have no mark.
                case (int)ToolType.Line:
                case (int)ToolType.ArrowLine:
                case (int)ToolType.RegressionTrend:
                case (int)ToolType.AmplitudeRuler:
                    ExtendDock.Visibility = Visibility.Visible;
                    ShowMarkCb.Visibility = Visibility.Collapsed;
                    ExtendLeftLineCb.Visibility = Visibility.Visible;
                    ExtendLeftLineCb.IsChecked = graphic.IsExtendLeftLine;
                    ExtendRightLineCb.Visibility = Visibility.Visible;
                    ExtendRightLineCb.IsChecked = graphic.IsExtendRightLine;
                    ExtendUpLineCb.Visibility = Visibility.Collapsed;
                    ExtendDownLineCb.Visibility = Visibility.Collapsed;
                    ExtendLineCb.Visibility = Visibility.Collapsed;
                    break;
                // The time ruler is the only tool that extends up and down.
                case (int)ToolType.TimeRuler:
                    ShowMarkCb.Visibility = Visibility.Collapsed;
                    ExtendDock.Visibility = Visibility.Visible;
                    ExtendLeftLineCb.Visibility = Visibility.Collapsed;
                    ExtendRightLineCb.Visibility = Visibility.Collapsed;
                    ExtendUpLineCb.Visibility = Visibility.Visible;
                    ExtendUpLineCb.IsChecked = graphic.IsExtendUpLine;
                    ExtendDownLineCb.Visibility = Visibility.Visible;
                    ExtendDownLineCb.IsChecked = graphic.IsExtendDownLine;
                    ExtendLineCb.Visibility = Visibility.Collapsed;
                    break;
                // These tools have one plain extension option and no direction choice.
                case (int)ToolType.HalfLine:
                case (int)ToolType.AndrewPichforkLine:
                    ShowMarkCb.Visibility = Visibility.Collapsed;
                    ExtendDock.Visibility = Visibility.Visible;
                    ExtendLeftLineCb.Visibility = Visibility.Collapsed;
                    ExtendRightLineCb.Visibility = Visibility.Collapsed;
                    ExtendUpLineCb.Visibility = Visibility.Collapsed;
                    ExtendDownLineCb.Visibility = Visibility.Collapsed;
                    ExtendLineCb.Visibility = Visibility.Visible;
                    ExtendLineCb.IsChecked = graphic.IsExtendLine;
                    break;
                // Any other ID hides both the mark and the extension area.
                default:
                    ShowMarkCb.Visibility = Visibility.Collapsed;
                    ExtendDock.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Reset to false when the dialog opens and set to true only by the OK button.
        /// </summary>
        public bool ShowDialogResult { get; set; }
        /// <summary>
        /// The initial true is replaced by the stored per-tool value each time InitProperties runs.
        /// </summary>
        public bool ApplyNewLineSetting { get; set; } = true;
        /// <summary>
        /// Created before the constructor body runs, so the list control in the constructor binds
        /// to this instance.
        /// </summary>
        public ObservableCollection<KeyPointSettingModel> KeyPointList { get; set; }
             = new ObservableCollection<KeyPointSettingModel>();
        /// <summary>
        /// Tells the graphic whether the key point tab is active, then redraws.
        /// </summary>
        public bool KeyPointsSettingTabSelected {
            // Returns the last value set here, which may not match the tab actually shown.
            get { return _keyPointsSettingTabSelected; }
            set
            {
                _keyPointsSettingTabSelected = value;
                if (value)
                {
                    // Tells the graphic that its key points are being edited, so the chart can
                    // draw them accordingly.
                    _currentGraph.SettingKeyPoints = true;
                    //来源于坐标设置
                    if (_currentGraph != null)
                    {
                        DrawlineCbasControl.SendActionInPage("画线", _currentGraph.Name, "定位点设置");
                    }
                }
                else
                {
                    _currentGraph.SettingKeyPoints = false;
                }
                // Redraws whether the tab was selected or left, so the change shows at once.
                _currentGraph.ChartFunction.RefreshDrawing();
            }
        }

        /// <summary>
        /// Entry point. It centres the window on the monitor under the mouse, fills it for the
        /// graphic, and blocks in ShowDialog until OK or Cancel hides it. A selectedNumber of -1
        /// opens the style tab.
        /// </summary>
        public void SetGraphicsProperty(GraphicsBase graphic, int selectedNumber)
        {
            // Cleared first, so a dialog that ends without OK reports false.
            ShowDialogResult = false;
            // Finds the DPI-adjusted working area of the monitor under the mouse, so the dialog
            // opens on the screen the user is using.
            var monitorFromPoint =
                ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(ScreenHelper.GetDpiAdaptiveMousePoint());
            // Centring uses the current ActualWidth and ActualHeight, which come from the last
            // time the window was shown, before the content is refilled.
            Left = (monitorFromPoint.Left + (monitorFromPoint.Width/2) - ActualWidth/2.0);
            Top = (monitorFromPoint.Top + (monitorFromPoint.Height/2) - ActualHeight/2.0);

            // Fills every control while _currentGraph is still null.
            InitProperties(graphic);
            // This is assigned only after InitProperties, so that the handlers fired while the
            // controls are being filled do not write to the graphic.
            _currentGraph = graphic;
            // Graffiti hides the key point tab and skips InitKeyPoints, so both lists stay empty
            // and SetKeyPoints has nothing to copy on cancel.
            if (graphic is GraphicsGraffitiLine)
            {
                keyPointTab.Visibility = Visibility.Collapsed;
            }
            else
            {
                keyPointTab.Visibility = Visibility.Visible;
                // Runs after _currentGraph is assigned, because clearing the selected handle for
                // an out-of-range selectedNumber redraws through the graphic.
                InitKeyPoints(graphic, selectedNumber);
                // A real handle number opens the key point tab and marks the graphic as having its
                // key points set, which also redraws the chart.
                if (selectedNumber != -1)
                {
                    keyPointTab.IsSelected = true;
                    KeyPointsSettingTabSelected = true;
                }
                else
                {
                    // With -1 the style tab opens and KeyPointsSettingTabSelected is not changed
                    // here.
                    styleTab.IsSelected = true;
                }
            }
            // Blocks until OK or Cancel hides the window; the caller then reads ShowDialogResult.
            _drawlinePropertySettingWindow.ShowDialog();
        }
    }
}

/*
 * Builds a drawing-line toolbar entirely in code, either as an 18-pixel horizontal strip or a
 * 28-pixel vertical column, with a panel of user-chosen line-tool buttons and a fixed row of
 * command and toggle buttons. Each instance registers with the DrawlineManager singleton, which
 * holds the current chart and tool state and carries one toolbar's actions to the others.
 * Line-tool clicks go through ZiZhuButton_MouseDown, and every other button goes through
 * ToolButton_MouseLeftButtonUp, which branches on the button's Name. Static fields hold one plan
 * manager window and the share-reminder flags for the whole process, so all toolbars share them.
 * Sharing screenshots the current chart, gathers shareable lines as XML fragments and hands a JSON
 * model to the plan-share service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Ellipse = System.Windows.Shapes.Ellipse;

using Privotec.DrawLineTool.Graphics;
using Privotec.DrawLineTool.MeasurementTool;
using Privotec.DrawLineTool.MVVM;
using Privotec.DrawLineTool.UI;
using System.Xml;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.Model.DrawLineShareModel.WebInteractModel;
using Privotec.Core;
using Drawing.Abstraction.Interface;
using System.Threading.Tasks;
using Drawing.Abstraction.Manager;
using System.IO;
using Privotec.DrawLineTool.Util;
using static Privotec.DrawLineTool.DrawLineChartFunction;
using Drawing.Abstraction.DrawLineToolInterface;
using JsonHelper = Privotec.Util.JsonHelper;

namespace Privotec.DrawLineTool.UIControl
{
    /// <summary>
    /// Interaction logic for DrawLineControl.xaml
    /// </summary>
    /// 
    public partial class DrawLineControl : UserControl, IDisposable, IDrawLineControl
    {
        /// <summary>
        /// Fixed at construction, and it decides more than the layout: LocationBtn, the illustrate
        /// button and the toolbar page actions sent at the end of ToolButton_MouseLeftButtonUp
        /// belong to the vertical layout only, while the red dot and a visible measure button
        /// belong to the horizontal one only.
        /// </summary>
        private readonly bool _isHorizontalDisplay;
        /// <summary>
        /// Shown when no share date is stored or the stored value is "-1". It is also the text the
        /// popup is built with, before UpdatePlanShareTip sets the final text.
        /// </summary>
        private const string PlanShareTip1 = "分享你的画线方案吧~";
        /// <summary>
        /// Shown when the current chart holds at least the stored line-count threshold.
        /// SaveShareTipRecord compares the popup text with this constant by value to decide whether
        /// to store a new threshold.
        /// </summary>
        private const string PlanShareTip2 = "画线高手的你，快来分享你的方案吧！";
        /// <summary>
        /// Shown when the last stored share date is more than 30 days before the current time given
        /// by DrawLineToolInit.
        /// </summary>
        private const string PlanShareTip3 = "Hi老朋友，好久没分享了吧";
        /// <summary>
        /// Shown on the main window when a share finds no shareable line on any chart that matches
        /// the current one.
        /// </summary>
        private const string NoDrawLineTip = "当前屏幕无画线";
        /// <summary>
        /// Static, so one close or share turns the reminder off for every toolbar instance.
        /// </summary>
        private static bool _planShareTipShow = true;
        /// <summary>
        /// Static: only the first toolbar to see a chart with a local plan applied builds the share
        /// tip popup.
        /// </summary>
        private static bool _shareTipFirstLoad = true;

        /// <summary>
        /// A public static field registered with no metadata, so the value starts as false. It is
        /// set true on mouse enter and on any line-tool click, recomputed on mouse leave, and
        /// pulsed on Loaded.
        /// </summary>
        public static DependencyProperty IsEndDrawActionProperty = DependencyProperty.Register("IsEndDrawAction", typeof(bool), typeof(DrawLineControl));
        public bool IsEndDrawAction
        {
            get => (bool)GetValue(IsEndDrawActionProperty);
            set => SetValue(IsEndDrawActionProperty, value);
        }

        /// <summary>
        /// A plain field-backed property with no side effects. SetDrawLineControlOwnerType hides
        /// buttons before setting it, and the Shareable setter reads it to decide whether it may
        /// show them again.
        /// </summary>
        public DrawLineControlOwnerType OwnerType 
        { 
            get => _ownerType; 
            set => _ownerType = value;
        }

        /// <summary>
        /// The share and community buttons are null when the plan-share service was absent at
        /// construction, which is why every access is guarded. This setter never touches the plan
        /// manager button.
        /// </summary>
        public bool Shareable
        {
            get => _shareable;
            set
            {
                _shareable = value;
                if (value)
                {
                    // Visibility is restored only for the Default owner; turning sharing off hides
                    // both buttons whatever the owner.
                    if (OwnerType == DrawLineControlOwnerType.Default)
                    {
                        if (_planShareBtn != null)
                            _planShareBtn.Visibility = Visibility.Visible;

                        if (_openCommunityBtn != null)
                            _openCommunityBtn.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    if (_planShareBtn != null)
                        _planShareBtn.Visibility = Visibility.Collapsed;

                    if (_openCommunityBtn != null)
                        _openCommunityBtn.Visibility = Visibility.Collapsed;
                }
            }
        }

        #region private element

        /// <summary>
        /// Null in the horizontal layout, because CreateToolButton builds it only for the vertical
        /// one. There CreateControl places it in the top row and the constructor sets its icon
        /// brushes.
        /// </summary>
        private SimpleSvgButton LocationBtn; //位置绘图
        private SimpleSvgButton _moreBtn; //更多绘图
        private Rectangle _rectangle1; //衬线
        private SimpleSvgButton _lianXuBtn; //连续绘图
        private SimpleSvgButton _cixiBtn; //磁锡绘图
        private SimpleSvgButton _crossPeriodBtn; //跨周期绘图
        private Rectangle _rectangle2; //衬线
        /// <summary>
        /// A pair with one shown at a time. _visibleBtn starts collapsed, and
        /// ResetButtonCheckedState swaps the two when the manager reports the lines as hidden.
        /// </summary>
        public SimpleSvgButton _hideBtn; //隐藏
        public SimpleSvgButton _visibleBtn; //显示
        private SimpleSvgButton _deleteBtn; //删除绘图
        /// <summary>
        /// These three buttons are created only when DrawLinePlanShare is set, so each stays null
        /// otherwise. Code here either checks each for null or first checks _planShareBtn, which
        /// exists exactly when the other two do.
        /// </summary>
        private SimpleSvgButton _openCommunityBtn; //画线社区
        private SimpleSvgButton _planManagerBtn; // 方案管理
        private SimpleSvgButton _planShareBtn; // 方案分享
        /// <summary>
        /// Null on every toolbar except the first one whose share button meets a visible chart with
        /// a local plan applied; see CreateShareTipPopup. Callers test it before calling
        /// UpdatePlanShareTip.
        /// </summary>
        private RectWithArrowTipPopup _planShareTipPopup;
        private Rectangle _rectangle3; //衬线
        private SimpleSvgButton _measureBtn;
        /// <summary>
        /// Null unless the layout is horizontal and the saved config does not hold "false". It is
        /// public so the measure click can collapse the dot on every toolbar through the manager's
        /// list.
        /// </summary>
        public Ellipse RedPoint;
        private SimpleSvgButton _illustrateBtn;


        /// <summary>
        /// Size and brush resource keys for the line-tool buttons built by CreateSimpleSvgButton.
        /// The three brush keys are also applied to every fixed button, so changing one restyles
        /// both groups.
        /// </summary>
        private int _buttonWidth = 30;
        private int _buttonHeight = 18;
        private string _buttonBackgroundBrushKey = "Brush.F1";
        private string _buttonMouseEnterBackgroundBrushKey = "Brush.T2";
        private string _buttonDisableBackgroundBrushKey = "Brush.F3";

        /// <summary>
        /// Holds the user-chosen line-tool buttons; ReLoadLineBtnGroup empties it and refills it in
        /// key order. It sits in the star-sized region of the grid in both layouts.
        /// </summary>
        private WrapPanel _ziZhuButtonsPanel = new WrapPanel { VerticalAlignment = System.Windows.VerticalAlignment.Center, Height = 18 };

        #endregion

        /// <summary>
        /// A cache of every line-tool button this toolbar has made, keyed by config key. Entries
        /// are never removed, so a key dropped from the custom list and later added back gets its
        /// old button, handler and all.
        /// </summary>
        public Dictionary<string, SimpleSvgButton> AllZiZhuButtonDic = new Dictionary<string, SimpleSvgButton>();
        /// <summary>
        /// The line-tool buttons currently shown, in config order. MouseLeave and
        /// UnCheckZiZhuButton scan it, ReLoadLineBtnGroup rebuilds it, and it only ever holds
        /// buttons that are also in the cache above.
        /// </summary>
        public List<SimpleSvgButton> BtnZiZhuList = new List<SimpleSvgButton>();
        /// <summary>
        /// The fixed buttons in a set order, filled by the constructor. LocationBtn, the separators
        /// and the red dot are not in it, and the three plan-share buttons are added only when the
        /// service is set.
        /// </summary>
        public List<SimpleSvgButton> BtnToolBarList = new List<SimpleSvgButton>();
        /// <summary>
        /// One plan manager window for the whole process. InitDrawlineShareManagerWindow creates it
        /// lazily, and only the catch path of ShowDrawLineShareManagerWindow replaces it. Toolbars
        /// subscribe to its IsVisibleChanged.
        /// </summary>
        public static PlanManagerWindow _drawLinePlanManagerWindow;
        private DrawLineControlOwnerType _ownerType;
        private bool _shareable;

        #region public function

        /// <summary>
        /// Order matters here. CreateToolButton must run before CreateControl, which places the
        /// buttons it made. The toolbar is registered with the manager before its line tools are
        /// loaded. The DrawLinePlanShare test below has to agree with the one in CreateToolButton,
        /// or the list would hold null entries.
        /// </summary>
        public DrawLineControl(bool isHorizontalDisplay)
        {
            _isHorizontalDisplay = isHorizontalDisplay;

            CreateToolButton();

            CreateControl();
            // Makes sure the drawing-line folder and its config file exist each time a toolbar is
            // built. Existing files are left alone.
            CreateXmlFile();
            BtnToolBarList.Add(_moreBtn);
            BtnToolBarList.Add(_lianXuBtn);
            BtnToolBarList.Add(_cixiBtn);
            BtnToolBarList.Add(_crossPeriodBtn);
            BtnToolBarList.Add(_hideBtn);
            BtnToolBarList.Add(_visibleBtn);
            BtnToolBarList.Add(_deleteBtn);
            if (DrawLineToolInit.Instance.DrawLinePlanShare != null)
            {
                BtnToolBarList.Add(_openCommunityBtn);
                BtnToolBarList.Add(_planManagerBtn);
                BtnToolBarList.Add(_planShareBtn);
            }
            else
            {
                // Without the plan-share service the share tip is switched off for all toolbars,
                // since the flag is static.
                _planShareTipShow = false;
            }
            BtnToolBarList.Add(_measureBtn);
            BtnToolBarList.Add(_illustrateBtn);

            // Loaded can fire again when a WPF element is re-parented, so the button state is
            // resynced from the manager every time the toolbar loads, not only once.
            this.Loaded += DrawlineToolBar_Loaded;
            if (!isHorizontalDisplay)
            {
                if (!DrawlineStateManager.GetInstance().IsFixed)
                {
                    // IsEndDrawAction is true while the pointer is over the toolbar or a line tool
                    // is checked. In the unfixed layout the style uses it to show or hide the
                    // toolbar.
                    IsEndDrawAction = false; //鼠标是否移出画线区域
                    this.MouseEnter += DrawlineControl_MouseEnter;
                    this.MouseLeave += DrawlineControl_MouseLeave;
                    LocationBtn.SetResourceReference(SimpleSvgButton.IconHoverFillProperty, "Brush.T4");
                }
                else
                {
                    // In the fixed state the normal and hover icon fills use the same brush, while
                    // the unfixed state sets only the hover fill. Both are resource references, so
                    // they follow theme changes.
                    LocationBtn.SetResourceReference(SimpleSvgButton.IconHoverFillProperty, "Brush.T4");
                    LocationBtn.SetResourceReference(SimpleSvgButton.IconFillProperty, "Brush.T4");
                }
                // The resource indexer gives null for a missing key and the as cast keeps it null.
                // The control then keeps its default style instead of throwing.
                Style = System.Windows.Application.Current.Resources["DrawlineControlStyle"] as Style;
            }
            else
            {
                // The horizontal toolbar writes the shared fixed state, so creating one turns the
                // fixed state off for every toolbar that reads DrawlineStateManager afterwards,
                // vertical toolbars built later included.
                DrawlineStateManager.GetInstance().IsFixed = false;
            }

            // Puts this toolbar in the manager's list, which the red-dot loop and
            // InitDrawlineShareManagerWindow iterate. Dispose removes it again.
            DrawlineManager.GetInstance().AddDrawlineControl(this);
            //载入配置设置
            ReLoadLineBtnGroup(DrawlineConfigSetting.CustomDrawlinesKeys);
            // A window built before this toolbar existed was hooked only by the toolbars in the
            // manager's list at that time, so a later toolbar hooks its own handler here.
            if (_drawLinePlanManagerWindow != null)
            {
                _drawLinePlanManagerWindow.IsVisibleChanged += DrawLinePlanManagerWindow_IsVisibleChanged;
            }
            //画线方案相关
            DrawlineManager.GetInstance().CurrentFunctionChangedEvent += DrawLineControl_CurrentFunctionChangedEvent;
        }
        #endregion

        #region events

        /// <summary>
        /// Each load clears checked line tools across toolbars through the manager. It then
        /// re-applies the toggles and the plan manager button from the shared state.
        /// </summary>
        private void DrawlineToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            ResetButtonCheckedState();
            if (!DrawlineStateManager.GetInstance().IsFixed)
            {
                //暂时解决iFix左侧工具栏undock后，不显示隐藏的问题(暂时问题：隐藏工具栏窗体不显示)
                IsEndDrawAction = true;
                // Writing true and then false raises two changes. Anything watching
                // IsEndDrawAction therefore sees a transition ending at false, even when the value
                // was already false before load.
                IsEndDrawAction = false;
            }
        }

        /// <summary>
        /// Wired to MouseDown of each line-tool button. It claims the current-control role for this
        /// split screen, hides the anchor value window, drops any unfinished line and then toggles
        /// the tool.
        /// </summary>
        private void ZiZhuButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marked true on any line-tool click; MouseLeave later recomputes it from whether a
            // line tool is still checked.
            IsEndDrawAction = true;
            //每次点击画线按钮，让画线工具变成当前分屏的工具
            DrawlineManager.GetInstance().CurrentControl = this;
            AnchorPointValueWindow.GetInstance().HidePointValueWindow();
            SimpleSvgButton btn = sender as SimpleSvgButton;
            if (btn != null)
            {
                //焦点到当前按钮
                btn.Focus();
                //取消画线工具的半成品画线
                DrawlineAllToolPopup.GetInstance().RemoveUnfinishLine();

                // Toggle first, then act on the new state: checking a tool unchecks the others and
                // starts drawing; unchecking returns to the pointer.
                btn.IsChecked = !btn.IsChecked;
                if (btn.IsChecked)
                {
                    // Manager-wide call, so the other toolbars clear their checked tool as well,
                    // keeping one active tool across split screens.
                    DrawlineManager.GetInstance().UnCheckZiZhuButton(btn.Name);
                    // The sync names the checked tool so other toolbars can follow the selection.
                    // InitDrawline then receives both the name and the button, and starts drawing
                    // with that tool.
                    var arg = new DrawlineControlStateChartEventArgs(this, DrawlineControlStateType.SelectedChanged);
                    arg.SelectedButtonName = btn.Name;
                    arg.IsChecked = true;
                    DrawlineManager.GetInstance().DrawlineContorlStateSync(arg);
                    DrawlineAllToolPopup.GetInstance().InitDrawline(btn.Name, btn);
                }
                else
                {
                    DrawlineManager.GetInstance().ToolType = ToolType.Pointer;

                    // The graffiti cancel tip is closed only when graffiti is the tool being
                    // unchecked and its popup is showing.
                    if (btn.Name == DrawlineConfigNames.Graffiti && ToolGraffitiLine.PopupCurrentVisible)
                    {
                        ToolGraffitiLine.CancelTipPopup.IsOpen = false;
                    }
                    // An empty name matches no button, so every toolbar unchecks its checked tool.
                    DrawlineManager.GetInstance().UnCheckZiZhuButton("");
                    // The ?. skips the call when the hover toolbar singleton returns null.
                    DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
                }

            }
        }
        /// <summary>
        /// 工具按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ToolButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Handles MouseUp on every fixed button and on LocationBtn. It is async void because
            // the share branch awaits, and DrawLineShare catches its own exceptions.
            SimpleSvgButton btn = sender as SimpleSvgButton;
            if (btn != null)
            {
                //每次点击画线按钮，让画线工具变成当前分屏的工具
                DrawlineManager.GetInstance().CurrentControl = this;

                // A disabled button still makes this toolbar the current control, but it changes
                // no other state.
                if (btn.IsEnabled)
                {
                    // Every branch below sees the state after this toggle. Buttons that act as
                    // one-shot commands set IsChecked back to false themselves.
                    btn.IsChecked = !btn.IsChecked;

                    if (btn.Name == DrawlineConfigNames.MoreDrawline)
                    {
                        // Only the check half of the toggle opens the popup; a second click just
                        // unchecks the button.
                        if (btn.IsChecked)
                        {
                            // Opening the full tool list first returns to the pointer and clears
                            // checked line tools on every toolbar, so no drawing is in progress
                            // behind the popup.
                            DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                            DrawlineManager.GetInstance().UnCheckZiZhuButton("");
                            DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
                            AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                            DrawlineAllToolPopup.GetInstance().ShowAllDrawlineWindow(btn);
                        }
                    }
                    else if (btn.Name == DrawlineConfigNames.LianXu)
                    {
                        // The LianXu state goes to the manager and is saved as the bool's ToString
                        // text, "True" or "False". Unlike CiXi and cross-period, it is not synced
                        // to other toolbars here.
                        DrawlineManager.GetInstance().SetDrawlineContinue(btn.IsChecked);
                        DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.LianXu, btn.IsChecked.ToString());
                    }
                    else if (btn.Name == DrawlineConfigNames.CiXi)
                    {
                        // CiXi is set on the manager, synced to the other toolbars and saved in
                        // the same "True"/"False" form.
                        DrawlineManager.GetInstance().IsCixiState = btn.IsChecked;
                        DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(this, DrawlineControlStateType.SelectedChanged) { IsChecked = btn.IsChecked, SelectedButtonName = btn.Name });
                        DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.CiXi, btn.IsChecked.ToString());
                    }
                    else if (btn.Name == DrawlineConfigNames.CrossPeriodTool)
                    {
                        // CancelState runs before the cross-period flag changes, so the tool popup
                        // leaves whatever state it was in before the new mode applies.
                        DrawlineAllToolPopup.GetInstance().CancelState();
                        DrawlineManager.GetInstance().EnableCrossPeriodDrawline = btn.IsChecked;
                        DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(this, DrawlineControlStateType.SelectedChanged) { IsChecked = btn.IsChecked, SelectedButtonName = btn.Name });
                        DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.CrossPeriodTool, btn.IsChecked.ToString());

                        // The on/off label that goes with the page action sent after the graffiti
                        // check.
                        string checkState = btn.IsChecked ? "开启" : "关闭";
                        // Free drawing cannot cross periods, so turning cross-period on cancels an
                        // unfinished free line and switches back to the pointer.
                        if (btn.IsChecked && DrawlineManager.GetInstance().ToolType == ToolType.Graffiti)
                        {
                            DrawlineAllToolPopup.GetInstance().RemoveUnfinishLine();
                            DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                            // The cross-period button is not a line tool, so excluding its name
                            // still unchecks whichever line tool is checked.
                            DrawlineManager.GetInstance().UnCheckZiZhuButton(btn.Name);
                            DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
                            AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                            DrawLineToolInit.Instance.ShowTipOnMainWindow("自由画线不支持跨周期!");
                        }
                        DrawlineCbasControl.SendActionInPage(new string[] { "画线", "跨周期", checkState });

                    }
                    else if (btn.Name == DrawlineConfigNames.Hide)
                    {
                        // Hide is a one-shot command. It drops an unfinished line, returns to the
                        // pointer, hides all lines through the manager and tells the other
                        // toolbars the lines are now hidden.
                        DrawlineAllToolPopup.GetInstance().RemoveUnfinishLine();
                        //2018-09-01 隐藏后再次显示不显示跨周期锚点线
                        DrawlineManager.GetInstance().DrawLineChartFunctions.ForEach(f => f.CurrentState = DrawLineState.None);

                        DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                        DrawlineManager.GetInstance().UnCheckZiZhuButton("");
                        DrawlineManager.GetInstance().HideAllDrawlines();
                        DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(this, DrawlineControlStateType.DrawlineVisibleChanged) { IsVisible = false });
                        DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
                        AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                        // Unchecked at once, since the button stands for an action rather than a
                        // mode.
                        btn.IsChecked = false;
                        // The Visible key holds the hide/show state, written with Hide's name here
                        // and Visible's name in the show branch.
                        DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.Visible, DrawlineConfigNames.Hide);
                    }
                    else if (btn.Name == DrawlineConfigNames.Visible)
                    {
                        // Show mirrors Hide through the manager and the sync, and saves the
                        // Visible name under the same key. It does not touch the pointer or
                        // line-tool state.
                        DrawlineManager.GetInstance().ShowAllDrawlines();
                        DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(this, DrawlineControlStateType.DrawlineVisibleChanged) { IsVisible = true });
                        DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
                        AnchorPointValueWindow.GetInstance().HidePointValueWindow();
                        btn.IsChecked = false;
                        DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.Visible, DrawlineConfigNames.Visible);
                    }
                    else if (btn.Name == DrawlineConfigNames.Delete)
                    {
                        // Deleting every line is left to the manager, which is given the window
                        // holding this toolbar. The button is then unchecked again as a one-shot
                        // command.
                        Window ownerWindow = DrawlineUtil.GetOwnerWindow(this);
                        DrawlineManager.GetInstance().DeleteAllDrawline(ownerWindow);
                        btn.IsChecked = false;
                    }
                    else if (btn.Name == DrawlineConfigNames.DrawLineCommunity)
                    {
                        //打开画线社区
                        DrawlineCbasControl.SendActionInPage(new string[] { "画线", "画线社区" });
                        // Opens the community for the current chart's security, or with null when
                        // no chart is current. The ?. skips the call when the share service is
                        // absent.
                        if (DrawlineManager.GetInstance().CurrentFunc != null)
                        {
                            DrawLineToolInit.Instance.DrawLinePlanShare?.OpenDrawLineCommunity(DrawlineManager.GetInstance().CurrentFunc.CurrentSecurity);
                        }
                        else
                        {
                            DrawLineToolInit.Instance.DrawLinePlanShare?.OpenDrawLineCommunity(null);
                        }

                        btn.IsChecked = false;
                    }
                    else if (btn.Name == DrawlineConfigNames.PlanManager)
                    {
                        //进入方案管理页面
                        DrawlineCbasControl.SendActionInPage(new string[] { "画线", "方案管理" });

                        // Synced before the visibility test, so the other toolbars may see a
                        // checked state that this one then reverts.
                        DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(this, DrawlineControlStateType.SelectedChanged) { IsChecked = btn.IsChecked, SelectedButtonName = btn.Name });

                        if (btn.IsChecked)
                        {
                            // The manager window opens only for a chart that is visible; otherwise
                            // the check is undone at once.
                            if (DrawlineManager.GetInstance().CurrentFunc != null && DrawlineManager.GetInstance().CurrentFunc.CurrentCanvas.IsVisible)
                            {
                                ShowDrawLineShareManagerWindow();
                            }
                            else
                            {
                                btn.IsChecked = false;
                            }
                        }
                        else if (_drawLinePlanManagerWindow != null)
                        {
                            // Hide, not Close, because a closed WPF window cannot be shown again
                            // and the static instance is reused.
                            _drawLinePlanManagerWindow.Hide();
                        }

                    }
                    else if (btn.Name == DrawlineConfigNames.PlanShare)
                    {
                        //点击画线分享统计
                        DrawlineCbasControl.SendActionInPage(new string[] { "画线", "画线分享" });
                        // The unfinished line is dropped and other graphics are unselected before
                        // DrawLineShare takes its screenshot, so neither shows in the shared
                        // picture.
                        DrawlineAllToolPopup.GetInstance().RemoveUnfinishLine();
                        DrawlineManager.GetInstance().UnselectedOtherGraphics(null);
                        // The static flag turns the tip off for every toolbar in the process, not
                        // only this one.
                        _planShareTipShow = false;
                        // The record is saved before the share runs. Even a share that returns
                        // early therefore restarts the 30-day wait and, after a line-count tip,
                        // raises the threshold.
                        SaveShareTipRecord();
                        if (_planShareTipPopup != null)
                        {
                            _planShareTipPopup.IsOpen = false;
                        }
                        else
                        {
                            // With no popup yet, clearing the static first-load flag stops any
                            // control from creating the tip after the user has already shared.
                            _shareTipFirstLoad = false;
                        }

                        // The button stays checked until the share, including its awaited name
                        // lookups, has finished.
                        await DrawLineShare();
                        btn.IsChecked = false;
                    }
                    else if (btn.Name == DrawlineConfigNames.MeasureTool)
                    {
                        // The manager's flag follows the button. Only a toolbar whose own dot is
                        // still visible triggers the dismissal below.
                        MeasureToolManager.GetInstance().MeasureBtnIsChecked = btn.IsChecked;
                        string checkState = btn.IsChecked ? "开启" : "关闭";
                        DrawlineCbasControl.SendActionInPage(new string[] { "测量工具", checkState });
                        // The red dot is dismissed for good on the first measure click: the config
                        // is saved and the dot is hidden on every toolbar.
                        if (RedPoint != null && RedPoint.Visibility == Visibility.Visible)
                        {
                            DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.MeasureToolRedPointVisible, "false");
                            // Each registered toolbar's dot is collapsed; toolbars that never made
                            // one are skipped.
                            foreach (var control in DrawlineManager.GetInstance().DrawLineControls)
                            {
                                if (control.RedPoint != null)
                                    control.RedPoint.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                    else if (btn.Name == DrawlineConfigNames.Location)
                    {
                        // Location flips the shared fixed state and tells listeners the new value.
                        DrawlineStateManager.GetInstance().IsFixed = !DrawlineStateManager.GetInstance().IsFixed;
                        // The ?. skips the notification when nothing is subscribed.
                        DrawlineStateManager.GetInstance().OnAutoCheckBoxChecked?.Invoke(DrawlineStateManager.GetInstance().IsFixed);
                    }

                    // Only the vertical toolbar sends these page actions, under the button's
                    // tooltip text, or "锁定" for Location.
                    if (!_isHorizontalDisplay)
                    {
                        if (btn.Name == DrawlineConfigNames.Location)
                        {
                            DrawlineCbasControl.SendActionInPage(new string[] { "个股", "图表", "画线工具栏", "锁定" });
                        }
                        else
                        {
                            // ToolTip is assumed to be non-null here; every button wired to this
                            // handler sets one.
                            DrawlineCbasControl.SendActionInPage(new string[] { "个股", "图表", "画线工具栏", btn.ToolTip.ToString() });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs on every toolbar each time the manager's current chart changes. The tip check reads
        /// the current chart from the manager, while the manager-window rebinding uses the func
        /// passed in.
        /// </summary>
        private void DrawLineControl_CurrentFunctionChangedEvent(DrawLineChartFunction func)
        {
            // The share tip is considered only when the share button is shown and the current
            // chart is visible with a local plan applied.
            if (_planShareBtn != null
                && _planShareBtn.IsVisible
                && DrawlineManager.GetInstance().CurrentFunc != null
                && DrawlineManager.GetInstance().CurrentFunc.CurrentCanvas.IsVisible
                && DrawlineManager.GetInstance().CurrentFunc.IsAppliedLocalPlan)
            {
                // Tried on each event until one toolbar succeeds. After that, the static flag
                // makes CreateShareTipPopup do nothing on any toolbar.
                if (_planShareTipPopup == null)
                {
                    CreateShareTipPopup(PlanShareTip1);
                }

                // Cleared by the close button, by a share click, or in the constructor when the
                // service is absent. Only CreateShareTipPopup sets it true again.
                if (_planShareTipShow)
                {
                    if (_planShareTipPopup != null)
                    {
                        // At least one shareable line is needed before any reminder is chosen.
                        foreach (var g in DrawlineManager.GetInstance().CurrentFunc.GraphicsList)
                        {
                            if (g.Shareable)
                            {
                                // Called at most once per event; UpdatePlanShareTip alone decides
                                // which tip opens, if any.
                                UpdatePlanShareTip();
                                break;
                            }
                        }
                    }
                }
            }

            // Keeps an open plan manager window tied to the newly current chart, both its owner
            // and its content.
            if (_drawLinePlanManagerWindow != null && _drawLinePlanManagerWindow.IsVisible)
            {
                SetDrawLinePlanManagerWindowOwner(func);
                PlanManagerVM.GetInstance().InitPlanManager(func, false);
            }
        }

        /// <summary>
        /// Wired only in the vertical layout, and only when the toolbar is not fixed.
        /// </summary>
        private void DrawlineControl_MouseEnter(object sender, MouseEventArgs e)
        {
            IsEndDrawAction = true;
        }

        private void DrawlineControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // On leave the toolbar stays active only while a line tool is checked, so drawing can
            // go on over the chart.
            IsEndDrawAction = BtnZiZhuList.Any(it => it.IsChecked);
        }

        /// <summary>
        /// Closing the tip with its button counts as a dismissal. The reminder is off for the
        /// process, and the stored date restarts the 30-day wait.
        /// </summary>
        private void PlanShareTipPopup_Closed()
        {
            _planShareTipShow = false;
            SaveShareTipRecord();
        }

        /// <summary>
        /// A WPF popup stays open on its own when its placement target is hidden, so the tip is
        /// closed here when the toolbar becomes invisible.
        /// </summary>
        private void DrawLineControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
            {
                if (_planShareTipPopup != null)
                    _planShareTipPopup.IsOpen = false;
            }
        }
        #endregion

        #region private function 

        /// <summary>
        /// Unhooks from the static window and the singleton manager, which would otherwise keep
        /// this control alive, and takes it out of the manager's list.
        /// </summary>
        public void Dispose()
        {
            // Only this toolbar's handler is removed; the shared window stays for the other
            // toolbars.
            if (_drawLinePlanManagerWindow != null)
            {
                _drawLinePlanManagerWindow.IsVisibleChanged -= DrawLinePlanManagerWindow_IsVisibleChanged;
            }
            DrawlineManager.GetInstance().CurrentFunctionChangedEvent -= DrawLineControl_CurrentFunctionChangedEvent;

            DrawlineManager.GetInstance().RemoveDrawlineControl(this);
            System.GC.SuppressFinalize(this);
        }

        //创建画线工具按钮
        private void CreateToolButton()
        {
            // LocationBtn is made only for the vertical layout, where CreateControl puts it in the
            // 42-pixel top row.
            if (!_isHorizontalDisplay)
            {
                LocationBtn = new SimpleSvgButton
                {
                    Name = DrawlineConfigNames.Location,
                    MainIconGeometryKey = DrawlineConfigSetting.AllNameGeometryDic[DrawlineConfigNames.Location],
                    //。wpf的坑1，按钮的默认模板宽度是75，高度是21，当模板宽高小于该值时，会出现下边界消失的问题
                    Width = 28,
                    Height = 20,
                    IconWidth = 16,
                    IconHeight = 16,
                    MainBorderBackgroud = Theme.Brushes[BrushKeys.Transparent],
                    MainBorderHoverBackgroud = Theme.Brushes[BrushKeys.Transparent],
                    Margin = new Thickness(2, 22, 2, 2),
                    ToolTip = "自动",
                };

                LocationBtn.MouseUp += ToolButton_MouseLeftButtonUp;
            }

            // All fixed buttons follow one pattern. Name selects the branch in
            // ToolButton_MouseLeftButtonUp, and the icon and tooltip come from dictionaries keyed
            // by that name, so a missing key throws while the toolbar is built. Brushes are
            // resource references, so theme changes apply live.
            _moreBtn = new SimpleSvgButton
            {
                Name = DrawlineConfigNames.MoreDrawline,
                MainIconGeometryKey = DrawlineConfigSetting.AllNameGeometryDic[DrawlineConfigNames.MoreDrawline],
                ToolTip = DrawlineConfigSetting.AllToolTipDic[DrawlineConfigNames.MoreDrawline]

            };
            _moreBtn.SetResourceReference(SimpleSvgButton.MainBorderBackgroudProperty, _buttonBackgroundBrushKey);
            _moreBtn.SetResourceReference(SimpleSvgButton.MainBorderHoverBackgroudProperty, _buttonMouseEnterBackgroundBrushKey);
            _moreBtn.SetResourceReference(SimpleSvgButton.MainBorderDisabledBackgroudProperty, _buttonDisableBackgroundBrushKey);
            _moreBtn.SetResourceReference(SimpleSvgButton.IconFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray8);
            _moreBtn.SetResourceReference(SimpleSvgButton.IconHoverFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray9);
            _moreBtn.MouseUp += ToolButton_MouseLeftButtonUp;

            // Separators are plain rectangles filled from a theme brush; their size and margin are
            // set later for each layout.
            _rectangle1 = new Rectangle { HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center };
            _rectangle1.SetResourceReference(Rectangle.FillProperty, BrushKeys.F4);

            _crossPeriodBtn = new SimpleSvgButton
            {
                Name = DrawlineConfigNames.CrossPeriodTool,
                MainIconGeometryKey = DrawlineConfigSetting.AllNameGeometryDic[DrawlineConfigNames.CrossPeriodTool],
                ToolTip = DrawlineConfigSetting.AllToolTipDic[DrawlineConfigNames.CrossPeriodTool],
            };
            _crossPeriodBtn.SetResourceReference(SimpleSvgButton.MainBorderBackgroudProperty, _buttonBackgroundBrushKey);
            _crossPeriodBtn.SetResourceReference(SimpleSvgButton.MainBorderHoverBackgroudProperty, _buttonMouseEnterBackgroundBrushKey);
            _crossPeriodBtn.SetResourceReference(SimpleSvgButton.MainBorderDisabledBackgroudProperty, _buttonDisableBackgroundBrushKey);
            _crossPeriodBtn.SetResourceReference(SimpleSvgButton.IconFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray8);
            _crossPeriodBtn.SetResourceReference(SimpleSvgButton.IconHoverFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray9);
            _crossPeriodBtn.MouseUp += ToolButton_MouseLeftButtonUp;

            _cixiBtn = new SimpleSvgButton
            {
                Name = DrawlineConfigNames.CiXi,
                MainIconGeometryKey = DrawlineConfigSetting.AllNameGeometryDic[DrawlineConfigNames.CiXi],
                ToolTip = DrawlineConfigSetting.AllToolTipDic[DrawlineConfigNames.CiXi]

            };
            _cixiBtn.SetResourceReference(SimpleSvgButton.MainBorderBackgroudProperty, _buttonBackgroundBrushKey);
            _cixiBtn.SetResourceReference(SimpleSvgButton.MainBorderHoverBackgroudProperty, _buttonMouseEnterBackgroundBrushKey);
            _cixiBtn.SetResourceReference(SimpleSvgButton.MainBorderDisabledBackgroudProperty, _buttonDisableBackgroundBrushKey);
            _cixiBtn.SetResourceReference(SimpleSvgButton.IconFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray8);
            _cixiBtn.SetResourceReference(SimpleSvgButton.IconHoverFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray9);
            _cixiBtn.MouseUp += ToolButton_MouseLeftButtonUp;

            _lianXuBtn = new SimpleSvgButton
            {
                Name = DrawlineConfigNames.LianXu,
                MainIconGeometryKey = DrawlineConfigSetting.AllNameGeometryDic[DrawlineConfigNames.LianXu],
                ToolTip = DrawlineConfigSetting.AllToolTipDic[DrawlineConfigNames.LianXu]
            };
            _lianXuBtn.SetResourceReference(SimpleSvgButton.MainBorderBackgroudProperty, _buttonBackgroundBrushKey);
            _lianXuBtn.SetResourceReference(SimpleSvgButton.MainBorderHoverBackgroudProperty, _buttonMouseEnterBackgroundBrushKey);
            _lianXuBtn.SetResourceReference(SimpleSvgButton.MainBorderDisabledBackgroudProperty, _buttonDisableBackgroundBrushKey);
            _lianXuBtn.SetResourceReference(SimpleSvgButton.IconFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray8);
            _lianXuBtn.SetResourceReference(SimpleSvgButton.IconHoverFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray9);
            _lianXuBtn.MouseUp += ToolButton_MouseLeftButtonUp;

            _rectangle2 = new Rectangle { HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center };
            _rectangle2.SetResourceReference(Rectangle.FillProperty, BrushKeys.F4);

            _hideBtn = new SimpleSvgButton
            {
                Name = DrawlineConfigNames.Hide,
                MainIconGeometryKey = DrawlineConfigSetting.AllNameGeometryDic[DrawlineConfigNames.Hide],
                ToolTip = DrawlineConfigSetting.AllToolTipDic[DrawlineConfigNames.Hide],

            };
            _hideBtn.SetResourceReference(SimpleSvgButton.MainBorderBackgroudProperty, _buttonBackgroundBrushKey);
            _hideBtn.SetResourceReference(SimpleSvgButton.MainBorderHoverBackgroudProperty, _buttonMouseEnterBackgroundBrushKey);
            _hideBtn.SetResourceReference(SimpleSvgButton.MainBorderDisabledBackgroudProperty, _buttonDisableBackgroundBrushKey);
            _hideBtn.SetResourceReference(SimpleSvgButton.IconFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray8);
            _hideBtn.SetResourceReference(SimpleSvgButton.IconHoverFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray9);
            _hideBtn.MouseUp += ToolButton_MouseLeftButtonUp;

            // Starts collapsed, so Hide is the button shown by default until the lines are
            // reported hidden.
            _visibleBtn = new SimpleSvgButton
            {
                Name = DrawlineConfigNames.Visible,
                MainIconGeometryKey = DrawlineConfigSetting.AllNameGeometryDic[DrawlineConfigNames.Visible],
                ToolTip = DrawlineConfigSetting.AllToolTipDic[DrawlineConfigNames.Visible],
                Visibility = Visibility.Collapsed
            };
            _visibleBtn.SetResourceReference(SimpleSvgButton.MainBorderBackgroudProperty, _buttonBackgroundBrushKey);
            _visibleBtn.SetResourceReference(SimpleSvgButton.MainBorderHoverBackgroudProperty, _buttonMouseEnterBackgroundBrushKey);
            _visibleBtn.SetResourceReference(SimpleSvgButton.MainBorderDisabledBackgroudProperty, _buttonDisableBackgroundBrushKey);
            _visibleBtn.SetResourceReference(SimpleSvgButton.IconFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray8);
            _visibleBtn.SetResourceReference(SimpleSvgButton.IconHoverFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray9);
            _visibleBtn.MouseUp += ToolButton_MouseLeftButtonUp;

            _deleteBtn = new SimpleSvgButton
            {
                Name = DrawlineConfigNames.Delete,
                MainIconGeometryKey = DrawlineConfigSetting.AllNameGeometryDic[DrawlineConfigNames.Delete],
                ToolTip = DrawlineConfigSetting.AllToolTipDic[DrawlineConfigNames.Delete]
            };
            _deleteBtn.SetResourceReference(SimpleSvgButton.MainBorderBackgroudProperty, _buttonBackgroundBrushKey);
            _deleteBtn.SetResourceReference(SimpleSvgButton.MainBorderHoverBackgroudProperty, _buttonMouseEnterBackgroundBrushKey);
            _deleteBtn.SetResourceReference(SimpleSvgButton.MainBorderDisabledBackgroudProperty, _buttonDisableBackgroundBrushKey);
            _deleteBtn.SetResourceReference(SimpleSvgButton.IconFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray8);
            _deleteBtn.SetResourceReference(SimpleSvgButton.IconHoverFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray9);
            _deleteBtn.MouseUp += ToolButton_MouseLeftButtonUp;

            // This is the same test as in the constructor and in CreateControl. All three must
            // agree, or the list and the layout would refer to buttons that were never created.
            if (DrawLineToolInit.Instance.DrawLinePlanShare != null)
            {
                _openCommunityBtn = new SimpleSvgButton
                {
                    Name = DrawlineConfigNames.DrawLineCommunity,
                    MainIconGeometryKey = DrawlineConfigSetting.AllNameGeometryDic[DrawlineConfigNames.DrawLineCommunity],
                    ToolTip = DrawlineConfigSetting.AllToolTipDic[DrawlineConfigNames.DrawLineCommunity]
                };
                _openCommunityBtn.SetResourceReference(SimpleSvgButton.MainBorderBackgroudProperty, _buttonBackgroundBrushKey);
                _openCommunityBtn.SetResourceReference(SimpleSvgButton.MainBorderHoverBackgroudProperty, _buttonMouseEnterBackgroundBrushKey);
                _openCommunityBtn.SetResourceReference(SimpleSvgButton.MainBorderDisabledBackgroudProperty, _buttonDisableBackgroundBrushKey);
                _openCommunityBtn.SetResourceReference(SimpleSvgButton.IconFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray8);
                _openCommunityBtn.SetResourceReference(SimpleSvgButton.IconHoverFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray9);
                _openCommunityBtn.MouseUp += ToolButton_MouseLeftButtonUp;

                _planManagerBtn = new SimpleSvgButton
                {
                    Name = DrawlineConfigNames.PlanManager,
                    MainIconGeometryKey = DrawlineConfigSetting.AllNameGeometryDic[DrawlineConfigNames.PlanManager],
                    ToolTip = DrawlineConfigSetting.AllToolTipDic[DrawlineConfigNames.PlanManager]
                };
                _planManagerBtn.SetResourceReference(SimpleSvgButton.MainBorderBackgroudProperty, _buttonBackgroundBrushKey);
                _planManagerBtn.SetResourceReference(SimpleSvgButton.MainBorderHoverBackgroudProperty, _buttonMouseEnterBackgroundBrushKey);
                _planManagerBtn.SetResourceReference(SimpleSvgButton.MainBorderDisabledBackgroudProperty, _buttonDisableBackgroundBrushKey);
                _planManagerBtn.SetResourceReference(SimpleSvgButton.IconFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray8);
                _planManagerBtn.SetResourceReference(SimpleSvgButton.IconHoverFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray9);
                _planManagerBtn.MouseUp += ToolButton_MouseLeftButtonUp;

                _planShareBtn = new SimpleSvgButton
                {
                    Name = DrawlineConfigNames.PlanShare,
                    MainIconGeometryKey = DrawlineConfigSetting.AllNameGeometryDic[DrawlineConfigNames.PlanShare],
                    ToolTip = DrawlineConfigSetting.AllToolTipDic[DrawlineConfigNames.PlanShare]
                };
                _planShareBtn.SetResourceReference(SimpleSvgButton.MainBorderBackgroudProperty, _buttonBackgroundBrushKey);
                _planShareBtn.SetResourceReference(SimpleSvgButton.MainBorderHoverBackgroudProperty, _buttonMouseEnterBackgroundBrushKey);
                _planShareBtn.SetResourceReference(SimpleSvgButton.MainBorderDisabledBackgroudProperty, _buttonDisableBackgroundBrushKey);
                _planShareBtn.SetResourceReference(SimpleSvgButton.IconFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray8);
                _planShareBtn.SetResourceReference(SimpleSvgButton.IconHoverFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray9);
                _planShareBtn.MouseUp += ToolButton_MouseLeftButtonUp;
            }

            _rectangle3 = new Rectangle { HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center };
            _rectangle3.SetResourceReference(Rectangle.FillProperty, BrushKeys.F4);

            _measureBtn = new SimpleSvgButton
            {
                Name = DrawlineConfigNames.MeasureTool,
                MainIconGeometryKey = DrawlineConfigSetting.AllNameGeometryDic[DrawlineConfigNames.MeasureTool],
                ToolTip = DrawlineConfigSetting.AllToolTipDic[DrawlineConfigNames.MeasureTool],
            };
            _measureBtn.SetResourceReference(SimpleSvgButton.MainBorderBackgroudProperty, _buttonBackgroundBrushKey);
            _measureBtn.SetResourceReference(SimpleSvgButton.MainBorderHoverBackgroudProperty, _buttonMouseEnterBackgroundBrushKey);
            _measureBtn.SetResourceReference(SimpleSvgButton.MainBorderDisabledBackgroudProperty, _buttonDisableBackgroundBrushKey);
            _measureBtn.SetResourceReference(SimpleSvgButton.IconFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray8);
            _measureBtn.SetResourceReference(SimpleSvgButton.IconHoverFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray9);
            _measureBtn.MouseUp += ToolButton_MouseLeftButtonUp;

            // This button has no click handler and works only through its tooltip. It is hidden in
            // the horizontal layout.
            _illustrateBtn = new SimpleSvgButton
            {
                Name = "说明",
                MainIconGeometryKey = DrawlineConfigSetting.AllNameGeometryDic[DrawlineConfigNames.Illustration],
                ToolTip = $"{"原智能画线"}：\r\n{"支撑压力线，可通过键盘精灵70调用"}\r\n{"黄金分割线，可通过键盘精灵71调用"}",
            };
            // Its Name is a literal rather than a DrawlineConfigNames entry, and its icon comes
            // from the Illustration key.
            _illustrateBtn.SetResourceReference(SimpleSvgButton.MainBorderBackgroudProperty, _buttonBackgroundBrushKey);
            _illustrateBtn.SetResourceReference(SimpleSvgButton.MainBorderHoverBackgroudProperty, _buttonMouseEnterBackgroundBrushKey);
            _illustrateBtn.SetResourceReference(SimpleSvgButton.MainBorderDisabledBackgroudProperty, _buttonDisableBackgroundBrushKey);
            _illustrateBtn.SetResourceReference(SimpleSvgButton.IconFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray8);
            _illustrateBtn.SetResourceReference(SimpleSvgButton.IconHoverFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray9);

            // Horizontal layout: buttons keep their template size and three of them get a 1-pixel
            // right gap. Each separator becomes a 1x14 vertical bar with 5 pixels on either side.
            if (_isHorizontalDisplay)
            {
                _cixiBtn.Margin = new Thickness(0, 0, 1, 0);
                _crossPeriodBtn.Margin = new Thickness(0, 0, 1, 0);
                _visibleBtn.Margin = new Thickness(0, 0, 1, 0);

                _rectangle1.Width = 1;
                _rectangle1.Height = 14;
                _rectangle1.Margin = new Thickness(5, 0, 5, 0);
                _rectangle2.Width = 1;
                _rectangle2.Height = 14;
                _rectangle2.Margin = new Thickness(5, 0, 5, 0);
                _rectangle3.Width = 1;
                _rectangle3.Height = 14;
                _rectangle3.Margin = new Thickness(5, 0, 5, 0);
                _illustrateBtn.Visibility = Visibility.Collapsed;
                //是否显示小红点
                string configInfo = DrawlineConfigSetting.GetInitProfile(DrawlineConfigNames.MeasureToolRedPointVisible);
                // The red dot shows unless the config holds exactly "false", which the measure
                // button writes on first use.
                if (string.IsNullOrEmpty(configInfo) || configInfo != "false")
                {
                    // A 4x4 dot whose fill and stroke use the same brush, read from the theme when
                    // the dot is made.
                    RedPoint = new Ellipse()
                    {
                        Height = 4,
                        Width = 4,
                        Visibility = Visibility.Visible
                    };
                    RedPoint.Fill = Theme.Brushes[BrushKeys.Red6];
                    RedPoint.Stroke = Theme.Brushes[BrushKeys.Red6];
                    // The negative margin draws the dot over the corner of the measure button
                    // placed just before it.
                    RedPoint.Margin = new Thickness(-12, -8, 0, 0);
                }
            }
            else
            {
                // Vertical layout: the buttons below get a 28x20 size with a 16-pixel icon to fit
                // the 28-pixel-wide toolbar. Separators become 28x1 horizontal bars with 5 pixels
                // above and below.
                _moreBtn.Width = 28;
                _moreBtn.Height = 20;
                _moreBtn.IconWidth = 16;
                _moreBtn.IconHeight = 16;
                _moreBtn.Margin = new Thickness(0, 2, 0, 2);
                _rectangle1.Width = 28;
                _rectangle1.Height = 1;
                _rectangle1.Margin = new Thickness(0, 5, 0, 5);

                _crossPeriodBtn.Width = 28;
                _crossPeriodBtn.Height = 20;
                _crossPeriodBtn.IconWidth = 16;
                _crossPeriodBtn.IconHeight = 16;
                _crossPeriodBtn.Margin = new Thickness(0, 2, 0, 2);

                _cixiBtn.Width = 28;
                _cixiBtn.Height = 20;
                _cixiBtn.IconWidth = 16;
                _cixiBtn.IconHeight = 16;
                _cixiBtn.Margin = new Thickness(0, 2, 0, 2);

                _lianXuBtn.Width = 28;
                _lianXuBtn.Height = 20;
                _lianXuBtn.IconWidth = 16;
                _lianXuBtn.IconHeight = 16;
                _lianXuBtn.Margin = new Thickness(0, 2, 0, 2);

                _rectangle2.Width = 28;
                _rectangle2.Height = 1;
                _rectangle2.Margin = new Thickness(0, 5, 0, 5);

                _hideBtn.Width = 28;
                _hideBtn.Height = 20;
                _hideBtn.IconWidth = 16;
                _hideBtn.IconHeight = 16;
                _hideBtn.Margin = new Thickness(0, 2, 0, 2);

                _visibleBtn.Width = 28;
                _visibleBtn.Height = 20;
                _visibleBtn.IconWidth = 16;
                _visibleBtn.IconHeight = 16;
                _visibleBtn.Margin = new Thickness(0, 2, 0, 2);

                _deleteBtn.Width = 28;
                _deleteBtn.Height = 20;
                _deleteBtn.IconWidth = 16;
                _deleteBtn.IconHeight = 16;
                _deleteBtn.Margin = new Thickness(0, 2, 0, 2);

                _illustrateBtn.Width = 28;
                _illustrateBtn.Height = 20;
                _illustrateBtn.IconWidth = 16;
                _illustrateBtn.IconHeight = 16;
                _illustrateBtn.Margin = new Thickness(0, 2, 0, 2);

                // The vertical toolbar has no measure tool.
                _measureBtn.Visibility = Visibility.Collapsed;
            }
        }

        //创建绘图工具栏控件
        private void CreateControl()
        {
            // The toolbar background follows the theme through a resource reference.
            SetResourceReference(Control.BackgroundProperty, BrushKeys.F1);
            // The grid splits the toolbar into regions, and spPanel holds the fixed buttons in
            // both layouts.
            Grid gridPanel = new Grid();
            StackPanel spPanel = new StackPanel();

            if (_isHorizontalDisplay)
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Center;
                //！！重要 : 如果高度写33，按钮会被漏出面板外，高度是18时真正画线工具控件的固定高度
                Height = 18;

                gridPanel.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                gridPanel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                gridPanel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(400, GridUnitType.Pixel) });

                spPanel.Orientation = System.Windows.Controls.Orientation.Horizontal;
                spPanel.Height = 18;
                spPanel.VerticalAlignment = System.Windows.VerticalAlignment.Center;

                // The user-picked line tools take the star column; the fixed tools take a
                // 400-pixel column.
                GridExtension.AddChild(gridPanel, _ziZhuButtonsPanel, 0, 0);
                GridExtension.AddChild(gridPanel, spPanel, 1, 0);
            }
            else
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                Width = 28;

                gridPanel.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                // Rows from top to bottom: 42 pixels for LocationBtn, a star row for the line
                // tools and 400 pixels for the fixed buttons.
                gridPanel.RowDefinitions.Add(new RowDefinition { Height = new GridLength(42, GridUnitType.Pixel) });
                gridPanel.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                gridPanel.RowDefinitions.Add(new RowDefinition { Height = new GridLength(400, GridUnitType.Pixel) });

                spPanel.Orientation = System.Windows.Controls.Orientation.Horizontal;
                spPanel.Height = 18;
                spPanel.VerticalAlignment = System.Windows.VerticalAlignment.Center;

                GridExtension.AddChild(gridPanel, LocationBtn, 0, 0);
                GridExtension.AddChild(gridPanel, _ziZhuButtonsPanel, 0, 1);
                GridExtension.AddChild(gridPanel, spPanel, 0, 2);

                _illustrateBtn.Visibility = System.Windows.Visibility.Visible;
            }
            // The fixed buttons are added in the same order in both layouts, with the plan-share
            // group between delete and the last separator.
            spPanel.Children.Add(_moreBtn);
            spPanel.Children.Add(_rectangle1);
            spPanel.Children.Add(_cixiBtn);
            spPanel.Children.Add(_crossPeriodBtn);
            spPanel.Children.Add(_lianXuBtn);
            spPanel.Children.Add(_rectangle2);
            spPanel.Children.Add(_hideBtn);
            spPanel.Children.Add(_visibleBtn);
            spPanel.Children.Add(_deleteBtn);
            // Must match the null check in CreateToolButton, since these three buttons exist only
            // when the plan-share service is set.
            if (DrawLineToolInit.Instance.DrawLinePlanShare != null)
            {
                spPanel.Children.Add(_planManagerBtn);
                spPanel.Children.Add(_planShareBtn);
                spPanel.Children.Add(_openCommunityBtn);
            }

            spPanel.Children.Add(_rectangle3);
            spPanel.Children.Add(_measureBtn);
            spPanel.Children.Add(_illustrateBtn);
            // The dot is added straight after the illustrate button, which is collapsed in the
            // horizontal layout, so it follows the measure button.
            if (_isHorizontalDisplay && RedPoint != null)
                spPanel.Children.Add(RedPoint);
            // Content is set last, once every region is filled. The visibility hook lets a hidden
            // toolbar close its share tip.
            Content = gridPanel;
            IsVisibleChanged += DrawLineControl_IsVisibleChanged;
        }

        /// <summary>
        /// 防止误操作删除画线，在默认路径下生成空白文件
        /// </summary>
        private void CreateXmlFile()
        {
            //存放XML文件路径
            string path = DrawLineCommon.DrawLineFolder + "\\config.ini";
            // Directory.CreateDirectory also creates any missing parent folders, and it does
            // nothing if the folder is already there.
            string folderPath = DrawLineCommon.DrawLineFolder + "\\";
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            // Creates an empty config.ini only when it is missing, so settings already in the file
            // are never overwritten.
            if (!File.Exists(path))
            {
                // File.Create returns an open stream; disposing it releases the file handle
                // straight away.
                File.Create(path).Dispose();
            }
        }

        /// <summary>
        /// Picks at most one tip, in priority order: the first-time tip when no share date is
        /// stored, the long-absence tip when the last share is over 30 days old, the line-count tip
        /// when the current chart has enough lines, otherwise none. Each shown tip also sends a
        /// show event. _planShareTipPopup is used without a null check, so callers must have
        /// created it.
        /// </summary>
        private void UpdatePlanShareTip()
        {
            string content = DrawlineConfigSetting.GetInitProfile(DrawlineConfigNames.SharePlanTime);
            // A missing value or "-1" means no share has been recorded, so the first-time tip is
            // shown; an unparsable date falls through to the line-count check.
            if (!string.IsNullOrEmpty(content) && content != "-1")
            {
                DateTime sharePlanTime;
                // The date is stored without a time, so it parses as midnight. A share stored 30
                // days ago therefore passes the strict 30-day test as soon as any part of the
                // current day has gone by, while 29 days plus some hours does not.
                if (DateTime.TryParse(content, out sharePlanTime))
                {
                    //距离上次分享一个月后，需要为用户展示该文案
                    if ((DrawLineToolInit.Instance.GetCurrentTime() - sharePlanTime).TotalDays > 30)
                    {
                        DrawlineCbasControl.SendShowHandler(new string[] { "画线", "气泡提示" });
                        _planShareTipPopup.TipText = PlanShareTip3;
                        _planShareTipPopup.IsOpen = true;
                        return;
                    }
                }

                // int.TryParse leaves count at 0 when the value is missing or unparsable, and the
                // floor below covers that case.
                content = DrawlineConfigSetting.GetInitProfile(DrawlineConfigNames.SharePlanCount);
                int count;
                int.TryParse(content, out count);
                // The line-count threshold is 100 per stored share count, with a floor of 100 when
                // the count is missing, unparsable or zero; a stored count of 3 needs 300 lines on
                // the current chart.
                int picCount = 100;
                if (count > 0)
                {
                    picCount = 100 * count;
                }
                //点赞、评论回复后需要再提示
                if (DrawlineManager.GetInstance().CurrentFunc != null
                   && DrawlineManager.GetInstance().CurrentFunc.GraphicsList.Count >= picCount)
                {
                    DrawlineCbasControl.SendShowHandler(new string[] { "画线", "气泡提示" });
                    _planShareTipPopup.TipText = PlanShareTip2;
                    _planShareTipPopup.IsOpen = true;
                    return;
                }
            }
            else
            {
                DrawlineCbasControl.SendShowHandler(new string[] { "画线", "气泡提示" });
                _planShareTipPopup.TipText = PlanShareTip1;
                _planShareTipPopup.IsOpen = true;
            }

        }

        private void InitDrawlineShareManagerWindow()
        {
            // The window is static and shared by all toolbars. Each toolbar that exists when it is
            // created subscribes so it can uncheck its manager button on close.
            if (_drawLinePlanManagerWindow == null)
            {
                _drawLinePlanManagerWindow = new PlanManagerWindow();
                foreach (DrawLineControl drawLineControl in DrawlineManager.GetInstance().DrawLineControls)
                {
                    _drawLinePlanManagerWindow.IsVisibleChanged += drawLineControl.DrawLinePlanManagerWindow_IsVisibleChanged;
                }
                _drawLinePlanManagerWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        /// <summary>
        /// 显示分享方案管理窗口
        /// </summary>
        private void ShowDrawLineShareManagerWindow()
        {
            // Makes sure the shared window exists, ties its owner to the current chart's window,
            // shows it if hidden, brings it forward and loads the current chart into the view
            // model. If any step throws, the catch path unhooks every toolbar from the old window,
            // drops it, builds a new one and runs the steps again. Calling Show on a closed WPF
            // window throws, which is one way to reach that path.
            try
            {
                InitDrawlineShareManagerWindow();
                if (_drawLinePlanManagerWindow != null)
                {
                    SetDrawLinePlanManagerWindowOwner(DrawlineManager.GetInstance().CurrentFunc);
                    // Show is skipped for a window that is already visible; Activate then brings
                    // it to the front either way.
                    if (_drawLinePlanManagerWindow.Visibility != Visibility.Visible)
                    {
                        _drawLinePlanManagerWindow.Show();
                    }
                    _drawLinePlanManagerWindow.Activate();
                    PlanManagerVM.GetInstance().InitPlanManager(DrawlineManager.GetInstance().CurrentFunc, true);
                }
            }
            catch
            {
                // Unhooks the toolbars in the manager's current list; the fresh window is then
                // hooked to that same list inside InitDrawlineShareManagerWindow.
                foreach (DrawLineControl drawLineControl in DrawlineManager.GetInstance().DrawLineControls)
                {
                    _drawLinePlanManagerWindow.IsVisibleChanged -= drawLineControl.DrawLinePlanManagerWindow_IsVisibleChanged;
                }
                _drawLinePlanManagerWindow = null;
                InitDrawlineShareManagerWindow();
                SetDrawLinePlanManagerWindowOwner(DrawlineManager.GetInstance().CurrentFunc);
                _drawLinePlanManagerWindow.Show();
                PlanManagerVM.GetInstance().InitPlanManager(DrawlineManager.GetInstance().CurrentFunc, true);
            }
        }

        // 设置分享方案窗口的owner窗口， 用于比如在缩放情况下 能被隐藏
        private void SetDrawLinePlanManagerWindowOwner(DrawLineChartFunction func)
        {
            if (_drawLinePlanManagerWindow != null && func != null)
            {
                // The owner is the window holding the chart, so the manager window hides with it,
                // for example when that window is minimized.
                Window ownerWindow = Window.GetWindow(func.CurrentCanvas);
                if (ownerWindow != null)
                {
                    // Closing is hooked only when the owner changes, so the same window is never
                    // hooked twice.
                    if (_drawLinePlanManagerWindow.Owner == null || ownerWindow != _drawLinePlanManagerWindow.Owner)
                    {
                        _drawLinePlanManagerWindow.Owner = ownerWindow;
                        ownerWindow.Closing += Owner_Closing;
                    }
                }
                else
                {
                    // A chart that is not in a window falls back to the application's main window.
                    _drawLinePlanManagerWindow.Owner = Application.Current.MainWindow;
                }
            }
        }

        /// <summary>
        /// Hooked on each new owner window by SetDrawLinePlanManagerWindowOwner.
        /// </summary>
        private void Owner_Closing(object sender, CancelEventArgs e)
        {
            if (_drawLinePlanManagerWindow != null)
            {
                // The owner is cleared before the owning window closes so the shared manager
                // window outlives it and is only hidden.
                _drawLinePlanManagerWindow.Owner = null;
                _drawLinePlanManagerWindow.Hide();
            }
        }

        #region 分享绘图方案

        private void CreateShareTipPopup(string tip)
        {
            // The popup is created once per process, because _shareTipFirstLoad is static and is
            // cleared here. Controls created later keep a null popup and never show the tip.
            if (_shareTipFirstLoad)
            {
                _planShareTipPopup = new RectWithArrowTipPopup(tip, true);
                _planShareTipPopup.CloseBtn_Click += PlanShareTipPopup_Closed;
                // Anchored to this toolbar's share button, so the tip points at the toolbar that
                // created it even after another toolbar becomes current.
                _planShareTipPopup.PlacementTarget = _planShareBtn;
                // Re-enables the reminder for the newly created popup.
                _planShareTipShow = true;
                _shareTipFirstLoad = false;
            }
        }

        private void SaveShareTipRecord()
        {
            // The share count is stored only when the line-count tip was the one last shown; the
            // date is stored every time.
            if (_planShareTipPopup != null
                && _planShareTipPopup.TipText == PlanShareTip2
                && DrawlineManager.GetInstance().CurrentFunc != null)
            {
                // Count is the next multiple of 100 the tip waits for; 250 lines gives 250/100+1 =
                // 3, so the tip returns only at 300 lines or more.
                int count = DrawlineManager.GetInstance().CurrentFunc.GraphicsList.Count / 100 + 1;
                DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.SharePlanCount, string.Format("{0}", count));
            }
            // The date is saved as yyyy-MM-dd, the form UpdatePlanShareTip reads back with
            // DateTime.TryParse.
            DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.SharePlanTime, DrawLineToolInit.Instance.GetCurrentTime().ToString("yyyy-MM-dd"));
        }

        /// <summary>
        /// Builds and sends a share request. It screenshots the current chart to a file, reads the
        /// file as Base64 and takes the first and last data times. It then collects every shareable
        /// line from matching charts as XML fragments, fills a share model with names fetched from
        /// the service, and opens the share window with the model's JSON. Exceptions are logged and
        /// uploaded, not rethrown, so the awaiting click handler goes on to uncheck its button.
        /// </summary>
        private async Task DrawLineShare()
        {
            try
            {
                // Sharing needs the service, a current chart with a local plan applied and a
                // security, and sharing enabled by the service; otherwise nothing happens.
                if (DrawLineToolInit.Instance.DrawLinePlanShare != null
                    && DrawlineManager.GetInstance().CurrentFunc != null
                    && DrawlineManager.GetInstance().CurrentFunc.IsAppliedLocalPlan
                    && DrawlineManager.GetInstance().CurrentFunc.CurrentSecurity != null
                    && DrawLineToolInit.Instance.DrawLinePlanShare.DrawLineShareEnable())
                {
                    var curfunc = DrawlineManager.GetInstance().CurrentFunc;
                    var security = DrawlineManager.GetInstance().CurrentFunc.CurrentSecurity;
                    // picPath is the full path where the screenshot is looked for. Both name calls
                    // use the same period id, empty slot, "Local" and "png".
                    string picPath = DrawlinePlanShareManager.GetInstance().GetSharedPlanFilePath(security.Market + "", security.Code + "", curfunc.GetPeriodID(true).ToString(), String.Empty, "Local", "png");
                    string securityFolderPath = DrawlinePlanShareManager.GetInstance().GetSecurityFolderPath(security.Market + "", security.Code + "");
                    string managerFileName = DrawlinePlanShareManager.GetInstance().GetSharedPlanFileName(curfunc.GetPeriodID(true).ToString(), string.Empty, "Local", "png");
                    // The screenshot goes to the security folder under the same name that picPath
                    // builds, so the check below finds it.
                    curfunc.ScreenShot(securityFolderPath, managerFileName);
                    // A missing screenshot file ends the share without a message.
                    if (File.Exists(picPath))
                    {
                        //获取截图  
                        byte[] tempByte = File.ReadAllBytes(picPath);
                        // 转换成Base64  
                        string image = Convert.ToBase64String(tempByte);
                        // An empty picture or an empty data range cancels the share without a
                        // message.
                        if (string.IsNullOrEmpty(image))
                            return;
                        // Both times stay empty when the chart has no data points, and the check
                        // below then stops the share.
                        string startTime = string.Empty;
                        string endTime = string.Empty;
                        string format = "yyyy-MM-dd HH:mm:ss";//日期格式
                        // Candle charts take the first and last candle, other charts the cached
                        // trend replies. Times use the 24-hour pattern above, so 2 pm is written
                        // as 14:00:00.
                        if (curfunc.IsCandle())
                        {
                            var candle = curfunc.DataProvider.CandleDataCollection.GetCandleSeriesData();
                            if (candle.points != null && candle.points.Count > 0)
                            {
                                startTime = candle.points[0].date_time.ToString(format);
                                endTime = candle.points[candle.points.Count - 1].date_time.ToString(format);
                            }
                        }
                        else
                        {
                            var list = curfunc.DataProvider.TrendDataCollection.GetCachedTrendRepliedData();
                            if (list != null && list.Count > 0)
                            {
                                startTime = list[0].date_time.ToString(format);
                                endTime = list[list.Count - 1].date_time.ToString(format);
                            }
                        }

                        if (string.IsNullOrEmpty(startTime) || string.IsNullOrEmpty(endTime))
                            return;
                        //实例化画线XML文件
                        XmlDocument xmlDoc = new XmlDocument();
                        // The document serves only as a factory and scratch parent for line
                        // elements. Each line keeps just its own OuterXml, so the declaration
                        // never reaches the share model.
                        xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", ""));
                        XmlElement linesElement = xmlDoc.CreateElement("DrawLineData");
                        xmlDoc.AppendChild(linesElement);
                        List<SharedDrawlineXMLData> lines = new List<SharedDrawlineXMLData>();
                        foreach (var fun in DrawlineManager.GetInstance().DrawLineChartFunctions)
                        {
                            bool isSucceed = false;
                            // Lines come from every visible chart of the same security that shares
                            // the current chart's data collection, so lines on all indicator panes
                            // of one view are included.
                            if (fun.CurrentCanvas.IsVisible && fun.CurrentSecurity == curfunc.CurrentSecurity)
                            {
                                if (curfunc.IsCandle())
                                {
                                    if (fun.DataProvider.CandleDataCollection == curfunc.DataProvider.CandleDataCollection)
                                        isSucceed = true;
                                }
                                else
                                {
                                    if (fun.DataProvider.TrendDataCollection == curfunc.DataProvider.TrendDataCollection)
                                        isSucceed = true;
                                }
                            }
                            if (isSucceed)
                            {
                                // The page id is worked out once per matching chart, from its
                                // candle or trend type and its indicator key, and then stamped on
                                // each line taken from that chart.
                                var page = IndicatorKeyHelper.GetInditorID(fun.IsCandle(), fun.IndicatorKey);
                                foreach (var item in fun.GraphicsList)
                                {
                                    if(item.Shareable)
                                    {
                                        var lins = new SharedDrawlineXMLData();
                                        lins.Page = page; 
                                        // LineType carries the graphic's ID.
                                        lins.LineType = item.ID;
                                        XmlElement lineElement = xmlDoc.CreateElement(DrawlineConfigNames.DrawLine);
                                        linesElement.AppendChild(lineElement);
                                        //置空选中框
                                        item.IsSelected = false;
                                        // The graphic is unselected on the chart itself, not only
                                        // in the output, before its node is written.
                                        DrawLineCommon.SetDrawlineNodeValue(xmlDoc, lineElement, item, null);
                                        if (!string.IsNullOrEmpty(lineElement.OuterXml))
                                        {
                                            lins.XmlData = lineElement.OuterXml;
                                            lines.Add(lins);
                                        }
                                    }
                                }
                            }
                        }

                        // With no line collected, the no-line tip is shown instead of the share
                        // window.
                        if (lines.Count > 0)
                        {
                            //打开编译页，开始分享并且覆盖掉此方案
                            DrawLineShareInfoModel drawLineShareInfo = new DrawLineShareInfoModel
                            {
                                CodeName = 
                                    await DrawLineToolInit.Instance.DrawLinePlanShare.GetSecurityNameAsync(security),
                                Code = curfunc.CurrentSecurity.Code + ""
                        };

                            drawLineShareInfo.Market = curfunc.CurrentSecurity.Market + "";
                            // MarketNumber stays empty when the market's old id is zero or
                            // negative.
                            drawLineShareInfo.MarketNumber = curfunc.CurrentSecurity.Market.Info.OldID > 0 ? curfunc.CurrentSecurity.Market.Info.OldID + "" : string.Empty;
                            // Period is the numeric id from GetPeriodID(true); PeriodName is the
                            // name from GetPeriod().
                            drawLineShareInfo.Period = curfunc.GetPeriodID(true);
                            drawLineShareInfo.PeriodName = curfunc.GetPeriod().name;
                            drawLineShareInfo.StartTime = startTime;
                            drawLineShareInfo.EndTime = endTime;
                            drawLineShareInfo.Picture = image;
                            // The awaits resume on the UI thread, because a WPF click handler runs
                            // under the dispatcher's synchronization context, so the UI calls that
                            // follow are made there.
                            drawLineShareInfo.VarietyCode = await DrawLineToolInit.Instance.DrawLinePlanShare.GetVarityCodeAsync(security);
                            drawLineShareInfo.VarietyName = await DrawLineToolInit.Instance.DrawLinePlanShare.GetVarityNameAsync(security);
                            drawLineShareInfo.BizType = DrawlineUtil.GetMarketType(security);
                            drawLineShareInfo.Lines = lines;
                            // An empty JSON result skips both the share window and the publish
                            // page action.
                            var strpar = JsonHelper.SerializeObjectByModel(drawLineShareInfo);
                            if (!string.IsNullOrEmpty(strpar))
                            {
                                DrawLineToolInit.Instance.DrawLinePlanShare.OpenDrawLineShareWindow("画线分享", "OpenDrawLineShareEditorUrl", strpar, DrawlineManager.GetInstance().CurrentFunc.CurrentSecurity);
                                DrawlineCbasControl.SendActionInPage(new string[] { "画线", "画线分享", "发布" });
                            }
                        }
                        else
                        {
                            DrawLineToolInit.Instance.ShowTipOnMainWindow(NoDrawLineTip);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The error goes to the log and to the upload service, and the caller sees normal
                // completion.
                LogHelper.Quote.LogError("Draw Line shared error:" + e.ToString());
                DrawLineToolInit.Instance.UploadException("画线", "分享", e, "");

            }

        }
        #endregion

        /// <summary>
        /// Builds a line-tool button: 30x18 with a 12-pixel icon and a 1-pixel right gap, themed
        /// with the same resource keys as the fixed buttons. Name holds the config key, which
        /// UnCheckZiZhuButton and the graffiti check compare against. The tooltip is the display
        /// name from AllZiZhuDic, and a key with no icon entry throws KeyNotFoundException.
        /// </summary>
        private SimpleSvgButton CreateSimpleSvgButton(string key, string name)
        {
            SimpleSvgButton btn = new SimpleSvgButton
            {
                Name = key,
                IconWidth = 12,
                IconHeight = 12,
                Width = _buttonWidth,
                Height = _buttonHeight,
                Margin = new Thickness(0, 0, 1, 0),
                ToolTip = name
            };
            btn.SetResourceReference(SimpleSvgButton.MainBorderBackgroudProperty, _buttonBackgroundBrushKey);
            btn.SetResourceReference(SimpleSvgButton.MainBorderHoverBackgroudProperty, _buttonMouseEnterBackgroundBrushKey);
            btn.SetResourceReference(SimpleSvgButton.MainBorderDisabledBackgroudProperty, _buttonDisableBackgroundBrushKey);
            btn.SetResourceReference(SimpleSvgButton.IconFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray8);
            btn.SetResourceReference(SimpleSvgButton.IconHoverFillProperty, Privotec.DrawLineTool.UI.BrushKeys.Gray9);
            // "chengya" has no icon of its own and uses the straight-line icon; the button keeps
            // the "chengya" name.
            if (key == "chengya")
            {
                key = DrawlineConfigNames.StraightLine;
            }
            btn.MainIconGeometryKey = DrawlineConfigSetting.AllNameGeometryDic[key];
            return btn;
        }

        #endregion

        #region public function

        //根据传入的key加载不同工具线
        public void ReLoadLineBtnGroup(List<string> linesKey)
        {
            // An empty key list keeps the current buttons rather than clearing the panel.
            if (linesKey.Count > 0)
            {
                // Emptying the panel first lets cached buttons be added back, since a WPF element
                // can have only one parent.
                _ziZhuButtonsPanel.Children.Clear();
                BtnZiZhuList.Clear();
                foreach (var itemKey in linesKey)
                {
                    SimpleSvgButton targetBtn;
                    // Buttons are cached by key, so reloading reuses them with their handlers.
                    // Keys missing from AllZiZhuDic are skipped.
                    bool isLineExist = AllZiZhuButtonDic.TryGetValue(itemKey, out targetBtn);
                    if (isLineExist)
                    {
                        BtnZiZhuList.Add(targetBtn);
                        _ziZhuButtonsPanel.Children.Add(targetBtn);
                    }
                    else
                    {
                        string toolName;
                        bool keyToName = DrawlineConfigSetting.AllZiZhuDic.TryGetValue(itemKey, out toolName);
                        if (keyToName)
                        {
                            SimpleSvgButton btn = CreateSimpleSvgButton(itemKey, toolName);
                            // Only a newly made button gets the handler; a cached one keeps the
                            // handler attached when it was made, so no button is wired twice.
                            btn.MouseDown += ZiZhuButton_MouseDown;
                            BtnZiZhuList.Add(btn);
                            _ziZhuButtonsPanel.Children.Add(btn);
                            AllZiZhuButtonDic.Add(itemKey, btn);
                        }
                    }
                }
            }
        }

        //重置画线工具按钮的状态
        public void ResetButtonCheckedState()
        {
            // Clears any checked line tool across toolbars through the manager before the toggles
            // are restored.
            DrawlineManager.GetInstance().UnCheckZiZhuButton("");
            // Restores toggle buttons from the shared manager state; this only ever checks them,
            // never unchecks.
            if (DrawlineManager.GetInstance().IsCixiState) _cixiBtn.IsChecked = true;
            if (DrawlineManager.GetInstance().EnableCrossPeriodDrawline) _crossPeriodBtn.IsChecked = true;
            if (DrawlineManager.GetInstance().IsContinueState) _lianXuBtn.IsChecked = true;
            // When the manager reports the lines as hidden, the show button takes the place of the
            // hide button.
            if (!DrawlineManager.GetInstance().IsVisibleState)
            {
                _visibleBtn.Visibility = Visibility.Visible;
                _hideBtn.Visibility = Visibility.Collapsed;
            }

            // The manager button is checked to match an open shared window, for example when a
            // toolbar loads while a click on another toolbar has opened it.
            if (_drawLinePlanManagerWindow != null && _planManagerBtn != null && _drawLinePlanManagerWindow.IsVisible)
            {
                _planManagerBtn.IsChecked = true;
            }
        }

        //主页面跳转个股页面时，画线工具栏最后分享图片隐藏
        public void HideDrawlineShareButton()
        {
            // Hides all three plan-share buttons, plan manager included, whereas
            // SetDrawLineControlOwnerType and Shareable touch only the share and community
            // buttons.
            if (DrawLineToolInit.Instance.DrawLinePlanShare != null)
            {
                if (_openCommunityBtn != null)
                    _openCommunityBtn.Visibility = Visibility.Collapsed;
                if (_planManagerBtn != null)
                    _planManagerBtn.Visibility = Visibility.Collapsed;
                if (_planShareBtn != null)
                    _planShareBtn.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 自定义按钮改变后重载画线编辑工具栏按钮
        /// </summary>
        /// key="Graffiti"：自由画线
        /// key="chengya"：直线
        /// key="StraightLine"：趋势线
        /// key="FibonacciRetracement"：斐波那契线
        /// key="Channel"：平行通道
        /// key="BlackRibbon"：黑带通道
        /// key="HuiBan"：回归线
        /// key="Pitchfork"：撥叉线
        /// key="GanNPitchfork"：江恩叉
        public void LoadCutsomSelectedLineButton()
        {
            ReLoadLineBtnGroup(DrawlineConfigSetting.CustomDrawlinesKeys);
        }
        /// <summary>
        /// Every subscribed toolbar runs this when the window hides, unchecking its own manager
        /// button and sending the close page action, so with several toolbars that action is sent
        /// once per toolbar.
        /// </summary>
        public void DrawLinePlanManagerWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
            {
                if (_planManagerBtn != null)
                {
                    _planManagerBtn.IsChecked = false;   // 关闭分享方案窗口时勾选按钮互斥
                    DrawlineCbasControl.SendActionInPage(new string[] { "画线", "方案管理", "关闭" });
                    if (_drawLinePlanManagerWindow != null)
                    {
                        // Clears the owner on hide so a hidden window does not stay tied to a
                        // chart window that may close later.
                        _drawLinePlanManagerWindow.Owner = null;
                    }
                }
            }
        }

        //保证同一时间只能有一个按钮是开启的
        public void UnCheckZiZhuButton(string exceptBtnName)
        {
            // exceptBtnName keeps the tool that has just been checked, as the manager call in
            // ZiZhuButton_MouseDown needs right after toggling it on.
            foreach (var item in BtnZiZhuList)
            {
                // Stops after the first match, so this relies on at most one tool being checked
                // per toolbar.
                if (item.IsChecked && item.Name != exceptBtnName)
                {
                    item.IsChecked = false;
                    break;
                }
            }
        }
        #endregion

        public void SetDrawLineControlOwnerType(DrawLineControlOwnerType type)
        {
            // The K-line and time-share chart owners cannot share, so the share and community
            // buttons are hidden for them.
            if (type == DrawLineControlOwnerType.K线图 || type == DrawLineControlOwnerType.分时图)
            {
                //暂时只有特定的控件可以被分享，分享只限于画当前个股的画线方案（该方案只限于该个股的当前屏）
                if (_planShareBtn != null)
                    _planShareBtn.Visibility = Visibility.Collapsed;
                if (_openCommunityBtn != null)
                    _openCommunityBtn.Visibility = Visibility.Collapsed;
            }
            // Set after the buttons are hidden. A later Shareable = true on these owners leaves
            // them hidden, since that setter shows them only for Default.
            OwnerType = type;
        }

        /// <summary>
        /// Forwards a period change to the shared view model only while the window is shown. Any
        /// toolbar may forward it, unlike SetNewSecurity.
        /// </summary>
        public void SetPeriod(Security security, int periodID, Grid grid)
        {
            if (_drawLinePlanManagerWindow != null && _drawLinePlanManagerWindow.IsVisible)
            {
                PlanManagerVM.GetInstance().SetPeriod(security, periodID, grid);
            }
        }

        /// <summary>
        /// While the window is hidden the change is dropped; showing the window later loads the
        /// current chart through InitPlanManager.
        /// </summary>
        public void SetNewSecurity(Security security, int periodID, Grid grid)
        {
            if (_drawLinePlanManagerWindow != null && _drawLinePlanManagerWindow.IsVisible)
            {
                // Only the current toolbar passes a new security to the shared manager, so other
                // split screens do not overwrite it.
                if (DrawlineManager.GetInstance().CurrentControl != null && DrawlineManager.GetInstance().CurrentControl == this)
                {
                    PlanManagerVM.GetInstance().SetNewSecurity(security, periodID, grid);
                }
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the action synchronously on the UI thread and blocks the caller
        /// until it finishes; called from the UI thread, it runs inline. Nothing opens when no
        /// chart is current.
        /// </summary>
        public void OpenSharePlanManagerWindow(string marketId, string stockCode, string period)
        {
            // Runs on the UI thread, since the call may come from elsewhere.
            System.Windows.Application.Current.Dispatcher.Invoke(
                 new Action(() =>
                 {
                     if (DrawlineManager.GetInstance().CurrentFunc != null)
                     {
                         // The sync tells the other toolbars that the manager button is checked.
                         // It uses _planManagerBtn, which exists whenever _planShareBtn does.
                         if (_planShareBtn != null && !_planShareBtn.IsChecked)
                         {
                             DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(this, DrawlineControlStateType.SelectedChanged) { IsChecked = true, SelectedButtonName = _planManagerBtn.Name });
                         }
                         ShowDrawLineShareManagerWindow();
                     }
                 }));
        }
    }
}

/*
 * Hosts one shared popup that lists every drawing tool under whichever toolbar button opened it,
 * and turns a chosen tool name into the active ToolType on DrawlineManager. When the popup opens,
 * the list is sized to the space left in the host window. Picking an entry, pressing Escape or
 * clicking outside closes the popup, and closing unchecks the anchor button. InitDrawline handles
 * both picks from the popup and direct button clicks: it reports the action, arms the chart
 * functions to draw, clears selections and shows hidden drawings again. The freehand tool also
 * switches cross-period drawing off for a while and shows a one-time tip; closing the tip is saved
 * to the config.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows;
using Privotec.DrawLineTool.Util;
using Privotec.DrawLineTool.UI;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.Graphics;

namespace Privotec.DrawLineTool.UIControl
{
    /// <summary>
    /// 更多工具弹出框
    /// </summary>
    public class DrawlineAllToolPopup
    {
        /// <summary>
        /// Built once in the constructor. StaysOpen is false, so a click outside the popup closes
        /// it and raises Closed.
        /// </summary>
        Popup _popup;
        DrawlineAllToolControl _drawlineAllToolControl;
        /// <summary>
        /// The button the popup is anchored to. It is null until the first ShowAllDrawlineWindow
        /// call, is replaced on each call, and Popup_Closed unchecks it.
        /// </summary>
        SimpleSvgButton _moreButton;//更多按钮
        /// <summary>
        /// 自由画线快速创建气泡提示框
        /// </summary>
        RectangleTipPopup GraffitiTipPopup;

        #region 更多工具窗体
        /// <summary>
        /// 全部工具窗体
        /// </summary>
        private static DrawlineAllToolPopup _drawlineAllToolWindow;
        #endregion

        /// <summary>
        /// 跨周期按钮是否需要恢复
        /// </summary>
        private bool _crossLineState;

        /// <summary>
        /// 是否显示全部工具菜单
        /// </summary>
        public bool AllToolPopupVisible
        {
            get
            {
                // Reads and writes IsOpen directly. Setting it to true opens the popup under
                // PlacementTarget, so the target has to be set first, as ShowAllDrawlineWindow
                // does.
                return _popup.IsOpen;
            }
            set
            {
                _popup.IsOpen = value;
            }
        }

        /// <summary>
        /// 自由画线提示框---与配置绑定，控制显隐
        /// </summary>
        bool PupopConfigVisible = true;

        /// <summary>
        /// 自由画线提示框---与配置绑定，控制显隐
        /// </summary>
        public bool PupopCurrentVisible { get; set; } = true;

        /// <summary>
        /// 私有构造函数
        /// </summary>
        private DrawlineAllToolPopup()
        {
            // BorderMouseUp passes the picked tool name, which the handler forwards to
            // InitDrawline.
            _drawlineAllToolControl = new DrawlineAllToolControl();
            _drawlineAllToolControl.BorderMouseUp += _drawlineAllToolControl_BorderMouseUp;

            _popup = new Popup();
            _popup.PopupAnimation = PopupAnimation.Scroll;
            // Bottom placement puts the list directly under the anchor, which is why Popup_Opened
            // measures the free space from the anchor's top down.
            _popup.Placement = PlacementMode.Bottom;
            _popup.Child = _drawlineAllToolControl;
            _popup.Opened += Popup_Opened;
            // Being focusable, plus the Focus call in Popup_Opened, lets key presses reach the
            // popup so PreviewKeyDown can catch Escape.
            _drawlineAllToolControl.Focusable = true;
            _popup.PreviewKeyDown += _popup_KeyDown;
            _popup.StaysOpen = false;
            _popup.Closed += Popup_Closed;
            // If the config already holds "false", both flags are cleared and construction stops
            // here, so GraffitiTipPopup stays null. Every later use of it checks for null.
            if (DrawlineConfigSetting.GetInitProfile(DrawlineConfigNames.GraffitiStartTipVisible) == "false")
            {
                PupopConfigVisible = false;
                PupopCurrentVisible = false;
                return;
            }
            GraffitiTipPopup = new RectangleTipPopup("按住鼠标开始画线，松开鼠标结束画线");
            GraffitiTipPopup.Placement = PlacementMode.Bottom;
            GraffitiTipPopup.Closed += GraffitiTipPopup_Closed;

        }

        /// <summary>
        /// Returns the single shared instance and creates it on the first call. All callers
        /// therefore share the popup, the anchor button and the cross-period flag.
        /// </summary>
        public static DrawlineAllToolPopup GetInstance()
        {
            if (_drawlineAllToolWindow == null)
            {
                _drawlineAllToolWindow = new DrawlineAllToolPopup();
            }
            return _drawlineAllToolWindow;
        }

        /// <summary>
        /// Runs when the freehand tip closes. The first close with both flags true clears them,
        /// writes "false" to the config so later constructions skip the tip, and unsubscribes, so
        /// later closes do nothing. If PupopCurrentVisible was set to false from outside, the close
        /// is not saved.
        /// </summary>
        private void GraffitiTipPopup_Closed(object sender, EventArgs e)
        {
            //窗口展示时，首次弹出画线工具提示框，以后切换画线工具时，就不弹，然后将配置文件置为false
            if ((PupopConfigVisible == true) && (PupopCurrentVisible == true))
            {
                PupopConfigVisible = false;
                PupopCurrentVisible = false;
                DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.GraffitiStartTipVisible, "false");
                GraffitiTipPopup.Closed -= GraffitiTipPopup_Closed;
            }
        }

        /// <summary>
        /// 工具菜单打开后，控制更多工具窗体的高度
        /// </summary>
        private void Popup_Opened(object sender, EventArgs e)
        {
            // Moves focus into the list so that Escape is seen.
            _drawlineAllToolControl.Focus();
            //当前子窗体
            Window curWindow = Window.GetWindow(_popup.PlacementTarget);
            //画线主窗体大小
            var _targetLocation = _popup.PlacementTarget.TranslatePoint(new Point(0, 0), curWindow);
            // The free space is the window height minus the anchor's top offset in that window,
            // minus a margin of 40.
            var mainWindowHeight = curWindow.ActualHeight;

            // With free = height − Y − 40: a window of 900 and anchor Y of 100 give 760. A list
            // measuring 800 is cut to 760. A list of 500 fits, and because 760 is over 700 it is
            // set to 694. With a 600 window, the free 460 is used as it is. A list taller than the
            // free space is always cut to that space, even when the space is over 700.
            if (_drawlineAllToolControl.ActualHeight > (mainWindowHeight - _targetLocation.Y - 40))//工具窗体算出来的高度大于整体cs窗体高度
            {
                _drawlineAllToolControl.Height = mainWindowHeight - _targetLocation.Y - 40;
            }
            else if ((mainWindowHeight - _targetLocation.Y - 40) > 700)
            {
                _drawlineAllToolControl.Height = 694;
            }
            else
            {
                _drawlineAllToolControl.Height = mainWindowHeight - _targetLocation.Y - 40;

            }

        }

        private void _popup_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Escape is handled; any other key leaves the popup as it is.
            if (e.Key == Key.Escape)
            {
                AllToolPopupVisible = false;
            }
        }


        private void _drawlineAllToolControl_BorderMouseUp(string name)
        {
            try
            {
                // A null button makes the freehand tip, if it shows, anchor to the more button.
                InitDrawline(name, null);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("初始化新的画线出错，错误：" + ex.ToString());
            }
            finally
            {
                // The finally block closes the popup whether the tool started or threw. An
                // exception is only logged, not rethrown.
                AllToolPopupVisible = false;
            }
        }

        private void Popup_Closed(object sender, EventArgs e)
        {
            // Keeps the anchor toggle in step with the popup, whatever closed it.
            _moreButton.IsChecked = false;
        }

        /// <summary>
        /// 移除未完成的画线
        /// </summary>
        public void RemoveUnfinishLine()
        {
            // Acts only on the current chart function, and only while it is in the Drawing or
            // DrawingThirdPoint state; any other state leaves everything unchanged.
            if (DrawlineManager.GetInstance().CurrentFunc != null)
            {
                if (DrawlineManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.Drawing ||
          DrawlineManager.GetInstance().CurrentFunc.CurrentState == DrawLineState.DrawingThirdPoint)
                {
                    // The state is reset to None even if no selected graphic is found. Find
                    // returns only the first selected graphic, so at most one is removed before
                    // the canvas is redrawn.
                    DrawlineManager.GetInstance().CurrentFunc.CurrentState = DrawLineState.None;
                    var graphBase = DrawlineManager.GetInstance().CurrentFunc.GraphicsList.Find(x => x.IsSelected);
                    if (graphBase != null)
                    {
                        DrawlineManager.GetInstance().CurrentFunc.GraphicsList.Remove(graphBase);
                        DrawlineManager.GetInstance().CurrentFunc.RefreshDrawing();
                    }
                }
            }
        }

        /// <summary>
        /// 设置各工具气泡提示是否显示（辅图不显示）
        /// </summary>
        public void SetBtnBubbleVisible()
        {

            // Hands the decision entirely to the tool list control.
            _drawlineAllToolControl.CheckBtnBubbleVisible();
        }

        /// <summary>
        /// 显示工具菜单
        /// </summary>
        public void ShowAllDrawlineWindow(SimpleSvgButton button)
        {
            // Switching to a different anchor unchecks the old button, so only the current one
            // looks checked. Calling again with the same button leaves it checked.
            if (_moreButton != null && _moreButton != button)
            {
                _moreButton.IsChecked = false;
            }
            _moreButton = button;
            // The target is set before opening so that Popup_Opened measures against the new
            // button's position.
            _popup.PlacementTarget = button;

            // Opening is skipped if the popup is already open; this method never closes it.
            if (!AllToolPopupVisible)
            {
                AllToolPopupVisible = true;
            }
        }

        /// <summary>
        /// 初始化画图，并通知菜单选中事件
        /// </summary>
        /// <param name="name"></param>
        /// <param name="button"></param>
        public void InitDrawline(string name, Control button)
        {
            // Cross-period drawing switched off by an earlier freehand pick is turned back on
            // before the new tool is chosen, unless CancelState has cleared the flag since then.
            RestoreCrossLineButton();
            DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();//关闭工具栏
            // Pointer is the fallback. A name that matches none of the branches still updates the
            // manager and the chart states, with Pointer as the tool, and reports nothing.
            ToolType toolType = ToolType.Pointer;
            if (name == DrawlineConfigNames.StraightLine)
            {
                toolType = ToolType.StraightLine;
                // Each branch pairs one config name with one ToolType and reports through
                // SendActionInPage. The first and third arguments are the same in every branch;
                // only the middle label changes.
                DrawlineCbasControl.SendActionInPage("画线", "直线", "新建");
            }
            else if (name == DrawlineConfigNames.HalfLine)
            {
                toolType = ToolType.HalfLine;
                DrawlineCbasControl.SendActionInPage("画线", "射线", "新建");
            }
            else if (name == DrawlineConfigNames.XianDuan)
            {
                toolType = ToolType.Line;
                DrawlineCbasControl.SendActionInPage("画线", "线段", "新建");
            }
            else if (name == DrawlineConfigNames.Arrow)
            {
                toolType = ToolType.ArrowLine;
                DrawlineCbasControl.SendActionInPage("画线", "箭头线段", "新建");
            }
            else if (name == DrawlineConfigNames.ShuipPing)
            {
                toolType = ToolType.HorizonLine;
                DrawlineCbasControl.SendActionInPage("画线", "水平线", "新建");
            }
            else if (name == DrawlineConfigNames.ChuiZhi)//垂直线
            {
                toolType = ToolType.VerticalLine;
                DrawlineCbasControl.SendActionInPage("画线", "垂直线", "新建");
            }
            else if (name == DrawlineConfigNames.PingXing)
            {
                toolType = ToolType.ParallelLine;
                DrawlineCbasControl.SendActionInPage("画线", "平行线", "新建");
            }
            else if (name == DrawlineConfigNames.Channel)
            {
                toolType = ToolType.ChannelLine;
                DrawlineCbasControl.SendActionInPage("画线", "通道线", "新建");
            }
            else if (name == DrawlineConfigNames.Rectangel)
            {
                toolType = ToolType.Rectangle;
                DrawlineCbasControl.SendActionInPage("画线", "矩形", "新建");
            }
            else if (name == DrawlineConfigNames.Circle)
            {
                toolType = ToolType.Ellipse;
                DrawlineCbasControl.SendActionInPage("画线", "椭圆", "新建");
            }
            else if (name == DrawlineConfigNames.Period)
            {
                toolType = ToolType.PeriodLine;
                DrawlineCbasControl.SendActionInPage("画线", "等周期线", "新建");
            }
            else if (name == DrawlineConfigNames.FibPeriod)
            {
                toolType = ToolType.FibPeriodLine;
                DrawlineCbasControl.SendActionInPage("画线", "斐波那契周期线", "新建");
            }
            else if (name == DrawlineConfigNames.GoldenLine)
            {
                toolType = ToolType.GoldenSectionLine;
                DrawlineCbasControl.SendActionInPage("画线", "黄金分割线", "新建");
            }
            else if (name == DrawlineConfigNames.JiangEn)
            {
                toolType = ToolType.JiangEnAngleLine;
                DrawlineCbasControl.SendActionInPage("画线", "江恩角度线", "新建");
            }
            else if (name == DrawlineConfigNames.LangThree)
            {
                toolType = ToolType.Lang3Line;
                DrawlineCbasControl.SendActionInPage("画线", "三浪线", "新建");
            }
            else if (name == DrawlineConfigNames.LangFive)
            {
                toolType = ToolType.Lang5Line;
                DrawlineCbasControl.SendActionInPage("画线", "五浪线", "新建");
            }
            else if (name == DrawlineConfigNames.LangEight)
            {
                toolType = ToolType.Lang8Line;
                DrawlineCbasControl.SendActionInPage("画线", "八浪线", "新建");
            }
            else if (name == DrawlineConfigNames.AmplitudeRuler)
            {
                toolType = ToolType.AmplitudeRuler;
                DrawlineCbasControl.SendActionInPage("画线", "幅度尺", "新建");
            }
            else if (name == DrawlineConfigNames.TimeRuler)
            {
                toolType = ToolType.TimeRuler;
                DrawlineCbasControl.SendActionInPage("画线", "时间尺", "新建");
            }
            else if (name == DrawlineConfigNames.WaveRuler)
            {
                toolType = ToolType.WaveRuler;

                DrawlineCbasControl.SendActionInPage("画线", "波浪尺", "新建");
            }
            else if (name == DrawlineConfigNames.Speed)
            {
                toolType = ToolType.SpeedResistance;
                DrawlineCbasControl.SendActionInPage("画线", "速阻线", "新建");
            }
            else if (name == DrawlineConfigNames.Texticon)
            {
                toolType = ToolType.Text;
                DrawlineCbasControl.SendActionInPage("画线", "文本", "新建");
            }
            else if (name == DrawlineConfigNames.Pathline)
            {
                toolType = ToolType.PathLine;
                DrawlineCbasControl.SendActionInPage("画线", "折线", "新建");
            }
            else if (name == DrawlineConfigNames.FenceLine)
            {
                toolType = ToolType.FenceLine;
                DrawlineCbasControl.SendActionInPage("画线", "栅形线", "新建");
            }
            else if (name == DrawlineConfigNames.AndrewPichForkLine)
            {
                toolType = ToolType.AndrewPichforkLine;
                DrawlineCbasControl.SendActionInPage("画线", "安德鲁音叉线", "新建");
            }
            else if (name == DrawlineConfigNames.TargetMeasureLine)
            {
                toolType = ToolType.TargetMeasureLine;
                DrawlineCbasControl.SendActionInPage("画线", "度量目标线", "新建");
            }
            else if (name == DrawlineConfigNames.Truecircle)
            {
                toolType = ToolType.TrueCircle;
                DrawlineCbasControl.SendActionInPage("画线", "圆形", "新建");
            }
            else if (name == DrawlineConfigNames.NewboxLine)
            {
                toolType = ToolType.NewBoxLine;
                DrawlineCbasControl.SendActionInPage("画线", "箱体线", "新建");
            }
            else if (name == DrawlineConfigNames.ResistanceArchLine)
            {
                toolType = ToolType.ResistanceArchLine;
                DrawlineCbasControl.SendActionInPage("画线", "圆弧形", "新建");
            }
            else if (name == DrawlineConfigNames.Callout)
            {
                toolType = ToolType.Callout;
                DrawlineCbasControl.SendActionInPage("画线", "注释", "新建");
            }
            else if (name == DrawlineConfigNames.ArrowMarkup)
            {
                toolType = ToolType.ArrowMarkUp;
                DrawlineCbasControl.SendActionInPage("画线", "上涨箭头", "新建");
            }
            else if (name == DrawlineConfigNames.ArrowMarkdown)
            {
                toolType = ToolType.ArrowMarkDown;
                DrawlineCbasControl.SendActionInPage("画线", "下跌箭头", "新建");
            }
            else if (name == DrawlineConfigNames.ArrowMark)
            {
                toolType = ToolType.ArrowMarker;
                DrawlineCbasControl.SendActionInPage("画线", "趋势箭头", "新建");
            }
            else if (name == DrawlineConfigNames.Regressionline)
            {
                toolType = ToolType.RegressionTrend;
                DrawlineCbasControl.SendActionInPage("画线", "线性回归带", "新建");
            }
            else if (name == DrawlineConfigNames.Graffiti)
            {
                // Freehand drawing cannot span periods. If cross-period drawing is on, it is
                // switched off, the cross-period button is told to uncheck, a notice is shown, and
                // _crossLineState is set so RestoreCrossLineButton can switch it back on.
                if (DrawlineManager.GetInstance().EnableCrossPeriodDrawline)
                {
                    _crossLineState = true;
                    DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(this, DrawlineControlStateType.SelectedChanged)
                    {
                        IsChecked = false,
                        SelectedButtonName = DrawlineConfigNames.CrossPeriodTool
                    });

                    DrawlineManager.GetInstance().EnableCrossPeriodDrawline = false;
                    DrawLineToolInit.Instance.ShowTipOnMainWindow("自由画线不支持跨周期!");

                }
                toolType = ToolType.Graffiti;
                DrawlineCbasControl.SendActionInPage("画线", "自由画线", "新建");

                //自由画线快速创建气泡提示框
                if ((PupopConfigVisible == true) && (null != GraffitiTipPopup)) //不与现有状态冲突就独立使用配置控制
                {
                    PupopCurrentVisible = true;
                    if (button != null)
                    {
                        GraffitiTipPopup.PlacementTarget = button;
                    }
                    else
                    {
                        GraffitiTipPopup.PlacementTarget = _moreButton;
                    }
                    GraffitiTipPopup.IsOpen = true;
                }
            }
            else if (name == DrawlineConfigNames.PercentageLine)
            {
                toolType = ToolType.PercentageLine;

                DrawlineCbasControl.SendActionInPage("画线", "百分比回撤线", "新建");

            }
            else if (name == DrawlineConfigNames.Triangle)
            {
                toolType = ToolType.Triangle;

                DrawlineCbasControl.SendActionInPage("画线", "三角形", "新建");

            }
                else if (name == DrawlineConfigNames.BullProfitLossLine)
            {
                toolType = ToolType.BullProfitLine;

                DrawlineCbasControl.SendActionInPage("画线", "多头盈亏线", "新建");

            }
            else if (name == DrawlineConfigNames.BearProfitLossLine)
            {
                toolType = ToolType.BearProfitLine;

                DrawlineCbasControl.SendActionInPage("画线", "空头盈亏线", "新建");
            }
            else if (name == DrawlineConfigNames.FlagChannelLine)
            {
                toolType = ToolType.FlagChannelLine;

                DrawlineCbasControl.SendActionInPage("画线", "旗形通道线", "新建");
            }
            // Setting the tool type alone is not enough; each chart function's state decides
            // whether it begins a drawing.
            DrawlineManager.GetInstance().ToolType = toolType;
            foreach (DrawLineChartFunction item in DrawlineManager.GetInstance().DrawLineChartFunctions)
            {
                //辅图过滤：线性回归带、多空盈亏线、箱体线不支持副图
                if (item.IsDeputyChart && (toolType == ToolType.RegressionTrend || toolType == ToolType.BearProfitLine || toolType == ToolType.BullProfitLine || toolType ==ToolType.NewBoxLine))
                {
                    item.CurrentState = DrawLineState.None;
                    continue;
                }
                item.CurrentState = DrawLineState.ButtonClickNotStart;

            }

            foreach (DrawLineChartFunction item in DrawlineManager.GetInstance().DrawLineChartFunctions)
            {
                if (item.CurrentCanvas.IsVisible)
                {
                    // Selections are cleared only on visible canvases, and each of those is
                    // redrawn, so no earlier shape stays highlighted while the new one is drawn.
                    item.GraphicsList.ForEach(m =>
                    {
                        m.IsSelected = false;
                    });
                    item.RefreshDrawing();
                }
            }
            // Starting a tool while drawings are hidden shows them all again. It then tells the
            // linked controls that visibility changed and saves the shown state so the config
            // matches.
            if (!DrawlineManager.GetInstance().IsVisibleState)//当前画线隐藏状态
            {
                DrawlineManager.GetInstance().ShowAllDrawlines();
                DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(null, DrawlineControlStateType.DrawlineVisibleChanged) { IsVisible = true });
                DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.Visible, DrawlineConfigNames.Visible);//记录当前显示隐藏状态
            }
        }

        /// <summary>
        /// 恢复跨周期按钮状态
        /// </summary>
        public void RestoreCrossLineButton()
        {
            // Does nothing unless a freehand pick switched cross-period drawing off. Otherwise it
            // turns cross-period drawing back on, checks the button again and clears the flag, so
            // the restore runs once.
            if (_crossLineState)
            {
                DrawlineManager.GetInstance().EnableCrossPeriodDrawline = true;
                DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(this, DrawlineControlStateType.SelectedChanged)
                {
                    IsChecked = true,
                    SelectedButtonName = DrawlineConfigNames.CrossPeriodTool
                });
                _crossLineState = false;
            }
        }
        /// <summary>
        /// 取消素描画线状态的恢复（在创建了新的画线后）
        /// </summary>
        public void CancelState()
        {
            // With the flag cleared, the next InitDrawline leaves cross-period drawing as it is
            // instead of restoring it.
            _crossLineState = false;
        }
        /// <summary>
        /// 隐藏素描画线气泡提示
        /// </summary>
        public void HideGraffitiPopup()
        {
            // The tip popup is null when the config disabled it at construction, so nothing is
            // done then. Closing an open tip raises Closed, and on the first run that handler
            // saves the dismissal.
            if (null != GraffitiTipPopup)
            {
                GraffitiTipPopup.IsOpen = false;
            }
        }
    }
}

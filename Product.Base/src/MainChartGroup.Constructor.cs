using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Flight.Base;
using Privotec.Cbas;
using Privotec.CompositeControl;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.Sdk.QuoteReplay;
using Privotec.UI;
using Privotec.UI.Controls;

namespace Product.Base
{
    /// <summary>
    /// The main chart group's construction (no known one; this one is chosen here): the parts its other
    /// files use from the start (bar, panels, icons, menus, period boxes), built empty; InitView
    /// assembles them.
    /// </summary>
    public partial class MainChartGroup
    {
        public MainChartGroup(LayoutWindow ownerWindow, ChartDisplayContext displayContext = null)
        {
            _ownerWindow = ownerWindow;
            _chartContext = displayContext;
            // GetHashCode is folded into the radio-button group name so that two chart groups in
            // the same window do not share one radio group.
            _radioBtnGroupName = "MainChartGroup" + GetHashCode();
            _btnList = new List<PrivotecTag>();
            _groupControlList = new List<UIElement>();
            _menuItems = new List<DiyMenuItem>();
            // The custom period starts at Period._bad_value.
            _diyPeriod = Period._bad_value;

            // With LastChildFill set, the last child added to this panel takes up all the space
            // left over.
            _chartMainPanel = new DockPanel { LastChildFill = true };
            _chartTabBar = new DockPanel { LastChildFill = true, Height = 26 };
            _periodPanel = new DockPanel();
            _rightPanel = new DockPanel();
            // LastChildFill is off, so every child keeps its own size and none is stretched.
            _midPanel = new DockPanel { LastChildFill = false };
            // The draw-line border starts collapsed and takes no layout space until it is made
            // visible.
            _drawlineControlBorder = new Border { Visibility = Visibility.Collapsed };
            ControlGrid = new Grid();

            _ImageLeft = "GeometryGroup.ArrowLeft";
            _ImageRight = "GeometryGroup.ArrowRight";
            _drawlineIcon = new PrivotecIcon("GeometryGroup.DrawLine");
            _warnLineIcon = new PrivotecIcon("GeometryGroup.WarnLine");
            _tradeLineIcon = new PrivotecIcon("GeometryGroup.TradeLine");
            _screenShotIcon = new PrivotecIcon("GeometryGroup.ScreenShot");
            _moreOptionIcon = new PrivotecIcon("GeometryGroup.MoreOption");
            _chartLinkIcon = new PrivotecIcon("GeometryGroup.ChartLink");
            _imgFullscreenOpen = new PrivotecIcon("GeometryGroup.FullScreenOpen");
            _imgFullscreenClose = new PrivotecIcon("GeometryGroup.FullScreenClose");
            _fullscreenButton = new Label { Padding = new Thickness(2, 0, 2, 0) };

            _moreOptionContextMenu = new ContextMenu();
            _indicatorSelectMenuItem = new MultipleSelectMenuItem { Header = "指标栏" };
            _crossFloatMenuItem = new MultipleSelectMenuItem { Header = "十字光标浮窗" };
            _trendBSMenuItem = new MenuItem { Header = "分时买卖点" };
            _candleBSMenuItem = new MenuItem { Header = "K线买卖点" };

            _trendComboBox = new DualDisplayComboBox { MinWidth = 48 };
            _cmbPeriod = new DualDisplayComboBox { MinWidth = 48 };
            _cmbPeriodTag = new PrivotecTag { Margin = new Thickness(2), Padding = new Thickness(0) };
            // StaysOpen false makes the popup close when a click lands outside it.
            _morePeriodDropDownPopup = new Popup { StaysOpen = false };
            _morePeriodSelector = new StackPanel();
            _multiPeriodPop = new Popup { StaysOpen = false };
            // This fires once, 300 ms after each Start, because AutoReset is off. Elapsed runs on
            // a thread-pool thread, not the UI thread.
            _multiTimer = new Timer(300) { AutoReset = false };
            _btnDiy = new Button { Content = "自定义", Margin = new Thickness(4, 2, 4, 2) };
            _btnOk = new Button { Content = "确定", Margin = new Thickness(4, 2, 4, 2) };
        }

        /// <summary>
        /// The trade-line icon: the chart takes the trade line as the trade draw-line hotkey does
        /// (not while the window replays quotes).
        /// </summary>
        private Task OpenIndicatorConfig()
        {
            // Trade-line drawing is refused while this window replays quotes. The user only gets a
            // tip and nothing is sent.
            if (QuoteReplayManager.GetCurrentWindowReplayStatus(_ownerWindow.ID))
            {
                QuoteReplayManager.ShowUnsupportedTip("回放中暂不支持画线下单");
                return Task.CompletedTask;
            }
            // The hotkey goes to the chart group first, and then the Cbas action is recorded.
            SendShortCutToChartGroup(HotkeyEnum.TradeDrawLine, null);
            CbasControl.SendActionInPage(25044, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "画线下单");
            return Task.CompletedTask;
        }
    }
}

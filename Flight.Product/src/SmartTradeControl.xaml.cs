/*
 * Hosts a selectable smart-trade strategy editor. A type change in the select control swaps in a
 * strategy control, cached per type in _strategyControls, and TradeConfig points at whichever one
 * smartTradeControl shows. Layout depends on OriSource and on whether SetHorizontalStyle or
 * SetVerticalStyle was last called, and SizeChanged rescales the widths afterwards. When
 * ActivityManager.IsSupportSmartTrade is false, a selected strategy other than TimeSlicing is
 * blurred under an unlock overlay, which is cleared by a published SmartTradeUnLockEvent that this
 * control also subscribes to. For the Main source, the switch state is persisted to TradeSettings
 * and the control registers itself and its config with SmartTradeManager.
 */
using Flight.BusinessModule;
using Flight.Product.Controls;
using Flight.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using Jalsavan.Sdk;
using Flight.API;
using Flight.Base;
using Privotec.CompositeControl;
using Privotec.UI.StandardWindows;
using Privotec.Util;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Privotec.Sdk;

namespace Flight.Product;

/// <summary>
/// SmartTradeControl.xaml 的交互逻辑
/// </summary>
public partial class SmartTradeControl : Widget, ISmartTradeOpen, IDisposable
{
    private const int SmartTradeSelectControlHorizontalWidthMain = 80;
    private const int DiySelectControlHorizontalWidthMain = 120;
    private const int DiyPanelWidth = 130;
    private const int DiyVerticalPanelWidth = 200;
    private const int SmartTradeSelectControlWidthMousOrder = 108;
    /// <summary>
    /// Backing field for OriSource. The setter resizes named XAML elements, so it can only be
    /// assigned after InitializeComponent has created them.
    /// </summary>
    private SmartControlOriSource _oriSource;

    /// <summary>
    /// Content gets the narrow 108 select width, shows the collapse toggle and starts with plDown
    /// collapsed. Popup gets the 130/120 panel and select widths. Any other source only sets the
    /// select width to 80.
    /// </summary>
    public SmartControlOriSource OriSource
    {
        get => _oriSource;
        set
        {
            _oriSource = value;
            if (_oriSource == SmartControlOriSource.Content)
            {
                smartTradeSelectControl.Width = SmartTradeSelectControlWidthMousOrder;
                iconDownOrUp.Visibility = System.Windows.Visibility.Visible;
                smartTradeSelectControl.Margin = new System.Windows.Thickness(0, 4, 0, 0);
                plDown.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (_oriSource == SmartControlOriSource.Popup)
            {
                plSmartTradeSelectControl.Width = DiyPanelWidth;
                smartTradeSelectControl.Width = DiySelectControlHorizontalWidthMain;
                smartTradeSelectControl.Margin = new System.Windows.Thickness(0, 7, 0, 0);
            }
            else
            {
                smartTradeSelectControl.Width = SmartTradeSelectControlHorizontalWidthMain;
            }
        }
    }

    /// <summary>
    /// True only when the switch is checked, the control is visible and the unsupported overlay is
    /// not showing. IsShowUnSupport(true) therefore makes this false without touching the switch.
    /// </summary>
    public bool IsOpen
    {
        get { return keyOrderSwitch.IsChecked.Value && IsVisible && !borderUnSupportTrade.IsVisible; }
    }

    public ISmartTradeControl TradeConfig { get; set; }
    /// <summary>
    /// Tracks whether plDown is collapsed. It starts true, is flipped by the arrow icon, and is
    /// cleared when the switch turns on in Popup or Content.
    /// </summary>
    private bool _isHideTop = true;
    /// <summary>
    /// Holds one strategy control per type, so switching back to a type shows the same instance
    /// instead of building a new one.
    /// </summary>
    private Dictionary<SmartTradeType, ISmartTradeControl> _strategyControls = new Dictionary<SmartTradeType, ISmartTradeControl>();
    /// <summary>
    /// Unlock overlay over gridTradeControl. It starts hidden and SetSamrtTradeControl shows it for
    /// locked strategies.
    /// </summary>
    private Border borderTradeLock = new Border { Visibility = System.Windows.Visibility.Hidden };
    /// <summary>
    /// Overlay over the whole of gridMain, toggled only through IsShowUnSupport.
    /// </summary>
    private Border borderUnSupportTrade = new Border();

    /// <summary>
    /// Stays null until SetHorizontalStyle or SetVerticalStyle runs; while it is null, SizeChanged
    /// leaves the widths alone.
    /// </summary>
    private bool? _isHorizontal;

    /// <summary>
    /// This constructor never assigns OriSource, so the field keeps its default enum value and the
    /// setter's layout branches do not run.
    /// </summary>
    public SmartTradeControl()
    {
        InitializeComponent();
        FontSize = 13;
        smartTradeSelectControl.SmartTradeTypeChanged += SmartTradeSelectControl_SmartTradeTypeChanged;
        Loaded += SmartTradeControl_Loaded;
        SizeChanged += SmartTradeControl_SizeChanged;
        InitTradeLockPanel();
        InitUnSupportPanel();
        // The overlays are added after the XAML children, so they render on top of them in each
        // grid.
        gridTradeControl.Children.Add(borderTradeLock);
        gridMain.Children.Add(borderUnSupportTrade);
        IsShowUnSupport(false);
        // Undone by the Unsubscribe call in Dispose.
        DistributedEventBus.Instance.Subscribe<SmartTradeUnLockEvent>(SmartTradeControl_UnLock);
    }

    /// <summary>
    /// Runs for each unlock event received, removing the blur and the lock overlay whatever
    /// strategy is shown.
    /// </summary>
    private void SmartTradeControl_UnLock(SmartTradeUnLockEvent data)
    {
        smartTradeControl.Effect = null;
        borderTradeLock.Visibility = System.Windows.Visibility.Hidden;
    }

    /// <summary>
    /// Benefits are refreshed first, so IsSupportSmartTrade reflects the new result. On success,
    /// the published event lets handlers such as SmartTradeControl_UnLock clear the lock; otherwise
    /// the smart-trade page is opened.
    /// </summary>
    private async Task UnLockSmartTrade()
    {
        await ActivityManager.GetSmartTradeActivityBenefits();
        if (ActivityManager.IsSupportSmartTrade)
        {
            DistributedEventBus.Instance.Publish(new SmartTradeUnLockEvent());
            return;
        }
        ShowSmartTradeHtml();
    }

    /// <summary>
    /// Guests get a confirmation dialog instead. Only OK sends the login-window request, and the
    /// page is not opened in either case.
    /// </summary>
    public void ShowSmartTradeHtml()
    {
        if (NewProtocol.CurrentToken.IsGuest)
        {
            var result = DialogWindowShow.Show("游客账户不支持智能交易，请先登录账户。", "登录账户", "登录", "取消", System.Windows.Application.Current.MainWindow);
            if (result != StandardDialogResult.Ok)
            {
                return;
            }
            ApiController.Instance.SendAsync(MsgType.OpenLoginWindow,null);
            return;
        }
        // The replaceable URL template receives the user's avatar URL as its only format argument.
        var url = string.Format(HttpManager.GetReplaceUrl(UrlType.SmartTradeUrl), NewProtocol.CurrentToken.Info.UserAvatarUrl);
        // An already opened WebWindow is restored to Normal instead of a second window being
        // created.
        var win = AppManager.GetInstance().GetOpenedWin<WebWindow>();
        if (win == null)
        {
            win = new WebWindow("智能交易", url, 1300, 900)
            {
                Owner = System.Windows.Application.Current.MainWindow
            };
            ((System.Windows.Window)win).LimitWindowSize();
            ((System.Windows.Window)win).Show();
        }
        else
        {
            ((System.Windows.Window)win).WindowState = System.Windows.WindowState.Normal;
        }
    }
    /// <summary>
    /// Same setup as the parameterless constructor, except that OriSource is applied after the
    /// overlays exist.
    /// </summary>
    public SmartTradeControl(SmartControlOriSource smartControlOriSource)
    {
        InitializeComponent();
        FontSize = 13;
        smartTradeSelectControl.SmartTradeTypeChanged += SmartTradeSelectControl_SmartTradeTypeChanged;
        Loaded += SmartTradeControl_Loaded;
        SizeChanged += SmartTradeControl_SizeChanged;
        InitTradeLockPanel();
        InitUnSupportPanel();
        gridTradeControl.Children.Add(borderTradeLock);
        gridMain.Children.Add(borderUnSupportTrade);
        IsShowUnSupport(false);
        OriSource = smartControlOriSource;
        DistributedEventBus.Instance.Subscribe<SmartTradeUnLockEvent>(SmartTradeControl_UnLock);
        // Only the Main instance registers with SmartTradeManager and restores the switch from
        // MainSmartTradeStatus, where 1 means on and any other value means off.
        if (OriSource == SmartControlOriSource.Main)
        {
            SmartTradeManager.GetInstance().SmartTradeStatus = this;
            keyOrderSwitch.IsChecked = Jalsavan.Sdk.AppService.ConfigAccessor.GetProperty<TradeSettings, int>(s => s.Common.MainSmartTradeStatus) == 1;
        }
    }

    /// <summary>
    /// Hidden rather than Collapsed keeps the overlay's layout slot; IsOpen reads its IsVisible.
    /// </summary>
    public void IsShowUnSupport(bool isShow)
    {
        borderUnSupportTrade.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
    }

    private void InitUnSupportPanel()
    {
        // A 70% opacity L1 background dims the content behind the message.
        borderUnSupportTrade.Background = Theme.SolidColorBrushes.MakeOpacityBrush(BrushKeys.L1, 0.7);
        var textBlock = new TextBlock()
        {
            Text = "智能交易不支持交易组",
            TextWrapping = System.Windows.TextWrapping.Wrap,
            TextAlignment = System.Windows.TextAlignment.Center,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
            VerticalAlignment = System.Windows.VerticalAlignment.Center,
        };
        textBlock.SetResourceReference(FontSizeProperty, FontKeys.Bigger);
        TextBlockExtension.SetForegroundKey(textBlock, BrushKeys.C2);
        borderUnSupportTrade.Child = textBlock;
    }

    /// <summary>
    /// The unlock button uses the Content-mode width of 108 and sits centred on a 15% opacity F1
    /// backdrop.
    /// </summary>
    private void InitTradeLockPanel()
    {
        var unLockBtn = new OkButton()
        {
            IsDefault = false,
            Height = 32,
            Width = SmartTradeSelectControlWidthMousOrder,
            Padding = new System.Windows.Thickness(0),
            Content = "解锁",
            HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
            VerticalAlignment = System.Windows.VerticalAlignment.Center
        };
        CreateMatteBorder(borderTradeLock, unLockBtn, BrushKeys.F1);
        unLockBtn.Click += Button_Click;
        borderTradeLock.Child = unLockBtn;
    }

    /// <summary>
    /// UnLockSmartTrade is started without being awaited, so the handler returns before the
    /// benefits refresh completes.
    /// </summary>
    private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        CbasCenter.SendCbas(6146, FKeyInput.ClickButton, FMouseInput.LeftButton, new string[] { "算法拆单", "智能交易", "解锁" });
        UnLockSmartTrade();
    }

    /// <summary>
    /// Builds the theme key for a 15% opacity variant of brushKey and binds the border's background
    /// to that key.
    /// </summary>
    private void CreateMatteBorder(Border border, System.Windows.UIElement button, string brushKey = "")
    {
        var bruKey = Theme.SolidColorBrushes.MakeOpacityBrushKey(brushKey, 0.15);
        BorderExtension.SetBackgroundKey(border, bruKey);
        border.Child = button;
    }

    /// <summary>
    /// The new width minus 22 is halved. For example, horizontal at 300 gives a panel of (300-22)/2
    /// = 139 and a select of 138; vertical gives a panel of 139-16 = 123 and a select of
    /// max(123-100, 0) = 23.
    /// </summary>
    private void SmartTradeControl_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
    {
        var width = e.NewSize.Width;

        if (width > 0 && _isHorizontal != null)
        {
            if (_isHorizontal.Value)
            {
                // The cast truncates width-22 before the integer division, so odd values round
                // down: 301 gives 279/2 = 139.
                var plwidth = (int)(width - 22) / 2;
                var selectWidth = plwidth -1;
                plSmartTradeSelectControl.Width = plwidth;
                smartTradeSelectControl.Width = selectWidth;
            }
            else
            {
                var wPlwidth = (int)(width - 22) / 2 -16;
                // Clamped at 0, so a panel narrower than 100 never produces a negative Width.
                var selectWidth = Math.Max(wPlwidth - 100, 0);
                plSmartTradeSelectControl.Width = wPlwidth;
                smartTradeSelectControl.Width = selectWidth;
            }
        }
    }

    /// <summary>
    /// Sets fixed 130/120 widths that last until the next SizeChanged rescales them. The strategy
    /// control receives SetVerticalStyle here, matching the Popup branch of SetSamrtTradeControl.
    /// </summary>
    public void SetHorizontalStyle()
    {
        _isHorizontal = true;
        plSmartTradeSelectControl.Width = DiyPanelWidth;
        smartTradeSelectControl.Width = DiySelectControlHorizontalWidthMain;
        smartTradeSelectControl.Margin = new System.Windows.Thickness(0, 7, 0, 0);
        TradeConfig?.SetVerticalStyle();
    }

    /// <summary>
    /// Mirrors SetHorizontalStyle: 200/80 widths, zero margin, and SetHorizontalStyle for the
    /// strategy control.
    /// </summary>
    public void SetVerticalStyle()
    {
        _isHorizontal = false;
        plSmartTradeSelectControl.Width = DiyVerticalPanelWidth;
        smartTradeSelectControl.Width = SmartTradeSelectControlHorizontalWidthMain;
        smartTradeSelectControl.Margin = new System.Windows.Thickness(0, 0, 0, 0);
        TradeConfig?.SetHorizontalStyle();
    }

    private bool _isfirstLoad = true;

    /// <summary>
    /// Only the first Loaded builds the default TimeSlicing strategy, so later reloads keep
    /// whatever strategy is current. SetControlStyle is applied again here, after
    /// CreatSmartTradeControl already applied it on creation.
    /// </summary>
    private void SmartTradeControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
        if (_isfirstLoad)
        {
            SetSamrtTradeControl(SmartTradeType.TimeSlicing);
            TradeConfig.SetControlStyle(OriSource);
        }
        _isfirstLoad = false;
    }

    /// <summary>
    /// The new strategy is shown before any check, so a locked type still appears, blurred. For a
    /// type other than TimeSlicing without IsSupportSmartTrade, the smart-trade page or the guest
    /// login prompt also opens.
    /// </summary>
    private void SmartTradeSelectControl_SmartTradeTypeChanged(SmartTradeType smartTradeType)
    {
        CbasCenter.SendCbas(6401, FKeyInput.ClickButton, FMouseInput.LeftButton, new string[] { "算法拆单", EnumExtension.GetDescription(smartTradeType), "设置" });
        SetSamrtTradeControl(smartTradeType);
        if (smartTradeType == SmartTradeType.TimeSlicing)
        {
            return;
        }
        if (ActivityManager.IsSupportSmartTrade)
        {
            return;
        }
        ShowSmartTradeHtml();
    }

    private void SetSamrtTradeControl(SmartTradeType smartTradeType)
    {
        // Either a cached or a newly created control. GetSmartTradeConfig reads from whatever
        // TradeConfig holds.
        TradeConfig = CreatSmartTradeControl(smartTradeType);

        smartTradeControl.Child = TradeConfig as UserControl;

        if (OriSource == SmartControlOriSource.Main)
        {
            SmartTradeManager.GetInstance().TradeConfig = TradeConfig;
        }
        if (OriSource == SmartControlOriSource.Popup)
        {
            // A horizontal host maps to SetVerticalStyle on the strategy control; a vertical or
            // not-yet-set host maps to SetHorizontalStyle.
            if (_isHorizontal != null && _isHorizontal.Value)
                TradeConfig?.SetVerticalStyle();
            else
                TradeConfig?.SetHorizontalStyle();
        }
        // When smart trading is supported, the blur and overlay are left as they are;
        // SmartTradeControl_UnLock is what clears them.
        if (ActivityManager.IsSupportSmartTrade)
        {
            return;
        }
        // TimeSlicing stays usable without unlocking. Any other type gets a radius-10 blur behind
        // the unlock button.
        if (TradeConfig.SmartTradeType == SmartTradeType.TimeSlicing)
        {
            smartTradeControl.Effect = null;
            borderTradeLock.Visibility = System.Windows.Visibility.Hidden;
            return;
        }
        smartTradeControl.Effect = new BlurEffect() { Radius = 10 };
        borderTradeLock.Visibility = System.Windows.Visibility.Visible;
    }

    /// <summary>
    /// 创建交易策略控件
    /// </summary>
    private ISmartTradeControl CreatSmartTradeControl(SmartTradeType smartTradeType)
    {
        // Returns the cached control, whose SmartTradeType and style were set when it was first
        // created.
        if (_strategyControls.Keys.Contains(smartTradeType))
        {
            return _strategyControls[smartTradeType];
        }
        ISmartTradeControl smartTradeControl = null;
        switch (smartTradeType)
        {
            case SmartTradeType.TimeSlicing:
                smartTradeControl = new TimeSlicingStrategyControl();
                break;
            case SmartTradeType.ClassicIceberg:
                smartTradeControl = new ClassicIcebergStrategyControl();
                break;
            case SmartTradeType.RandomIceberg:
                smartTradeControl = new RandomIcebergStrategyControl();
                break;
            case SmartTradeType.EffcientIceberg:
                smartTradeControl = new EffcientIcebergStrategyControl();
                break;
            case SmartTradeType.GhostOrderSplitting:
                smartTradeControl = new GhostOrderSplittingStrategyControl();
                break;
            case SmartTradeType.TWAP:
                smartTradeControl = new TWAPStrategyControl();
                break;
            case SmartTradeType.VWAP:
                smartTradeControl = new VWAPStrategyControl();
                break;
            // Unknown types fall back to a TimeSlicing control, but it is cached and tagged under
            // the requested type, so SetSamrtTradeControl treats it as locked.
            default:
                smartTradeControl = new TimeSlicingStrategyControl();
                break;
        }
        smartTradeControl.SmartTradeType = smartTradeType;
        _strategyControls.Add(smartTradeType, smartTradeControl);
        smartTradeControl.SetControlStyle(OriSource);
        return smartTradeControl;
    }

    /// <summary>
    /// Returns null while no strategy control exists, for example before the first Loaded.
    /// </summary>
    public BaseSmartTradeConfig GetSmartTradeConfig()
    {
        return TradeConfig?.GetConfig();
    }

    /// <summary>
    /// For Main, the on state is persisted; Popup and Content expand plDown by clearing _isHideTop.
    /// The reported label is the current strategy's description, or null when there is none.
    /// </summary>
    private void keyOrderSwitch_Checked(object sender, System.Windows.RoutedEventArgs e)
    {
        if (OriSource == SmartControlOriSource.Main)
        {
            Jalsavan.Sdk.AppService.ConfigAccessor.SetProperty<TradeSettings, int>(s => s.Common.MainSmartTradeStatus, 1);
        }
        if (OriSource == SmartControlOriSource.Popup || OriSource == SmartControlOriSource.Content)
        {
            _isHideTop = false;
            ShowOrHideTopControl(_isHideTop);
        }
        CbasCenter.SendCbas(4610, FKeyInput.ClickButton, FMouseInput.LeftButton,
            new string[] { TradeConfig == null ? null : EnumExtension.GetDescription(TradeConfig.SmartTradeType), "打开", "智能交易" });
    }

    /// <summary>
    /// Turning the switch off persists 0 for Main only; plDown keeps its current visibility.
    /// </summary>
    private void keyOrderSwitch_Unchecked(object sender, System.Windows.RoutedEventArgs e)
    {
        if (OriSource == SmartControlOriSource.Main)
        {
            Jalsavan.Sdk.AppService.ConfigAccessor.SetProperty<TradeSettings, int>(s => s.Common.MainSmartTradeStatus, 0);
        }
        CbasCenter.SendCbas(4610, FKeyInput.ClickButton, FMouseInput.LeftButton,
            new string[] { TradeConfig == null ? null : EnumExtension.GetDescription(TradeConfig.SmartTradeType), "关闭", "智能交易" });
    }

    private void iconDownOrUp_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        _isHideTop = !_isHideTop;
        ShowOrHideTopControl(_isHideTop);
    }

    /// <summary>
    /// Going by the code, true collapses plDown and shows the down arrow, while false shows plDown
    /// with the up arrow.
    /// </summary>
    private void ShowOrHideTopControl(bool isShow)
    {
        if (isShow)
        {
            iconDownOrUp.IconGeometry = Theme.Geometries["GeometryGroup.DownDoubleArrow"];
            plDown.Visibility = System.Windows.Visibility.Collapsed;
        }
        else
        {
            iconDownOrUp.IconGeometry = Theme.Geometries["GeometryGroup.UpDoubleArrow"];
            plDown.Visibility = System.Windows.Visibility.Visible;
        }
    }

    /// <summary>
    /// Marking every key as handled means the switch can only be toggled with the mouse.
    /// </summary>
    private void keyOrderSwitch_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) => e.Handled = true;

    private void iconQuestion_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // The light theme requests the "white" page variant; every other theme requests "grey".
        var param = ResourcesManager.Current.ThemeName.Equals("ThemeLight") ? "white" : "grey";
        var url = string.Format(HttpManager.GetReplaceUrl(UrlType.SmartTradeIntroduction), param);
        // Any opened WebWindow is reused and only restored, so this URL is not loaded into an
        // existing window.
        var win = AppManager.GetInstance().GetOpenedWin<WebWindow>();
        if (win == null)
        {
            win = new WebWindow("智能交易使用说明", url, 596, 700)
            {
                Owner = System.Windows.Application.Current.MainWindow
            };
            win.Show();
        }
        else
        {
            win.WindowState = System.Windows.WindowState.Normal;
        }
    }

    /// <summary>
    /// Removes the event-bus subscription made in the constructor.
    /// </summary>
    public void Dispose()
    {
        DistributedEventBus.Instance.Unsubscribe<SmartTradeUnLockEvent>(SmartTradeControl_UnLock);
    }
}

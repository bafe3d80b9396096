/*
 * Builds a trade-security settings panel: an auto-confirm checkbox on top, and below it a row
 * holding a risk-prompt checkbox, a help icon, label text and a numeric spin box for the
 * threshold. Each change to the spin box writes SecurityRiskRateLimit into TradeSettings. Both
 * settings changes are then pushed out through ConsoleEvent.InvokeRiskRateChanged. The spin box is
 * editable only while the risk checkbox is checked. Unchecking asks for confirmation unless the
 * change came from the config subscription, which is live only between Loaded and Unloaded.
 */
namespace Flight.Product;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Flight.Base;
using Privotec.CompositeControl;
using Privotec.UI;
using Privotec.UI.Controls;
using static Jalsavan.Sdk.AppService;
using StandardWindows = Privotec.UI.StandardWindows;

internal class TradeSecurityWidget : Controls.Widget
{
    private readonly DockPanel MainPanel;
    private readonly TextBlock txtBottomRight;
    private readonly TextBlock txtBottomLeft;
    private readonly Controls.FlightNumberTextBoxSpin comboBottom;
    private readonly PrivotecIcon iconBasePrice;
    private CheckBox _cbBottomLeft;
    /// <summary>
    /// Cleared only while OnSecurityTipRiskRateChanged copies the stored setting into the checkbox,
    /// so that a programmatic uncheck skips the confirmation dialog.
    /// </summary>
    private bool _isNeedConfirmWindow = true;

    public TradeSecurityWidget()
    {
        this.MainPanel = new DockPanel { Margin = new Thickness(24, 24, 0, 0) };
        this.txtBottomRight = new TextBlock { Margin = new Thickness(0, 12, 0, 0) };
        this.txtBottomLeft = new TextBlock { Margin = new Thickness(0, 12, 0, 0) };
        this.comboBottom = new Controls.FlightNumberTextBoxSpin(100, 1, true)
        {
            Margin = new Thickness(6, 10, 4, 0),
            Width = 50,
            Height = 24,
            VerticalAlignment = VerticalAlignment.Top,
            Nullable = false,
        };
        this.iconBasePrice = new PrivotecIcon("GeometryGroup.BlueAsk") { Width = 12, Margin = new Thickness(3, 12, 0, 0), VerticalAlignment = VerticalAlignment.Top };

        this.Resources = Application.Current.Resources;

        this.InitPanel();
        this.Content = this.MainPanel;
        Loaded += this.OnLoaded;
        Unloaded += this.OnUnloaded;
    }

    private void InitPanel()
    {
        this.Resources = Application.Current.Resources;
        this.SetFontSizeKey(FontKeys.Small);
        this.SetBackgroundKey(BrushKeys.F1);

        CheckBox cbLeft = Sdk.SettingHelpers.CreateSettingCheckBox("自动确认结算单", new Thickness(0, 0, 0, 0), "Security-AutoComfirmSettlement");
        this._cbBottomLeft = this.CreateThresgoldCheckBox();
        this._cbBottomLeft.Click += this.CheckBottomLeft_Click;

        this.MainPanel.AddChildFLight(cbLeft, Dock.Top);
        this.comboBottom.IsShowPopup = false;
        // The stored limit is loaded before ValueChanged is attached, so this initial value cannot
        // trigger the handler's write-back and event.
        this.comboBottom.Text = ConfigAccessor.GetProperty<TradeSettings, int>(s => s.Common.SecurityRiskRateLimit).ToString();
        this.comboBottom.ValueChanged += this.Text_box_ValueChanged;
        this.comboBottom.LostFocus += this.ComboBottom_LostFocus;
        this.comboBottom.SetValidateRule(TextBoxContentValidateHelper.GetNotNullableIntValidateRule("阈值"), true);

        this.iconBasePrice.ToolTip = "预期风险度提示是指账户中资金使用比例超过设定阈值时进行弹窗与颜色提示。";
        // Lets the help text stay open and appear immediately on hover.
        ToolTipService.SetShowDuration(this.iconBasePrice, int.MaxValue); // 不限时间。
        ToolTipService.SetInitialShowDelay(this.iconBasePrice, 0); // 不延迟。

        this.txtBottomRight.Text = "%）";
        this.txtBottomLeft.Text = "（提示阈值";

        this.txtBottomRight.SetForegroundKey(BrushKeys.DataUnchanged);
        this.txtBottomLeft.SetForegroundKey(BrushKeys.DataUnchanged);

        // Left-docked children line up in the order added, so the row reads: checkbox, icon,
        // opening label, spin box, closing label.
        this.MainPanel.AddChildFLight(this._cbBottomLeft, Dock.Left);
        this.MainPanel.AddChildFLight(this.iconBasePrice, Dock.Left);
        this.MainPanel.AddChildFLight(this.txtBottomLeft, Dock.Left);
        this.MainPanel.AddChildFLight(this.comboBottom, Dock.Left);
        this.MainPanel.AddChildFLight(this.txtBottomRight, Dock.Left);
    }

    /// <summary>
    /// Sends the record on every focus loss, whether or not the value changed.
    /// </summary>
    private void ComboBottom_LostFocus(object sender, RoutedEventArgs e)
    {
        Flight.Sdk.CbasCenter.SendCbas(135, Flight.Sdk.FKeyInput.Mouse, Flight.Sdk.FMouseInput.Others, "预期风险度提示", "阈值设置");
    }

    private void CheckBottomLeft_Click(object sender, RoutedEventArgs e)
    {
        this.InvokeRiskRate();
    }

    private CheckBox CreateThresgoldCheckBox()
    {
        CheckBox checkBox = new() { Content = "预期风险度提示", Margin = new Thickness(0, 12, 0, 0), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
        checkBox.Unchecked += this.CheckBottomLeft_Unchecked;

        Binding isCheckedBinding = new()
        {
            Path = new(CheckBox.IsCheckedProperty),
            Source = checkBox,
            Mode = BindingMode.OneWay,
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
        };
        // One-way binding from IsChecked to IsEnabled. Unchecking the risk prompt disables
        // threshold editing, and checking it enables editing again.
        this.comboBottom.SetBinding(IsEnabledProperty, isCheckedBinding);

        return Sdk.SettingHelpers.CreateSettingCheckBox(checkBox, "Security-TipRiskRate", null, true);
    }

    private void CheckBottomLeft_Unchecked(object sender, RoutedEventArgs e)
    {
        if (this._isNeedConfirmWindow)
        {
            Window parent = Window.GetWindow(this);

            // Any result other than OK re-checks the box and marks the event handled. Re-checking
            // raises Checked rather than Unchecked, so this handler does not run again.
            if (DialogWindowShow.OnlyLeftButtonShow("若取消勾选，将不再进行预期风险度提示，请谨慎操作！", parent, null, "提示", true) != StandardWindows.StandardDialogResult.OK)
            {
                ((sender as CheckBox)!).IsChecked = true;
                e.Handled = true;
                return;
            }
        }
        else
        {
            // Reached only for unchecks driven by the config subscription. A confirmed user
            // uncheck sends no record here.
            Flight.Sdk.CbasCenter.SendCbas(135, Flight.Sdk.FKeyInput.Mouse, Flight.Sdk.FMouseInput.Others, "预期风险度提示", "不勾选", "确认");
        }
    }

    private void Text_box_ValueChanged(int riskRate)
    {
        // Persist first, so that InvokeRiskRate reads back the new limit.
        ConfigAccessor.SetProperty<TradeSettings, int>(s => s.Common.SecurityRiskRateLimit, riskRate);

        this.InvokeRiskRate();
    }

    private void InvokeRiskRate()
    {
        // Both values come from stored config rather than from the controls. For example, with the
        // prompt enabled and a limit of 80, the call is InvokeRiskRateChanged(true, "80").
        bool isTipRisk = ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.SecurityTipRiskRate);
        int value = ConfigAccessor.GetProperty<TradeSettings, int>(s => s.Common.SecurityRiskRateLimit);

        ConsoleEvent.InvokeRiskRateChanged(isTipRisk, value.ToString());
    }

    private void OnSecurityTipRiskRateChanged()
    {
        this._isNeedConfirmWindow = false;

        bool tipRiskRate = ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.SecurityTipRiskRate);
        // The flag is false during this assignment, so setting false here fires Unchecked without
        // showing the dialog.
        this._cbBottomLeft.IsChecked = tipRiskRate;

        this._isNeedConfirmWindow = true;

        this.InvokeRiskRate();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Paired with the Unsubscribe in OnUnloaded, so a widget removed from the visual tree
        // stops reacting to setting changes.
        ConfigAccessor.Subscribe<TradeSettings, bool>(s => s.Common.SecurityTipRiskRate, this.OnSecurityTipRiskRateChanged);
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        ConfigAccessor.Unsubscribe<TradeSettings, bool>(s => s.Common.SecurityTipRiskRate, this.OnSecurityTipRiskRateChanged);
    }
}

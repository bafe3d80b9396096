/*
 * Binds the checkboxes and combo boxes on a basic settings page to the StockOptionBasicSetting
 * section of the stock option configuration. Each tagged control is seeded by reflecting on the
 * property its Tag names. Its change handler then sends the new value through SetValue, which
 * stores it via AppService.ConfigAccessor and reports a Cbas event. Three config subscriptions
 * refresh the matching checkboxes when those values change elsewhere, and Dispose removes them.
 */
using Flight.Sdk;
using System.Windows;
using System.Windows.Controls;
using Privotec.Sdk;
using Jalsavan.Sdk;

namespace Flight.Product.StockOption.SettingPage;

public partial class StockOptionBasicSetting : UserControl,IDisposable
{

    public StockOptionBasicSetting()
    {
        // Must run first so the Tag scans below find the page's controls.
        InitializeComponent();

        InitControlChecked();
        InitCombox();

        // Each handler copies one config value into its checkbox; Dispose removes these with
        // identical selector and handler pairs.
        AppService.ConfigAccessor.Subscribe<StockOptionConfig, bool>(s => s.StockOptionBasicSetting.OrderConfirm, OnOrderConfirmChanged);
        AppService.ConfigAccessor.Subscribe<StockOptionConfig, bool>(s => s.StockOptionBasicSetting.CloseAvailableConfirm, OnCloseAvailableConfirmChanged);
        AppService.ConfigAccessor.Subscribe<StockOptionConfig, bool>(s => s.StockOptionBasicSetting.ModifyPriceConfirm, OnModifyPriceConfirmChanged);

    }

    private void OnOrderConfirmChanged()
    {
        // CheckedHandle stays attached, so if the box is tagged and the state differs, this writes
        // the value back through SetValue and sends another Cbas event.
        ckOrderConfirm.IsChecked = StockOptionSettingManager.StockOptionConfig.StockOptionBasicSetting.OrderConfirm;
    }
    private void OnCloseAvailableConfirmChanged()
    {
        ckCloseAvailableConfirm.IsChecked = StockOptionSettingManager.StockOptionConfig.StockOptionBasicSetting.CloseAvailableConfirm;
    }
    private void OnModifyPriceConfirmChanged()
    {
        ckModifyPriceConfirm.IsChecked = StockOptionSettingManager.StockOptionConfig.StockOptionBasicSetting.ModifyPriceConfirm;
    }
    private void InitControlChecked()
    {
        // Only boxes with a Tag are bound; the Tag must name a public
        // StockOptionBasicSettingConfig property, and an unknown name leaves IsChecked null.
        List<CheckBox> checkBoxes = this.FindLogicChildren<CheckBox>();
        foreach (var item in checkBoxes)
        {
            // Detaching first keeps handlers from stacking and keeps the seeding assignment from
            // writing back to the config.
            item.Checked -= CheckedHandle;
            item.Unchecked -= CheckedHandle;

            if (item.Tag != null)
            {
                item.IsChecked = (bool?)GetValue(StockOptionSettingManager.StockOptionConfig.StockOptionBasicSetting, item.Tag.ToString()!);

                item.Checked += CheckedHandle;
                item.Unchecked += CheckedHandle;
            }
        }
    }
    private void InitCombox()
    {
        List<ComboBox> combos = this.FindLogicChildren<ComboBox>();
        foreach (var item in combos)
        {
            item.SelectionChanged -= ComboBox_SelectionChanged;
            if (item.Tag != null)
            {
                // A Tag naming no property would make GetValue return null and throw on ToString;
                // selection matches the text form of the stored value.
                item.SelectedValue = GetValue(StockOptionSettingManager.StockOptionConfig.StockOptionBasicSetting, item.Tag.ToString()!)!.ToString();

                item.SelectionChanged += ComboBox_SelectionChanged;
            }
        }
    }
    private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        ComboBox combobox = sender as ComboBox;
        if (combobox != null)
        {
            ComboBoxItem item = combobox.SelectedItem as ComboBoxItem;
            // The selected ComboBoxItem's Tag holds the number, e.g. Tag "3" becomes 3 and is
            // stored under the property the combo's Tag names.
            SetValue(combobox.Tag.ToString()!, Convert.ToInt32(item.Tag));
        }
    }

    private object? GetValue(StockOptionBasicSettingConfig stockOptionBasicSetting, string fieldName)
    {
        // Reflection by exact public property name; returns null when nothing matches.
        var pp = typeof(StockOptionBasicSettingConfig).GetProperty(fieldName);
        if (pp != null)
        {
            return pp.GetValue(stockOptionBasicSetting);
        }
        return null;
    }

    private void SetValue(string fieldName, object value)
    {
        // Unboxing requires the exact type: bool for the checkbox-backed cases, int for the
        // combo-backed ones. Unmatched names skip storage but are still reported.
        switch (fieldName)
        {
            case nameof(StockOptionBasicSettingConfig.OrderConfirm):
                AppService.ConfigAccessor.SetProperty<StockOptionConfig, bool>(s => s.StockOptionBasicSetting.OrderConfirm, (bool)value);
                break;
            case nameof(StockOptionBasicSettingConfig.CloseAvailableConfirm):
                AppService.ConfigAccessor.SetProperty<StockOptionConfig, bool>(s => s.StockOptionBasicSetting.CloseAvailableConfirm, (bool)value);
                break;
            case nameof(StockOptionBasicSettingConfig.ModifyPriceConfirm):
                AppService.ConfigAccessor.SetProperty<StockOptionConfig, bool>(s => s.StockOptionBasicSetting.ModifyPriceConfirm, (bool)value);
                break;
            case nameof(StockOptionBasicSettingConfig.ThreeKeyDoubleClickFastClose):
                AppService.ConfigAccessor.SetProperty<StockOptionConfig, bool>(s => s.StockOptionBasicSetting.ThreeKeyDoubleClickFastClose, (bool)value);
                break;
            case nameof(StockOptionBasicSettingConfig.DefaultCloseOrderPrice):
                AppService.ConfigAccessor.SetProperty<StockOptionConfig, int>(s => s.StockOptionBasicSetting.DefaultCloseOrderPrice, (int)value);
                break;
            case nameof(StockOptionBasicSettingConfig.DefaultOrderPrice):
                AppService.ConfigAccessor.SetProperty<StockOptionConfig, int>(s => s.StockOptionBasicSetting.DefaultOrderPrice, (int)value);
                break;
            case nameof(StockOptionBasicSettingConfig.PointPositionListNum):
                AppService.ConfigAccessor.SetProperty<StockOptionConfig, int>(s => s.StockOptionBasicSetting.PointPositionListNum, (int)value);
                break;
            case nameof(StockOptionBasicSettingConfig.RatioPingCang):
                AppService.ConfigAccessor.SetProperty<StockOptionConfig, int>(s => s.StockOptionBasicSetting.RatioPingCang, (int)value);
                break;
            case nameof(StockOptionBasicSettingConfig.AccountClearOrderType):
                AppService.ConfigAccessor.SetProperty<StockOptionConfig, int>(s => s.StockOptionBasicSetting.AccountClearOrderType, (int)value);
                break;
            case nameof(StockOptionBasicSettingConfig.CoverLockPrice):
                AppService.ConfigAccessor.SetProperty<StockOptionConfig, int>(s => s.StockOptionBasicSetting.CoverLockPrice, (int)value);
                break;
            default:
                break;
        }
        // The third path segment separates this page's reports from the spot-stock settings page;
        // the value text is, e.g., "True" or "2".
        CbasCenter.SendCbas(CbasEventId.SzCqTradeSettingAction, FKeyInput.Enter, FMouseInput.SingleLeftPress,
            new string[] { "股票期权交易", "交易设置", "基本设置", fieldName, value.ToString() });
    }
    private void CheckedHandle(object sender, RoutedEventArgs e)
    {
        CheckBox cb = sender as CheckBox;
        if (cb != null)
        {
            // Assumes a two-state box; a null IsChecked would throw.
            bool isChecked = cb.IsChecked!.Value;
            SetValue(cb.Tag.ToString()!, isChecked);
        }
    }

    public void Dispose()
    {
        // Must pair exactly with the constructor's subscriptions so that each handler is removed.
        AppService.ConfigAccessor.Unsubscribe<StockOptionConfig, bool>(s => s.StockOptionBasicSetting.OrderConfirm, OnOrderConfirmChanged);
        AppService.ConfigAccessor.Unsubscribe<StockOptionConfig, bool>(s => s.StockOptionBasicSetting.CloseAvailableConfirm, OnCloseAvailableConfirmChanged);
        AppService.ConfigAccessor.Unsubscribe<StockOptionConfig, bool>(s => s.StockOptionBasicSetting.ModifyPriceConfirm, OnModifyPriceConfirmChanged);
    }
}

/*
 * Binds the checkboxes, combo boxes and order-volume text box on a settings page to the
 * StockSettingConfig section of the stock option configuration, and writes user edits back through
 * AppService.ConfigAccessor. The constructor seeds each tagged control by reflecting on the
 * property named in its Tag. It then attaches change handlers that funnel through SetValue, which
 * stores the value and sends a Cbas event. Three config subscriptions push outside changes into
 * checkboxes, and Dispose removes them. Ticking auto-login opens a login dialog when the main
 * broker account has no stock broker account.
 */
using System.Windows;
using System.Windows.Controls;
using Flight.Sdk;
using Flight.Base;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI.StandardWindows;
using Jalsavan.Sdk;
using Flight.Product.Controls;

namespace Flight.Product.StockOption.SettingPage;

public partial class StockBasicSetting : UserControl, IDisposable
{

    public StockBasicSetting()
    {
        // InitializeComponent must run first so the named controls and logical children exist for
        // the Init steps below.
        InitializeComponent();

        InitControlChecked();
        InitCombox();

        // The volume is seeded here because the Tag scans only cover checkboxes and combo boxes.
        txtVolumn.Text = StockOptionSettingManager.StockOptionConfig.StockSettingConfig.DefaultOrderVolumn.ToString();


        // Each subscription calls its handler when the selected config property changes; Dispose
        // must unsubscribe with the same selector and handler pair.
        AppService.ConfigAccessor.Subscribe<StockOptionConfig, bool>(s => s.StockOptionBasicSetting.OrderConfirm, OnOrderConfirmChanged);
        AppService.ConfigAccessor.Subscribe<StockOptionConfig, bool>(s => s.StockSettingConfig.AutoLoginStock, OnAutoLoginStockChanged);
        AppService.ConfigAccessor.Subscribe<StockOptionConfig, bool>(s => s.StockOptionBasicSetting.ModifyPriceConfirm, OnModifyPriceConfirmChanged);

    }

    private void OnAutoLoginStockChanged()
    {
        // Detaching the auto-login handlers keeps a config-driven update from opening the login
        // dialog or clearing the password; CheckedHandle stays attached if the box is tagged.
        ckAutoLoginStock.Checked -= AutoLoginStock_Checked;
        ckAutoLoginStock.Unchecked -= AutoLoginStock_Unchecked;
        ckAutoLoginStock.IsChecked = StockOptionSettingManager.StockOptionConfig.StockSettingConfig.AutoLoginStock;
        ckAutoLoginStock.Checked += AutoLoginStock_Checked;
        ckAutoLoginStock.Unchecked += AutoLoginStock_Unchecked;
    }

    private void OnModifyPriceConfirmChanged()
    {
        // Handlers stay attached, so if this box is tagged and its state changes, CheckedHandle
        // writes the value back through SetValue.
        ckModifyPriceConfirm.IsChecked = StockOptionSettingManager.StockOptionConfig.StockOptionBasicSetting.ModifyPriceConfirm;
    }

    private void OnOrderConfirmChanged()
    {
        ckOrderConfirm.IsChecked = StockOptionSettingManager.StockOptionConfig.StockOptionBasicSetting.OrderConfirm;
    }
    private void InitControlChecked()
    {
        // Only boxes with a Tag are bound; the Tag must name a public StockSettingConfig property,
        // and an unknown name leaves IsChecked null.
        List<CheckBox> checkBoxes = this.FindLogicChildren<CheckBox>();
        foreach (var item in checkBoxes)
        {
            // Removing before adding keeps handlers from stacking on repeated calls and keeps the
            // initial assignment from writing back to the config.
            item.Checked -= CheckedHandle;
            item.Unchecked -= CheckedHandle;

            if (item.Tag != null)
            {
                item.IsChecked = (bool?)GetValue(StockOptionSettingManager.StockOptionConfig.StockSettingConfig, item.Tag.ToString()!);

                item.Checked += CheckedHandle;
                item.Unchecked += CheckedHandle;
            }
        }
        // These run in addition to any CheckedHandle binding the box gets from its Tag.
        ckAutoLoginStock.Checked += AutoLoginStock_Checked;
        ckAutoLoginStock.Unchecked += AutoLoginStock_Unchecked;
    }

    private void AutoLoginStock_Checked(object sender, RoutedEventArgs e)
    {
        CheckedHandle(sender, e);
        // The dialog opens only when the main broker account has no stock broker account.
        if (AppService.GetService<IStockOptionTradeCallerManagerService>().GetStockBrokerAccount(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount()) == null)
        {
            StockLoginWindow win = new StockLoginWindow();
            win.Owner = AppManager.GetInstance().StockOptionTradeMainWindow;
            // The window stays in the shared children list while open; LoginWindow_Closed removes
            // it.
            AppManager.GetInstance().StockOptionChildrenWindows.Add(win);
            win.Closed += LoginWindow_Closed;
            win.ShowTips(false);
            win.SetWindowSize(100, 300);
            StandardDialogResult result = win.ShowDialog();
            // Cancel and OK both untick the box, which raises Unchecked and runs
            // AutoLoginStock_Unchecked, storing false and clearing the password; other results
            // leave it ticked.
            if (result == StandardDialogResult.Cancel || result == StandardDialogResult.OK)
            {
                ckAutoLoginStock.IsChecked = false;
            }
        }
    }

    private void LoginWindow_Closed(object? sender, EventArgs e)
    {
        Window window = sender as Window;
        if (AppManager.GetInstance().StockOptionChildrenWindows.Contains(window))
        {
            AppManager.GetInstance().StockOptionChildrenWindows.Remove(sender as Window);
        }
    }

    private void AutoLoginStock_Unchecked(object sender, RoutedEventArgs e)
    {
        CheckedHandle(sender, e);
        StockOptionAccountManager.ClearPassword();
    }
    private void InitCombox()
    {
        List<ComboBox> combos = this.FindLogicChildren<ComboBox>();
        foreach (var item in combos)
        {
            item.SelectionChanged -= ComboBox_SelectionChanged;
            if (item.Tag != null)
            {
                // The Tag must name an existing property, since a null result would throw on
                // ToString; selection is matched on the text form of the stored value.
                item.SelectedValue = GetValue(StockOptionSettingManager.StockOptionConfig.StockSettingConfig, item.Tag.ToString()!)!.ToString();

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
            // Each ComboBoxItem's Tag carries the numeric value, e.g. a Tag of "1" becomes 1 and
            // is stored under the property named by the combo's Tag.
            SetValue(combobox.Tag.ToString()!, Convert.ToInt32(item.Tag));
        }
    }

    private object? GetValue(StockSettingConfig stockOptionBasicSetting, string fieldName)
    {
        // Looks up a public instance property by exact name and returns null when none matches.
        var pp = typeof(StockSettingConfig).GetProperty(fieldName);
        if (pp != null)
        {
            return pp.GetValue(stockOptionBasicSetting);
        }
        return null;
    }

    private void SetValue(string fieldName, object value)
    {
        // The unboxing casts need the exact boxed type: bool from checkboxes, int from combos.
        // Names with no case are not stored but are still reported below.
        switch (fieldName)
        {
            case nameof(StockSettingConfig.AutoLoginStock):
                AppService.ConfigAccessor.SetProperty<StockOptionConfig, bool>(s => s.StockSettingConfig.AutoLoginStock, (bool)value);
                break;
            case nameof(StockSettingConfig.OrderConfirm):
                AppService.ConfigAccessor.SetProperty<StockOptionConfig, bool>(s => s.StockSettingConfig.OrderConfirm, (bool)value);
                break;
            case nameof(StockSettingConfig.ModifyPriceConfirm):
                AppService.ConfigAccessor.SetProperty<StockOptionConfig, bool>(s => s.StockSettingConfig.ModifyPriceConfirm, (bool)value);
                break;
            case nameof(StockSettingConfig.ThreeKeyDoubleClickFastClose):
                AppService.ConfigAccessor.SetProperty<StockOptionConfig, bool>(s => s.StockSettingConfig.ThreeKeyDoubleClickFastClose, (bool)value);
                break;
            case nameof(StockSettingConfig.DefaultCloseOrderPrice):
                AppService.ConfigAccessor.SetProperty<StockOptionConfig, int>(s => s.StockSettingConfig.DefaultCloseOrderPrice, (int)value);
                break;
            case nameof(StockSettingConfig.DefaultOrderPrice):
                AppService.ConfigAccessor.SetProperty<StockOptionConfig, int>(s => s.StockSettingConfig.DefaultOrderPrice, (int)value);
                break;
            case nameof(StockSettingConfig.AccountClearOrderType):
                AppService.ConfigAccessor.SetProperty<StockOptionConfig, int>(s => s.StockSettingConfig.AccountClearOrderType, (int)value);
                break;
            default:
                break;
        }
        // Reports the settings path, property name and value text, e.g. ticking OrderConfirm
        // reports "True".
        CbasCenter.SendCbas(CbasEventId.SzCqTradeSettingAction, FKeyInput.Enter, FMouseInput.SingleLeftPress,
            new string[] { "股票期权交易", "交易设置", "证券现货", fieldName, value.ToString() });
    }
    private void CheckedHandle(object sender, RoutedEventArgs e)
    {
        CheckBox cb = sender as CheckBox;
        if (cb != null)
        {
            // Assumes a two-state box; a null IsChecked would throw here.
            bool isChecked = cb.IsChecked!.Value;
            SetValue(cb.Tag.ToString()!, isChecked);
        }
    }

    private void FlightNumberTextBoxSpin_TextChanged(object sender, TextChangedEventArgs e)
    {

        // Non-numeric text such as "12a" is ignored and the stored volume is kept; "200" stores
        // 200.
        if (int.TryParse(txtVolumn.Text, out int result))
        {
            AppService.ConfigAccessor.SetProperty<StockOptionConfig, int>(s => s.StockSettingConfig.DefaultOrderVolumn, result);
        }
    }

    public void Dispose()
    {
        // Mirrors the constructor's three subscriptions using the same selector and handler pairs.
        AppService.ConfigAccessor.Unsubscribe<StockOptionConfig, bool>(s => s.StockOptionBasicSetting.OrderConfirm, OnOrderConfirmChanged);
        AppService.ConfigAccessor.Unsubscribe<StockOptionConfig, bool>(s => s.StockSettingConfig.AutoLoginStock, OnAutoLoginStockChanged);
        AppService.ConfigAccessor.Unsubscribe<StockOptionConfig, bool>(s => s.StockOptionBasicSetting.ModifyPriceConfirm, OnModifyPriceConfirmChanged);
    }
}

/*
 * Builds a settings page for conditional orders of one product class: a default order-price combo
 * box, a price-protection checkbox paired with a tick-count spinner, an expiry combo box, and a
 * block of fixed risk tips. The constructor lays out the controls, loads the stored
 * price-protection state, and then runs the order-type handler once so the checkbox matches the
 * loaded order type. Checkbox and spinner changes are written straight to the product's trade
 * settings. The combo boxes are tied to per-product setting keys through a helper. Refresh reads
 * the combo selections and the price-protection state back from stored settings.
 */
namespace Flight.Product
{
    using Flight.Base;
    using Flight.BusinessModule;
    using Flight.Product.Controls;
    using Privotec.Interface;
    using Privotec.UI;
    using Privotec.UI.Controls;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Every setting read and write passes Product, so one instance edits the settings of one
    /// product class only.
    /// </summary>
    internal class ConditionSetttingWidget : Controls.Widget, ISettingPage
    {
        private Grid gridMain;
        private FlightNumberTextBoxSpin tbPriceUnit;
        private CheckBox chkPriceLimit;
        private ComboBox _cboOrderType;
        private ComboBox _cboExpire;
        /// <summary>
        /// The Futures default is overwritten in the constructor before any setting is read.
        /// </summary>
        public ProductClass Product = ProductClass.Futures;
        public ConditionSetttingWidget(ProductClass product)
        {
            // Outer grid with two auto rows: row 0 holds the label and the setting controls, and
            // row 1 holds the risk tips.
            gridMain = new Grid()
            {
                MinWidth = 400,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(24, 22, 0, 0)
            };

            this.Product = product;
            this.Resources = Application.Current.Resources;
            this.SetFontSizeKey(FontKeys.Small);
            this.SetBackgroundKey(BrushKeys.F1);
            this.SetForegroundKey(BrushKeys.DataUnchanged);
            // Inner grid: an auto-width column for the section label and a star column for the
            // stacked controls.
            var columnDef = new Grid();
            columnDef.AddColumns(GridLength.Auto, new GridLength(1, GridUnitType.Star));
            gridMain.AddRows(GridLength.Auto, GridLength.Auto);
            TextBlock content1 = new TextBlock()
            {
                Text = "条件单：",
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0, 2, 10, 0)
            };

            StackPanel content2 = new StackPanel();
            StackPanel content21 = new StackPanel() { Orientation = Orientation.Horizontal, Height=24, HorizontalAlignment = HorizontalAlignment.Left };
            TextBlock label212 = new TextBlock()
            {
                Text = "默认下单委托价：",
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 5, 0),
                Width = 105
            };

            // The sized combo box is handed to CreateSettingComboBox, and the field takes whatever
            // that call returns, so the handler below is attached to the returned instance.
            _cboOrderType = new ComboBox()
            {
                Width = 120,
                Height = 24,
                VerticalContentAlignment = VerticalAlignment.Center,
            };

            // The key combines the setting key with the product, so each product class keeps its
            // own default order type.
            _cboOrderType = Sdk.SettingHelpers.CreateSettingComboBox(_cboOrderType, CondiOrderData.GetOrderTypeItems(), Flight.Sdk.ConfigureKeysExtension.GetProductKey(SettingPageKeys.CondiDefaultOrderType, product), "条件单_默认下单委托价", true,this.Product);
            // This is subscribed only after the helper call; the explicit call further down
            // applies the initial selection to the checkbox.
            this._cboOrderType.SelectionChanged += CboOrderType_SelectionChanged;

            content21.Children.Add(label212);
            content21.Children.Add(_cboOrderType);

            StackPanel content22 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 8, 0, 16) };
            chkPriceLimit = new CheckBox()
            {
                Content = "默认开启价格保护：|委托价-触发价|≤",
                VerticalAlignment = VerticalAlignment.Center,
                IsChecked = false,
            };

            // These are hooked before LoadPriceCheckBox sets IsChecked, so loading a stored "true"
            // runs ChkPriceLimit_Checked, which enables the spinner and writes the enabled flag
            // back.
            chkPriceLimit.Checked += ChkPriceLimit_Checked;
            chkPriceLimit.Unchecked += ChkPriceLimit_Unchecked;

            // The spinner starts disabled, and only ChkPriceLimit_Checked enables it.
            tbPriceUnit = new FlightNumberTextBoxSpin(1000, 0, true)
            {
                IsShowPopup = false,
                Width = 70,
                Height = 24,
                Margin = new Thickness(5, 0, 5, 0),
                VerticalAlignment = VerticalAlignment.Center,
                IsEnabled = false
            };

            // Initial tick count, set before ValueChanged is subscribed and later replaced by the
            // stored value in LoadPriceCheckBox.
            tbPriceUnit.Text = "1";
            tbPriceUnit.ValueChanged += TbPriceUnit_ValueChanged;
            // A rule that rejects empty input, plus a lost-focus reset of non-integer text to "1",
            // keep the field from being left blank.
            tbPriceUnit.LostKeyboardFocus += OnPriceUnitLostKeyboardFocus;
            tbPriceUnit.SetValidateRule(TextBoxContentValidateHelper.GetNotNullableIntValidateRule("跳点"));

            TextBlock label222 = new TextBlock()
            {
                Text = "个跳点数",
                VerticalAlignment = VerticalAlignment.Center
            };

            content22.Children.Add(chkPriceLimit);
            content22.Children.Add(tbPriceUnit);
            content22.Children.Add(label222);

            // This must come after tbPriceUnit is created, because LoadPriceCheckBox writes the
            // spinner's text as well as the checkbox state.
            LoadPriceCheckBox(ref chkPriceLimit, Flight.Sdk.ConfigureKeysExtension.GetProductKey(SettingPageKeys.CondiPriceLimit, product), "priceUnit");

            // Run by hand after loading. For limit, market or touch it clears and disables a
            // stored "true" that the load just applied. It needs a selected item, because the
            // handler calls ToString on it.
            CboOrderType_SelectionChanged(this._cboOrderType, null);

            StackPanel content23 = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left };
            TextBlock label232 = new TextBlock()
            {
                Text = "有效期限：",
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 5, 0),
                Width = 105
            };

            _cboExpire = new ComboBox()
            {
                Width = 120,
                Height = 24,
                VerticalContentAlignment = VerticalAlignment.Center,
            };

            List<string> expireList = CondiOrderData.GetValidDaysItems();
            _cboExpire = Flight.Sdk.SettingHelpers.CreateSettingComboBox(_cboExpire, expireList, Flight.Sdk.ConfigureKeysExtension.GetProductKey(SettingPageKeys.CondiExpire, product), "条件单_默认有效期", true, this.Product);

            content23.Children.Add(label232);
            content23.Children.Add(_cboExpire);

            content2.Children.Add(content21);
            content2.Children.Add(content22);
            content2.Children.Add(content23);

            // The section label goes in column 0 and the three control rows go in column 1 of the
            // inner grid.
            columnDef.AddChild(content1, 0, 0);
            columnDef.AddChild(content2, 1, 0);
            gridMain.AddChild(columnDef, 0, 0);

            //风险提示
            var tipArea = new StackPanel() { Orientation = Orientation.Vertical, Margin = new Thickness(0, 25, 0, 0) };
            // A resource reference rather than a fixed size, so the tips follow later changes to
            // the Smaller font resource.
            tipArea.SetResourceReference(Control.FontSizeProperty, FontKeys.Smaller);
            TextBlock textTips = new TextBlock()
            {
                Text = "提示：\r\n1.条件单不保证成交，也不保证成交后在触发价，可能会有1个或更大的交易滑点。\r\n2.条件单在云端运行，软件关闭后仍然有效。\r\n3.不论是碰线还是直线越线，画线下单都会触发。" +
                "\r\n4.条件单平仓时，若持仓可用手数不足，则会在触发条件单后委托失败。\r\n5.条件单反手时，若持仓可用手数不足，则会在触发条件单后对可用手数进行反\r\n手。\r\n6.上期所合约，按照设置决定是否优先平今。"
            };

            textTips.SetForegroundKey(BrushKeys.C6);

            TextBlock textTipsLeft = new TextBlock();
            textTipsLeft.SetForegroundKey(BrushKeys.C6);
            textTipsLeft.Inlines.Add("详见：");

            TextBlock tbkTips = Privotec.CompositeControl.Contorls.TradeRiskTipControls.MakeTbkRiskBook();
            tbkTips.Tag = "条件单";

            textTipsLeft.Inlines.Add(tbkTips);

            tipArea.Children.Add(textTips);
            tipArea.Children.Add(textTipsLeft);

            // Tips go in the second row, below the settings.
            gridMain.AddChild(tipArea, 0, 1);
            this.Content = gridMain;
        }

        /// <summary>
        /// For limit, market and touch order types, price protection is unchecked and disabled.
        /// Unchecking runs ChkPriceLimit_Unchecked, which disables the spinner and stores false.
        /// Other types re-enable the checkbox without changing its state. The chosen text is then
        /// reported through SendCbas. The sender must be a ComboBox with a selected item.
        /// </summary>
        private void CboOrderType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combox = sender as ComboBox;
             var  type = CondiOrderData.GetOrderType(combox.SelectedItem.ToString());
            if (type == OrderType.LMT || type == OrderType.MKT || type == OrderType.Touch)
            {
                // Only an actual change raises Unchecked, so the stored flag is rewritten just
                // when protection was on.
                if (chkPriceLimit.IsChecked == true)
                {
                    this.chkPriceLimit.IsChecked = false;
                }
                this.chkPriceLimit.IsEnabled = false;
            }
            else
            {
                this.chkPriceLimit.IsEnabled = true;
            }
            Sdk.CbasCenter.SendCbas((int)Flight.Base.RegionType.条件单, Sdk.FKeyInput.组合框, Sdk.FMouseInput.None,
new string[] { "条件单", "默认下单委托价", combox.SelectedItem.ToString(),"设置" });
        }

        /// <summary>
        /// Stores the key in Tag. Only the exact string "true" read from SettingManager ticks the
        /// box. The tick count comes from the CondiPriceLimitUnit trade setting.
        /// </summary>
        private void LoadPriceCheckBox(ref CheckBox checkBox, string configureKey, string attribute)
        {
            checkBox.Tag = configureKey;
            string value = Flight.Sdk.SettingManager.Instance.GetValue(configureKey, this.Product);
            checkBox.IsChecked = value == "true";
            var limitUnit = Jalsavan.Sdk.AppService.ConfigAccessor.GetTradeSettingProperty(s => s.CondiPriceLimitUnit, this.Product);
            tbPriceUnit.Text = Jalsavan.Sdk.AppService.ConfigAccessor.GetTradeSettingProperty(s => s.CondiPriceLimitUnit, this.Product).ToString();
        }

        /// <summary>
        /// Turning protection off disables the tick field and persists the flag as false.
        /// </summary>
        private void ChkPriceLimit_Unchecked(object sender, RoutedEventArgs e)
        {
            this.tbPriceUnit.IsEnabled = false;
            Jalsavan.Sdk.AppService.ConfigAccessor.SetTradeSettingProperty(s => s.CondiPriceLimitEnabled, false, this.Product);
        }

        /// <summary>
        /// Turning protection on enables the tick field and persists the flag as true.
        /// </summary>
        private void ChkPriceLimit_Checked(object sender, RoutedEventArgs e)
        {
            this.tbPriceUnit.IsEnabled = true;
            Jalsavan.Sdk.AppService.ConfigAccessor.SetTradeSettingProperty(s => s.CondiPriceLimitEnabled, true, this.Product);
        }

        /// <summary>
        /// Saves the new tick count along with the spinner's enabled state. That state follows the
        /// checkbox, so the flag and the unit are stored together.
        /// </summary>
        private void TbPriceUnit_ValueChanged(int obj)
        {
            Jalsavan.Sdk.AppService.ConfigAccessor.SetTradeSettingProperty(s => s.CondiPriceLimitEnabled, tbPriceUnit.IsEnabled, this.Product);
            Jalsavan.Sdk.AppService.ConfigAccessor.SetTradeSettingProperty(s => s.CondiPriceLimitUnit, obj, this.Product);
        }

        /// <summary>
        /// Only text that fails int parsing is reset, so "" or "abc" becomes "1". Parsable text
        /// such as "0" is left to the spinner's own bounds and validation rule.
        /// </summary>
        private void OnPriceUnitLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb == null) return;
            int val;
            if (!int.TryParse(tb.Text, out val))
            {
                tb.Text = "1";
                return;
            }
        }

        /// <summary>
        /// Returns a two-entry map: value1 under "value" and value2 under "priceUnit".
        /// </summary>
        private Dictionary<string, string> GetPricePairs(string value1, string value2)
        {
            Dictionary<string, string> pairs = new Dictionary<string, string>();
            pairs.Add("value", value1);
            pairs.Add("priceUnit", value2);
            return pairs;
        }

        /// <summary>
        /// Reselects both combo boxes from stored values. A missing order type falls back to the
        /// first item, and a missing expiry falls back to the last item. The price-protection state
        /// is then reloaded.
        /// </summary>
        public void Refresh()
        {
            RefreshCombobox(_cboOrderType, Flight.Sdk.ConfigureKeysExtension.GetProductKey(SettingPageKeys.CondiDefaultOrderType, this.Product), 0);
            // Count - 1 picks the last expiry option. With an empty list it becomes -1, which
            // clears the selection.
            RefreshCombobox(_cboExpire, Flight.Sdk.ConfigureKeysExtension.GetProductKey(SettingPageKeys.CondiExpire, this.Product), _cboExpire.Items.Count - 1);
            //重新加载'开启价格保护'设置
            LoadPriceCheckBox(ref chkPriceLimit, Flight.Sdk.ConfigureKeysExtension.GetProductKey(SettingPageKeys.CondiPriceLimit, this.Product), "priceUnit");
        }

        /// <summary>
        /// Puts the key in Tag, then selects the item equal to the stored string. A null or empty
        /// stored value uses defaultIndex instead. A null combo box is skipped.
        /// </summary>
        private void RefreshCombobox(ComboBox comboBox, string ConfigurePath, int defaultIndex = 0)
        {
            if (comboBox == null)
            {
                return;
            }
            comboBox.Tag = ConfigurePath;
            string cfgValue = Flight.Sdk.SettingManager.Instance.GetValue(ConfigurePath, this.Product);
            if (!string.IsNullOrEmpty(cfgValue))
            {
                comboBox.SelectedItem = cfgValue;
            }
            else
            {
                comboBox.SelectedIndex = defaultIndex;
            }
        }
    }
}

/*
 * Shows the per-product confirmation settings for trading: four checkboxes, each tied to a config
 * key and followed by a hint line, and a bottom row that pairs a double-click quick-close checkbox
 * with a default close-price combobox. The constructor stores the product class and builds the
 * layout in Init. While the widget is loaded, it subscribes to four trade-setting changes for both
 * the All and Options product classes. Each handler reads the current value for this widget's own
 * product and copies it into the matching checkbox, so changes made elsewhere show up here.
 * Unloading removes the same eight subscriptions.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Flight.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using System.Collections.Generic;

namespace Flight.Product
{
    public class ThreeKeyToOrderWidget : Widget
    {
        /// <summary>
        /// These checkboxes are public but stay null until Init runs, which is why the change
        /// handlers check them for null.
        /// </summary>
        public CheckBox cbThreeKeyComfirm;
        public CheckBox cbCloseAvailableConfirm;
        public CheckBox cbBackHand;
        public CheckBox cbModifyPrice;
        public CheckBox cbDoubleClickFastClose;
        private DockPanel MainPanel;
        /// <summary>
        /// Created in the constructor before Init so that Init can hand it to
        /// CreateSettingComboBox, which returns the instance actually kept.
        /// </summary>
        public ComboBox CloseOrderPriceCombobox;
        /// <summary>
        /// Passed to every setting control and to every config read, so all values shown belong to
        /// this one product class.
        /// </summary>
        private ProductClass _product;

        public ThreeKeyToOrderWidget(ProductClass productClass)
        {
            MainPanel = new DockPanel
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                LastChildFill = false,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            CloseOrderPriceCombobox = new ComboBox()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                Height = 24,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            // Must be assigned before Init, which reads _product when it creates each setting
            // control.
            _product = productClass;
            Init();
            Content = MainPanel;
            // Subscriptions follow the visual lifetime: they are added on Loaded and removed on
            // Unloaded, so a widget that leaves the tree stops receiving config callbacks.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void Init()
        {
            // The gray foreground and small font apply to the whole widget, so plain hint
            // TextBlocks inherit them, while each checkbox overrides the foreground with C1.
            this.SetForegroundKey(BrushKeys.Gray7);
            this.SetFontSizeKey(FontKeys.Small);
            // The checkbox is bound to ConfigureKeys.OrderConfirm for this product; the other
            // three checkboxes follow the same pattern with their own keys.
            cbThreeKeyComfirm = SettingHelpers.CreateSettingCheckBox("委托确认", new Thickness(0, 0, 0, 0), ConfigureKeys.OrderConfirm, productClass: _product);
			cbThreeKeyComfirm.SetForegroundKey(BrushKeys.C1);
			MainPanel.AddChildFLight(cbThreeKeyComfirm);
            var txtTalk = new TextBlock() {Margin = new Thickness(25, 2, 0, 0)};
            txtTalk.Text = "勾选后发出委托将弹出二次确认弹窗";
            MainPanel.AddChildFLight(txtTalk);
            cbCloseAvailableConfirm = SettingHelpers.CreateSettingCheckBox("平仓可用手数不足时确认", new Thickness(0, 0, 0, 0), ConfigureKeys.CloseAvailableConfirm, productClass: _product);
			cbCloseAvailableConfirm.SetForegroundKey(BrushKeys.C1);
            // The first checkbox has no top margin, and each later one is given 15 so that every
            // checkbox-and-hint pair is spaced apart from the one above.
            cbCloseAvailableConfirm.Margin = new Thickness(0, 15, 0, 0);
            var txtCloseAvailableTalk = new TextBlock(){Margin = new Thickness(25, 2, 0, 0)};
            txtCloseAvailableTalk.Text = "勾选后平仓手数不足将弹出确认弹窗；取消勾选则直接按可用手数平仓";
            MainPanel.AddChildFLight(cbCloseAvailableConfirm);
            MainPanel.AddChildFLight(txtCloseAvailableTalk);
            cbBackHand = SettingHelpers.CreateSettingCheckBox("反手确认", new Thickness(0, 0, 0, 0), ConfigureKeys.BackHandConfirm, productClass: _product);
			cbBackHand.SetForegroundKey(BrushKeys.C1);
            cbBackHand.Margin = new Thickness(0, 15, 0, 0);
            var txtBackHandTalk = new TextBlock() { Margin = new Thickness(25, 2, 0, 0) };
            txtBackHandTalk.Text = "勾选后发出反手将弹出二次确认弹窗";
            MainPanel.AddChildFLight(cbBackHand);
            MainPanel.AddChildFLight(txtBackHandTalk);
            cbModifyPrice = SettingHelpers.CreateSettingCheckBox("快捷改价确认", new Thickness(0, 0, 0, 0), ConfigureKeys.ModifyPriceConfirm, productClass: _product);
			cbModifyPrice.SetForegroundKey(BrushKeys.C1);
            cbModifyPrice.Margin = new Thickness(0, 15, 0, 0);
            var txtModifyPriceTalk = new TextBlock() {Margin = new Thickness(25, 2, 0, 0)};
            txtModifyPriceTalk.Text = "在挂单委托栏中快捷改价后弹出确认弹窗";
            MainPanel.AddChildFLight(cbModifyPrice);
            MainPanel.AddChildFLight(txtModifyPriceTalk);

            // The bottom row is its own DockPanel aligned left, so the checkbox docks on its left
            // and the combobox on its right with a 16-wide gap between them.
            var widgetBottom = new DockPanel()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Stretch,
                Margin = new Thickness(0, 15, 0, 0)
            };
            cbDoubleClickFastClose = SettingHelpers.CreateSettingCheckBox("双击持仓列表快速平仓", new Thickness(0, 0, 0, 0), ConfigureKeys.ThreeKeyDoubleClickFastClose, productClass: _product);
			cbDoubleClickFastClose.SetForegroundKey(BrushKeys.C1);
            widgetBottom.AddChildFLight(cbDoubleClickFastClose, Dock.Left);
            // These five entries become the combobox items in this order.
            List<string> closeOrderTypeList = new List<string>();
            closeOrderTypeList.Add("排队价");
            closeOrderTypeList.Add("对价");
            closeOrderTypeList.Add("超价");
            closeOrderTypeList.Add("市价");
            closeOrderTypeList.Add("最新价");
            // The returned combobox replaces the field, and the width and margin below are applied
            // to that returned instance.
            CloseOrderPriceCombobox = SettingHelpers.CreateSettingComboBox(CloseOrderPriceCombobox, closeOrderTypeList, SettingPageKeys.DefaultCloseOrderPrice, "基本_默认下单价格", true, _product);
            CloseOrderPriceCombobox.Width = 170;
            CloseOrderPriceCombobox.Margin = new Thickness(16, 0, 0, 0);
            widgetBottom.AddChildFLight(CloseOrderPriceCombobox, Dock.Right);
            // IsEnabled follows the quick-close checkbox's IsChecked, so the price can only be
            // chosen while double-click quick close is checked.
            CloseOrderPriceCombobox.SetBinding(IsEnabledProperty, new System.Windows.Data.Binding()
            {
                Source = cbDoubleClickFastClose,
                Path = new PropertyPath(ToggleButton.IsCheckedProperty)
            });
            MainPanel.AddChildFLight(widgetBottom);
        }

        /// <summary>
        /// Runs on a change for either product class; it reads the value again for _product instead
        /// of trusting whichever class raised the change.
        /// </summary>
        private void OnOrderConfirmChanged()
        {
            var value = Jalsavan.Sdk.AppService.ConfigAccessor.GetTradeSettingProperty<bool>(s => s.OrderConfirm, _product);
            // IsChecked is a bool? compared with a bool, so a null state counts as different: with
            // IsChecked null and value false, the checkbox is set to false. An equal value is left
            // alone.
            if (cbThreeKeyComfirm != null && cbThreeKeyComfirm.IsChecked != value)
                cbThreeKeyComfirm.IsChecked = value;
        }

        private void OnBackHandConfirmChanged()
        {
            var value = Jalsavan.Sdk.AppService.ConfigAccessor.GetTradeSettingProperty<bool>(s => s.BackHandConfirm, _product);
            if (cbBackHand != null && cbBackHand.IsChecked != value)
                cbBackHand.IsChecked = value;
        }

        private void OnModifyPriceConfirmChanged()
        {
            var value = Jalsavan.Sdk.AppService.ConfigAccessor.GetTradeSettingProperty<bool>(s => s.ModifyPriceConfirm, _product);
            if (cbModifyPrice != null && cbModifyPrice.IsChecked != value)
                cbModifyPrice.IsChecked = value;
        }
		
        private void OnCloseAvailableConfirmChanged()
        {
            var value = Jalsavan.Sdk.AppService.ConfigAccessor.GetTradeSettingProperty<bool>(s => s.CloseAvailableConfirm, _product);
            if (cbCloseAvailableConfirm != null && cbCloseAvailableConfirm.IsChecked != value)
                cbCloseAvailableConfirm.IsChecked = value;
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Each setting is watched under both All and Options, so a change under either class
            // triggers the same handler.
            Jalsavan.Sdk.AppService.ConfigAccessor.SubscribeTradeSettingProperty<bool>(s => s.OrderConfirm, ProductClass.All, OnOrderConfirmChanged);
            Jalsavan.Sdk.AppService.ConfigAccessor.SubscribeTradeSettingProperty<bool>(s => s.OrderConfirm, ProductClass.Options, OnOrderConfirmChanged);

            Jalsavan.Sdk.AppService.ConfigAccessor.SubscribeTradeSettingProperty<bool>(s => s.BackHandConfirm, ProductClass.All, OnBackHandConfirmChanged);
            Jalsavan.Sdk.AppService.ConfigAccessor.SubscribeTradeSettingProperty<bool>(s => s.BackHandConfirm, ProductClass.Options, OnBackHandConfirmChanged);

            Jalsavan.Sdk.AppService.ConfigAccessor.SubscribeTradeSettingProperty<bool>(s => s.ModifyPriceConfirm, ProductClass.All, OnModifyPriceConfirmChanged);
            Jalsavan.Sdk.AppService.ConfigAccessor.SubscribeTradeSettingProperty<bool>(s => s.ModifyPriceConfirm, ProductClass.Options, OnModifyPriceConfirmChanged);
			
            Jalsavan.Sdk.AppService.ConfigAccessor.SubscribeTradeSettingProperty<bool>(s => s.CloseAvailableConfirm, ProductClass.All, OnCloseAvailableConfirmChanged);
            Jalsavan.Sdk.AppService.ConfigAccessor.SubscribeTradeSettingProperty<bool>(s => s.CloseAvailableConfirm, ProductClass.Options, OnCloseAvailableConfirmChanged);
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Each call mirrors a Subscribe call in OnLoaded with the same property, product class
            // and handler; the pairs must stay matched when a setting is added or removed.
            Jalsavan.Sdk.AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<bool>(s => s.OrderConfirm, ProductClass.All, OnOrderConfirmChanged);
            Jalsavan.Sdk.AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<bool>(s => s.OrderConfirm, ProductClass.Options, OnOrderConfirmChanged);

            Jalsavan.Sdk.AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<bool>(s => s.BackHandConfirm, ProductClass.All, OnBackHandConfirmChanged);
            Jalsavan.Sdk.AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<bool>(s => s.BackHandConfirm, ProductClass.Options, OnBackHandConfirmChanged);

            Jalsavan.Sdk.AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<bool>(s => s.ModifyPriceConfirm, ProductClass.All, OnModifyPriceConfirmChanged);
            Jalsavan.Sdk.AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<bool>(s => s.ModifyPriceConfirm, ProductClass.Options, OnModifyPriceConfirmChanged);
			
            Jalsavan.Sdk.AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<bool>(s => s.CloseAvailableConfirm, ProductClass.All, OnCloseAvailableConfirmChanged);
            Jalsavan.Sdk.AppService.ConfigAccessor.UnsubscribeTradeSettingProperty<bool>(s => s.CloseAvailableConfirm, ProductClass.Options, OnCloseAvailableConfirmChanged);
        }
    }
}

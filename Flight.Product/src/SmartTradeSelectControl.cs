/*
 * Shows the chosen smart-trade type as a button inside a bordered, hand-cursor area. Clicking the
 * button or the border opens a context menu of seven trade types, which is built on first use.
 * Before each opening, the menu's check marks are synced to the stored selection. Picking an item
 * stores its type, relabels the button with the type's description and raises
 * SmartTradeTypeChanged.
 */
using Flight.BusinessModule;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Flight.Product
{
    public class SmartTradeSelectControl : Border
    {
        Button _button;
        ContextMenu _menu;
        /// <summary>
        /// Current selection. Only MenuItem_Click writes it, and the open handlers use it to decide
        /// which menu item is checked.
        /// </summary>
        SmartTradeType _smartTradeType;

        public event Action<SmartTradeType> SmartTradeTypeChanged;
        public SmartTradeSelectControl()
        {
            // The button starts with a fixed label and a Timing tag. This is separate from
            // _smartTradeType, which is set only once a menu item is picked.
            _button = new()
            {
                Content = "定时拆单",
                FontSize = 13,
                Tag = SmartTradeType.Timing,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(0, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Stretch,
                
            };
            InitControl();
        }

        private void InitControl()
        {
            // Registers the application's SmartComboBox resource as the implicit Button style for
            // this control, so the child button picks it up.
            var btnStyle = Application.Current.Resources["SmartComboBox"] as Style;
            this.Resources.Add(typeof(Button), btnStyle);

            Child = _button;
            _button.Click += _button_Click;

            // The border's own mouse-down opens the same menu, so clicks outside the button work
            // too. Setting e.Handled stops the event bubbling to parents.
            MouseDown += SmartTradeSelectControl_MouseDown;

            string backKey = Privotec.UI.Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F1, 0.1);

            BorderExtension.SetBackgroundKey(this, backKey);

            this.Cursor = Cursors.Hand;
        }

        private void SmartTradeSelectControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            // The menu is built lazily on the first open and then reused.
            if (_menu == null)
            {
                CreateMenu();
            }
            _menu.IsOpen = true;

            // Check marks are resynced on every open: each MenuItem is unchecked, then the one
            // whose Tag equals _smartTradeType is checked.
            foreach (var menu in _menu.Items)
            {
                var menuItem = menu as MenuItem;
                if (menuItem == null)
                {
                    continue;
                }
                menuItem.IsChecked = false;

                if ((SmartTradeType)menuItem.Tag == _smartTradeType)
                {
                    menuItem.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Does the same as the mouse-down handler, but for the button's Click event.
        /// </summary>
        private void _button_Click(object sender, RoutedEventArgs e)
        {
            if (_menu == null)
            {
                CreateMenu();
            }
            _menu.IsOpen = true;

            foreach (var menu in _menu.Items)
            {
                var menuItem = menu as MenuItem;
                if (menuItem == null)
                {
                    continue;
                }
                menuItem.IsChecked = false;

                if ((SmartTradeType)menuItem.Tag == _smartTradeType)
                {
                    menuItem.IsChecked = true;
                }
            }
        }

        private void CreateMenu()
        {
            _menu = new();
            _menu.Width = 250;
            // When ActivityManager.IsSupportSmartTrade is false, every type except Timing gets
            // isShowPay true. Timing always passes false.
            bool isShowPay = !ActivityManager.IsSupportSmartTrade;

            CreateMenuItem(SmartTradeType.Timing, "成本可控",false);
            CreateMenuItem(SmartTradeType.Hide, "市场冲击小", isShowPay);
            CreateMenuItem(SmartTradeType.ImplementationShortfall, "隐藏交易量",isShowPay);
            CreateMenuItem(SmartTradeType.VolumnWeighted, "拆单效率高",isShowPay);
            CreateMenuItem(SmartTradeType.Pegged, "交易隐蔽性佳", isShowPay);
            CreateMenuItem(SmartTradeType.Implementation, "交易时长可控", isShowPay);
            CreateMenuItem(SmartTradeType.Average, "接近平均市场成本", isShowPay);

            _menu.PlacementTarget = _button;
            _menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
        }


        /// <summary>
        /// Tag holds the enum value that the open and click handlers cast back. The label comes
        /// from the enum's description.
        /// </summary>
        private void CreateMenuItem(SmartTradeType smartTradeType, string gestureText, bool isShowPay = true)
        {
            var menuItem = new PayMenuItem(smartTradeType.GetDescription(), gestureText, isShowPay);
            menuItem.Click += MenuItem_Click;
            menuItem.Tag = smartTradeType;
            _menu.Items.Add(menuItem);
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;

            // Clears every item before checking the clicked one, so only one stays checked.
            foreach (var menu in _menu.Items)
            {
                (menu as MenuItem).IsChecked = false;
            }

            menuItem.IsChecked = true;

            var smartTradeType = (SmartTradeType)menuItem.Tag;
            _smartTradeType = smartTradeType;
            _button.Content = smartTradeType.GetDescription();
            _button.Tag = smartTradeType;
            // Raised on every pick, even when the same type is chosen again.
            SmartTradeTypeChanged?.Invoke(smartTradeType);
        }
    }
}

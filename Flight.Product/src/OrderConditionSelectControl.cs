/*
 * Shows a settings icon that opens a context menu for choosing the next-order condition, and
 * reports the choice through TransactionTypeChanged. The icon's left-click handler builds the menu
 * on first use. Each time it opens, it re-checks the item whose Tag equals the TransactionType
 * dependency property. Clicking an item checks only that item, copies its TransactionType onto the
 * icon's Tag and raises the event. The click does not write TransactionType itself, so the check
 * shown on the next opening follows whatever value the owner has set.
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
    /// <summary>
    /// 下笔委托条件
    /// </summary>
    public class OrderConditionSelectControl : Border
    {
        /// <summary>
        /// Defaults to EquityDealing, so that item is the one checked on first opening unless the
        /// owner sets another value.
        /// </summary>
        public static readonly DependencyProperty TransactionTypeProperty = DependencyProperty.Register("TransactionType", typeof(TransactionType), typeof(OrderConditionSelectControl), new PropertyMetadata(TransactionType.EquityDealing));

        private PrivotecIcon _privotecIconSettings = new PrivotecIcon("GeometryGroup.SysSetting.Settings") { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, SizePattern = IconSizePattern.Larger, ToolTip= "下笔委托条件设置" };

        /// <summary>
        /// Null until the first icon click; after that it is created once by CreateMenu and reused
        /// on every later opening.
        /// </summary>
        private ContextMenu _menu;

        private const int MenuWidth = 250;


        // 委托条件切换
        public event Action<TransactionType> TransactionTypeChanged;

        public TransactionType TransactionType
        {
            set => SetValue(TransactionTypeProperty, value);
            get => (TransactionType)GetValue(TransactionTypeProperty);
        }

        public OrderConditionSelectControl()
        {
            InitControl();
        }

        private void InitControl()
        {
            this.Child = _privotecIconSettings;
            _privotecIconSettings.MouseLeftButtonDown += _privotecIconSettings_MouseLeftButtonDown;
        }

        private void _privotecIconSettings_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Building the menu lazily means its items and their click handlers are created only
            // once per control.
            if (_menu == null)
            {
                CreateMenu();
            }
            foreach (MenuItem item in _menu.Items)
            {
                // The trailing note item has no Tag and is skipped; every other item is cleared
                // and then checked only when its Tag matches TransactionType.
                if (null != item.Tag)
                {
                    item.IsChecked = false;
                    if ((TransactionType)item.Tag == this.TransactionType)
                    {
                        item.IsChecked = true;
                    }
                }
            }
            _menu.IsOpen = true;
            // Marks the click handled so the mouse event stops routing to ancestor elements.
            e.Handled = true;
        }

        private void CreateMenu()
        {
            _menu = new ContextMenu()
            {
                Width = MenuWidth,
            };

            // Items appear in this call order, followed by the disabled note item appended below
            // them.
            CreateMenuItem(TransactionType.EquityDealing);
            CreateMenuItem(TransactionType.OptionsDealing);
            CreateMenuItem(TransactionType.FuturesUpDealing);
            CreateMenuItem(TransactionType.FuturesDownDealing);
            CreateMenuItem(TransactionType.FuturesDealing);


            // 空白区域 （改变条件后阻止继续出发目前内置的创建算法单）
            MenuItem menuMenu = new MenuItem() { Height = 50 };
            StackPanel contentPanel = new StackPanel();
            TextBlock textBlock1 = new TextBlock { Text = "注：“或”表示满足任意条件立即", HorizontalAlignment = HorizontalAlignment.Left,FontSize=12, }; 
            textBlock1.SetForegroundKey(Privotec.UI.BrushKeys.C3);

            TextBlock textBlock2 = new TextBlock { Text = "发出委托", HorizontalAlignment = HorizontalAlignment.Left,FontSize = 12, };
            textBlock2.SetForegroundKey(Privotec.UI.BrushKeys.C3);
            contentPanel.Children.Add(textBlock1);
            contentPanel.Children.Add(textBlock2);
            menuMenu.Header = contentPanel;
            // Disabled so the note can't be clicked; having no Tag also keeps it out of the
            // check-mark sync in the icon click handler.
            menuMenu.IsEnabled = false;
            _menu.Items.Add(menuMenu);

            // 右键菜单在控件下方
            _menu.PlacementTarget = _privotecIconSettings;
        }

        private void CreateMenuItem(TransactionType transactionType)
        {
            MenuItem menuItem = new MenuItem();
            menuItem.Header = transactionType.GetDescription();
            menuItem.Click += (object sender, RoutedEventArgs e) =>
            {
                MenuItem _menuItem = sender as MenuItem;
                // Clears every item, including the untagged note, so only the clicked item ends up
                // checked.
                foreach (MenuItem item in _menu.Items)
                {
                    item.IsChecked = false;
                }
                _menuItem.IsChecked = true;
                // 更新界面和逻辑
                var tran = (TransactionType)_menuItem.Tag;
                // The value lands on the icon's Tag before subscribers are notified, so a handler
                // reading that Tag already sees the new choice.
                _privotecIconSettings.Tag = tran;
                TransactionTypeChanged?.Invoke(tran);
            };
            menuItem.Tag = transactionType;
            _menu.Items.Add(menuItem);
        }
    }
}

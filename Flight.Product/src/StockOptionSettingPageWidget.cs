/*
 * Builds a settings page with a scrollable menu on the left and one shared Frame, frameOptionPage,
 * that shows the body of whichever menu entry is chosen. The body widgets are created first, then
 * wrapped by CreateMenu into four UserControlMenuItem entries that all target that frame. Every
 * entry reports selection to ItemSelected, which resets the previously chosen entry, refreshes the
 * lots and over-price widgets when their sub-items under 股票期权交易 are picked, and sends a CbasCenter
 * record. OpenSet lets the hosting window jump straight to one setting.
 */
using Flight.Product.Controls;
using Flight.Product.StockOption.SettingPage;
using Privotec.CompositeControl;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Flight.Base;
using Flight.Sdk;
using Privotec.Interface.Rpc;

namespace Flight.Product
{
    internal class StockOptionSettingPageWidget : Widget, IDisposable
    {
        private StockOptionBasicSetting basicSetting;
        private StockBasicSetting stockBasicSetting;
        private StockOptionDefaultLotsWidget defaultLots;
        private StockOptionOverPriceSettingWidget overPriceSetting;
        private StockOptionTradeSecurityWidget tradeSecurity;
        private StockOptionGeneralSetting generalSetting;
        private DockPanel MainPanel = new DockPanel
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
        };

        private Frame frameOptionPage = new Frame
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            MinWidth = 800,
            NavigationUIVisibility = NavigationUIVisibility.Hidden
        };

        /// <summary>
        /// Last entry passed to ItemSelected, kept so it can be reset when another entry is chosen.
        /// </summary>
        private UserControlMenuItem currentMenuItem;

        /// <summary>
        /// The four entries are kept as fields so OpenSet can select them after construction.
        /// </summary>
        private UserControlMenuItem general;
        private UserControlMenuItem stockOption;
        private UserControlMenuItem stock;
        private UserControlMenuItem safe;

        private readonly BrokerAccount _account;
        public StockOptionSettingPageWidget(BrokerAccount account)
        {
            _account = account;
            this.basicSetting = new StockOptionBasicSetting();
            this.defaultLots = new StockOptionDefaultLotsWidget();
            this.overPriceSetting = new StockOptionOverPriceSettingWidget();
            this.tradeSecurity = new StockOptionTradeSecurityWidget();
            this.generalSetting = new StockOptionGeneralSetting();
            this.stockBasicSetting = new StockBasicSetting();

            ScrollViewer scrollViewer = new ScrollViewer
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto
            };

            StackPanel menu = new StackPanel
            {
                Name = "Menu"
            };

            // CreateMenu must run after the body widgets above exist, because it hands them to the
            // menu items.
            CreateMenu(menu);

            scrollViewer.Content = menu;
            MainPanel.AddChildFLight(scrollViewer);
            MainPanel.AddChildFLight(frameOptionPage);

            this.Content = MainPanel;
        }

        private void CreateMenu(StackPanel menu)
        {
            ItemMenu generalMenu = new ItemMenu(SettingType.玩法设置.GetEnumDescription(), generalSetting);

            var commonMenuItem = new System.Collections.Generic.List<SubItem>
            {
                new SubItem(SettingType.首页.GetEnumDescription(), basicSetting),
                new SubItem(SettingType.默认开仓.GetEnumDescription(), defaultLots),
                new SubItem(SettingType.超价设置.GetEnumDescription(),overPriceSetting),
            };

            // Only this entry is built from a SubItem list, so it is the only one with sub-items
            // and the only one RefreshSubItemBody reacts to.
            var optionMenu = new ItemMenu(SettingType.股票期权交易.GetEnumDescription(), commonMenuItem) { RedPointVisible = false };

            ItemMenu safeMenu = new ItemMenu(SettingType.委托提示.GetEnumDescription(), tradeSecurity);

            ItemMenu stockMenu = new ItemMenu(SettingType.股票交易.GetEnumDescription(), stockBasicSetting);

            general = new UserControlMenuItem(generalMenu, frameOptionPage);
            stockOption = new UserControlMenuItem(optionMenu, frameOptionPage);
            safe = new UserControlMenuItem(safeMenu, frameOptionPage);
            stock = new UserControlMenuItem(stockMenu, frameOptionPage);

            // Display order is general, stockOption, stock, safe, which differs from the order the
            // items were created.
            menu.Children.Add(general);
            menu.Children.Add(stockOption);
            menu.Children.Add(stock);
            menu.Children.Add(safe);


            // Handlers are attached before general.Select(), so if selecting raises ItemSelected
            // the initial selection is tracked in currentMenuItem too.
            general.ItemSelected += ItemSelected;
            stockOption.ItemSelected += ItemSelected;
            stock.ItemSelected += ItemSelected;
            safe.ItemSelected += ItemSelected;
            general.Select();
        }

        /// <summary>
        /// item is the top-level menu text and subItem the sub-item text, which is empty for menus
        /// without sub-items.
        /// </summary>
        private void ItemSelected(UserControlMenuItem menuItem, string item, string subItem)
        {
            // On the first selection currentMenuItem is null and nothing is reset; choosing the
            // same entry again also leaves it untouched.
            if (currentMenuItem != null && currentMenuItem != menuItem)
            {
                currentMenuItem?.Reset();
            }

            if (item == SettingType.股票期权交易.GetEnumDescription())
            {
                RefreshSubItemBody(item, subItem);
            }

            currentMenuItem = menuItem;

            // Reports the sub-item text when there is one, else the top-level text; picking 超价设置
            // reports that sub-item, while picking the 委托提示 entry reports the entry text.
            CbasCenter.SendCbas(22, FKeyInput.切换页面, FMouseInput.无, string.IsNullOrEmpty(subItem) ? item : subItem, "设置");
        }

        void RefreshSubItemBody(string item, string subItem)
        {
            // basicSetting, the 首页 body, is not refreshed here; only these two widgets reload on
            // reselection.
            if (subItem == SettingType.默认开仓.GetEnumDescription())
            {
                this.defaultLots.Refresh();
            }

            if (subItem == SettingType.超价设置.GetEnumDescription())
            {
                this.overPriceSetting.Refresh();
            }
        }

        /// <summary>
        /// Every type other than 委托提示 is treated as a sub-item of stockOption and located by its
        /// description text, so Select, Expand and then SetSelectItem are called in that order.
        /// </summary>
        public void OpenSet(SettingType settingType)
        {
            //安全界面的菜单不在股票期权交易菜单下
            if (settingType == SettingType.委托提示)
            {
                safe.Select();
                return;
            }

            stockOption.Select();
            stockOption.Expand();
            stockOption.SetSelectItem(settingType.GetEnumDescription());
        }

        public void Dispose()
        {
            this.basicSetting.Dispose();
        }
    }
}

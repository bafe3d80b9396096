/*
 * Builds the trade settings page: a scrollable menu of collapsible items on the left, and a Frame
 * on the right that each menu item is given for showing its page. Futures and options each get
 * their own basic, default lots, over-price, follow-price, condition and stop order widgets, built
 * for ProductClass.Futures or ProductClass.Options. The constructor runs CreateMenu, which fills
 * the menu item fields that the selection handlers and the Open methods later rely on. Selecting
 * an item refreshes the matching sub-page widgets, clears one-time red dot flags in the
 * TradeSettings config and reports the chosen caption through CbasCenter.SendCbas.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Flight.Product.SettingPage;
using Flight.Sdk;
using Flight.Sdk.Business;
using Flight.TradeCenter;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Shapes;
using Jalsavan.Sdk;
using GridLength = System.Windows.GridLength;
using Orientation = System.Windows.Controls.Orientation;
using Panel = System.Windows.Controls.Panel;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace Flight.Product
{
    class SettingPageWidget : Widget, IDisposable
    {
        #region 内容控件
        BasicSettingWidget basicSetting = new(ProductClass.Futures);
        DefaultLotsWidget defaultLots = new(ProductClass.Futures);
        OverPriceSettingWidget overPriceSetting = new(ProductClass.Futures);
        FollowPriceSettingWidget followPriceSetting = new(ProductClass.Futures);
        TradeSecurityWidget tradeSecurity = new();
        /// <summary>
        /// generalSetting and both stop order widgets take the account, so they are created in the
        /// constructor instead of at the field.
        /// </summary>
        GeneralSettingWidget generalSetting;
        ConditionSetttingWidget conditionSetting = new(ProductClass.Futures);
        StopOrderSettingWidget stopOrderSetting;
        KeyBoardOrderSettingWidget KeyBoardOrderSetting = new();
        MouseOrderSettingWidget mouseOrderSetting = new();
        BasicSettingWidget basicSettingOption = new BasicSettingWidget(ProductClass.Options);
        DefaultLotsWidget defaultLotsOption = new DefaultLotsWidget(ProductClass.Options);
        OverPriceSettingWidget overPriceSettingOption = new OverPriceSettingWidget(ProductClass.Options);
        FollowPriceSettingWidget followPriceSettingOption = new FollowPriceSettingWidget(ProductClass.Options);
        ConditionSetttingWidget conditionSettingOption = new(ProductClass.Options);
        StopOrderSettingWidget stopOrderSettingOption;
        #endregion

        DockPanel MainPanel = new DockPanel
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
        };
        /// <summary>
        /// Right-hand host for the selected page; MinWidth keeps it at least 800 units wide, and
        /// its navigation bar is hidden, so only menu clicks change the page.
        /// </summary>
        Frame frameOptionPage = new Frame
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            MinWidth = 800,
            NavigationUIVisibility = NavigationUIVisibility.Hidden
        };

        /// <summary>
        /// Menu item from the previous ItemSelected call, kept so that it can be reset when a
        /// different item is picked.
        /// </summary>
        UserControlMenuItem? currentMenuItem;

        /// <summary>
        /// Top-level menu items are assigned in CreateMenu, which the constructor calls, so they
        /// are null only while construction is still running.
        /// </summary>
        UserControlMenuItem? general;
        UserControlMenuItem? futures;

        UserControlMenuItem? option;

        UserControlMenuItem? keyBoardOrder;
        UserControlMenuItem? safe;

        /// <summary>
        /// Account handed in by the window; it decides the auto-stop red dots, while the condition,
        /// stop order and option entries are decided from the main broker account.
        /// </summary>
        private readonly BrokerAccount _account;

        UserControlMenuItem? mouseOrder;

        #region 交易设置小红点
        /// <summary>
        /// Red dot beside the general item; it stays null when the config flag was off while the
        /// menu was built, which GeneralGrid_PreviewMouseDown checks for.
        /// </summary>
        Ellipse _mergeModeRedPoint;
        #endregion
        
        public SettingPageWidget(BrokerAccount account)
        {
            _account = account;
            // These widgets must exist before CreateMenu runs, because it places them into menu
            // items.
            generalSetting = new GeneralSettingWidget(account);
            stopOrderSetting = new StopOrderSettingWidget(ProductClass.Futures, account);
            stopOrderSettingOption = new StopOrderSettingWidget(ProductClass.Options, account);
            var swMenu = new ScrollViewer
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            };
            var spMenu = new StackPanel
            {
                Name = "Menu"
            };
            CreateMenu(spMenu);
            swMenu.Content = spMenu;
            // The menu is added before the frame, so with both docked left the menu takes the
            // leftmost slot and the frame sits to its right.
            MainPanel.AddChildFLight(swMenu, Dock.Left);
            MainPanel.AddChildFLight(frameOptionPage, Dock.Left);
            base.Content = MainPanel;
        }

        void CreateMenu(StackPanel menu)
        {
            #region 交易设置菜单
            
            // General has a single page and no sub-items, so its menu entry takes the widget
            // directly.
            var itemMenu = new ItemMenu(SettingType.eGeneral.GetEnumDescription(), generalSetting);
            
            //期货
            var subItems = new List<SubItem>
            {
                new SubItem(SettingType.eBasic.GetEnumDescription(), basicSetting),
                new SubItem(SettingType.eDefaultLots.GetEnumDescription(), defaultLots),
                new SubItem(SettingType.eOverPrice.GetEnumDescription(), overPriceSetting),
                new SubItem(SettingType.eFollowPrice.GetEnumDescription(), followPriceSetting),
            };
            // Condition settings join the futures list when the main broker account supports
            // condition orders, or when there is more than one trade account; with two accounts,
            // for example, the entry shows even if the main account lacks support.
            if (AppService.GetService<IConditionSwitchService>().SupportCondiOrder(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()) ||
                AppService.GetService<ITradeAccountService>().GetAccounts(sortDefault: true).Count > 1)
            {
                subItems.Add(new SubItem(SettingType.eConditionSetting.GetEnumDescription(), conditionSetting));
            }

            // Both red dots default to off, and their stored flags are read only when the account
            // supports auto stop; otherwise the flags are ignored.
            bool redPointShow = false;
            bool stopOrderRedPointShow = false;
            if (AppService.GetService<IConditionSwitchService>().SupportAutoStop(_account))
            {
                redPointShow =
                    AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(x => x.Common.FuturesRedPointShow);
                stopOrderRedPointShow = AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(x=>x.Common.FuturesStopOrderRedPointShow);
            }
            
            
            // Stop order settings follow the same rule as condition settings but are checked with
            // CanUseStopOrder, and they carry their own red dot.
            if (AppService.GetService<IConditionSwitchService>().CanUseStopOrder(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()) ||
                AppService.GetService<ITradeAccountService>().GetAccounts(sortDefault: true).Count > 1)
            {
                subItems.Add(new SubItem(SettingType.eStopOrderSetting.GetEnumDescription(), stopOrderSetting)
                {
                    RedPointVisible = stopOrderRedPointShow
                });
            }
            // The header dot's flag is cleared in OnFuturesMenuExpanded, and the stop order dot's
            // flag in ItemSelected.
            var futuresItem = new ItemMenu(SettingType.eFuturesAndStockOptions.GetEnumDescription(), subItems)
            {
                RedPointVisible = redPointShow
            };

            //期权
            var subItemOptions = new List<SubItem>()
            {
                new SubItem(SettingType.eBasic.GetEnumDescription(), basicSettingOption),
                new SubItem(SettingType.eDefaultLots.GetEnumDescription(), defaultLotsOption),
                new SubItem(SettingType.eOverPrice.GetEnumDescription(), overPriceSettingOption),
                new SubItem(SettingType.eFollowPrice.GetEnumDescription(), followPriceSettingOption)
            };
            // The option condition and stop order pages are added together, gated by option
            // support on the main broker account or by there being more than one account.
            if (AppService.GetService<IConditionSwitchService>().SupportOption(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()) ||
                AppService.GetService<ITradeAccountService>().GetAccounts(sortDefault: true).Count > 1)
            {
                subItemOptions.Add(new SubItem(SettingType.eConditionSetting.GetEnumDescription(), conditionSettingOption));
                subItemOptions.Add(new SubItem(SettingType.eStopOrderSetting.GetEnumDescription(), stopOrderSettingOption));
            }
            var optionItem = new ItemMenu(SettingType.eOption.GetEnumDescription(), subItemOptions);

            //快捷键下单
            var hotKeyOrderItem = new ItemMenu(SettingType.eHotKeyOrder.GetEnumDescription(), KeyBoardOrderSetting);
            //鼠标下单
            var mouseOrderItem = new ItemMenu(SettingType.eMouseOrder.GetEnumDescription(), mouseOrderSetting);
            var safeSettingItem = new ItemMenu(SettingType.eSafe.GetEnumDescription(), tradeSecurity);

            // Every menu item gets the same frame, so selecting any of them replaces the page
            // shown there.
            general = new UserControlMenuItem(itemMenu, frameOptionPage);
            futures = new UserControlMenuItem(futuresItem, frameOptionPage);
            option = new UserControlMenuItem(optionItem, frameOptionPage);
            keyBoardOrder = new UserControlMenuItem(hotKeyOrderItem, frameOptionPage);
            mouseOrder = new UserControlMenuItem(mouseOrderItem, frameOptionPage);
            safe = new UserControlMenuItem(safeSettingItem, frameOptionPage);

            // General sits in a Grid so the red dot can overlay it, and the grid's tunnelling
            // PreviewMouseDown sees presses before the item handles them.
            var grid = new Grid();
            grid.PreviewMouseDown += GeneralGrid_PreviewMouseDown;

            grid.Children.Add(general);

            //通用设置菜单小红点
            if (AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(x=>x.Common.GeneralMergeRedPointShow))
            {
                // The dot is created only while the flag is set, and the flag is cleared at once,
                // so a later page build finds it off and shows no dot.
                _mergeModeRedPoint = new Ellipse
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 7,
                    Height = 7,
                    Visibility = Visibility.Visible,
                    Fill = Theme.Brushes[BrushKeys.Red6],
                    Stroke = Theme.Brushes[BrushKeys.Red6],
                };
                grid.Children.Add(_mergeModeRedPoint);
                AppService.ConfigAccessor.SetProperty<TradeSettings, bool>(x=>x.Common.GeneralMergeRedPointShow, false);
            }

            menu.Children.Add(grid);
            menu.Children.Add(futures);
            menu.Children.Add(option);
            menu.Children.Add(keyBoardOrder);
            menu.Children.Add(mouseOrder);
            menu.Children.Add(safe);

            // Only futures also listens for expansion, which is used to clear its header red dot
            // flag.
            general.ItemSelected += ItemSelected;
            futures.ItemSelected += ItemSelected;
            futures.MenuExpanded += OnFuturesMenuExpanded;
            option.ItemSelected += ItemSelected;

            safe.ItemSelected += ItemSelected;
            keyBoardOrder.ItemSelected += ItemSelected;
            mouseOrder.ItemSelected += ItemSelected;
            
            // General is selected last, after all handlers are attached, so it is the first page
            // shown and any event raised by Select reaches ItemSelected.
            general.Select();
            #endregion
        }

        private void GeneralGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The null check covers builds where the dot was never created; the Visible check
            // limits the config write to the first press.
            if (_mergeModeRedPoint != null && _mergeModeRedPoint.Visibility == Visibility.Visible)
            {
                AppService.ConfigAccessor.SetProperty<TradeSettings, bool>(x => x.Common.GeneralMergeRedPointShow, false);
                _mergeModeRedPoint.Visibility = Visibility.Collapsed;
            }
        }

        private void ItemSelected(UserControlMenuItem menuItem, string item, string subItem)
        {
            // The previous item is compared before currentMenuItem is overwritten below; picking
            // the same item again skips Reset.
            if (currentMenuItem != null && !Equals(currentMenuItem, menuItem))
                currentMenuItem?.Reset();

            // Only futures and options have sub-pages that need reloading; item is the top-level
            // caption and subItem the sub-item caption, empty for items without sub-items.
            if (item == SettingType.eFuturesAndStockOptions.GetEnumDescription() ||
                item == SettingType.eOption.GetEnumDescription())
            {
                RefreshSubItemBody(item, subItem);
            }

            currentMenuItem = menuItem;
            // Opening the stop order page clears its red dot flag, under the same auto-stop
            // condition that allowed the dot to show.
            if (subItem == SettingType.eStopOrderSetting.GetEnumDescription() &&
                AppService.GetService<IConditionSwitchService>().SupportAutoStop(_account))
            {
                AppService.ConfigAccessor.SetProperty<TradeSettings, bool>(s => s.Common.FuturesStopOrderRedPointShow, false);
            }
            // The payload is the sub-item caption, or the top-level caption when there is none,
            // followed by the fixed word 设置; picking general, for example, sends the general
            // caption.
            CbasCenter.SendCbas(22, keyInput: FKeyInput.eKeyPosition, content: new[] { string.IsNullOrEmpty(subItem) ? item : subItem, "设置" });
        }

        private void OnFuturesMenuExpanded(UserControlMenuItem menuItem, string item)
        {
            // Only the stored flag is cleared here; the dot already drawn on the header is not
            // changed.
            if (AppService.GetService<IConditionSwitchService>().SupportAutoStop(_account))
            {
                AppService.ConfigAccessor.SetProperty<TradeSettings, bool>(s => s.Common.FuturesRedPointShow, false);
            }
        }

        private void RefreshSubItemBody(string item, string subItem)
        {
            // The product is set from the top-level caption before any refresh runs; any caption
            // other than the option one counts as futures.
            SettingPageKeys.SetProduct(item == SettingType.eOption.GetEnumDescription()
                ? ProductClass.Options
                : ProductClass.Futures);

            // Each matching caption refreshes both the futures and the options widget of that
            // kind, whichever list it was picked from; a caption matching no case, such as an
            // empty one, refreshes nothing.
            if (subItem == SettingType.eBasic.GetEnumDescription())
            {
                basicSetting.Refresh();
                basicSettingOption.Refresh();
            }
            if (subItem == SettingType.eDefaultLots.GetEnumDescription())
            {
                defaultLots.Refresh();
                defaultLotsOption.Refresh();
            }
            if (subItem == SettingType.eOverPrice.GetEnumDescription())
            {
                overPriceSetting.Refresh();
                overPriceSettingOption.Refresh();
            }
            if (subItem == SettingType.eFollowPrice.GetEnumDescription())
            {
                followPriceSetting.Refresh();
                followPriceSettingOption.Refresh();
            }
            if (subItem == SettingType.eConditionSetting.GetEnumDescription())
            {
                conditionSetting.Refresh();
                conditionSettingOption.Refresh();
            }
            if (subItem == SettingType.eStopOrderSetting.GetEnumDescription())
            {
                stopOrderSetting.Refresh();
                stopOrderSettingOption.Refresh();
            }
        }

        /// <summary>
        /// Selects the futures item, expands it and picks the sub-item by caption; nothing happens
        /// while futures is null.
        /// </summary>
        public void OpenConditionSet()
        {
            if (futures != null)
            {
                futures.Select();
                futures.Expand();
                futures.SetSelectItem(SettingType.eConditionSetting.GetEnumDescription());
            }
        }

        public void OpenStopOrderSet()
        {
            if (futures != null)
            {
                futures.Select();
                futures.Expand();
                futures.SetSelectItem(SettingType.eStopOrderSetting.GetEnumDescription());
            }
        }

        /// <summary>
        /// Hot key, safe and mouse each map to their own menu item; every other SettingType is
        /// looked up by its caption among the futures sub-items.
        /// </summary>
        public void OpenSet(SettingType settingType)
        {
            if (settingType == SettingType.eHotKeyOrder)
            {
                keyBoardOrder.Select();
            }
            else if (settingType == SettingType.eSafe)
            {
                safe.Select();
            }
            else if (settingType == SettingType.eMouseOrder)
            {
                mouseOrder.Select();
            }
            else
            {
                futures.Select();
                futures.Expand();
                futures.SetSelectItem(settingType.GetEnumDescription());
            }
        }

        /// <summary>
        /// Disposes the futures stop order widget and the general widget.
        /// </summary>
        public void Dispose()
        {
            stopOrderSetting.Dispose();
            generalSetting.Dispose();
        }
    }
}

/*
 * Shows the asset figures of the current main stock-option account as two label and value column
 * pairs inside a scrollable widget. Each value cell is bound by property name to one shared
 * UIAssetInfo, and UpdateAssetContent converts an AssetInfo into formatted strings on it. Updates
 * come from the data center's asset-changed event, from a change of main trader account, and from
 * the widget becoming visible, which also requests fresh data. A right-click Refresh requests data
 * as well. Updates for other accounts, or while the widget is hidden, are dropped, and Dispose
 * unsubscribes from both service events.
 */
using Flight.Base;
using Flight.Product.Controls;
using Flight.Sdk;
using Privotec.Interface;
using Privotec.UI;
using Privotec.UI.Controls;
using Jalsavan.Sdk;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;

namespace Flight.Product
{
    class StockOptionQryAssetWidget : Widget, IDisposable
    {
        /// <summary>
        /// Five columns: label, value, a 10-wide spacer, label, value. All rows have equal star
        /// height.
        /// </summary>
        Grid grid = new Grid();
        ScrollViewer scrollMain = new ScrollViewer()
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto
        };
        /// <summary>
        /// The single binding source shared by every value cell; UpdateAssetContent writes into it
        /// instead of touching the TextBlocks.
        /// </summary>
        UIAssetInfo asset = new UIAssetInfo();

        public StockOptionQryAssetWidget()
        {
            // The service subscriptions made here are removed in Dispose. Until then the services
            // hold a reference to this widget through the handlers.
            AppService.GetService<IStockOptionTradeCallerManagerService>().StockOptionMainTraderChanged += StockOptionTradeCallerManager_StockOptionMainTraderChanged;

            this.SetResourceReference(Control.BackgroundProperty, BrushKeys.F1);

            grid.Margin = new Thickness(5);
            grid.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(120),
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(140)
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(10),
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(120),
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(140)
            });
            // These nine rows plus one more added below give rows 0 to 9, matching the highest row
            // index used.
            grid.AddRows(
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star)
                );

            GridHelper.SetShowBorder(grid, true);
            // The left pair (columns 0 and 1) holds balances, pledges, net deposits and premium;
            // the right pair (columns 3 and 4) starts with currency and market values.
            AddLable("期初权益", 0, 0);
            AddLable("动态权益", 0, 1);
            AddLable("货币质入", 0, 2);
            AddLable("货币质出", 0, 3);
            AddLable("可质押金额", 0, 4);
            AddLable("出入金", 0, 5);
            AddLable("权利金", 0, 6);

            // Each string is a UIAssetInfo property name used as the binding path, so it must
            // match a property name exactly.
            AddText("PreBalance", 1, 0);
            AddText("CurrentBalance", 1, 1);
            AddText("MortgageIn", 1, 2);
            AddText("MortgageOut", 1, 3);
            AddText("MortgageableFund", 1, 4);
            AddText("InOutBalance", 1, 5);
            AddText("Premium", 1, 6);

            AddLable("币种", 3, 0);
            AddLable("期权市值", 3, 1);
            AddLable("市值权益", 3, 2);
            AddLable("保证金", 3, 3);
            AddLable("挂单保证金", 3, 4);
            AddLable("冻结资金", 3, 5);

            AddText("Currency", 4, 0);
            AddText("OptionBalance", 4, 1);
            AddText("MarketValue", 4, 2);
            AddText("Margin", 4, 3);
            AddText("FrozenMargin", 4, 4);
            AddText("FrozenBalance", 4, 5);


            // The tenth row, which holds index 9.
            grid.AddRows(new GridLength(1, GridUnitType.Star));
            AddLable("手续费", 0, 7);
            AddLable("可用资金", 0, 8);
            AddLable("可取资金", 0, 9);


            AddText("Commission", 1, 7);
            AddText("Available", 1, 8);
            AddText("Withdraw", 1, 9);

            AddLable("挂单手续费", 3, 6);
            AddLable("资金使用率", 3, 7);
            AddLable("平仓盈亏（率）", 3, 8);
            AddLable("盯市浮盈（率）", 3, 9);


            AddText("FrozenCommission", 4, 6);
            AddText("UseRate", 4, 7);
            AddText("CloseProfit", 4, 8);
            AddText("DropIncome", 4, 9);

            // Refresh only sends a request to the data center and does not update the grid itself.
            scrollMain.ContextMenu = new ContextMenu();
            MenuItem item = new MenuItem();
            item.Header = "刷新";
            item.Click += Item_Click;
            scrollMain.ContextMenu.Items.Add(item);

            scrollMain.Content = grid;
            this.Content = scrollMain;
            this.IsVisibleChanged += StockOptionQryAssetWidget_IsVisibleChanged;
            AppService.GetService<ITradeDataCenterService>().OnAssetInfoChanged += AssetWidget_OnAssetInfoChanged;
        }

        /// <summary>
        /// Reacts only when the changed account is the current main one. It then repaints on the UI
        /// thread from GetAssetInfo for that account, if the widget is visible.
        /// </summary>
        private void StockOptionTradeCallerManager_StockOptionMainTraderChanged(BrokerAccount brokerAccount)
        {
            if (brokerAccount != AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount())
            {
                return;
            }

            this.Dispatcher.InvokeAsync(() =>
            {
                if (this.IsVisible)
                {
                    UpdateAssetContent(AppService.GetService<ITradeDataCenterService>().GetAssetInfo(brokerAccount));
                }
            });
        }

        /// <summary>
        /// Labels are left-aligned and the values made by AddText are right-aligned, both
        /// vertically centred with a margin of 5.
        /// </summary>
        private void AddLable(string name, int col, int row)
        {
            TextBlock lb = new TextBlock()
            {
                Text = name,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5)
            };
            grid.AddChildFLight(lb, col, row);

        }
        /// <summary>
        /// The text starts at 0 and is then bound to the named property of asset.
        /// </summary>
        private void AddText(string name, int col, int row)
        {

            TextBlock tb = new TextBlock()
            {
                Text = "0",
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5)
            };
            tb.SetBinding(TextBlock.TextProperty, new Binding(name)
            {
                Source = asset
            });
            grid.AddChildFLight(tb, col, row);
        }

        private void Item_Click(object sender, RoutedEventArgs e)
        {
            AppService.GetService<ITradeDataCenterService>().RequestAssetInfo(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount(),
               "StockOptionQryAssetWidget Refresh", false);
        }

        /// <summary>
        /// Does nothing while embedding is active. On becoming visible it first shows what
        /// GetAssetInfo returns now, then requests a refresh, because updates that arrived while
        /// hidden were dropped by UpdateAssetContent.
        /// </summary>
        private void StockOptionQryAssetWidget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (AppManager.GetInstance().IsEmbeding)
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                UpdateAssetContent(AppService.GetService<ITradeDataCenterService>().GetAssetInfo(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount()));
                AppService.GetService<ITradeDataCenterService>().RequestAssetInfo(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount(),
                      "StockOptionQryAssetWidget_IsVisibleChanged",false);
            }

        }
        /// <summary>
        /// Ignores null info and info for any account other than the main one.
        /// </summary>
        private void AssetWidget_OnAssetInfoChanged(BrokerAccount account, AssetInfo info)
        {
            if (info == null || account != AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount())
            {
                return;
            }
            UpdateAssetContent(info);
        }
        /// <summary>
        /// Copies and formats every figure into asset. It is skipped while the widget is hidden or
        /// when assetInfo is null.
        /// </summary>
        private void UpdateAssetContent(AssetInfo assetInfo)
        {
            if (!IsVisible)
                return;
            if (assetInfo == null)
            {
                return;
            }
            asset.AccountID = assetInfo.AccountID;
            asset.Available = assetInfo.Available.DoubleToString();
            asset.Commission = assetInfo.Commission.DoubleToString();
            asset.Currency = assetInfo.Currency.GetEnumDescription();
            asset.CurrentBalance = assetInfo.CurrentBalance.DoubleToString();
            asset.FrozenBalance = assetInfo.FrozenBalance.DoubleToString();
            asset.FrozenCommission = assetInfo.FrozenCommission.DoubleToString();
            asset.FrozenMargin = assetInfo.FrozenMargin.DoubleToString();
            // Net deposits: an InBalance of 5000 and an OutBalance of 2000 give 3000.
            asset.InOutBalance = (assetInfo.InBalance - assetInfo.OutBalance).DoubleToString();
            asset.Margin = assetInfo.Margin.DoubleToString();
            asset.MortgageableFund = assetInfo.MortgageableFund.DoubleToString();
            asset.MortgageAvailable = assetInfo.MortgageAvailable.DoubleToString();
            asset.MortgageIn = assetInfo.MortgageIn.DoubleToString();
            asset.MortgageOut = assetInfo.MortgageOut.DoubleToString();
            asset.PreBalance = assetInfo.PreBalance.DoubleToString();
            asset.Premium = assetInfo.Premium.DoubleToString();
            asset.Withdraw = assetInfo.Withdraw.DoubleToString();
            // Fund usage is the share of the current balance that is not available: Available 8000
            // of CurrentBalance 10000 gives 1 - 0.8 = 0.2, formatted as a percentage.
            asset.UseRate = (1 - (assetInfo.Available.Divide(assetInfo.CurrentBalance))).FormatPercent();
            // Shown as amount(ratio), where the ratio is DropIncome over Margin; for example, 500
            // on a margin of 10000 gives 0.05.
            asset.DropIncome = string.Format("{0}({1})",
                assetInfo.DropIncome.DoubleToString(),
                assetInfo.DropIncome.Divide(assetInfo.Margin).FormatPercent());
            // Example: a CloseProfit of 6000 over 100000 + 20000 - 0 gives 0.05, shown next to the
            // amount as its percentage.
            var _profit = assetInfo.CloseProfit.Divide(assetInfo.PreBalance + assetInfo.InBalance - assetInfo.OutBalance);//当天入金+今初
            asset.CloseProfit = string.Format("{0}({1})",
                assetInfo.CloseProfit.DoubleToString(),
              _profit.FormatPercent());
            asset.OptionBalance = assetInfo.OptionBalance.DoubleToString();
            asset.MarketValue = assetInfo.MarketValue.DoubleToString();
        }

        /// <summary>
        /// Must be called before the widget is discarded, or the services keep invoking its
        /// handlers and keep it reachable.
        /// </summary>
        public void Dispose()
        {
            AppService.GetService<IStockOptionTradeCallerManagerService>().StockOptionMainTraderChanged -= StockOptionTradeCallerManager_StockOptionMainTraderChanged;
            AppService.GetService<ITradeDataCenterService>().OnAssetInfoChanged -= AssetWidget_OnAssetInfoChanged;
        }
    }
}

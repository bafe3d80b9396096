/*
 * Shows the futures main account's funds as a two-column grid of label/value pairs and keeps it
 * current. Each value TextBlock is bound by property name to one shared UIAssetInfo. That object
 * is overwritten in place by UpdateAssetContent, which formats a raw AssetInfo into strings.
 * Updates arrive from three handlers: main-account changes, asset pushes from the data center, and
 * the tab becoming visible. They run only while the widget is visible. Dispose detaches the two
 * service subscriptions the constructor adds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Flight.Base;
using Flight.Product.Controls;
using Privotec.Interface;
using Privotec.UI;
using Jalsavan.Sdk;

namespace Flight.Product
{
    /// <summary>
    /// The query panel's funds tab (QueryOperationWidget's "资金"): the futures main account's
    /// funds as label/value pairs bound to one UIAssetInfo, refreshed when the main account
    /// changes, when the tab is shown (cached funds at once, then a request) and on every asset
    /// push of the main account; the context menu's "刷新" requests them again.
    /// </summary>
    public class QryAssetWidget : Widget, IDisposable
    {
        // label, UIAssetInfo property; the left column pairs first, then the right
        private static readonly string[,] Fields =
        {
            { "期初权益", nameof(UIAssetInfo.PreBalance) }, { "动态权益", nameof(UIAssetInfo.CurrentBalance) },
            { "可用资金", nameof(UIAssetInfo.Available) }, { "可取资金", nameof(UIAssetInfo.Withdraw) },
            { "出入金", nameof(UIAssetInfo.InOutBalance) }, { "平仓盈亏（率）", nameof(UIAssetInfo.CloseProfit) },
            { "盯市浮盈（率）", nameof(UIAssetInfo.DropIncome) }, { "权利金", nameof(UIAssetInfo.Premium) },
            { "币种", nameof(UIAssetInfo.Currency) }, { "保证金", nameof(UIAssetInfo.Margin) },
            { "挂单保证金", nameof(UIAssetInfo.FrozenMargin) }, { "冻结资金", nameof(UIAssetInfo.FrozenBalance) },
            { "手续费", nameof(UIAssetInfo.Commission) }, { "挂单手续费", nameof(UIAssetInfo.FrozenCommission) },
            { "资金使用率", nameof(UIAssetInfo.UseRate) }, { "货币质入", nameof(UIAssetInfo.MortgageIn) },
        };

        /// <summary>
        /// Single grid holding every label and value; Add places each TextBlock into it by column
        /// and row.
        /// </summary>
        private readonly Grid grid = new Grid { Margin = new Thickness(5) };
        /// <summary>
        /// The one binding source for all value cells, filled in place and never replaced, because
        /// every binding created in the constructor points at this instance.
        /// </summary>
        private readonly UIAssetInfo asset = new UIAssetInfo();

        public QryAssetWidget()
        {
            this.SetResourceReference(Control.BackgroundProperty, BrushKeys.F1);
            // Columns are label, value, a 10-wide spacer, label, value.
            foreach (var width in new[] { 120, 140, 10, 120, 140 })
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width) });
            }
            // Rounds up so an odd field count still fits. With the 16 fields, rows = (16 + 1) / 2
            // = 8; with 17 it would be 9, leaving the last right-hand row empty.
            int rows = (Fields.GetLength(0) + 1) / 2;
            for (int i = 0; i < rows; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            }
            for (int i = 0; i < Fields.GetLength(0); i++)
            {
                // The first `rows` fields fill the left pair of columns and the rest the right
                // pair. With 8 rows, field i = 9 goes to column 3, row 9 % 8 = 1.
                int column = i < rows ? 0 : 3;
                Add(new TextBlock { Text = Fields[i, 0], HorizontalAlignment = HorizontalAlignment.Left }, column, i % rows);
                var value = new TextBlock { Text = "0", HorizontalAlignment = HorizontalAlignment.Right };
                // The binding takes over TextProperty from the literal "0" and reads the
                // UIAssetInfo property named in the field table.
                value.SetBinding(TextBlock.TextProperty, new Binding(Fields[i, 1]) { Source = asset });
                Add(value, column + 1, i % rows);
            }

            var scrollMain = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                ContextMenu = new ContextMenu(),
                Content = grid,
            };
            var refresh = new MenuItem { Header = "刷新" };
            // Asks the data center again for the main account resolved at click time; the reply
            // comes back through QryAssetWidget_OnAssetInfoChanged.
            refresh.Click += (s, e) => AppService.GetService<ITradeDataCenterService>().RequestAssetInfo(MainAccount, "QryAssetWidget Refresh", false);
            scrollMain.ContextMenu.Items.Add(refresh);
            this.Content = scrollMain;

            this.IsVisibleChanged += QryAssetWidget_IsVisibleChanged;
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged += QryAssetWidget_MainTraderChanged;
            AppService.GetService<ITradeDataCenterService>().OnAssetInfoChanged += QryAssetWidget_OnAssetInfoChanged;
        }

        /// <summary>
        /// Resolved on every access, so each handler sees whichever account is the main one at that
        /// moment.
        /// </summary>
        private static BrokerAccount MainAccount => AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();

        private void Add(TextBlock text, int column, int row)
        {
            text.VerticalAlignment = VerticalAlignment.Center;
            text.Margin = new Thickness(5);
            Grid.SetColumn(text, column);
            Grid.SetRow(text, row);
            grid.Children.Add(text);
        }

        private void QryAssetWidget_MainTraderChanged(BrokerAccount account)
        {
            // Shows the cached funds of the new account, as passed in by the event; posted to the
            // dispatcher so the update runs on the UI thread.
            this.Dispatcher.InvokeAsync(() => UpdateAssetContent(AppService.GetService<ITradeDataCenterService>().GetAssetInfo(account)));
        }

        private void QryAssetWidget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the transition to visible matters; hiding does nothing.
            if ((bool)e.NewValue)
            {
                // Cached values are shown at once, and the request's answer replaces them later
                // via the asset push handler.
                UpdateAssetContent(AppService.GetService<ITradeDataCenterService>().GetAssetInfo(MainAccount));
                AppService.GetService<ITradeDataCenterService>().RequestAssetInfo(MainAccount, "QryAssetWidget_IsVisibleChanged", false);
            }
        }

        private void QryAssetWidget_OnAssetInfoChanged(BrokerAccount account, AssetInfo info)
        {
            // Pushes with no data, or for any account other than the current main one, are
            // ignored.
            if (info != null && account == MainAccount)
            {
                this.Dispatcher.InvokeAsync(() => UpdateAssetContent(info));
            }
        }

        /// <summary>
        /// A hidden tab keeps its values until it is shown again.
        /// </summary>
        private void UpdateAssetContent(AssetInfo assetInfo)
        {
            // While hidden, updates are dropped rather than queued; the visibility handler reloads
            // on the next show.
            if (!IsVisible || assetInfo == null)
            {
                return;
            }
            asset.AccountID = assetInfo.AccountID;
            asset.PreBalance = assetInfo.PreBalance.DoubleToString();
            asset.CurrentBalance = assetInfo.CurrentBalance.DoubleToString();
            asset.Available = assetInfo.Available.DoubleToString();
            asset.Withdraw = assetInfo.Withdraw.DoubleToString();
            // Net deposit, e.g. InBalance 1000 and OutBalance 300 give 700.
            asset.InOutBalance = (assetInfo.InBalance - assetInfo.OutBalance).DoubleToString();
            // profit of the closed trades over the day's opening funds and net deposit
            asset.CloseProfit = $"{assetInfo.CloseProfit.DoubleToString()}({assetInfo.CloseProfit.Divide(assetInfo.PreBalance + assetInfo.InBalance - assetInfo.OutBalance).FormatPercent()})";
            // mark-to-market profit over the margin
            asset.DropIncome = $"{assetInfo.DropIncome.DoubleToString()}({assetInfo.DropIncome.Divide(assetInfo.Margin).FormatPercent()})";
            asset.Premium = assetInfo.Premium.DoubleToString();
            asset.Currency = assetInfo.Currency.GetEnumDescription();
            asset.Margin = assetInfo.Margin.DoubleToString();
            asset.FrozenMargin = assetInfo.FrozenMargin.DoubleToString();
            asset.FrozenBalance = assetInfo.FrozenBalance.DoubleToString();
            asset.Commission = assetInfo.Commission.DoubleToString();
            asset.FrozenCommission = assetInfo.FrozenCommission.DoubleToString();
            // The share of dynamic equity not available. For example, Available 7500 over
            // CurrentBalance 10000 is 0.75, so the rate is 1 - 0.75 = 0.25 before FormatPercent.
            asset.UseRate = (1 - assetInfo.Available.Divide(assetInfo.CurrentBalance)).FormatPercent();
            asset.MortgageIn = assetInfo.MortgageIn.DoubleToString();
        }

        /// <summary>
        /// Detaching matters because the services' events hold references to this widget's handlers
        /// and would keep it alive and updating.
        /// </summary>
        public void Dispose()
        {
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged -= QryAssetWidget_MainTraderChanged;
            AppService.GetService<ITradeDataCenterService>().OnAssetInfoChanged -= QryAssetWidget_OnAssetInfoChanged;
        }
    }
}

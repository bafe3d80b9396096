/*
 * Shows a combined funds summary for the broker accounts selected in an embedded
 * MultiAccountsControl. Per-account AssetInfo snapshots come from the trade data center, either
 * pushed through OnAssetInfoChanged or pulled with GetAssetInfos, and are cached in _assetDic by
 * account. Each redraw sums the cached entries for the currently selected accounts into one
 * AssetInfo and formats it into the AssetViewModel bound as DataContext. Which of the twenty
 * numbered items are shown, and in what order, comes from a comma-separated ID list in config that
 * is re-read on load, on config change and in StartSubscribeAssetInfo. A trade lock pauses redraws
 * while updates keep being cached, and Release undoes the data-center, trade-lock and config
 * subscriptions made in the constructor.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Privotec.Api.Quotes;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk.ModuleModel;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Jalsavan.Sdk;

namespace Flight.Product.CustomControls
{
    /// <summary>
    /// CustomAssetControl.xaml 的交互逻辑
    /// </summary>
    public partial class CustomAssetControl : UserControl, INewThemeColorChangedInterface
    {
        /// <summary>
        /// Latest snapshot per broker account. Entries are added or replaced but never removed
        /// here, so accounts that have since been deselected stay cached and are skipped when
        /// summing.
        /// </summary>
        private ConcurrentDictionary<BrokerAccount, AssetInfo> _assetDic = new ConcurrentDictionary<BrokerAccount, AssetInfo>();
        /// <summary>
        /// Item 12 always shows the description of the Currency enum's default value, whatever the
        /// accounts hold.
        /// </summary>
        private readonly string _currencyText = default(Currency).GetEnumDescription();

        private AssetViewModel _assetViewModel;
        /// <summary>
        /// Maps item IDs 1–20 to their labels; the same IDs are matched against config ID strings
        /// and drive the switch in AnalysisAssetInfo.
        /// </summary>
        private Dictionary<int, string> _dicAsset;
        protected MultiAccountsControl _accountControl;
        /// <summary>
        /// Set while trading is locked; pushed snapshots are still cached but not drawn until
        /// unlock.
        /// </summary>
        private bool _stopRefresh;

        public CustomAssetControl(MultiAccountsControl accountControl)
        {
            InitializeComponent();
            // Init runs before _accountControl is stored, which works only because Init reads
            // config and _dicAsset and never touches the account control.
            Init();
            _accountControl = accountControl;
            plMultiAccountsControl.Children.Add(_accountControl);

            // StartSubscribeAssetInfo removes this handler before adding it again, so calling it
            // after this point does not register it twice.
            AppService.TradeDataCenter.OnAssetInfoChanged += Instance_OnAssetInfoChanged;
            Loaded += CustomAssetControl_Loaded;
            _accountControl.SelectorChanged += ControlAccount_SelectorChanged;
            AppService.GetService<ITradeLockManagerService>().LockTrade += TradeLockManager_LockTrade;
            AppService.GetService<ITradeLockManagerService>().UnlockTrade += TradeLockManager_UnlockTrade;

            //订阅资金配置
            AppService.ConfigAccessor.Subscribe<AssetPositionItemsConfigModel, AssetPositionItemsSection>(s => s.AssetPositionItems, OnAssetPositionItemsChanged);
        }

        #region Event Handle
        private void TradeLockManager_UnlockTrade()
        {
            // Redraws from the cache, which kept filling during the lock, before clearing the
            // flag; the List overload does not pull fresh snapshots from the data center.
            UpdateAssetInfo(_accountControl.GetSelectedAccounts());
            _stopRefresh = false;
        }

        private void TradeLockManager_LockTrade()
        {
            _stopRefresh = true;
        }
        #endregion

        #region Internal
        private void Init()
        {
            InitAssetDic();
            InitViewModel();
        }

        /// <summary>
        /// Uses Dictionary.Add, so a second call on the same instance would throw on duplicate
        /// keys; only Init calls it.
        /// </summary>
        private void InitAssetDic()
        {
            _dicAsset ??= new Dictionary<int, string>();
            _dicAsset.Add(1, "可用资金");
            _dicAsset.Add(2, "资金使用率");
            _dicAsset.Add(3, "盯市浮盈");
            _dicAsset.Add(4, "平仓盈亏");
            _dicAsset.Add(5, "期初权益");
            _dicAsset.Add(6, "市值权益");
            _dicAsset.Add(7, "保证金");
            _dicAsset.Add(8, "挂单保证金");
            _dicAsset.Add(9, "出入金");
            _dicAsset.Add(10, "可取资金");
            _dicAsset.Add(11, "静态权益");
            _dicAsset.Add(12, "币种");
            _dicAsset.Add(13, "期权市值");
            _dicAsset.Add(14, "权利金");
            _dicAsset.Add(15, "货币质入");
            _dicAsset.Add(16, "货币质出");
            _dicAsset.Add(17, "可质押金额");
            _dicAsset.Add(18, "冻结资金");
            _dicAsset.Add(19, "挂单手续费");
            _dicAsset.Add(20, "手续费");
        }

        /// <summary>
        /// Builds one AssetItem per label plus the "more" item. With a configured ID list, an item
        /// is visible only if its ID is listed, and its Sort is its list position, or -1 when
        /// unlisted, which puts hidden items first. Without config, or when isExit is true, IDs
        /// 1–10 are visible and unlisted items get Sort 100. Example: config "3,1" makes item 3
        /// Sort 0 and item 1 Sort 1, and every other item is hidden with Sort -1.
        /// </summary>
        private void InitViewModel(bool isExit = false)
        {
            var showIds = new List<string>();
            var listAssetViewModel = new ObservableCollection<AssetItem>();
            // When isExit is true the else branch runs even if config exists, and showIds still
            // holds the config IDs for the Sort values.
            if (GetShowIds(ref showIds) && !isExit)
            {
                foreach (var i in _dicAsset.Keys)
                {
                    var model = new AssetItem
                    {
                        ID = i,
                        Text = _dicAsset[i],
                        Number = "--",
                        NumberForegroundKey = BrushKeys.DataUnchanged,
                        NumberForeground = Theme.Brushes[BrushKeys.DataUnchanged],
                        ItemVis = showIds.FindIndex(o => o.Equals(i.ToString())) > -1 ? Visibility.Visible : Visibility.Collapsed,
                        Sort = showIds.IndexOf(i.ToString()),
                        DockPanelWidth = 170,
                    };
                    listAssetViewModel.Add(model);
                }
            }
            else
            {
                foreach (var i in _dicAsset.Keys)
                {
                    var model = new AssetItem
                    {
                        ID = i,
                        Text = _dicAsset[i],
                        Number = "--",
                        NumberForegroundKey = BrushKeys.DataUnchanged,
                        NumberForeground = Theme.Brushes[BrushKeys.DataUnchanged],
                        ItemVis = i <= 10 ? Visibility.Visible : Visibility.Collapsed,
                        Sort = showIds.IndexOf(i.ToString()) >= 0 ? showIds.IndexOf(i.ToString()) : 100,
                        DockPanelWidth = 170,
                    };
                    listAssetViewModel.Add(model);
                }
            }

            // The "more" item has ID 21, which matches no case in AnalysisAssetInfo and so keeps
            // its empty Number. Sort 101 keeps it after everything else, and this class never sets
            // its ItemVis.
            listAssetViewModel.Add(new AssetItem
            {
                IsSpecial = true,
                ID = 21,
                Text = "更多>",
                Number = "",
                NumberForegroundKey = BrushKeys.DataUnchanged,
                NumberForeground = Theme.Brushes[BrushKeys.DataUnchanged],
                ItemVis = Visibility.Collapsed,
                ShowPop = Visibility.Collapsed,
                Sort = 101,
                DockPanelWidth = 170
            });

            // Reorders the existing collection in place with Move instead of replacing it. Each
            // item in the sorted snapshot is moved to its target index in turn, and because
            // OrderBy is stable, items with equal Sort keep their ID order.
            var source = listAssetViewModel.OrderBy(o => o.Sort).ToList();
            for (var i = 0; i < source.Count(); i++)
            {
                listAssetViewModel.Move(listAssetViewModel.IndexOf(source[i]), i);
            }
            _assetViewModel = new AssetViewModel()
            {
                CurrentBalance = "--",
                TodayProfit = "--",
                TodayProfitPercent = "--",
                LineForeground = Theme.Brushes[BrushKeys.L1],
                LineForegroundKey = BrushKeys.L1,
                AccountForegroundKey = BrushKeys.DataUnchanged,
                AccountForeground = Theme.Brushes[BrushKeys.DataUnchanged],
                ProfitForegroundKey = BrushKeys.DataRise,
                ProfitForeground = Theme.Brushes[BrushKeys.DataRise],
                ListAssetViewModel = listAssetViewModel
            };
            // Swaps the whole binding source, so any bindings to an earlier view model are
            // dropped.
            this.DataContext = _assetViewModel;
        }

        /// <summary>
        /// Applies config to the existing items rather than rebuilding them. When no ID list is
        /// configured, visibility and Sort are left as they were; the special item is skipped, so
        /// it stays at Sort 101. It closes every item's popup flag, re-sorts and recomputes the
        /// layout.
        /// </summary>
        public void RefreshViewModel()
        {
            var showIds = new List<string>();
            var listAssetViewModel = _assetViewModel.ListAssetViewModel;
            if (GetShowIds(ref showIds))
            {
                foreach (var item in listAssetViewModel)
                {
                    if (!item.IsSpecial)
                    {
                        item.ItemVis = showIds.FindIndex(o => o.Equals(item.ID.ToString())) > -1 ? Visibility.Visible : Visibility.Collapsed;
                        item.ShowPop = Visibility.Collapsed;
                        item.Sort = showIds.IndexOf(item.ID.ToString());
                    }
                }
            }

            var source = listAssetViewModel.OrderBy(o => o.Sort).ToList();
            for (var i = 0; i < source.Count(); i++)
            {
                listAssetViewModel.Move(listAssetViewModel.IndexOf(source[i]), i);
            }

            // The height passed is what remains under the top panel, minus one more unit, the same
            // formula used on resize.
            _assetViewModel?.ChangeLayout(ActualWidth, ActualHeight - topAssetStackPanel.ActualHeight - 1);
        }

        /// <summary>
        /// Returns false and leaves listIds untouched when the config value is null or empty. Split
        /// does not trim, so IDs must be written without spaces: " 1" will not match item 1.
        /// </summary>
        private bool GetShowIds(ref List<string> listIds)
        {
            var ids = AppService.ConfigAccessor.GetProperty<AssetPositionItemsConfigModel, string>(s => s.AssetPositionItems.AssetPositionItemsID);
            if (!string.IsNullOrEmpty(ids))
            {
                listIds = ids.Split(',').ToList();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Static equity is PreBalance + InBalance − OutBalance, and today's profit is
        /// CurrentBalance minus that. Example: 100000 + 5000 − 0 = 105000, and a current balance of
        /// 107100 gives "+2100.00" in the rise colour, with 2100 / 105000 = 0.02 passed to
        /// FormatPercent. A null input leaves the display as it was.
        /// </summary>
        private void AnalysisAssetInfo(AssetInfo assetInfo)
        {
            if (assetInfo == null)
            {
                return;
            }
            var yestoday = assetInfo.PreBalance + assetInfo.InBalance - assetInfo.OutBalance;
            // The yuan sign is fixed and does not follow the currency shown for item 12.
            _assetViewModel.CurrentBalance = "￥" + assetInfo.CurrentBalance.ToString("f2");
            var todayProfit = assetInfo.CurrentBalance - yestoday;
            if (todayProfit > 0)
            {
                _assetViewModel.ProfitForeground = Theme.Brushes[BrushKeys.DataRise];
                _assetViewModel.ProfitForegroundKey = BrushKeys.DataRise;
                _assetViewModel.TodayProfit = "+" + (todayProfit).ToString("f2");
                // Positive values get an explicit "+"; negative ones already carry their sign from
                // formatting.
                _assetViewModel.TodayProfitPercent = "+" + ((todayProfit / yestoday).FormatPercent());
            }
            else if (todayProfit < 0)
            {
                _assetViewModel.ProfitForeground = Theme.Brushes[BrushKeys.DataFall];
                _assetViewModel.ProfitForegroundKey = BrushKeys.DataFall;
                _assetViewModel.TodayProfit = (todayProfit).ToString("f2");
                _assetViewModel.TodayProfitPercent = (todayProfit / yestoday).FormatPercent();
            }
            else
            {
                _assetViewModel.ProfitForeground = Theme.Brushes[BrushKeys.DataUnchanged];
                _assetViewModel.ProfitForegroundKey = BrushKeys.DataUnchanged;
                _assetViewModel.TodayProfit = todayProfit.ToString("f2");
                // A zero profit shows zero percent without dividing, so a zero static equity is
                // not divided in this branch.
                _assetViewModel.TodayProfitPercent = 0d.FormatPercent();
            }

            // Only items 3 and 4 are recoloured by sign; the rest keep the neutral brush set at
            // creation.
            foreach (var item in _assetViewModel.ListAssetViewModel)
            {
                switch (item.ID)
                {
                    case 1: // 可用资金
                        item.Number = assetInfo.Available.ToString("f2");
                        break;
                    case 2: // 资金使用率
                        // Usage rate is 1 − Available / CurrentBalance via Extension.Divide.
                        // Example: 30000 available of 120000 gives 1 − 0.25 = 0.75.
                        item.Number = (1 - Flight.Base.Extension.Divide(assetInfo.Available, assetInfo.CurrentBalance)).FormatPercent();
                        break;
                    case 3: // 盯市浮盈
                        item.NumberForeground = GetForeground(assetInfo.DropIncome);
                        item.NumberForegroundKey = GetForegroundKey(assetInfo.DropIncome);
                        item.Number = assetInfo.DropIncome.ToString("f2");
                        break;
                    case 4: // 平仓盈亏
                        item.NumberForeground = GetForeground(assetInfo.CloseProfit);
                        item.NumberForegroundKey = GetForegroundKey(assetInfo.CloseProfit);
                        item.Number = assetInfo.CloseProfit.ToString("f2");
                        break;
                    case 5: // 期初权益
                        item.Number = assetInfo.PreBalance.ToString("f2");
                        break;
                    case 6: // 市值权益
                        item.Number = assetInfo.MarketValue.ToString("f2");
                        break;
                    case 7: // 保证金
                        item.Number = assetInfo.Margin.ToString("f2");
                        break;

                    case 8: // 挂单保证金
                        item.Number = assetInfo.FrozenMargin.ToString("f2");
                        break;

                    case 9: // 出入金
                        // Net transfers: deposits minus withdrawals over the summed accounts.
                        item.Number = (assetInfo.InBalance - assetInfo.OutBalance).ToString("f2");
                        break;

                    case 10: // 可取资金
                        item.Number = assetInfo.Withdraw.ToString("f2");
                        break;

                    case 11: // 静态权益
                        // Reuses the static-equity value computed above, so it always agrees with
                        // the base of the profit percentage.
                        item.Number = yestoday.ToString("f2");
                        break;

                    case 12: // 币种
                        item.Number = _currencyText;
                        break;
                    case 13: // 期权市值
                        item.Number = assetInfo.OptionBalance.ToString("f2");
                        break;
                    case 14: // 权利金
                        item.Number = assetInfo.Premium.ToString("f2");
                        break;
                    case 15: // 货币质入
                        item.Number = assetInfo.MortgageIn.ToString("f2");
                        break;
                    case 16: // 货币质出
                        item.Number = assetInfo.MortgageOut.ToString("f2");
                        break;
                    case 17: // 可质押金额
                        item.Number = assetInfo.MortgageableFund.ToString("f2");
                        break;
                    case 18: // 冻结资金
                        item.Number = assetInfo.FrozenBalance.ToString("f2");
                        break;
                    case 19: // 挂单手续费
                        item.Number = assetInfo.FrozenCommission.ToString("f2");
                        break;
                    case 20: // 手续费
                        item.Number = assetInfo.Commission.ToString("f2");
                        break;
                }
            }
        }

        /// <summary>
        /// Must agree with GetForegroundKey: the key is stored so that HandleThemeColorChanged can
        /// re-resolve the same brush. Zero counts as unchanged.
        /// </summary>
        private Brush GetForeground(double number)
        {
            if (number > 0)
            {
                return Theme.Brushes[BrushKeys.DataRise];
            }
            else if (number < 0)
            {
                return Theme.Brushes[BrushKeys.DataFall];
            }
            return Theme.Brushes[BrushKeys.DataUnchanged];
        }

        private string GetForegroundKey(double number)
        {
            if (number > 0)
            {
                return BrushKeys.DataRise;
            }
            else if (number < 0)
            {
                return BrushKeys.DataFall;
            }
            return BrushKeys.DataUnchanged;
        }

        #endregion

        #region External
        /// <summary>
        /// 停止订阅资金信息
        /// </summary>
        public void StopSubscribeAssetInfo()
        {
            AppService.TradeDataCenter.OnAssetInfoChanged -= Instance_OnAssetInfoChanged;
        }
        /// <summary>
        /// 开始订阅资金信息
        /// </summary>
        public void StartSubscribeAssetInfo()
        {
            // Removing first makes repeated calls leave exactly one registration; removing a
            // handler that isn't registered does nothing. It then re-reads config and pulls
            // current snapshots so the display catches up on anything missed while unsubscribed.
            AppService.TradeDataCenter.OnAssetInfoChanged -= Instance_OnAssetInfoChanged;
            AppService.TradeDataCenter.OnAssetInfoChanged += Instance_OnAssetInfoChanged;
            RefreshViewModel();
            UpdateAssetInfo(_accountControl);
        }
        #endregion

        #region Event
        /// <summary>
        /// Pulls current snapshots for the selected accounts into the cache, skipping any without a
        /// BrokerAccount since that is the key, then sums through the List overload.
        /// </summary>
        private void UpdateAssetInfo(MultiAccountsControl accountControl)
        {
            var accounts = accountControl.GetSelectedAccounts();
            foreach (var asset in AppService.TradeDataCenter.GetAssetInfos(accounts))
            {
                if (asset.BrokerAccount != null)
                {
                    _assetDic.AddOrUpdate(asset.BrokerAccount, asset, (key, value) => asset);
                }
            }

            UpdateAssetInfo(accounts);
        }

        /// <summary>
        /// Field-by-field sum of cached snapshots for the given accounts only. With no selected
        /// accounts, or none cached, the result is a fresh AssetInfo and the display shows its
        /// default values. Ratios such as usage rate and profit percent are computed afterwards on
        /// the totals, not averaged per account.
        /// </summary>
        private void UpdateAssetInfo(List<BrokerAccount> accounts)
        {
            AssetInfo assetInfo = new AssetInfo();
            foreach (var item in _assetDic.Values)
            {
                if (accounts.Contains(item.BrokerAccount))
                {
                    assetInfo.Available += item.Available;
                    assetInfo.CloseProfit += item.CloseProfit;
                    assetInfo.Commission += item.Commission;
                    assetInfo.CurrentBalance += item.CurrentBalance;
                    assetInfo.DropIncome += item.DropIncome;

                    assetInfo.FrozenBalance += item.FrozenBalance;
                    assetInfo.FrozenCommission += item.FrozenCommission;
                    assetInfo.FrozenMargin += item.FrozenMargin;
                    assetInfo.InBalance += item.InBalance;
                    assetInfo.OutBalance += item.OutBalance;

                    assetInfo.Margin += item.Margin;
                    assetInfo.MarketValue += item.MarketValue;


                    assetInfo.MortgageableFund += item.MortgageableFund;
                    assetInfo.MortgageAvailable += item.MortgageAvailable;
                    assetInfo.MortgageIn += item.MortgageIn;
                    assetInfo.MortgageOut += item.MortgageOut;
                    assetInfo.OptionBalance += item.OptionBalance;
                    assetInfo.PreBalance += item.PreBalance;
                    assetInfo.Premium += item.Premium;
                    assetInfo.Withdraw += item.Withdraw;
                }
            }
            AnalysisAssetInfo(assetInfo);
        }
        /// <summary>
        /// Redraws at once from the data center's current snapshots. Only when the control is
        /// visible does it also ask for fresh data for each selected account, tagged
        /// "ChangeAccount".
        /// </summary>
        private void ControlAccount_SelectorChanged(MultiAccountsControl accountControl)
        {
            UpdateAssetInfo(accountControl);
            if (IsVisible)
            {
                Request("ChangeAccount");
            }
        }

        /// <summary>
        /// Loaded can fire more than once. AddContextMenu assigns a new menu each time, so the
        /// refresh item is not duplicated.
        /// </summary>
        private void CustomAssetControl_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshViewModel();
            AddContextMenu();
        }

        private void AddContextMenu()
        {
            // 创建新的菜单
            grid.ContextMenu = new ContextMenu();
            var item = new MenuItem { Header = "刷新" };
            item.Click += Item_Click;
            grid.ContextMenu.Items.Add(item);
        }

        private void Item_Click(object sender, RoutedEventArgs e)
        {
            Request($"CustomAssetControl Refresh");
        }

        /// <summary>
        /// Sends one request per selected account, passing source through unchanged as a tag. This
        /// method reads no result; new data reaches the display only through OnAssetInfoChanged.
        /// </summary>
        public void Request(string source)
        {
            var selectedAccounts = _accountControl.GetSelectedAccounts();
            foreach (var selectedAccount in selectedAccounts)
            {
                AppService.TradeDataCenter.RequestAssetInfo(selectedAccount, source);
            }
        }
        #endregion

        #region UI
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Same height formula as RefreshViewModel. The null check covers resize events that
            // arrive before a view model exists.
            _assetViewModel?.ChangeLayout(ActualWidth, ActualHeight - topAssetStackPanel.ActualHeight - 1);
        }

        private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // These mouse handlers assume sender is a TextBlock and react only to the special
            // "more" item.
            var model = (sender as TextBlock).DataContext as AssetItem;
            if (model is { IsSpecial: true })
            {
                moreItemsPop.Width = ActualWidth + 2;
                // Sized to hold the hidden items: ShowCount − VisCount items in rows of ColumnNum,
                // 26 units per row. Example: 14 − 8 = 6 hidden with 3 columns gives ceil(6 / 3) =
                // 2 rows, or 52.
                moreItemsPop.Height = (int)Math.Ceiling((_assetViewModel.ShowCount - _assetViewModel.VisCount) / (double)_assetViewModel.ColumnNum) * 26;
                moreItemsPop.PlacementTarget = (sender as TextBlock);
                moreItemsPop.IsOpen = true;
            }
        }
        private void TextBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            var model = (sender as TextBlock).DataContext as AssetItem;
            if (model is { IsSpecial: true })
            {
                (sender as TextBlock).TextDecorations = null;
            }
        }
        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            var model = (sender as TextBlock).DataContext as AssetItem;
            if (model is { IsSpecial: true })
            {
                (sender as TextBlock).Cursor = Cursors.Hand;
                (sender as TextBlock).TextDecorations = TextDecorations.Underline;
            }
        }
        #endregion
        #region 订阅
        /// <summary>
        /// 订阅account的变化通知
        /// </summary>
        private void Instance_OnAssetInfoChanged(Flight.Base.BrokerAccount account, AssetInfo assetInfo)
        {
            // Snapshots for unselected accounts are dropped, not cached; they are fetched again
            // through GetAssetInfos when the selection changes.
            var accounts = _accountControl.GetSelectedAccounts();
            if (!accounts.Contains(account)) 
                return;
            // Caches before checking the lock so the unlock redraw has the latest values.
            _assetDic.AddOrUpdate(account, assetInfo, (key, value) => assetInfo);
            if (_stopRefresh)
            {
                return;
            }
            // Each push re-sums every selected account from the cache, not only the one that
            // changed.
            UpdateAssetInfo(accounts);
        }
        #endregion

        #region Config
        /// <summary>
        /// 打开配置窗口
        /// </summary>
        /// <returns></returns>
        public bool OpenConfigWindows()
        {
            // Passes the ID-to-label map so the window can list the same items. A true return
            // means the dialog closed with a true result. No refresh happens here; the config
            // subscription calls RefreshViewModel when the config changes.
            var win = new AssetPositionSettingWindow(_dicAsset)
            {
                Owner = this.GetOwnerWindow(),
                ColumeIndex= 2
            };
            var dialog = win.ShowDialog();
            return dialog.HasValue && dialog.Value;
        }
        #endregion

        /// <summary>
        /// Re-resolves each brush from its stored key in the current theme. This only works if
        /// every brush assignment elsewhere also updates the matching key.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            _assetViewModel.AccountForeground = Theme.Brushes[_assetViewModel.AccountForegroundKey];
            _assetViewModel.ProfitForeground = Theme.Brushes[_assetViewModel.ProfitForegroundKey];
            _assetViewModel.LineForeground = Theme.Brushes[_assetViewModel.LineForegroundKey];
            _assetViewModel.PopBorderBackground = Theme.Brushes[_assetViewModel.PopBorderBackgroundKey];
            _assetViewModel.PopBorderBorderBrush = Theme.Brushes[_assetViewModel.PopBorderBorderBrushKey];
            foreach (var item in _assetViewModel.ListAssetViewModel)
            {
                item.NumberForeground = Theme.Brushes[item.NumberForegroundKey];
            }
        }

        #region DIY
        /// <summary>
        /// Removes the data-center, trade-lock and config subscriptions added in the constructor.
        /// The Loaded and SelectorChanged handlers are not touched here.
        /// </summary>
        public void Release()
        {
            StopSubscribeAssetInfo();
            AppService.GetService<ITradeLockManagerService>().LockTrade -= TradeLockManager_LockTrade;
            AppService.GetService<ITradeLockManagerService>().UnlockTrade -= TradeLockManager_UnlockTrade;

            AppService.ConfigAccessor.Unsubscribe<AssetPositionItemsConfigModel, AssetPositionItemsSection>(s => s.AssetPositionItems, OnAssetPositionItemsChanged);
        }
        #endregion
        private void OnAssetPositionItemsChanged()
        {
            // Runs on every change to the asset item config, re-applying visibility and order to
            // the existing items.
            this.RefreshViewModel();
        }
    }
}

/*
 * Shows DIY arbitrage positions for one broker account as a flat grid that reads like a tree. Each
 * strategy row is followed by its leg rows, and one sum row sits at the end. Position pushes from
 * DiyArbiPosManager are moved onto the dispatcher and merged by UpdatePosView, which upserts legs,
 * drops rows no longer reported, refreshes the sum row and recomputes per-strategy totals. Profit
 * pushes only patch profit fields. Data is requested when the account changes or the control
 * becomes visible, and pushes are ignored while hidden; Dispose detaches the manager events.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.BusinessModule.DiyArbitrageTrade;
using Flight.Sdk.Business;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Util.PinYin;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using static Flight.Product.QryArbitrageOrderControl;

namespace Flight.Product
{
    /// <summary>
    /// QryArbitragePositionControl.xaml 的交互逻辑
    /// </summary>
    public partial class QryArbitragePositionControl : UserControl,IArrowOperate,IDisposable,IQuerySearch
    {
        /// <summary>
        /// Raised with the security resolved from the contract code of the newly selected strategy
        /// or leg row; the sum row never raises it.
        /// </summary>
        public event Action<Security> SelectedSecurityChanged;

        /// <summary>
        /// Flat list bound to the grid: strategy rows (IsDetail false), their leg rows placed right
        /// after them, and one sum row flagged both IsSum and IsDetail.
        /// </summary>
        private ObservableCollection<DiyArbitragePositionVM> _arbitragePosVMs = new ObservableCollection<DiyArbitragePositionVM>();
        private BrokerAccount _brokerAccount = new BrokerAccount();

        /// <summary>
        /// Held around every insert into and removal from _arbitragePosVMs.
        /// </summary>
        private object _itemsUpdatedLock = new object();
        
        public QryArbitragePositionControl()
        {
            // The grid's context menu must exist before AddContextMenuItem adds items to it.
            InitializeComponent();
            InitContextMenu();
            this._qryArbitrageDataGrid.ItemsSource = this._arbitragePosVMs;
            this.IsVisibleChanged += QryArbitragePositionControl_IsVisibleChanged;
            // These handlers stay attached to the singleton manager until Dispose removes them.
            DiyArbiPosManager.Instance.ArbitragePositionUpdatedNotify += Instance_PositionUpdatedNotify;
            DiyArbiPosManager.Instance.ArbitragePositionProfitUpdated += Instance_PositionProfitUpdated;
        }

        /// <summary>
        /// Stores the account first, because InitData, the visibility handler and the push filter
        /// all read _brokerAccount rather than a parameter.
        /// </summary>
        public void ChangeAccount(BrokerAccount account)
        {
            _brokerAccount = account;
            InitData(account);
        }

        private void InitData(BrokerAccount account)
        {
            // While hidden, nothing is requested; QryArbitragePositionControl_IsVisibleChanged
            // issues the request once the control is shown.
            if(!this.IsVisible)
            {
                return;
            }
            DiyArbiPosManager.Instance.Request(this._brokerAccount);
        }

        private void InitContextMenu()
        {
            this._qryArbitrageDataGrid.ContextMenu = new ContextMenu();
            this.AddContextMenuItem("交易参数设置", StrategyOperateType.Setting);
        }

        /// <summary>
        /// Tag carries the StrategyOperateType; Item_Click turns it back into the enum through its
        /// string form.
        /// </summary>
        private void AddContextMenuItem(string header, StrategyOperateType operateType)
        {
            var menuItem = new MenuItem();
            menuItem.Header = header;
            menuItem.Tag = operateType;
            menuItem.Click += this.Item_Click;
            this._qryArbitrageDataGrid.ContextMenu.Items.Add(menuItem);
        }

        /// <summary>
        /// Order matters: rows are upserted before stale ones are removed, the sum row is refreshed
        /// from the resulting leg rows, and totals are computed last from the final children lists.
        /// </summary>
        private void UpdatePosView(BrokerAccount account,List<StrategyPositionInfo> positionList)
        {
            this.UpdateVMList(account, positionList);
            this.RemoveUnExistVMList(positionList);
            this.UpdateSumRow(isProfitPush:false);
            this.UpdateVMTotalInfo();
        }

        /// <summary>
        /// Upserts one strategy row per account, contract and strategy side, and one leg row per
        /// account, contract, symbol and strategy side.
        /// </summary>
        private void UpdateVMList(BrokerAccount account,List<StrategyPositionInfo> positionList)
        {
            foreach(var pos in positionList)
            {
                // The numeric value of PosSide is compared with 1 for a Buy strategy side and with
                // 2 otherwise, the same mapping ConvertToPosVMStrategy uses to set Long or Short.
                var existVM = this._arbitragePosVMs.FirstOrDefault(r => !r.IsDetail && r.BrokerAccount == account && r.Contract == pos.Contract && (int)r.PosSide == (pos.StrategyOrderSide == OrderSide.Buy ? 1 : 2));
                if(existVM == null)
                {
                    lock (this._itemsUpdatedLock)
                    {
                        existVM = this.ConvertToPosVMStrategy(pos);
                       // New strategy rows go to the top; their legs are inserted directly after
                       // them below.
                       this._arbitragePosVMs.Insert(0, existVM);
                    }
                }
                var existDetail = this._arbitragePosVMs.FirstOrDefault(r => r.IsDetail && r.BrokerAccount == account && r.Contract == pos.Contract && r.Symbol == pos.Symbol && r.StrategyOrderSide == pos.StrategyOrderSide);
                if(existDetail == null)
                {
                    lock (this._itemsUpdatedLock)
                    {
                        // Finds the last row of this group: the parent index, raised to the
                        // highest child index. With the parent at 0 and two legs at 1 and 2, the
                        // new leg goes to index 3.
                        var index = this._arbitragePosVMs.IndexOf(existVM);
                        var visibility = Visibility.Collapsed;
                        foreach(DiyArbitragePositionVM child in existVM.Children)
                        {
                            var childIndex = this._arbitragePosVMs.IndexOf(child);
                            index = childIndex > index ? childIndex : index;
                            // The new leg copies the visibility of the group's last enumerated
                            // child, so it follows the group's current expand state; a group with
                            // no legs yet stays collapsed.
                            visibility = child.RowVisibility;
                        }
                        var detailVM = this.ConvertToPosVMDetail(pos);
                        detailVM.RowVisibility = visibility;
                        existVM.Children.Add(detailVM);
                        this._arbitragePosVMs.Insert(index + 1,detailVM);
                    }
                    // A new leg was fully filled by ConvertToPosVMDetail, so the field refresh
                    // below is skipped.
                    continue;
                }
                // Only position, margin and rounded prices are refreshed here; profit fields are
                // kept current by Instance_PositionProfitUpdated.
                existDetail.Position = pos.Position;
                existDetail.TodayPosition = pos.TodayPositon;
                existDetail.OpenAvgPrice = Math.Round(pos.OpenAvgPrice, 2);
                existDetail.Margin = pos.Margin;
                existDetail.HoldAvgPrice = Math.Round(pos.HoldAvgPrice, 2);
            }
        }

        private void RemoveUnExistVMList(List<StrategyPositionInfo> positionList)
        {
            // Rows are collected first and removed afterwards, because an ObservableCollection
            // cannot be changed while it is being enumerated.
            var needRemoveList = new List<DiyArbitragePositionVM>();
            foreach (var posVM in this._arbitragePosVMs)
            {
                if(posVM.IsSum)
                {
                    continue;
                }
                if(!posVM.IsDetail)
                {
                    // A strategy row stays while any pushed position has its account, contract and
                    // the strategy side matching its PosSide (1 for Long, 2 otherwise).
                    var findPos = positionList.Find(r => r.BrokerAccount == posVM.BrokerAccount && r.Contract == posVM.Contract && (int)r.StrategyOrderSide == (posVM.PosSide == PosSide.Long ? 1 : 2));
                    if (findPos == null)
                    {
                        needRemoveList.Add(posVM);
                    }
                    continue;
                }
                var exist = positionList.Find(r => r.BrokerAccount == posVM.BrokerAccount && r.Contract == posVM.Contract && r.Symbol == posVM.Symbol && r.StrategyOrderSide == posVM.StrategyOrderSide);
                if (exist == null)
                {
                    needRemoveList.Add(posVM);
                    continue;
                }
            }
            lock (this._itemsUpdatedLock)
            {
                needRemoveList.ForEach(r =>
                {
                    this._arbitragePosVMs.Remove(r);
                    // A removed leg is also taken out of its parent's Children, so totals and
                    // expand/collapse no longer reach it.
                    foreach(var posVM in this._arbitragePosVMs)
                    {
                        if(posVM.Children != null && posVM.Children.Contains(r))
                        {
                            posVM.Children.Remove(r);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Fills each strategy row's TotalVM: complete and lame part counts, a per-leg text and the
        /// price difference of the legs' open prices.
        /// </summary>
        private async Task UpdateVMTotalInfo()
        {
            // A snapshot is iterated, because the awaits below give the collection a chance to
            // change between strategy rows.
            var totalList = this._arbitragePosVMs.Where(r => !r.IsDetail && !r.IsSum).ToList();
            foreach(var totalVM in totalList)
            {
                if(totalVM.Children != null)
                {
                    // legArgs are derived from the contract's ordered legs and are what the child
                    // positions are measured against.
                    var legArgs = await DiyArbiTradeHelper.ConvertToOrderList(totalVM.Contract.GetOrderedList());
                    var positionDictionary = new Dictionary<string, int>();
                    foreach (var child in totalVM.Children)
                    {
                        // Keyed by symbol, so a later child with the same symbol overwrites an
                        // earlier one.
                        positionDictionary[child.Symbol] = child.Position;
                    }
                    var completeParts = DiyArbiTradeHelper.GetCompleteParts(positionDictionary, legArgs);
                    var lameParts = DiyArbiTradeHelper.GetLameParts(positionDictionary, legArgs);
                    totalVM.TotalVM.TotalParts = completeParts;
                    totalVM.TotalVM.LameParts = lameParts;

                    // Collects each leg's security and open average price so the contract's
                    // formula can be turned into a numeric infix expression.
                    var detailParseInfo = new DiyArbitrageParseInfo(totalVM.Contract.Detail);
                    if (totalVM.Children != null)
                    {
                        var sb = new StringBuilder();
                        foreach (var child in totalVM.Children)
                        {
                            sb.Append($"{child.Symbol} {child.PosSide.GetEnumDescription()} {child.Position}手   ");
                            var security = QuerySupport.ConvertSymbolToSecurity(child.Symbol);
                            detailParseInfo.AddSecurityPrice(security, child.OpenAvgPrice);
                        }
                        totalVM.TotalVM.LegStatistic = sb.ToString();
                    }
                    if (detailParseInfo.TryGetPriceInfixExp(out string pricesDiffInfix))
                    {
                        System.Data.DataTable dt = new System.Data.DataTable();
                        // DataTable.Compute evaluates the infix arithmetic; if no expression is
                        // produced or the result does not parse, PriceDiff keeps its previous
                        // value.
                        if (double.TryParse(dt.Compute(pricesDiffInfix, "")?.ToString(), out double priceDiff))
                        {
                            var security = DiyArbitrageHelper.GetSecurity(totalVM.Contract.Code);
                            // Rounded to the decimal count of the arbitrage security itself, not
                            // to the legs' two decimals.
                            totalVM.TotalVM.PriceDiff = Math.Round(priceDiff, (int)CodeDecimalHelper.GetCodeDecimal(security)).ToString();
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// Profit pushes may only update an existing sum row; only a position refresh creates it.
        /// </summary>
        private void UpdateSumRow(bool isProfitPush = false)
        {
            var sumRow = this._arbitragePosVMs.FirstOrDefault(r => r.IsSum);
            if(sumRow == null)
            {
                if(isProfitPush)
                {
                    return;
                }
                lock (this._itemsUpdatedLock)
                {
                    // IsDetail is also set, so the strategy-row lookups and Search, which test
                    // !IsDetail, never match the sum row.
                    sumRow = new DiyArbitragePositionVM()
                    {
                        IsSum = true,
                        IsDetail = true
                    };
                    this._arbitragePosVMs.Add(sumRow);
                }
            }
            // The sum row is hidden when it is the only row.
            if(!this._arbitragePosVMs.Any(r => !r.IsSum))
            {
                sumRow.RowVisibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                sumRow.RowVisibility = System.Windows.Visibility.Visible;
            }
            // Sums floating income over leg rows only; strategy rows are excluded, so each leg
            // counts once.
            var dropIncomeFloat = this._arbitragePosVMs.Where(r => r.IsDetail && !r.IsSum).Sum(r => r.DropIncomeFloat);
            sumRow.DropIncomeFloat = dropIncomeFloat;
        }

        /// <summary>
        /// Builds a strategy row: Buy maps to Long and anything else to Short, Symbol shows the
        /// contract formula, and Children starts empty for UpdateVMList to fill.
        /// </summary>
        private DiyArbitragePositionVM ConvertToPosVMStrategy(StrategyPositionInfo strategyPos)
        {
            var parentVM = new DiyArbitragePositionVM
            {
                BrokerAccount = strategyPos.BrokerAccount,
                Contract = strategyPos.Contract,
                Name = strategyPos.Contract.Name
            };
            parentVM.PosSide = strategyPos.StrategyOrderSide == OrderSide.Buy ? PosSide.Long : PosSide.Short;
            parentVM.TotalVM = new PositionTotalVM();
            var detailParseInfo = new DiyArbitrageParseInfo(strategyPos.Contract.Detail);
            parentVM.Symbol = detailParseInfo.GetInfixShowTip();
            parentVM.Children = new List<DiyArbitragePositionVM>();
            return parentVM;
        }

        /// <summary>
        /// Builds a leg row from one pushed leg: prices rounded to two decimals, ratios formatted
        /// as percent text, name taken from the leg's futures code.
        /// </summary>
        private DiyArbitragePositionVM ConvertToPosVMDetail(StrategyPositionInfo detail)
        {
            var oFutureCode = new Code_F(detail.Symbol);
            return new DiyArbitragePositionVM
            {
                BrokerAccount = detail.BrokerAccount,
                StrategyOrderSide = detail.StrategyOrderSide,
                Contract = detail.Contract,
                Name = oFutureCode.GetChineseName(),
                Symbol = detail.Symbol,
                PosSide = detail.PosSide,
                Position = detail.Position,
                TodayPosition = detail.TodayPositon,
                OpenAvgPrice = Math.Round(detail.OpenAvgPrice,2),
                ProfitUnit = detail.PositionInfoEx.ProfitUnit,
                DropIncomeFloat = detail.DropIncomeFloat,
                ProfitRatio = detail.PositionInfoEx.ProfitRatio.FormatPercent(),
                MarketValue = detail.MarketValue,
                Margin = detail.Margin,
                UseRate = detail.PositionInfoEx.FundRatio.FormatPercent(),
                HoldAvgPrice = Math.Round(detail.HoldAvgPrice, 2),
                DropIncome = detail.DropIncome,
                Hedge = detail.HedgeFlag,
                IsDetail = true
            };
        }

        /// <summary>
        /// 下单
        /// </summary>
        private async Task<ResultInfo> CloseOrder(DiyArbitragePositionVM orderVM, OrderType orderType)
        {
            // Closes the row's whole position at a quote of the given order type; a close uses the
            // side opposite the holding, so Long sells and Short buys.
            var code = new Code_F(orderVM.Symbol);
            var side = orderVM.PosSide == PosSide.Long ? OrderSide.Sell : OrderSide.Buy;
            var price = double.NaN;
            // If no quote is available nothing is sent and code -1 is returned.
            if (!Flight.Quote.QuoteManager.Instance.GetOrderQuote(orderVM.Symbol, orderType, side, out price))
            {
                return new ResultInfo(-1, "获取对手价失败");
            }
            var sendArgs = TradeHelper.GetCloseOrderArgs(orderVM.PosSide, code, orderVM.BrokerAccount, orderVM.Position, price);
            // Orders are sent one after another; the first error stops the loop and is returned,
            // while orders sent before it stay sent.
            foreach (var arg in sendArgs)
            {
                arg.BrokerAccount = orderVM.BrokerAccount;
                var result = await AppService.GetService<Privotec.Interface.ITradeCallerService>().SendOrder(arg);
                if (result.IsError)
                {
                    return new ResultInfo(-1, result.ErrorMsg);
                }
            }
            return new ResultInfo(0, "ok");
        }

        /// <summary>
        /// Patches profit fields of matching legs and their strategy totals without adding or
        /// removing rows.
        /// </summary>
        private void Instance_PositionProfitUpdated(string symbol,List<StrategyPositionInfo> infos)
        {
            if(!this.IsVisible)
            {
                return;
            }
            // Work runs on the UI thread at Background priority, after higher-priority work
            // already queued.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                foreach (var info in infos)
                {
                    var findDetail = this._arbitragePosVMs.FirstOrDefault(r => r.IsDetail && r.BrokerAccount == info.BrokerAccount && r.Contract == info.Contract && r.Symbol == info.Symbol && r.StrategyOrderSide == info.StrategyOrderSide);
                    if (findDetail != null)
                    {
                        // BeginEdit and EndEdit bracket the six field updates.
                        findDetail.BeginEdit();
                        findDetail.DropIncome = info.DropIncome;
                        findDetail.DropIncomeFloat = info.DropIncomeFloat;
                        findDetail.ProfitUnit = info.PositionInfoEx.ProfitUnit;
                        findDetail.ProfitRatio = info.PositionInfoEx.ProfitRatio.FormatPercent();
                        findDetail.MarketValue = info.MarketValue;
                        findDetail.UseRate = info.PositionInfoEx.FundRatio.FormatPercent();
                        findDetail.EndEdit();
                    }
                    var findTotal = this._arbitragePosVMs.FirstOrDefault(r => !r.IsDetail && r.BrokerAccount == info.BrokerAccount && r.Contract == info.Contract && (int)r.PosSide == (info.StrategyOrderSide == OrderSide.Buy ? 1 : 2));
                    if (findTotal != null)
                    {
                        // The strategy total is recomputed from all its children, not just the leg
                        // in this push.
                        findTotal.TotalVM.DropIncomeFloat = findTotal.Children.Sum(r => r.DropIncomeFloat);
                    }
                }

                // Passing true keeps a profit push from creating the sum row before any position
                // refresh has run.
                this.UpdateSumRow(isProfitPush:true);
            }));
        }

        private void Instance_PositionUpdatedNotify(BrokerAccount account,List<StrategyPositionInfo> infos)
        {
            if(!this.IsVisible)
            {
                return;
            }
            // Pushes for any other account than the one last passed to ChangeAccount are dropped.
            if (this._brokerAccount != account)
            {
                return;
            }
            // Collection changes must happen on the dispatcher because the collection is bound to
            // the grid.
            _ = this.Dispatcher.InvokeAsync(() =>
            {
                this.UpdatePosView(account,infos);
            });
        }

        /// <summary>
        /// Only becoming visible triggers a request; becoming hidden does nothing.
        /// </summary>
        private void QryArbitragePositionControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(!this.IsVisible)
            {
                return;
            }

            DiyArbiPosManager.Instance.Request(this._brokerAccount);
        }

        /// <summary>
        /// click event
        /// </summary>
        private void Item_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is MenuItem menuItem))
            {
                return;
            }
            // Setting opens the DIY settings window; ReFillClame runs no code.
            if (Enum.TryParse(menuItem.Tag.ToString(), out StrategyOperateType type))
            {
                switch (type)
                {
                    case StrategyOperateType.Setting:
                        AppService.GetService<ITradeEntryService>().ShowDiySettingWindow(false);
                        break;
                    case StrategyOperateType.ReFillClame:
                        break;
                }
            }
        }

        /// <summary>
        /// Acts on the grid's currently selected row, not on a passed row; child rows are shown or
        /// hidden through RowVisibility.
        /// </summary>
        public void ExpandCollapsed(bool isExpand)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(async() =>
            {
                if (!(this._qryArbitrageDataGrid.SelectedValue is DiyArbitragePositionVM posVM))
                {
                    return;
                }
                posVM.IsExpand = isExpand;
                if (posVM.Children != null && posVM.Children.Any())
                {
                    foreach (var child in posVM.Children)
                    {
                        child.RowVisibility = isExpand ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    }
                }
            }));
         }

        /// <summary>
        /// Detaching from the singleton's events stops pushes from reaching this control and lets
        /// it be released.
        /// </summary>
        public void Dispose()
        {
            DiyArbiPosManager.Instance.ArbitragePositionUpdatedNotify -= Instance_PositionUpdatedNotify;
            DiyArbiPosManager.Instance.ArbitragePositionProfitUpdated -= Instance_PositionProfitUpdated;
        }

        /// <summary>
        /// Only strategy rows are matched; they match if the text occurs, ignoring case, in the
        /// full pinyin, first-letter pinyin or plain name of the strategy or any of its legs.
        /// </summary>
        public void Search(string searchText)
        {
            foreach(var posVM in this._arbitragePosVMs)
            {
                if(!posVM.IsDetail)
                {
                    var texts = new List<string>();
                    foreach (var child in posVM.Children)
                    {
                        texts.Add(child.Name.GetAllSpell());
                        texts.Add(child.Name.GetFirstSpell());
                        texts.Add(child.Name);
                    }
                    var allSpell = posVM.Name.GetAllSpell();
                    var firstSpell = posVM.Name.GetFirstSpell();
                    texts.Add(posVM.Name.GetAllSpell());
                    texts.Add(posVM.Name.GetFirstSpell());
                    texts.Add(posVM.Name);
                    var containes = false;
                    foreach(var text in texts)
                    {
                        if(text.Contains(searchText,StringComparison.OrdinalIgnoreCase))
                        {
                            containes = true;
                            break;
                        }
                    }
                    // An empty search shows every strategy row. A match shows the strategy row but
                    // leaves its legs' visibility as it was.
                    if(string.IsNullOrEmpty(searchText) || containes)
                    {
                        posVM.RowVisibility = Visibility.Visible;
                    }
                    else
                    {
                        // A non-matching strategy is hidden together with all its legs.
                        posVM.RowVisibility = Visibility.Collapsed;
                        foreach(var child in posVM.Children)
                        {
                            child.RowVisibility = Visibility.Collapsed;
                        }
                    }
                }
            }
        }

        private void _qryArbitrageDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is DataGrid dataGrid)
            {
                if (dataGrid.SelectedItem is DiyArbitragePositionVM posVM)
                {
                    if (posVM.IsSum)
                    {
                        return;
                    }
                    // Both strategy and leg rows resolve the security from the strategy contract's
                    // code.
                    this.SelectedSecurityChanged?.Invoke(DiyArbitrageHelper.GetSecurity(posVM.Contract.Code));
                }
            }
        }

        /// <summary>
        /// Toggles a strategy row's legs when an already selected strategy row is clicked again.
        /// </summary>
        private void _qryArbitrageDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var dpUIElement = (DependencyObject)e.OriginalSource;
            // Walks up the visual tree from the clicked element to the cell that contains it.
            while (dpUIElement != null && !(dpUIElement is DataGridCell))
            {
                dpUIElement = VisualTreeHelper.GetParent(dpUIElement);
            }
            if (dpUIElement == null)
            {
                return;
            }
            if (!(dpUIElement is DataGridCell cell))
            {
                return;
            }
            // Clicks in a column whose header contains "操作" never toggle.
            if (cell.Column?.Header?.ToString().Contains("操作") ?? false)
            {
                return;
            }
            if (sender is DataGrid dataGrid)
            {
                if (!(cell.DataContext is DiyArbitragePositionVM posVM))
                {
                    return;
                }
                if(posVM.IsDetail)
                {
                    return;
                }
                // The preview event runs before the grid changes selection, so the first click on
                // a row only selects it and a later click toggles it.
                if (dataGrid.SelectedItem != posVM)
                {
                    return;
                }
                this.ExpandCollapsed(!posVM.IsExpand);
            }
        }
    }
}

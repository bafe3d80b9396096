/*
 * Shows the reposition strategies of one broker account in a data grid and lets the user end one
 * strategy or all of them from a context menu. ChangeAccount stores the account and rebuilds a
 * master list from two queries to the reposition order service. Change notifications from the same
 * service update matching rows in place or insert new rows at the top. Search then binds the grid
 * either to that master list or to a filtered copy matched on contract name and on the spellings
 * produced by PinYinClass. Header sorting is limited to three columns and is recorded so a reload
 * can reapply it.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Flight.Sdk;
using Flight.Base;
using Privotec.UI;
using Privotec.Util;
using System.Collections.ObjectModel;
using Privotec.BusinessModule;
using Privotec.Util.PinYin;
using Jalsavan.Sdk;
using Privotec.CompositeControl;
using Flight.BusinessModule;
using Privotec.Interface;
using Flight.Sdk.Business;
using Privotec.Interface.Rpc;
using System.Globalization;

namespace Flight.Product
{
    /// <summary>
    /// Maps true to Visible and false to Collapsed. The value is cast to bool without a check, so
    /// it must be a boxed bool. ConvertBack treats only Visible as true, so Hidden converts back to
    /// false.
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((bool)value)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((Visibility)value == Visibility.Visible) return true;

            return false;
        }
    }

    /// <summary>
    /// RePositionManageControl.xaml 的交互逻辑
    /// </summary>
    public partial class RePositionManageControl : UserControl, IDisposable, IQuerySearch
    {
        /// <summary>
        /// One context menu is reused for the grid, and its items are cleared and rebuilt each time
        /// it opens, so items added anywhere else do not survive.
        /// </summary>
        private ContextMenu _rightMenu = new ContextMenu();
        /// <summary>
        /// Master list for the current account. Reloads and notifications change this collection,
        /// and the grid binds to it whenever the search text is empty.
        /// </summary>
        public RepositionViewModel _strategyViewModel = new RepositionViewModel() { StrategyModelDatas = new ObservableCollection<RepositionModel>() };//策略数据
        /// <summary>
        /// Filtered view whose collection Search replaces on every non-empty search. Its rows are
        /// the same objects as in the master list, so in-place updates show in both, but a newly
        /// inserted row appears here only after Search runs again.
        /// </summary>
        public RepositionViewModel _fliterstrategyViewModel = new RepositionViewModel() { StrategyModelDatas = new ObservableCollection<RepositionModel>() };//查询策略数据
        private BrokerAccount _brokerAccount;
        /// <summary>
        /// Incremented at the start of each InitDataGrid. After each await, a load whose captured
        /// number no longer matches stops, so rows from an earlier account cannot be appended after
        /// a newer reload has begun.
        /// </summary>
        private int _loadVersion;

        /// <summary>
        /// The column last accepted by dataGrid_Sorting, which SortData reads together with
        /// sortDirectionAscending to reorder the list after a reload.
        /// </summary>
        private DataGridColumn sortedColumn;
        private bool sortDirectionAscending = true;

        /// <summary>
        /// The last text passed to Search while the control was visible. Becoming visible,
        /// inserting a row and reloading all reapply it.
        /// </summary>
        private string _searchText;

        /// <summary>
        /// Restores the saved grid layout and builds the menu hookup, then subscribes to visibility
        /// changes and service notifications. Dispose saves the layout under the same name and
        /// removes the service handler.
        /// </summary>
        public RePositionManageControl()
        {
            InitializeComponent();
            DatagridConfigManager.Load(dataGrid, DataGridName.RePositionManageControlDataGrid.ToString());
            CreateGroupMenu();

            IsVisibleChanged += RePositionManageControl_IsVisibleChanged;

            // Rows for any account arrive through this one event, and the handler filters them by
            // _brokerAccount.
            AppService.GetService<IRepositionOrderOpService>().RepositionOrderInfoChanged += RepositionOrderOp_RepositionOrderInfoChanged;
        }

        /// <summary>
        /// Search does nothing while the control is hidden, so becoming visible is the moment the
        /// current list and search text are bound to the grid. The usage event is sent on every
        /// show.
        /// </summary>
        private void RePositionManageControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                Search(_searchText);
                CbasCenter.SendCbas(73, FKeyInput.KNone, FMouseInput.MLeftClick, new string[] { "期货交易", "查看移仓助手策略" });
            }
        }

        /// <summary>
        /// Stores the account and starts a reload without waiting for it. The version counter
        /// inside InitDataGrid keeps rapid account switches from mixing their rows.
        /// </summary>
        public void ChangeAccount(BrokerAccount account)
        {
            _brokerAccount = account;
            InitDataGrid();
        }

        /// <summary>
        /// 策略信息变动通知
        /// </summary>
        private void RepositionOrderOp_RepositionOrderInfoChanged(BrokerAccount brokerAccount, RepositionOrderInfo repositionOrderInfo)
        {
            // Notifications for other accounts are dropped. The comparison is by reference unless
            // BrokerAccount overloads the equality operator.
            if (_brokerAccount != brokerAccount)
            {
                return;
            }

            // The master collection is bound to the grid, so the change is applied through the
            // dispatcher, queued at Background priority.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var newRePositionOrder = ConvertRepositionOrderToRepositionViewModel(repositionOrderInfo);

                // Rows are matched by RePositionNo. A match refreshes only the contract name,
                // status, progress and message, and leaves Oprate and the other columns as they
                // were when the row was built.
                var isUpdate = false;
                foreach (var result in _strategyViewModel.StrategyModelDatas)
                {
                    if (result.RePositionNo == newRePositionOrder.RePositionNo)
                    {
                        result.ContractName = newRePositionOrder.ContractName;
                        result.ExecutingStatus = newRePositionOrder.ExecutingStatus;
                        result.Progress = newRePositionOrder.Progress;
                        result.Message = newRePositionOrder.Message;
                        isUpdate = true;
                        break;
                    }
                }
                if (!isUpdate)
                {
                    // An unknown order is placed first, which matches the newest-first order of a
                    // load. Search then rebuilds the filtered copy so the new row also shows under
                    // an active filter.
                    _strategyViewModel.StrategyModelDatas.Insert(0, newRePositionOrder);
                    Search(_searchText);
                }
            }), DispatcherPriority.Background);
        }



        /// <summary>
        /// Rebuilds the master list. It clears the list, appends the results of query type 1 with
        /// no time range, then appends query type 2 limited to the last 30 days of server time.
        /// Each batch is ordered newest first, so every row from the first batch precedes the rows
        /// from the second. Finally it reapplies the recorded sort and the current search.
        /// </summary>
        private async Task InitDataGrid()
        {
            // The list is cleared before the account check, so a null or unsupported account
            // leaves the grid empty.
            _strategyViewModel.StrategyModelDatas.Clear();
            // The version is taken before any await. Any later call raises the counter and makes
            // this load discard its results.
            var version = ++_loadVersion;

            if(_brokerAccount == null || !AppService.GetService<IConditionSwitchService>().SupportReposition(_brokerAccount))
            {
                return;
            }

            var exeRepositionResult = await AppService.GetService<IRepositionOrderOpService>().QueryRepositionOrderAsync(_brokerAccount,"","","",1);
            if (version != _loadVersion)
            {
                return;
            }
            // A failed query adds nothing, and the second query still runs.
            if (exeRepositionResult.ErrorNo == TradeErrorNo.Success)
            {
                var repositionList = exeRepositionResult.Data?.OrderByDescending(o => o.InsertTime).ToList();
                if (repositionList != null)
                {
                    foreach (var rePosition in repositionList)
                    {
                        _strategyViewModel.StrategyModelDatas.Add(ConvertRepositionOrderToRepositionViewModel(rePosition));
                    }
                }
            }

            // The window runs from 30 days before the server time up to the server time, with both
            // ends formatted as yyyy-MM-dd HH:mm:ss.
            var unRepositionResult = await AppService.GetService<IRepositionOrderOpService>().QueryRepositionOrderAsync(_brokerAccount, "", DateTimeService.ServerTime.AddDays(-30).ToString("yyyy-MM-dd HH:mm:ss"), DateTimeService.ServerTime.ToString("yyyy-MM-dd HH:mm:ss"), 2);
            if (version != _loadVersion)
            {
                return;
            }
            if (unRepositionResult.ErrorNo == TradeErrorNo.Success)
            {
                var repositionList = unRepositionResult.Data?.OrderByDescending(o => o.InsertTime).ToList();
                if (repositionList != null)
                {
                    foreach (var rePosition in repositionList)
                    {
                        _strategyViewModel.StrategyModelDatas.Add(ConvertRepositionOrderToRepositionViewModel(rePosition));
                    }
                }
            }

            // SortData may replace the collection instance, so Search must run after it to bind
            // the grid to the current collection.
            SortData();

            Search(_searchText);
        }

        /// <summary>
        /// Binds the grid to the master list when the text is null or empty, and otherwise to a new
        /// filtered copy. A row matches if its contract name contains the text, if either
        /// PinYinClass spelling contains the upper-cased text, or if any slash-separated part of
        /// the name matches in the same ways.
        /// </summary>
        public void Search(string searchText)
        {
            // The early return happens before the text is stored, so a search made while hidden is
            // not remembered.
            if (!IsVisible)
            {
                return;
            }

            _searchText = searchText;
            // The view model does not report a replaced collection, so DataContext is cleared and
            // set again to force the bindings to read the current StrategyModelDatas, even when
            // the same view model object is assigned.
            dataGrid.DataContext = null;

            if (string.IsNullOrEmpty(searchText))
            {
                dataGrid.DataContext = _strategyViewModel;
                return;
            }


            _fliterstrategyViewModel.StrategyModelDatas = new ObservableCollection<RepositionModel>(_strategyViewModel.StrategyModelDatas.Where(o =>
            {
                // The raw name check is a case-sensitive Contains against the text exactly as
                // typed.
                if (o.ContractName.Contains(_searchText))
                {
                    return true;
                }

                // The spellings are compared with the upper-cased text. For example, typing "ab"
                // is tested as "AB" against both the full spelling and the first-letter spelling.
                if (PinYinClass.GetAllSpell(o.ContractName).Contains(_searchText.ToUpper()) ||
                    PinYinClass.GetFirstSpell(o.ContractName).Contains(_searchText.ToUpper()))
                {
                    return true;
                }

                // The per-part check runs only for names that contain a slash, such as the
                // "close/open" names built by ConvertRepositionOrderToRepositionViewModel.
                var contractNames = o.ContractName.Split('/');
                if (contractNames.Length > 1)
                {
                    foreach (var contractName in contractNames)
                    {
                        if (contractName.Contains(_searchText))
                        {
                            return true;
                        }

                        if (PinYinClass.GetAllSpell(contractName).Contains(_searchText.ToUpper()) ||
                            PinYinClass.GetFirstSpell(contractName).Contains(_searchText.ToUpper()))
                        {
                            return true;
                        }

                    }
                }

                return false;
            }));

            dataGrid.DataContext = _fliterstrategyViewModel;

        }

        private void CreateGroupMenu()
        {
            // The Opening handler below refills the menu each time, so the End item reflects the
            // row selected at that moment.
            dataGrid.ContextMenu = _rightMenu;
            dataGrid.ContextMenuOpening += (sender, e) => {
                _rightMenu.Items.Clear();

                var rePosition = (RepositionModel)dataGrid.SelectedItem;
                if (rePosition != null)
                {
                    // End appears only when a row is selected, and it is disabled when the row's
                    // status text equals the one GetRepositionStatus returns for Canceling and
                    // Finished. End All is added every time.
                    CreateMenuItem("结束策略", SmartTradeBtnType.End, rePosition.ExecutingStatus != "已结束");
                }
                CreateMenuItem("结束全部策略", SmartTradeBtnType.EndAll);
            };
        }

        /// <summary>
        /// The Tag carries the button type, so the single MenuItem_Click handler can serve every
        /// item.
        /// </summary>
        private void CreateMenuItem(string name, SmartTradeBtnType smartTradeBtnType, bool isEnable = true)
        {
            var menuItem = new MenuItem
            {
                Height = 32,
                Header = name,
                Tag = smartTradeBtnType,
                IsEnabled = isEnable
            };
            menuItem.Click += MenuItem_Click;
            _rightMenu.Items.Add(menuItem);
        }

        /// <summary>
        /// Captures the selection first. End cancels the selected strategy and shows the service's
        /// error message if that fails. End All requests cancellation for each master-list row not
        /// marked Done, without awaiting, and does not examine the results.
        /// </summary>
        private async void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var selected = dataGrid.SelectedIndex;
            var rePosition = (RepositionModel)dataGrid.SelectedItem;
            var item = sender as MenuItem;
            if (item == null || item.Tag == null || _brokerAccount == null)
                return;
            switch ((SmartTradeBtnType)item.Tag)
            {
                case SmartTradeBtnType.End:
                    CbasCenter.SendCbas(71, FKeyInput.KNone, FMouseInput.MLeftClick, new string[] { "期货交易", "点击结束策略" });
                    // Rows whose Oprate is Done, which GetStrategyStatusType gives for Canceling
                    // and Finished, are not cancelled again.
                    if (selected < 0 || rePosition == null || rePosition.Oprate == SmartTradeStrategyStatusType.Done)
                    {
                        return;
                    }

                    var smartResult = await AppService.GetService<IRepositionOrderOpService>().CancelRepositionAsync(_brokerAccount, rePosition.RePositionNo);
                    if (smartResult.ErrorNo != TradeErrorNo.Success)
                    {
                        MessageTipWindowShow.GlobalTipShow(smartResult.ErrorMsg, "GeometryGroup.Warning");
                    }
                    break;
                case SmartTradeBtnType.EndAll:
                    CbasCenter.SendCbas(71, FKeyInput.KNone, FMouseInput.MLeftClick, new string[] { "期货交易", "点击结束全部策略" });
                    // Iterates the master list rather than the filtered copy, so rows hidden by
                    // the current search are included.
                    foreach(var model in _strategyViewModel.StrategyModelDatas)
                    {
                        if (model == null || model.Oprate == SmartTradeStrategyStatusType.Done)
                        {
                            continue;
                        }
                        AppService.GetService<IRepositionOrderOpService>().CancelRepositionAsync(_brokerAccount, model.RePositionNo);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Turns an order into display strings. The contract name joins the close and open
        /// contracts with "/", and uses a fixed label for the second half when no open contract is
        /// set and the condition type is ByMain. Zero and unparsable values display as "/".
        /// </summary>
        private RepositionModel ConvertRepositionOrderToRepositionViewModel(RepositionOrderInfo rePosition)
        {
            var rePositionModel = new RepositionModel();
            var instrumentCloseModel = new Code_F(rePosition.InstrumentIdClose);
            if (string.IsNullOrEmpty(rePosition.InstrumentIdOpen) && rePosition.RepositionConditionType == RepositionConditionType.ByMain)
            {
                rePositionModel.ContractName = instrumentCloseModel.GetChineseName() + "/" + "下个主力合约";
            }else
            {
                var insrumentOpenModel = new Code_F(rePosition.InstrumentIdOpen);
                rePositionModel.ContractName = instrumentCloseModel.GetChineseName() + "/" + insrumentOpenModel.GetChineseName();
            }
            rePositionModel.RePositionNo = rePosition.RepositionOrderNo;
            rePositionModel.ExecutingStatus = GetRepositionStatus(rePosition.RepositionStatus);
            rePositionModel.Oprate = GetStrategyStatusType(rePosition.RepositionStatus);
            // Progress shows the opened volume over the original total. For example, 3 opened out
            // of 10 gives "3/10".
            rePositionModel.Progress = rePosition.VolumeRepositionOpen.ToString() + "/" + rePosition.VolumeTotalOriginal.ToString();
            // The fixed yyyy-MM-dd HH:mm:ss layout means that sorting this text in SortData also
            // sorts it chronologically.
            rePositionModel.CreateTime = rePosition.InsertTime.ToString("yyyy-MM-dd HH:mm:ss");
            rePositionModel.RePositionName = rePosition.RepositionConditionType.GetDescription();
            // A zero limit is displayed as "/", and any other value as its number.
            rePositionModel.VolumeLimit = rePosition.VolumeLimit == 0 ? "/" : rePosition.VolumeLimit.ToString();
            rePositionModel.FixedPriceSpread = rePosition.FixedPriceSpread.ToString();
            if(!string.IsNullOrEmpty(rePosition.SpecifyStartDate))
            {
                // The start date must match yyyyMMdd exactly and is redisplayed as yyyy-MM-dd.
                // Empty or unparsable input shows "/".
                if (DateTime.TryParseExact(rePosition.SpecifyStartDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                {
                    rePositionModel.MoveDate = date.ToString("yyyy-MM-dd");
                }
                else
                {
                    rePositionModel.MoveDate = "/";
                }
            }else
            {
                rePositionModel.MoveDate = "/";
            }

            if (!string.IsNullOrEmpty(rePosition.SpecifyStarttime)){
                // The start time must match HHmmss. For example, "093000" becomes "09:30:00", and
                // anything else shows "/".
                if (DateTime.TryParseExact(rePosition.SpecifyStarttime, "HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var time))
                {
                    rePositionModel.MoveTime = time.ToString("HH:mm:ss");
                }
                else
                {
                    rePositionModel.MoveTime = "/";
                }
            }
            else
            {
                rePositionModel.MoveTime = "/";
            }

            // A zero interval shows "/". Otherwise a seconds suffix is added, so 5 becomes "5s".
            rePositionModel.OrderInterval = rePosition.OrderInterval == 0 ? "/" : rePosition.OrderInterval.ToString()+"s";
            rePositionModel.OrderChasePoints = rePosition.OrderChasePoints.ToString();
            rePositionModel.OrderChaseCountLimit = rePosition.OrderChaseCountLimit.ToString();
            // Close and open descriptions are joined with "-", close first. HedgeFlag below
            // follows the same order.
            rePositionModel.OrderCommand = rePosition.OrderCommandClose.GetDescription() + "-" + rePosition.OrderCommandOpen.GetDescription();
            rePositionModel.HedgeFlag = rePosition.HedgeFlagClose.GetDescription() + "-" + rePosition.HedgeFlagOpen.GetDescription();
            rePositionModel.Message = rePosition.Message;
            return rePositionModel;
        }

        /// <summary>
        /// Collapses the order states into three display texts, and any state not listed falls into
        /// the waiting text. TextBrushConverter and the End menu item compare against these exact
        /// strings.
        /// </summary>
        private string GetRepositionStatus(RepositionStatus repositionStatus)
        {
            switch (repositionStatus)
            {
                case RepositionStatus.Initialized:
                case RepositionStatus.Appending:
                case RepositionStatus.Waiting:
                    return "待执行";
                case RepositionStatus.CancelCloseOrder:
                case RepositionStatus.Running:
                    return "执行中";
                case RepositionStatus.Canceling:
                case RepositionStatus.Finished:
                    return "已结束";
                default:
                    return "待执行";
            }
        }

        /// <summary>
        /// Only Canceling and Finished map to Done. This matches the statuses that share the third
        /// text above, which matters because the menu checks the text while the click handler
        /// checks Oprate.
        /// </summary>
        private SmartTradeStrategyStatusType GetStrategyStatusType(RepositionStatus repositionStatus)
        {
            switch (repositionStatus)
            {
                case RepositionStatus.Canceling:
                case RepositionStatus.Finished:
                    return SmartTradeStrategyStatusType.Done;
                default:
                    return SmartTradeStrategyStatusType.Normal;
            }
        }

        /// <summary>
        /// Saves the layout under the name used when loading it. Removing the handler stops the
        /// service's event from keeping this control reachable.
        /// </summary>
        public void Dispose()
        {
            DatagridConfigManager.Save(dataGrid, DataGridName.RePositionManageControlDataGrid.ToString());

            AppService.GetService<IRepositionOrderOpService>().RepositionOrderInfoChanged -= RepositionOrderOp_RepositionOrderInfoChanged;
        }

        /// <summary>
        /// Only ContractName, ExecutingStatus and CreateTime may sort, and other columns are marked
        /// handled so the grid does not sort them. For allowed columns the grid's own sort still
        /// runs, and this handler only records the column, the direction and the header arrow for
        /// SortData.
        /// </summary>
        private void dataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            var column = e.Column;
            if (column.SortMemberPath != "ContractName" && 
                column.SortMemberPath != "ExecutingStatus" &&
                column.SortMemberPath != "CreateTime"
                )
            {
                e.Handled = true;
                return;
            }
            if (column.SortDirection == null)
            {
                column.SortDirection = ListSortDirection.Descending;
            }
            // SortDirection still holds the value from before the grid toggles it after this
            // handler. For example, a first click finds null and stores Descending, the grid turns
            // that into Ascending, this flag becomes true, and the header gets the up arrow.
            sortDirectionAscending = column.SortDirection != ListSortDirection.Ascending;
            if (sortedColumn != null && sortedColumn != column)
            {
                // The previously sorted column loses its direction and its arrow, so at most one
                // header shows an arrow.
                sortedColumn.SortDirection = null;
                if (sortedColumn.Header != null)
                {
                    sortedColumn.Header =
                        sortedColumn.Header.ToString().TrimEnd(new[] { '↓', '↑' });
                }
            }

            sortedColumn = column;
            if (column != null && sortedColumn.Header != null)
            {
                column.Header = column.Header.ToString().TrimEnd(new[] { '↓', '↑' }) +
                                (column.SortDirection == ListSortDirection.Descending ? "↑" : "↓");
            }
        }

        /// <summary>
        /// Reapplies the recorded sort by building a new ordered collection. The grid sees it only
        /// once Search rebinds. ContractName and ExecutingStatus sort by their text; CreateTime
        /// also sorts as text, which stays chronological because of its fixed format.
        /// </summary>
        private void SortData()
        {
            if (sortedColumn != null)
            {
                if (sortedColumn.SortMemberPath == "ContractName")
                {
                    if (sortDirectionAscending)
                    {
                        _strategyViewModel.StrategyModelDatas = new ObservableCollection<RepositionModel>(_strategyViewModel.StrategyModelDatas.OrderBy(x => x.ContractName).ToList());
                    }
                    else
                    {
                        _strategyViewModel.StrategyModelDatas = new ObservableCollection<RepositionModel>(_strategyViewModel.StrategyModelDatas.OrderByDescending(x => x.ContractName).ToList());
                    }
                }
                else if(sortedColumn.SortMemberPath == "ExecutingStatus")
                {
                    if (sortDirectionAscending)
                    {
                        _strategyViewModel.StrategyModelDatas = new ObservableCollection<RepositionModel>(_strategyViewModel.StrategyModelDatas.OrderBy(x => x.ExecutingStatus).ToList());
                    }
                    else
                    {
                        _strategyViewModel.StrategyModelDatas = new ObservableCollection<RepositionModel>(_strategyViewModel.StrategyModelDatas.OrderByDescending(x => x.ExecutingStatus).ToList());
                    }
                }
                else if (sortedColumn.SortMemberPath == "CreateTime")
                {
                    if (sortDirectionAscending)
                    {
                        _strategyViewModel.StrategyModelDatas = new ObservableCollection<RepositionModel>(_strategyViewModel.StrategyModelDatas.OrderBy(x => x.CreateTime).ToList());
                    }
                    else
                    {
                        _strategyViewModel.StrategyModelDatas = new ObservableCollection<RepositionModel>(_strategyViewModel.StrategyModelDatas.OrderByDescending(x => x.CreateTime).ToList());
                    }
                }
            }
        }
    }

    #region 移仓助手状态颜色转换类
    /// <summary>
    /// Colours the status cell. The text GetRepositionStatus returns for CancelCloseOrder and
    /// Running gets brush C1, and any other text gets C2. ToString is called on the value, so it
    /// must not be null.
    /// </summary>
    public class TextBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(value.ToString()== "执行中")
            {
                return Theme.Brushes[BrushKeys.C1];
            }
            else
            {
                return Theme.Brushes[BrushKeys.C2];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return "";
        }
    }
    #endregion

    /// <summary>
    /// 策略清单
    /// </summary>
    public class RepositionViewModel
    {
        /// <summary>
        /// A plain auto-property with no change notification, so replacing the collection goes
        /// unseen by existing bindings until DataContext is reset, as Search does.
        /// </summary>
        public ObservableCollection<RepositionModel> StrategyModelDatas
        {
            get;
            set;
        } = new ObservableCollection<RepositionModel>();
    }

    /// <summary>
    /// 策略
    /// </summary>
    public class RepositionModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Every setter raises this event on each assignment, even when the value is unchanged, so
        /// bound cells refresh whenever a notification rewrites them.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Read by MenuItem_Click to skip finished strategies. It is set only when a row is built,
        /// not when a notification updates the row.
        /// </summary>
        private SmartTradeStrategyStatusType _oprate;
        public SmartTradeStrategyStatusType Oprate
        {
            get { return _oprate; }
            set
            {
                _oprate = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Oprate)));
            }
        }

        /// <summary>
        /// The key used both to match change notifications to existing rows and to identify the
        /// strategy when cancelling.
        /// </summary>
        private string _rePositionNo;
        public string RePositionNo
        {
            get { return _rePositionNo; }
            set
            {
                _rePositionNo = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RePositionNo)));
            }
        }

        private string _contractName;
        public string ContractName
        {
            get { return _contractName; }
            set
            {
                _contractName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ContractName)));
            }
        }

        private string _executingStatus;
        public string ExecutingStatus
        {
            get { return _executingStatus; }
            set
            {
                _executingStatus = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ExecutingStatus)));
            }
        }

        private string _progress;
        public string Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Progress)));
            }
        }

        /// <summary>
        /// Held as preformatted text, so sorting on this column compares strings.
        /// </summary>
        private string _createTime;
        public string CreateTime
        {
            get { return _createTime; }
            set
            {
                _createTime = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CreateTime)));
            }
        }
        private string _rePositionName;

        public string RePositionName
        {
            get { return _rePositionName; }
            set
            {
                _rePositionName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RePositionName)));
            }
        }
        private string _volumeLimit;

        public string VolumeLimit
        {
            get { return _volumeLimit; }
            set
            {
                _volumeLimit = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(VolumeLimit)));
            }
        }
		/// <summary>
		/// This and the following fields start as empty strings rather than null, although
		/// ConvertRepositionOrderToRepositionViewModel assigns each of them.
		/// </summary>
		private string _fixedPriceSpread = string.Empty;

        public string FixedPriceSpread
        {
            get { return _fixedPriceSpread; }
            set
            {
                _fixedPriceSpread = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FixedPriceSpread)));
            }
        }
		private string _moveDate = string.Empty;

        public string MoveDate
        {
            get { return _moveDate; }
            set
            {
                _moveDate = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MoveDate)));
            }
        }
		private string _moveTime = string.Empty;

        public string MoveTime
        {
            get { return _moveTime; }
            set
            {
                _moveTime = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MoveTime)));
            }
        }
		private string _orderInterval = string.Empty;

        public string OrderInterval
        {
            get { return _orderInterval; }
            set
            {
                _orderInterval = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OrderInterval)));
            }
        }
		private string _orderChasePoints = string.Empty;

        public string OrderChasePoints
        {
            get { return _orderChasePoints; }
            set
            {
                _orderChasePoints = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OrderChasePoints)));
            }
        }
		private string _orderChaseCountLimit = string.Empty;

        public string OrderChaseCountLimit
        {
            get { return _orderChaseCountLimit; }
            set
            {
                _orderChaseCountLimit = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OrderChaseCountLimit)));
            }
        }
		private string _orderCommand = string.Empty;

        public string OrderCommand
        {
            get { return _orderCommand; }
            set
            {
                _orderCommand = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OrderCommand)));
            }
        }
		private string _hedgeFlag = string.Empty;

        public string HedgeFlag
        {
            get { return _hedgeFlag; }
            set
            {
                _hedgeFlag = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HedgeFlag)));
            }
        }
		private string _message = string.Empty;

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Message)));
            }
        }
    }
}

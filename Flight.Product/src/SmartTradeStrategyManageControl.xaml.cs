/*
 * Lists the current broker account's smart-trade strategies in a data grid and lets the user
 * start, pause or end one strategy or all of them. ChangeAccount, becoming visible, a selector
 * change and Search all rebuild the row collection through InitData, which reads from
 * SmartTradeManager and applies the selector predicate and search text. Single-strategy changes
 * arrive through the static UpdateSmartTrade event and are patched into the rows on the dispatcher
 * by UpdateData, which may update, remove or insert a row. The context menu is rebuilt on every
 * opening from the selected row's status. Grid layout is loaded on Loaded and saved when the
 * control is hidden, under a key that includes ParentControl.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk.Business;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util.PinYin;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product
{
    /// <summary>
    /// SmartTradeStrategyManageControl.xaml 的交互逻辑
    /// </summary>
    public partial class SmartTradeStrategyManageControl : UserControl, IDisposable, IQuerySearch
    {
        /// <summary>
        /// Account whose strategies are shown. While it is null, InitData leaves the grid empty.
        /// Incoming updates are compared with it using !=.
        /// </summary>
        private BrokerAccount _brokerAccount;
        /// <summary>
        /// Last text passed to Search. When null or empty, InitData skips the search filter.
        /// </summary>
        private string _searchText;
        /// <summary>
        /// Assigned by SetSymbolSelectControl. While it is null, InitData applies no selector
        /// filter.
        /// </summary>
        public Predicate<SmartTradeConfig> SelectSmartTradePredicate;
        public SymbolSelectControl _symbolSelectControl;
        /// <summary>
        /// Defaults to "MainTradeControl". Its value is appended to the grid-config key, so each
        /// host control keeps its own column layout.
        /// </summary>
        public static readonly DependencyProperty ParentControlProperty = DependencyProperty.Register(
            "ParentControl", typeof(string), typeof(SmartTradeStrategyManageControl), new PropertyMetadata("MainTradeControl"));

        public string ParentControl
        {
            get { return (string)GetValue(ParentControlProperty); }
            set { SetValue(ParentControlProperty, value); }
        }

        /// <summary>
        /// Serves as the grid's DataContext. Rows are cleared and re-added in this one collection
        /// instead of replacing the collection.
        /// </summary>
        public StrategyViewModel _strategyViewModel = new StrategyViewModel()
        {
            StrategyModelDatas = new System.Collections.ObjectModel.ObservableCollection<StrategyModel>()
        };

        /// <summary>
        /// A single menu instance is reused; its items are rebuilt on every ContextMenuOpening.
        /// </summary>
        ContextMenu rightMenu = new ContextMenu();
        public SmartTradeStrategyManageControl()
        {
            // dataGrid comes from the XAML, so InitializeComponent must run before InitDataGrid
            // and CreateGroupMenu touch it.
            InitializeComponent();
            InitDataGrid();
            CreateGroupMenu();

            this.Loaded += SmartTradeStrategyManageControl_Loaded;
            IsVisibleChanged += StrategyManageControl_IsVisibleChanged;

            // Subscribes to a static event. Dispose must run to detach this handler; until then
            // the event keeps a reference to this control.
            SmartTradeManager.UpdateSmartTrade += SmartTradeManager_UpdateSmartTrade;
        }

        private void SmartTradeStrategyManageControl_Loaded(object sender, RoutedEventArgs e)
        {
            DatagridConfigManager.Load(dataGrid, Base.DataGridName.StrategyManageControl.ToString() + ParentControl);
        }

        public void ChangeAccount(BrokerAccount account)
        {
            // The assignment and rebuild are queued on the dispatcher, so the grid changes
            // asynchronously after the call returns.
            this.Dispatcher.InvokeAsync(() =>
            {
                _brokerAccount = account;
                InitData();
            });
        }

        public void SetSymbolSelectControl(SymbolSelectControl symbolSelectControl)
        {
            // The selector's arguments are ignored by its handler, which simply rebuilds.
            // SelectSmartTrade reads the selector's current state directly.
            _symbolSelectControl = symbolSelectControl;
            _symbolSelectControl.SelectChanged += SymbolSelectControl_SelectChanged;
            SelectSmartTradePredicate = SelectSmartTrade;
        }

        /// <summary>
        /// Accepts everything while the selector is closed. Otherwise a config must match both a
        /// listed status and a listed symbol. For example, with statuses [Running] and symbols
        /// ["A"], a paused strategy on "A" is rejected.
        /// </summary>
        public bool SelectSmartTrade(SmartTradeConfig config)
        {
            if (_symbolSelectControl.IsOpenSelect==false)
            {
                return true;
            }
            else if (_symbolSelectControl.SmartTradeStrategyStatusTypes.Contains(config.SmartTradeStrategyStatusType)
                && _symbolSelectControl.Symbols.Contains(config.Symbol))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void SymbolSelectControl_SelectChanged(bool isOpen, List<SmartTradeStrategyStatusType> smartTradeStrategyStatusTypes, List<string> symbols)
        {
            InitData();
        }


        private void CreateGroupMenu()
        {
            // Items are rebuilt on each opening. A Running row adds pause and end, and a Pause row
            // adds start and end. Any other status, or no selection, shows only the three
            // all-strategy items.
            dataGrid.ContextMenuOpening += (sender, e) =>
            {
                rightMenu.Items.Clear();
                var stragatyModel = dataGrid.SelectedItem as StrategyModel;
                if (stragatyModel != null)
                {
                    if (stragatyModel.Oprate == SmartTradeStrategyStatusType.Running)
                    {
                        CreateMenuItem("暂停策略", SmartTradeBtnType.Pause);
                        CreateMenuItem("结束策略", SmartTradeBtnType.End);
                    }
                    else if (stragatyModel.Oprate == SmartTradeStrategyStatusType.Pause)
                    {
                        CreateMenuItem("开始策略", SmartTradeBtnType.Start);
                        CreateMenuItem("结束策略", SmartTradeBtnType.End);
                    }
                }

                CreateMenuItem("开始全部策略", SmartTradeBtnType.StatyAll);
                CreateMenuItem("暂停全部策略", SmartTradeBtnType.PauseAll);
                CreateMenuItem("结束全部策略", SmartTradeBtnType.EndAll);
            };
        }

        /// <summary>
        /// Single-row actions check the selection again before calling the manager. Start needs a
        /// paused row, Pause needs a running row, and End accepts any status except End.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            int index = dataGrid.SelectedIndex;
            var strategyModel = dataGrid.SelectedItem as StrategyModel;
            var smartTradeBtnType = (SmartTradeBtnType)(sender as MenuItem).Tag;
            switch (smartTradeBtnType)
            {
                case SmartTradeBtnType.Start:
                    if (index < 0 || strategyModel == null || strategyModel.Oprate != SmartTradeStrategyStatusType.Pause)
                    {
                        return;
                    }
                    SmartTradeManager.GetInstance().SetSmartTradeStatus(strategyModel.ID, SmartTradeBtnType.Start);
                    break;
                case SmartTradeBtnType.Pause:
                    if (index < 0 || strategyModel == null || strategyModel.Oprate != SmartTradeStrategyStatusType.Running)
                    {
                        return;
                    }
                    SmartTradeManager.GetInstance().SetSmartTradeStatus(strategyModel.ID, SmartTradeBtnType.Pause);
                    break;
                case SmartTradeBtnType.End:
                    if (index < 0 || strategyModel == null || strategyModel.Oprate == SmartTradeStrategyStatusType.End)
                    {
                        return;
                    }
                    SmartTradeManager.GetInstance().SetSmartTradeStatus(strategyModel.ID, SmartTradeBtnType.End);
                    break;
                // The all-strategy actions send the IDs of the rows currently shown, so strategies
                // hidden by the selector or the search text are not included.
                case SmartTradeBtnType.StatyAll:
                    SmartTradeManager.GetInstance().SetAllSmartTradeStatus(GetStrategyIds(), SmartTradeBtnType.StatyAll);
                    break;
                case SmartTradeBtnType.PauseAll:
                    SmartTradeManager.GetInstance().SetAllSmartTradeStatus(GetStrategyIds(), SmartTradeBtnType.PauseAll);
                    break;
                case SmartTradeBtnType.EndAll:
                    SmartTradeManager.GetInstance().SetAllSmartTradeStatus(GetStrategyIds(), SmartTradeBtnType.EndAll);
                    break;
                default: break;
            }
        }

        private List<int> GetStrategyIds()
        {
            // IDs come out in row order: descending ID from InitData, with live-inserted rows at
            // the top.
            List<int> ids = new List<int>();
            foreach (StrategyModel strategyModel in _strategyViewModel.StrategyModelDatas)
            {
                ids.Add(strategyModel.ID);
            }
            return ids;
        }

        private void SmartTradeManager_UpdateSmartTrade(SmartTradeConfig smartTradeConfig)
        {
            // Updates are ignored while the control is hidden, because becoming visible rebuilds
            // the whole list anyway.
            if (!IsVisible)
            {
                return;
            }

            // The event is shared by every account, so configs for other accounts are dropped.
            if (_brokerAccount != smartTradeConfig.BrokerAccount)
            {
                return;
            }

            UpdateData(smartTradeConfig);
        }

        private void StrategyManageControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Showing the control rebuilds the rows, which catches up on updates skipped while
            // hidden. Hiding saves the column layout under the same key used on Loaded.
            if (IsVisible)
            {
                InitData();
            }
            else
            {
                DatagridConfigManager.Save(dataGrid, Base.DataGridName.StrategyManageControl.ToString() + ParentControl);
            }
        }

        private void InitDataGrid()
        {
            dataGrid.DataContext = _strategyViewModel;
            dataGrid.ContextMenu = rightMenu;
        }

        private void InitData()
        {
            // Clearing comes first, so a null account or a null result from GetTradeStrategys
            // leaves an empty grid.
            _strategyViewModel.StrategyModelDatas.Clear();
            if (_brokerAccount == null)
            {
                return;
            }

            var strategys = SmartTradeManager.GetInstance().GetTradeStrategys(_brokerAccount);
            // Rows are sorted newest ID first, then filtered by the selector predicate, then by
            // the search text.
            var assaults = strategys?.OrderByDescending(o => o.ID).ToList();   

            if (SelectSmartTradePredicate != null)
            {
                assaults = assaults?.FindAll(SelectSmartTradePredicate);
            }

            if (!string.IsNullOrEmpty(_searchText))
            {
                assaults = assaults?.FindAll(o => IsSerachSymbol(o.Symbol));
            }
            if (assaults != null)
            {
                for (int i = 0; i < assaults.Count; i++)
                {
                    _strategyViewModel.StrategyModelDatas.Add(ChangeSmartTradeConfigToStrategyModel(assaults[i]));
                }
            }
        }

        /// <summary>
        /// The text is stored even while hidden and is applied by the next InitData when the
        /// control becomes visible.
        /// </summary>
        public void Search(string searchText)
        {
            _searchText = searchText;
            if (IsVisible)
            {
                InitData();
            }
        }

        /// <summary>
        /// Whitespace-only text matches every symbol, and so does a symbol whose name from Code_F
        /// is empty. Otherwise the upper-cased search text is matched against the name, its
        /// first-letter spelling and its full spelling. For example, typing "ab" searches for "AB".
        /// </summary>
        private bool IsSerachSymbol(string symbol)
        {
            if (string.IsNullOrWhiteSpace(_searchText))
            {
                return true;
            }

            var code = new Jalsavan.Sdk.Code_F(symbol);
            var text = code?.GetChineseName();
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }
            return text.Contains(_searchText.ToUpper()) || PinYinClass.GetFirstSpell(text).Contains(_searchText.ToUpper()) || PinYinClass.GetAllSpell(text).Contains(_searchText.ToUpper());
        }

        /// <summary>
        /// Builds a fresh row from a config. Running and Pause get their own labels; any other
        /// status gets the ended label. StrategyType and Method are always the same fixed values.
        /// Dates equal to DateTime.MinValue become empty strings, and enum fields become their
        /// descriptions.
        /// </summary>
        private StrategyModel ChangeSmartTradeConfigToStrategyModel(SmartTradeConfig smartTradeConfig)
        {
            StrategyModel strategyModel = new StrategyModel();
            strategyModel.Oprate = smartTradeConfig.SmartTradeStrategyStatusType;
            if (smartTradeConfig.SmartTradeStrategyStatusType == SmartTradeStrategyStatusType.Running)
            {
                strategyModel.SmartTradeStrategyStatusType = "正在运行";
            }
            else if (smartTradeConfig.SmartTradeStrategyStatusType == SmartTradeStrategyStatusType.Pause)
            {
                strategyModel.SmartTradeStrategyStatusType = "暂停";
            }
            else
            {
                strategyModel.SmartTradeStrategyStatusType = "已结束";
            }
            strategyModel.ID = smartTradeConfig.ID;
            strategyModel.StrategyType = StrategyType.Bench;
            strategyModel.Method = "本地";
            strategyModel.Progress = smartTradeConfig.Progress;
            strategyModel.Symbol = new Jalsavan.Sdk.Code_F(smartTradeConfig.Symbol).GetChineseName();
            strategyModel.CreateTime = smartTradeConfig.CreateTime == DateTime.MinValue ? "" : smartTradeConfig.CreateTime.ToString("yyyy-MM-dd HH:mm:ss");
            strategyModel.BeginTime = smartTradeConfig.BeginTime == DateTime.MinValue ? "" : smartTradeConfig.BeginTime.ToString("yyyy-MM-dd HH:mm:ss");
            strategyModel.EndTime = smartTradeConfig.EndTime == DateTime.MinValue ? "" : smartTradeConfig.EndTime.ToString("yyyy-MM-dd HH:mm:ss");
            strategyModel.SmartTradeType = Privotec.Util.EnumExtension.GetDescription(smartTradeConfig.SmartTradeType);
            strategyModel.Param = smartTradeConfig.Param;
            strategyModel.OrderCommand = Privotec.Util.EnumExtension.GetDescription(smartTradeConfig.OrderCommand);
            strategyModel.HedgeFlag = Privotec.Util.EnumExtension.GetDescription(smartTradeConfig.HedgeFlag);

            return strategyModel;
        }

        private void UpdateData(SmartTradeConfig smartTradeConfig)
        {
            // Runs on the dispatcher because the event may be raised off the UI thread. The row is
            // matched by ID.
            this.Dispatcher.InvokeAsync(() =>
            {
                var args = _strategyViewModel.StrategyModelDatas.FirstOrDefault(o => o.ID == smartTradeConfig.ID);
                if (args != null)
                {
                    // An existing row is updated in place, and each setter notifies the grid.
                    // Symbol, type and parameter columns keep their earlier values.
                    args.Oprate = smartTradeConfig.SmartTradeStrategyStatusType;
                    args.CreateTime = smartTradeConfig.CreateTime == DateTime.MinValue ? "" : smartTradeConfig.CreateTime.ToString("yyyy-MM-dd HH:mm:ss");
                    args.BeginTime = smartTradeConfig.BeginTime == DateTime.MinValue ? "" : smartTradeConfig.BeginTime.ToString("yyyy-MM-dd HH:mm:ss");
                    args.EndTime = smartTradeConfig.EndTime == DateTime.MinValue ? "" : smartTradeConfig.EndTime.ToString("yyyy-MM-dd HH:mm:ss");
                    args.Progress = smartTradeConfig.Progress;
                    if (smartTradeConfig.SmartTradeStrategyStatusType == SmartTradeStrategyStatusType.Running)
                    {
                        args.SmartTradeStrategyStatusType = "正在运行";
                    }
                    else if (smartTradeConfig.SmartTradeStrategyStatusType == SmartTradeStrategyStatusType.Pause)
                    {
                        args.SmartTradeStrategyStatusType = "暂停";
                    }
                    else
                    {
                        args.SmartTradeStrategyStatusType = "已结束";
                        // The yellow status brush is set only here. Rows that were already ended
                        // when built by InitData keep the default foreground.
                        args.StatusForeground = Privotec.UI.Theme.Brushes[BrushKeys.Yellow5];
                    }
                    // If the updated status no longer passes the selector, the row is removed. The
                    // search filter is not rechecked for existing rows.
                    if (_symbolSelectControl != null && !(SelectSmartTrade(smartTradeConfig)))
                    {
                        _strategyViewModel.StrategyModelDatas.Remove(args);

                    }
                }
                else
                {
                    // An unknown ID becomes a new row at the top, but only if it passes the
                    // selector (when one is set) and the search text.
                    if (_symbolSelectControl == null || (SelectSmartTrade(smartTradeConfig)))
                    {
                        if (IsSerachSymbol(smartTradeConfig.Symbol))
                        {
                            _strategyViewModel.StrategyModelDatas.Insert(0, ChangeSmartTradeConfigToStrategyModel(smartTradeConfig));
                        }
                    }

                }
            });
        }

        public void Dispose()
        {
            // Only the static manager event is detached. The selector's SelectChanged subscription
            // stays attached.
            SmartTradeManager.UpdateSmartTrade -= SmartTradeManager_UpdateSmartTrade;
        }
        /// <summary>
        /// The Tag carries the SmartTradeBtnType that MenuItem_Click casts back to pick the action.
        /// </summary>
        private void CreateMenuItem(string name, SmartTradeBtnType smartTradeBtnType)
        {
            MenuItem item = new MenuItem();
            item.Height = 32;
            item.Header = name;
            item.Tag = smartTradeBtnType;
            item.Click += MenuItem_Click;
            rightMenu.Items.Add(item);
        }
    }
}

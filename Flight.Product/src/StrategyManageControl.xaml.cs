/*
 * Shows the smart-trade strategies of the current main broker account in a data grid and lets the
 * user start, pause or end them from a right-click menu. InitData rebuilds the whole list from
 * SmartTradeManager when the control becomes visible, the main trader changes or the symbol filter
 * changes. UpdateData patches single rows from manager events on the UI thread. Both paths share
 * the bound collection and the filter in SelectSmartTrade, which passes everything until
 * SetSymbolSelectControl has been called.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.TradeCenter;
using Privotec.UI;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;

namespace Flight.Product
{
    /// <summary>
    /// StrategyManageControl.xaml 的交互逻辑
    /// </summary>
    public partial class StrategyManageControl : UserControl, IDisposable
    {
        /// <summary>
        /// Bound to the grid in InitDataGrid. InitData clears and refills it, UpdateData edits,
        /// inserts or removes single rows, and GetStrategyIds reads it for the bulk menu commands.
        /// </summary>
        public StrategyViewModel _strategyViewModel = new StrategyViewModel()
        {
            StrategyModelDatas = new System.Collections.ObjectModel.ObservableCollection<StrategyModel>(),
        };

        /// <summary>
        /// Stays null until SetSymbolSelectControl runs, so InitData skips filtering until then.
        /// </summary>
        public Predicate<SmartTradeConfig> SelectSmartTradePredicate;

        public SymbolSelectControl _symbolSelectControl;

        /// <summary>
        /// One menu instance is attached to the grid once, and its items are rebuilt each time it
        /// opens.
        /// </summary>
        private ContextMenu rightMenu = new ContextMenu();

        public StrategyManageControl()
        {
            InitializeComponent();
            InitDataGrid();
            CreateGroupMenu();
            IsVisibleChanged += StrategyManageControl_IsVisibleChanged;
            // These two events are static, so Dispose must detach them or the manager keeps this
            // control alive.
            SmartTradeManager.UpdateSmartTrade += SmartTradeManager_UpdateSmartTrade;
            TradeCallerManager.MainTraderChanged += this.TradeCallerManager_MainTraderChanged;
        }

        private void TradeCallerManager_MainTraderChanged(BrokerAccount account)
        {
            // Reloads so the grid lists only the new account's strategies.
            this.InitData();
        }

        public void SetSymbolSelectControl(SymbolSelectControl symbolSelectControl)
        {
            _symbolSelectControl = symbolSelectControl;
            // After this, filter changes trigger a full reload, and InitData starts applying
            // SelectSmartTrade.
            _symbolSelectControl.SelectChanged += SymbolSelectControl_SelectChanged;
            SelectSmartTradePredicate = SelectSmartTrade;
        }

        /// <summary>
        /// Called directly from UpdateData; before SetSymbolSelectControl has run every strategy
        /// passes, matching the unfiltered list InitData shows then.
        /// </summary>
        public bool SelectSmartTrade(SmartTradeConfig config)
        {
            // No filter control, or a filter that is switched off, lets every strategy through.
            if (_symbolSelectControl == null || !_symbolSelectControl.IsOpenSelect)
            {
                return true;
            }
            // Both the status and the symbol must be in the chosen lists. For example, with
            // statuses {PAUSE} and symbols {"X"}, a running strategy on "X" is rejected.
            if (_symbolSelectControl.SmartTradeStrategyStatusTypes.Contains(config.SmartTradeStrategyStatusType) &&
                _symbolSelectControl.Symbols.Contains(config.Symbol))
            {
                return true;
            }
            return false;
        }

        private void SymbolSelectControl_SelectChanged(bool isOpen, List<SmartTradeStrategyStatusType> smartTradeStrategyStatusTypes, List<string> symbols)
        {
            // The event arguments are ignored; SelectSmartTrade reads the filter state straight
            // from the control during the reload.
            InitData();
        }

        private void CreateGroupMenu()
        {
            dataGrid.ContextMenuOpening += (object sender, ContextMenuEventArgs e) =>
            {
                // Items are rebuilt on every opening so the row commands match the selected row's
                // current status.
                this.rightMenu.Items.Clear();


                StrategyModel strategyModel = (StrategyModel)this.dataGrid.SelectedItem;
                if (strategyModel != null)
                {
                    // A running row offers pause and end, and a paused row offers start and end.
                    // Any other status, such as ended, gets only the bulk commands.
                    if (strategyModel.Oprate == SmartTradeStrategyStatusType.POSITIVE)
                    {
                        adm("暂停策略", SmartTradeBtnType.PAUSE);
                        adm("结束策略", SmartTradeBtnType.CLOSE);
                    }
                    else if (strategyModel.Oprate == SmartTradeStrategyStatusType.PAUSE)
                    {
                        adm("开始策略", SmartTradeBtnType.START);
                        adm("结束策略", SmartTradeBtnType.CLOSE);
                    }
                }

                // Bulk commands are always offered, even with no row selected.
                adm("开始全部策略", SmartTradeBtnType.STARTALL);
                adm("暂停全部策略", SmartTradeBtnType.PAUSEALL);
                adm("结束全部策略", SmartTradeBtnType.CLOSEALL);
            };
        }

        /// <summary>
        /// 右侧菜单点击
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // SelectedIndex is -1 when no row is selected.
            int checkLength = dataGrid.SelectedIndex;

            StrategyModel strategyModel = (StrategyModel)this.dataGrid.SelectedItem;
            // The Tag was set by adm to the button type this item represents.
            switch ((SmartTradeBtnType)(sender as MenuItem).Tag)
            {

                case SmartTradeBtnType.START:
                    {
                        // The row's status is checked again because UpdateData may have changed it
                        // between the menu opening and the click.
                        if (checkLength < 0 || strategyModel == null || strategyModel.Oprate != SmartTradeStrategyStatusType.PAUSE)
                        {
                            return;
                        }

                        SmartTradeManager.GetInstance().SetSmartTradeStatus(strategyModel.ID, SmartTradeBtnType.START);
                        break;
                    }
                case SmartTradeBtnType.PAUSE:
                    {
                        if (checkLength < 0 || strategyModel == null || strategyModel.Oprate != SmartTradeStrategyStatusType.POSITIVE)
                        {
                            return;
                        }
                        SmartTradeManager.GetInstance().SetSmartTradeStatus(strategyModel.ID, SmartTradeBtnType.PAUSE);
                        break;
                    }
                case SmartTradeBtnType.CLOSE:
                    {
                        if (checkLength < 0 || strategyModel == null || strategyModel.Oprate == SmartTradeStrategyStatusType.CLOSE)
                        {
                            return;
                        }
                        SmartTradeManager.GetInstance().SetSmartTradeStatus(strategyModel.ID, SmartTradeBtnType.CLOSE);
                        break;
                    }
                case SmartTradeBtnType.STARTALL:
                    // Only the IDs currently shown are sent, so strategies hidden by the filter
                    // are not affected.
                    SmartTradeManager.GetInstance().SetAllSmartTradeStatus(this.GetStrategyIds(), SmartTradeBtnType.STARTALL);
                    break;
                case SmartTradeBtnType.PAUSEALL:
                    SmartTradeManager.GetInstance().SetAllSmartTradeStatus(this.GetStrategyIds(), SmartTradeBtnType.PAUSEALL);
                    break;
                case SmartTradeBtnType.CLOSEALL:
                    SmartTradeManager.GetInstance().SetAllSmartTradeStatus(this.GetStrategyIds(), SmartTradeBtnType.CLOSEALL);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns IDs in grid order, which is newest first after InitData.
        /// </summary>
        private List<int> GetStrategyIds()
        {
            var ids = new List<int>();

            foreach (var stragtegy in this._strategyViewModel.StrategyModelDatas)
            {
                ids.Add(stragtegy.ID);
            }

            return ids;
        }

        private void SmartTradeManager_UpdateSmartTrade(SmartTradeConfig smartTradeConfig)
        {
            // Updates are dropped while hidden, because becoming visible triggers a full InitData
            // anyway.
            if (!IsVisible)
            {
                return;
            }
            // Events for other accounts are ignored. With no main trader, the left side is null.
            if (TradeCallerManager.Main?.BrokerAccount != smartTradeConfig.BrokerAccount)
            {
                return;
            }
            UpdateData(smartTradeConfig);
        }

        private void StrategyManageControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only becoming visible reloads; hiding leaves the list as it is.
            if (IsVisible)
            {
                InitData();
            }
        }

        private void InitDataGrid()
        {
            dataGrid.DataContext = _strategyViewModel;
            dataGrid.ContextMenu = rightMenu;
        }

        private void InitData()
        {
            _strategyViewModel.StrategyModelDatas.Clear();
            // The null-conditional calls let a null result from the manager leave the grid empty.
            // Sorting by descending ID puts the newest first, for example IDs 3, 7, 5 become 7, 5,
            // 3.
            List<SmartTradeConfig> smartTradeConfigs = SmartTradeManager.GetInstance().GetTradeStrategys(TradeCallerManager.Main?.BrokerAccount)?
                .OrderByDescending(o => o.ID).ToList();
            List<SmartTradeConfig> selectSmartTradeConfigs = smartTradeConfigs;
            if (SelectSmartTradePredicate != null)
            {
                selectSmartTradeConfigs = selectSmartTradeConfigs?.FindAll(this.SelectSmartTradePredicate);
            }
            if (selectSmartTradeConfigs != null)
            {
                for (int i = 0; i < selectSmartTradeConfigs.Count; i++)
                {
                    this._strategyViewModel.StrategyModelDatas.Add(this.ChangeSmartTradeConfigToStrategyModel(selectSmartTradeConfigs[i]));
                }
            }
        }

        /// <summary>
        /// 将SmartTradeConfig 转为 StrategyModel
        /// </summary>
        /// <param name="smartTradeConfig"></param>
        /// <returns></returns>
        private StrategyModel ChangeSmartTradeConfigToStrategyModel(SmartTradeConfig smartTradeConfig)
        {
            // Oprate keeps the enum for the menu logic, while SmartTradeStrategyStatusType holds
            // the display label.
            StrategyModel strategyModel = new StrategyModel();
            strategyModel.Oprate = smartTradeConfig.SmartTradeStrategyStatusType;
            if (smartTradeConfig.SmartTradeStrategyStatusType == SmartTradeStrategyStatusType.POSITIVE)
            {
                strategyModel.SmartTradeStrategyStatusType = "正在运行";
            }
            else if (smartTradeConfig.SmartTradeStrategyStatusType == SmartTradeStrategyStatusType.PAUSE)
            {
                strategyModel.SmartTradeStrategyStatusType = "暂停";
            }
            else
            {
                // Every status other than running or paused gets the ended label.
                strategyModel.SmartTradeStrategyStatusType = "已结束";
            }
            strategyModel.ID = smartTradeConfig.ID;
            strategyModel.StrategyType = "智能交易";
            strategyModel.Method = "本地";
            strategyModel.Progress = smartTradeConfig.Progress;
            // Converts the raw symbol code to its display name.
            strategyModel.Symbol = new Jalsavan.Sdk.Code_F(smartTradeConfig.Symbol).GetChineseName();
            // A DateTime.MinValue time means unset and is shown as an empty string.
            strategyModel.CreateTime = smartTradeConfig.CreateTime == DateTime.MinValue ? "" : smartTradeConfig.CreateTime.ToString("yyyy-MM-dd HH:mm:ss");
            strategyModel.BeginTime = smartTradeConfig.BeginTime == DateTime.MinValue ? "" : smartTradeConfig.BeginTime.ToString("yyyy-MM-dd HH:mm:ss");
            strategyModel.EndTime = smartTradeConfig.EndTime == DateTime.MinValue ? "" : smartTradeConfig.EndTime.ToString("yyyy-MM-dd HH:mm:ss");
            strategyModel.SmartTradeType = smartTradeConfig.SmartTradeType.GetDescription();
            strategyModel.Param = smartTradeConfig.Param;
            strategyModel.OrderCommand = smartTradeConfig.OrderCommand.GetDescription();
            strategyModel.HedgeFlag = smartTradeConfig.HedgeFlag.GetDescription();
            return strategyModel;
        }

        private void UpdateData(SmartTradeConfig smartTradeConfig)
        {
            // The grid is bound to this collection, so the change is queued onto the UI thread;
            // the event may be raised on another thread.
            Dispatcher.InvokeAsync(() =>
            {
                // Rows are matched to configs by strategy ID.
                StrategyModel strategyModel = this._strategyViewModel.StrategyModelDatas.FirstOrDefault(o => o.ID == smartTradeConfig.ID);
                if (strategyModel != null)
                {
                    strategyModel.Oprate = smartTradeConfig.SmartTradeStrategyStatusType;
                    strategyModel.CreateTime = smartTradeConfig.CreateTime == DateTime.MinValue ? "" : smartTradeConfig.CreateTime.ToString("yyyy-MM-dd HH:mm:ss");
                    strategyModel.BeginTime = smartTradeConfig.BeginTime == DateTime.MinValue ? "" : smartTradeConfig.BeginTime.ToString("yyyy-MM-dd HH:mm:ss");
                    strategyModel.EndTime = smartTradeConfig.EndTime == DateTime.MinValue ? "" : smartTradeConfig.EndTime.ToString("yyyy-MM-dd HH:mm:ss");
                    strategyModel.Progress = smartTradeConfig.Progress;
                    if (smartTradeConfig.SmartTradeStrategyStatusType == SmartTradeStrategyStatusType.POSITIVE)
                    {
                        strategyModel.SmartTradeStrategyStatusType = "正在运行";
                    }
                    else if (smartTradeConfig.SmartTradeStrategyStatusType == SmartTradeStrategyStatusType.PAUSE)
                    {
                        strategyModel.SmartTradeStrategyStatusType = "暂停";
                    }
                    else
                    {
                        strategyModel.SmartTradeStrategyStatusType = "已结束";
                        // Ended rows also get a highlight brush. Rows built by
                        // ChangeSmartTradeConfigToStrategyModel do not set this brush.
                        strategyModel.StatusForeground = Theme.Brushes[BrushKeys.Yellow5];
                    }
                    // The row is removed if its new status no longer passes the active filter, for
                    // example when it ends while the filter shows only running strategies.
                    if (!SelectSmartTrade(smartTradeConfig))
                    {
                        this._strategyViewModel.StrategyModelDatas.Remove(strategyModel);
                    }
                }
                else
                {
                    // An unknown ID is added only if it passes the filter.
                    if (SelectSmartTrade(smartTradeConfig))
                    {
                        // Inserting at index 0 keeps newest-first order, assuming new strategies
                        // get higher IDs.
                        this._strategyViewModel.StrategyModelDatas.Insert(0, ChangeSmartTradeConfigToStrategyModel(smartTradeConfig));
                    }
                }
            });
        }

        public void Dispose()
        {
            // Only the static manager events are detached here.
            SmartTradeManager.UpdateSmartTrade -= SmartTradeManager_UpdateSmartTrade;
            TradeCallerManager.MainTraderChanged -= this.TradeCallerManager_MainTraderChanged;
        }

        private void adm(string name, SmartTradeBtnType smartTradeBtnType)
        {
            // Builds one menu item. Its Tag carries the button type that MenuItem_Click reads
            // back.
            MenuItem mi = new MenuItem();
            mi.Height = 32;
            mi.Header = name;
            mi.Tag = smartTradeBtnType;
            mi.Click += MenuItem_Click;
            rightMenu.Items.Add(mi);
        }
    }
}

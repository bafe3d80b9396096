/*
 * Lets the user set a tick offset for each user-defined arbitrage contract and save the non-zero
 * ones to DiyArbitrageSettingConfig. The constructor binds the grid to _tickOffsetVMs and fills it
 * through InitData. It also subscribes to the contract manager's list-change and code-change
 * events, and both rebuild the rows the same way. Save writes the rows back to config and closes
 * the host window, while Cancel only closes it. Dispose removes both static event handlers; until
 * it is called, the static events keep referencing this control.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Jalsavan.Sdk;
using Privotec.Core;
using Flight.Base;
using Jalsavan.Sdk.DiyArbitrage;
using System.Collections.ObjectModel;
using static Jalsavan.Sdk.AppService;

namespace Flight.Product
{
    /// <summary>
    /// CondFollowTickOffsetControl.xaml 的交互逻辑
    /// </summary>
    public partial class CondFollowTickOffsetControl : UserControl, IDisposable
    {
        /// <summary>
        /// These are the rows shown in _dataGrid. The grid is bound to this one instance, so the
        /// rows are cleared and refilled rather than the collection being replaced.
        /// </summary>
        private ObservableCollection<CondFollowTickOffsetVM> _tickOffsetVMs = new ObservableCollection<CondFollowTickOffsetVM>();
        public CondFollowTickOffsetControl()
        {
            InitializeComponent();
            _dataGrid.ItemsSource = _tickOffsetVMs;
            InitData();
            DiyArbitrageContractManager.DiyArbitrageListChanged += DiyArbitrageContractManager_DiyArbitrageListChanged;
            DiyArbitrageContractManager.DiyArbitrageCodeChanged += DiyArbitrageContractManager_DiyArbitrageCodeChanged;
        }

        private void DiyArbitrageContractManager_DiyArbitrageCodeChanged(Privotec.Core.Security arg1, Privotec.Core.Security arg2)
        {
            this.InitData();
        }

        private void DiyArbitrageContractManager_DiyArbitrageListChanged(List<Privotec.Core.Security> obj)
        {
            this.InitData();
        }
        void InitData()
        {
            // Runs on the control's dispatcher so the bound collection is changed on the UI
            // thread, even when the manager events are raised elsewhere. The list is cleared first
            // and filled again once the contract list arrives.
            Dispatcher.InvokeAsync(async () =>
            {
                _tickOffsetVMs.Clear();
                List<ArbitrageContract> diyContractList = await Jalsavan.Sdk.DiyArbitrage.DiyArbitrageContractManager.GetDiyArbitrageContractList();
                var tickOffsetList = ConfigAccessor.Get<Jalsavan.Sdk.DiyArbitrageSettingConfig>().TickOffsetList;
                foreach (var item in diyContractList)
                {
                    // The offset defaults to 0 and is replaced by the first saved entry whose
                    // ContractCode equals the contract's Code, so a contract with no saved entry
                    // shows 0.
                    CondFollowTickOffsetVM condFollowTickOffset = new CondFollowTickOffsetVM()
                    {
                        Name = item.Name,
                        TickOffset = 0,
                        Code = item.Code
                    };
                    if(tickOffsetList != null)
                    {
                        var find = tickOffsetList.Find(r => r.ContractCode == item.Code);
                        if (find != null)
                        {
                            condFollowTickOffset.TickOffset = find.Offset;
                        }
                    }
                    var parseInfo = new DiyArbitrageParseInfo(item.Detail);
                    condFollowTickOffset.Detail = parseInfo.GetInfixShowTip();
                    this._tickOffsetVMs.Add(condFollowTickOffset);
                }
            });
        }

        private void _btnSave_Click(object sender, RoutedEventArgs e)
        {
            var offsetList = new List<Jalsavan.Sdk.ContractTickOffset>();
            foreach(var offsetVM in _tickOffsetVMs)
            {
                // Zero offsets are left out, so setting a row to 0 removes its entry. For example,
                // with A at 2 and B at 0, only A with Offset 2 is saved, and B reloads as 0.
                if(offsetVM.TickOffset != 0)
                {
                    offsetList.Add(new Jalsavan.Sdk.ContractTickOffset()
                    {
                        ContractCode = offsetVM.Code,
                        Offset = offsetVM.TickOffset
                    });
                }
            }
            // Replaces the whole stored list, so only codes present in the grid are kept.
            ConfigAccessor.SetProperty<DiyArbitrageSettingConfig, List<ContractTickOffset>>(s => s.TickOffsetList, offsetList);
            Window.GetWindow(this).Close();
        }

        private void _btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }



        #region IDisposable Support
        public void Dispose()
        {
            DiyArbitrageContractManager.DiyArbitrageListChanged -= DiyArbitrageContractManager_DiyArbitrageListChanged;
            DiyArbitrageContractManager.DiyArbitrageCodeChanged -= DiyArbitrageContractManager_DiyArbitrageCodeChanged;
        }
        #endregion
    }
}

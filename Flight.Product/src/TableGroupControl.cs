/*
 * Provides two drop-downs: one picks which account view of a trade group to show, the other picks
 * which futures variety to filter by. Each raises AccountsGroupChanged or VarietySelectionChanged
 * when the user changes it. InitAccount or UpdateItems fills the account list for a group and
 * resets the variety list to a single all-varieties entry. UpdateVarietyList then adds and removes
 * varieties based on incoming symbols. A handler on the trade account service keeps account names
 * current for edits inside the shown group, and Dispose detaches it.
 */
using Jalsavan.Sdk;
using Flight.Base;
using Privotec.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Privotec.UI;
using Flight.Sdk;
using Flight.BusinessModule;

namespace Flight.Product
{
    /// <summary>
    /// 组合控件：账户组+品种组
    /// </summary>
    public class TableGroupControl : ContentControl, IDisposable
    {
        public MultiDataGroupType GroupType { get; set; }

        public BrokerAccount SelectedAccount { get; set; }

        /// <summary>
        /// Empty string means the all-varieties entry is selected.
        /// </summary>
        public string VarietyCode { get; set; } = string.Empty;

        /// <summary>
        /// 筛选配置选中账户的时候，联动更新交易明细
        /// </summary>
        public event Action<MultiDataGroupType, BrokerAccount> AccountsGroupChanged;

        public event Action<string> VarietySelectionChanged;

        private ComboBox cboAccountGroup;
        private ComboBox cboVarietyGroup;

        /// <summary>
        /// 记录下当前账户组
        /// </summary>
        private string _currentGroupID = string.Empty;

        /// <summary>
        /// Variety codes in the same order as the variety combo items from index 1 on, since index
        /// 0 is the all-varieties entry. UpdateVarietyList relies on this offset of one when
        /// removing items.
        /// </summary>
        private List<string> _varietyList = new List<string>();

        public TableGroupControl()
        {
            var panel = new DockPanel();

            cboAccountGroup = new ComboBox() { Visibility = Visibility.Collapsed, Margin = new Thickness(8, 0, 8, 0) };
            cboAccountGroup.DisplayMemberPath = "Name";
            cboAccountGroup.SelectedValuePath = "DisplayType";  //选中项枚举类型
            cboAccountGroup.SelectionChanged += CboAccountGroup_SelectionChanged;
            cboAccountGroup.MaxDropDownHeight = 200;

            cboVarietyGroup = new ComboBox() { Visibility = Visibility.Collapsed };
            cboVarietyGroup.DisplayMemberPath = "VarietyName";
            cboVarietyGroup.SelectedValuePath = "VarietyCode"; 
            cboVarietyGroup.SelectionChanged += CboVarietyGroup_SelectionChanged;
            cboVarietyGroup.MaxDropDownHeight = 200;

            // Both boxes dock right. The variety box is added first and takes the far right.
            // Because of DockPanel's default LastChildFill, the account box, added last, fills the
            // remaining width.
            DockPanel.SetDock(cboVarietyGroup, Dock.Right);
            DockPanel.SetDock(cboAccountGroup, Dock.Right);
            panel.Children.Add(cboVarietyGroup);
            panel.Children.Add(cboAccountGroup);
            Content = panel;

            // Subscription on the shared service. It is removed only in Dispose.
            AppService.GetService<ITradeAccountService>().AccountChanged += TradeAccountManager_AccountChanged;
        }

        /// <summary>
        /// Entry of the account combo. The two fixed entries carry only a GroupType, while
        /// per-account entries are Specified and carry their BrokerAccount.
        /// </summary>
        private class AccountsGroupItem
        {
            public string Name
            {
                get; set;
            }

            public MultiDataGroupType GroupType
            {
                get; set;
            }

            public BrokerAccount BrokerAccount
            {
                get; set;
            }
        }

        private class VarietyGroupItem
        {
            public string VarietyName
            {
                get; set;
            }

            public string VarietyCode
            {
                get; set;
            }
        }

        /// <summary>
        /// Work is posted to the application dispatcher before the combo items are touched. Only
        /// Edit events for accounts in the currently shown group matter. A matching entry is
        /// replaced by a new one whose name is read again from the service.
        /// </summary>
        private void TradeAccountManager_AccountChanged(TradeAccount tradeAccount, MutliTradeAccountOperate operate)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (tradeAccount.GroupID != _currentGroupID || operate != MutliTradeAccountOperate.Edit)
                {
                    return;
                }
                for (int i= 0; i < cboAccountGroup.Items.Count; i++)
                {
                    var account = cboAccountGroup.Items[i] as AccountsGroupItem;
                    if (account != null && account.BrokerAccount == tradeAccount.BrokerAccount)
                    {
                        // The selected index is read before the replacement so that, if the
                        // replaced entry was the selected one, its index can be assigned again
                        // afterwards.
                        int selectIndex = cboAccountGroup.SelectedIndex;
                        //更新账户列表
                        var item = new AccountsGroupItem()
                        {
                            Name = AppService.GetService<ITradeAccountService>().GetAccountName(tradeAccount.BrokerAccount),
                            GroupType = MultiDataGroupType.Specified,
                            BrokerAccount = tradeAccount.BrokerAccount
                        };
                        cboAccountGroup.Items[i] = item;
                        if (i == selectIndex)
                        {
                            cboAccountGroup.SelectedIndex = i;
                        }
                    }
                }
            });
        }

        private void CboVarietyGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboVarietyGroup.SelectedIndex < 0)
            {
                return;
            }
            if (cboVarietyGroup.SelectedItem is not VarietyGroupItem group)
            {
                return;
            }

            // Events fire only on an actual change of code, so re-selecting the same variety stays
            // silent. The click is also reported through CbasCenter.
            if (VarietyCode != group.VarietyCode)
            {
                VarietyCode = group.VarietyCode;
                VarietySelectionChanged?.Invoke(VarietyCode);
                CbasCenter.SendCbas(4370, FKeyInput.鼠标点击, FMouseInput.左键点击, "自定义交易组件", "品种筛选");
            }
        }

        private void CboAccountGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboAccountGroup.SelectedIndex < 0)
            {
                return;
            }

            if (cboAccountGroup.SelectedItem is not AccountsGroupItem account)
            {
                return;
            }

            // Moving between the summary, detail and account kinds changes GroupType. Moving from
            // one account to another keeps it Specified, so an index above 1 is also checked,
            // which still raises the event.
            if (account.GroupType != GroupType || cboAccountGroup.SelectedIndex > 1)
            {
                GroupType = account.GroupType;
                SelectedAccount = account.BrokerAccount;
                AccountsGroupChanged?.Invoke(account.GroupType, account.BrokerAccount);
                CbasCenter.SendCbas(4369, FKeyInput.鼠标点击, FMouseInput.左键点击, "自定义交易组件", "账户筛选");
            }
        }

        public void InitAccount(TradeGroup group, MultiDataGroupType groupType= MultiDataGroupType.Detail, BrokerAccount account= null)
        {
            // Specified without an account falls back to Detail. For example, (Specified, null)
            // becomes Detail, and the detail entry gets selected.
            GroupType = groupType == MultiDataGroupType.Specified && account == null ? MultiDataGroupType.Detail : groupType;
            SelectedAccount = account;  //选中项账户
            UpdateItems(group,account);
        }

        /// <summary>
        /// Without a group ID, both boxes are hidden and nothing else changes. Otherwise the
        /// account list is rebuilt: summary at 0, detail at 1, then one entry per group account.
        /// The preselected index is 0 for Collection and 1 otherwise, or the position of a matching
        /// account.
        /// </summary>
        public void UpdateItems(TradeGroup group, BrokerAccount account = null)
        {
            _currentGroupID = group == null ? "" :  group.GroupID;
            if (group == null || string.IsNullOrEmpty(group.GroupID))
            {
                cboAccountGroup.Visibility = Visibility.Collapsed;
                cboVarietyGroup.Visibility = Visibility.Collapsed;
                return;
            }

            cboAccountGroup.Visibility = Visibility.Visible;
            cboAccountGroup.Items.Clear();
            cboAccountGroup.Items.Add(new AccountsGroupItem() { Name = "账户汇总", GroupType = MultiDataGroupType.Collection });
            cboAccountGroup.Items.Add(new AccountsGroupItem() { Name = "账户明细", GroupType = MultiDataGroupType.Detail  });
            var accounts = AppService.GetService<ITradeAccountService>().GetAccounts(group.GroupID, true, true);
            int selectIndex = GroupType == MultiDataGroupType.Collection ? 0 : 1;
            foreach (var item in accounts)
            {
                cboAccountGroup.Items.Add(new AccountsGroupItem()
                {
                    Name = AppService.GetService<ITradeAccountService>().GetAccountName(item.BrokerAccount),
                    GroupType = MultiDataGroupType.Specified,
                    BrokerAccount = item.BrokerAccount
                });
                //设置选中项索引
                if (account != null && (account == item.BrokerAccount))
                {
                    selectIndex = cboAccountGroup.Items.Count - 1;
                }
            }

            //账户不在当前的组时，退回账户明细
            if (account != null && selectIndex <= 1)
            {
                GroupType = MultiDataGroupType.Detail;
            }
            // Assigning the index runs CboAccountGroup_SelectionChanged at once. That handler
            // raises AccountsGroupChanged when the selected kind differs from GroupType or when a
            // specific account is chosen.
            cboAccountGroup.SelectedIndex = selectIndex;

            /*品种列表*/
            cboVarietyGroup.Visibility = Visibility.Visible;
            cboVarietyGroup.Items.Clear();
            cboVarietyGroup.Items.Add(new VarietyGroupItem() { VarietyName = "所有品种", VarietyCode = ""});
            // VarietyCode is cleared before index 0 is selected, so the variety handler sees no
            // change and raises nothing.
            VarietyCode = string.Empty;
            _varietyList = new();
            cboVarietyGroup.SelectedIndex = 0;
        }

        /// <summary>
        /// Posted to the control's dispatcher. First adds each futures variety code not yet listed.
        /// Then it drops listed codes that no symbol in the new list maps to.
        /// </summary>
        public void UpdateVarietyList(List<string> symbolList)
        {
            this.Dispatcher.InvokeAsync(() =>
            {
                foreach (var symbol in symbolList)
                {
                    Code_F code = new Code_F(symbol);
                    string varietyCode = code.GetVarietyCode();
                    if (!String.IsNullOrEmpty(varietyCode) && !_varietyList.Contains(varietyCode) && code.ProductClass == ProductClass.Futures)
                    {
                        _varietyList.Add(varietyCode);
                        cboVarietyGroup.Items.Add(new VarietyGroupItem() { VarietyName = code.GetVarietyChineseName(), VarietyCode = varietyCode });
                    }
                }
                // Each removal keeps _varietyList[i] and combo item i + 1 in step, and steps i
                // back to recheck the shifted slot. For example, with listed codes X and Y and
                // symbols only of Y, X is removed at list index 0 and combo index 1. Then i
                // returns to 0, and Y is kept.
                for (int i = 0; i < _varietyList.Count; i++)
                {
                    if (_varietyList.Count == 0)
                    {
                        break;
                    }
                    if (symbolList.Find(x => new Code_F(x).GetVarietyCode() == _varietyList[i]) == null)
                    {
                        _varietyList.RemoveAt(i);
                        if (cboVarietyGroup.Items.Count > i + 1)
                        {
                            cboVarietyGroup.Items.RemoveAt(i + 1);
                            // If the removal left nothing selected, the all-varieties entry is
                            // selected. Since VarietyCode still holds the removed code, this
                            // raises VarietySelectionChanged with an empty code.
                            if (cboVarietyGroup.SelectedIndex < 0)
                            {
                                cboVarietyGroup.SelectedIndex = 0;
                            }
                        }
                        i--;
                    }
                }
            });
        }
        #region Dispose
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only detaches the service handler; isDisposing is not consulted.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            AppService.GetService<ITradeAccountService>().AccountChanged -= TradeAccountManager_AccountChanged;
        }
        #endregion
    }
}

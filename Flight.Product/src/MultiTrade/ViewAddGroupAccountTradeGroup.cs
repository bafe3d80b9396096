/*
 * Row model for the grid in AddGroupAccountWindow. Each property setter stores the value and
 * raises PropertyChanged with the property's name, even when the value is unchanged, so the bound
 * grid cell refreshes. AddGroupAccountWindow fills the rows from a TradeAccount. Only GroupID and
 * GroupName are changed afterwards, when an account moves group.
 */
using Flight.Base;

using System.ComponentModel;

namespace Flight.Product.MultiTrade
{
    public class ViewAddGroupAccountTradeGroup : INotifyPropertyChanged
    {
        private string _userName;
        private string _accountID;
        /// <summary>
        /// AddGroupAccountWindow uses this account to find the row that belongs to a changed
        /// account.
        /// </summary>
        private BrokerAccount _brokerAccount;
        private string _counterName;
        /// <summary>
        /// Null when the account's group was not found at load time; an empty string after the
        /// account is moved out of every group.
        /// </summary>
        private string _groupID;
        private string _groupName;
        /// <summary>
        /// Holds the group being added to, which is the same on every row of one window.
        /// </summary>
        private string _changedGroupID;

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// 账户
        /// </summary>
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
                // The property name is passed as a string literal, so it must be renamed by hand
                // along with the property or bindings stop updating.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UserName"));
            }
        }

        /// <summary>
        /// 帐号ID
        /// </summary>
        public string AccountID
        {
            get
            {
                return _accountID;
            }
            set
            {
                _accountID = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AccountID"));
            }
        }

        /// <summary>
        /// 券商帐户
        /// </summary>
        public BrokerAccount BrokerAccount
        {
            get
            {
                return _brokerAccount;
            }
            set
            {
                _brokerAccount = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BrokerAccount"));
            }
        }

        /// <summary>
        /// 柜台名称
        /// </summary>
        public string CounterName
        {
            get
            {
                return _counterName;
            }
            set
            {
                _counterName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CounterName"));
            }
        }

        /// <summary>
        /// 交易组ID
        /// </summary>
        public string? GroupID
        {
            // Declared nullable because the window assigns null when an account's group is not
            // found.
            get
            {
                return _groupID;
            }
            set
            {
                _groupID = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("GroupID"));
            }
        }


        /// <summary>
        /// 交易组名称 
        /// </summary>
        public string? GroupName
        {
            get
            {
                return _groupName;
            }
            set
            {
                _groupName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("GroupName"));
            }
        }

        /// <summary>
        /// 修改的交易组ID 
        /// </summary>
        public string? ChangedGroupID
        {
            get
            {
                return _changedGroupID;
            }
            set
            {
                // Set once per row when the row is created; nothing in AddGroupAccountWindow
                // changes it afterwards.
                _changedGroupID = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ChangedGroupID"));
            }
        }
    }
}

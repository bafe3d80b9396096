/*
 * Holds bindable data for a multi-account trading view. ViewTradeGroup carries one account row's
 * fields. Each of its setters stores the value and then raises PropertyChanged with the property's
 * name, even when the value is unchanged, so bindings refresh on every assignment.
 * MultiAccountViewModel keeps those rows in TradeGroupView, alongside the TradeGroups collection
 * and a fixed operation menu. OrderStrategy is a plain value, name and description record with no
 * notification.
 */
using Flight.Base;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace Flight.Product.MultiTrade
{
    /// <summary>
    /// There is no constructor, so every field starts at its type default (false, 0, null, or
    /// Visibility.Visible, the enum's zero value), and UserNameWaterMark therefore starts Visible,
    /// which matches the null UserName.
    /// </summary>
    public class ViewTradeGroup : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _isMain;

        public bool IsMain
        {
            get { return _isMain; }
            set
            {
                _isMain = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsMain"));
            }
        }

        private int _id;

        public int ID
        {
            get { return _id; }
            set
            {
                _id = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ID"));
            }
        }

        private Visibility _userNameWaterMark;

        public Visibility UserNameWaterMark
        {
            get { return _userNameWaterMark; }
            set
            {
                _userNameWaterMark = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UserNameWaterMark"));
            }
        }

        private string _userName;

        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                // The watermark is recomputed before the UserName notification fires, so listeners
                // see the watermark change first; null or "" gives Visible, and any other text,
                // even a single space, gives Collapsed.
                UserNameWaterMark = string.IsNullOrEmpty(_userName) ? Visibility.Visible : Visibility.Collapsed;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UserName"));
            }
        }

        private string _accountID;

        public string AccountID
        {
            get { return _accountID; }
            set
            {
                _accountID = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AccountID"));
            }
        }

        private BrokerAccount _brokerAccount;

        public BrokerAccount BrokerAccount
        {
            get { return _brokerAccount; }
            set
            {
                _brokerAccount = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BrokerAccount"));
            }
        }

        private string _counterName;

        public string CounterName
        {
            get { return _counterName; }
            set
            {
                _counterName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CounterName"));
            }
        }

        private string _groupID;

        public string GroupID
        {
            get { return _groupID; }
            set
            {
                _groupID = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("GroupID"));
            }
        }

        private double _currentBalance;

        public double CurrentBalance
        {
            get { return _currentBalance; }
            set
            {
                _currentBalance = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CurrentBalance"));
            }
        }

        private double _available;

        public double Available
        {
            get { return _available; }
            set
            {
                _available = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Available"));
            }
        }

        /// <summary>
        /// A raw int stored as given, with no range check.
        /// </summary>
        private int _traderStatus;

        public int TraderStatus
        {
            get { return _traderStatus; }
            set
            {
                _traderStatus = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TraderStatus"));
            }
        }

        private string _orderMultiple;

        public string OrderMultiple
        {
            get { return _orderMultiple; }
            set
            {
                _orderMultiple = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("OrderMultiple"));
            }
        }

        private int _orderShare;

        public int OrderShare
        {
            get { return _orderShare; }
            set
            {
                _orderShare = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("OrderShare"));
            }
        }

        private string _prcentForALL;

        public string PrcentForALL
        {
            get { return _prcentForALL; }
            set
            {
                _prcentForALL = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PrcentForALL"));
            }
        }
    }

    public class MultiAccountViewModel
    {
        /// <summary>
        /// Both collections exist from construction and have public setters; this class raises no
        /// change notification, so bindings follow only changes made inside the current collection
        /// instances, not a replaced collection.
        /// </summary>
        public ObservableCollection<ViewTradeGroup> TradeGroupView { get; set; } = new ObservableCollection<ViewTradeGroup>();
        public ObservableCollection<Flight.Base.TradeGroup> TradeGroups { get; set; } = new ObservableCollection<Flight.Base.TradeGroup>();
        /// <summary>
        /// Built fresh for each view model and holding exactly eight operations in the order
        /// listed, ending with RemoveAccount.
        /// </summary>
        public List<MultiTradeOperation> MenuSource { get; set; } = new List<MultiTradeOperation>()
        {
            MultiTradeOperation.SwitchingSeat,
            MultiTradeOperation.SwitchingGateWay,
            MultiTradeOperation.BankTransfer,
            MultiTradeOperation.BillAndPassword,
            MultiTradeOperation.ChinaMarginMarketMonitoring,
            MultiTradeOperation.UpdatePassword,
            MultiTradeOperation.Topping,
            MultiTradeOperation.RemoveAccount
        };
    }

    /// <summary>
    /// Settable properties with no change notification, so a bound view does not see edits made
    /// after binding.
    /// </summary>
    public class OrderStrategy
    {
        //
        // 摘要:
        //     订单下单策略值
        public int OrderStrategyValue { get; set; }
        //
        // 摘要:
        //     名称
        public string Name { get; set; }
        //
        // 摘要:
        //     描述
        public string Description { get; set; }
    }
   
}

/*
 * Holds the parent orders, each a group ID, a parent order ID and a map from account ID to child
 * order ID, and mirrors them to the config accessor. The list is loaded at construction and
 * reloaded when the subscribed change callback fires, and each change that lands is written back
 * through SaveFile. A child ID with at least three '|' parts is temporary: AddOrder registers it,
 * and when an order event arrives whose FrontID, SessionID and OrderRef match those parts, that
 * order's real OrderID replaces it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Flight.Base;
using Flight.Sdk;
using Privotec.Api.Quotes;
using Privotec.Interface;
using Privotec.Util;
using Jalsavan.Sdk;

namespace Product.Data
{
    internal class OrderParentManager : IOrderParentManagerService
    {
        /// <summary>
        /// Temporary child IDs mapped to their parent order ID; created on the first AddOrder that
        /// gets past its checks, and while it is null or empty the order event handler returns at
        /// once.
        /// </summary>
        private ConcurrentDictionary<string, string> _tempOrderIDs;
        private readonly object _objLock = new object();

        /// <summary>
        /// LoadFile swaps in the loaded list instead of refilling this one, so a reference taken
        /// before a reload keeps the old contents.
        /// </summary>
        protected List<ParentOrder> ParentOrders { get; private set; } = new List<ParentOrder>();
        /// <summary>
        /// Highest parent order ID seen so far, as a number; LoadFile never lowers it.
        /// </summary>
        private long OrderRef { get; set; }

        /// <summary>
        /// 交易系统中针对父单的管理集合
        /// </summary>
        public OrderParentManager()
        {
            LoadFile();
            // The selector passes the model through unchanged, and the callback replaces the
            // in-memory list with what the accessor now holds.
            AppService.ConfigAccessor.Subscribe<ParentOrderListModel, ParentOrderListModel>(s => s,
                () =>
                {
                    OnParentOrderListChanged();
                });
        }

        private void OnParentOrderListChanged()
        {
            LoadFile();
        }

        /// <summary>
        /// Searches the child maps' values for orderID, only within the given group when one is
        /// passed, and returns the first parent found or null; an empty orderID gives null.
        /// </summary>
        public ParentOrder GetParentOrder(string orderID, string tradeGroupID = "")
        {
            if (string.IsNullOrEmpty(orderID))
            {
                return null;
            }

            lock (_objLock)
            {
                List<ParentOrder> p = ParentOrders;
                if (!string.IsNullOrEmpty(tradeGroupID))
                {
                    p = ParentOrders.FindAll(x => x.GroupID == tradeGroupID);
                }

                return p.Find(x => x.ChildOrderIDs.Values.Contains(orderID));
            }
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task holding the first parent with
        /// that ID, or null.
        /// </summary>
        public async Task<ParentOrder> GetParentOrderByID(string parentOrderID)
        {
            lock (_objLock)
            {
                return ParentOrders.Find(x => x.ParentOrderID == parentOrderID);
            }
        }

        /// <summary>
        /// Nothing happens if either ID is empty, the parent is missing, or orderID is already one
        /// of its children.
        /// </summary>
        public async Task AddOrder(string parentOrderID, BrokerAccount account, string orderID)
        {
            if (string.IsNullOrEmpty(orderID) || string.IsNullOrEmpty(parentOrderID))
            {
                return;
            }

            lock (_objLock)
            {
                try
                {
                    var p = ParentOrders.Find(x => x.ParentOrderID == parentOrderID);
                    if (p == null || p.ChildOrderIDs.Values.Contains(orderID))
                    {
                        return;
                    }

                    // Dictionary.Add throws when this account already has a child under the
                    // parent; the catch logs the account, order ID and error, and nothing is
                    // saved.
                    p.ChildOrderIDs.Add(account.AccountID, orderID);
                    SaveFile();
                }
                catch (Exception ex)
                {
                    LogHelper.Trade.LogInfo(account.AccountID + ":" + orderID);
                    LogHelper.Trade.LogError(ex.ToString());
                }
            }

            // The -= before += keeps the handler from being attached twice.
            if (_tempOrderIDs == null)
            {
                _tempOrderIDs = new ConcurrentDictionary<string, string>();
                AppService.TradeDataCenter.OrderDataChanged -= OrderCenter_OrderDataChanged;
                AppService.TradeDataCenter.OrderDataChanged += OrderCenter_OrderDataChanged;
            }

            // Reached only after the child was added or adding it threw, because the early returns
            // inside the lock leave the whole method.
            CheckOrderID(parentOrderID, orderID);
        }

        /// <summary>
        /// Stores a new parent with the same group and ID but an empty child map, unless that ID
        /// already exists.
        /// </summary>
        public async Task AddParentOrder(ParentOrder parentOrder)
        {
            if (parentOrder == null)
            {
                return;
            }

            lock (_objLock)
            {
                var p = ParentOrders.Find(x => x.ParentOrderID == parentOrder.ParentOrderID);
                if (p != null)
                {
                    return;
                }

                p = new ParentOrder
                {
                    GroupID = parentOrder.GroupID,
                    ParentOrderID = parentOrder.ParentOrderID,
                    ChildOrderIDs = new Dictionary<string, string>()
                };
                ParentOrders.Add(p);
                SaveFile();
            }
        }

        private void OrderCenter_OrderDataChanged(BrokerAccount account, OrderInfo order)
        {
            if (_tempOrderIDs == null || _tempOrderIDs.Count == 0 || order == null)
            {
                return;
            }

            ConvertOrderID(order);
        }

        /// <summary>
        /// Example: key "1|S|7" matches an order with FrontID 1, SessionID "S" and OrderRef "7".
        /// The real OrderID is written only if that account's entry under the mapped parent still
        /// holds the same key.
        /// </summary>
        private void ConvertOrderID(OrderInfo order)
        {
            var key = string.Empty;
            var parentOrderID = string.Empty;
            // The ConcurrentDictionary can be enumerated while other threads add to it; every key
            // has at least three parts because CheckOrderID admits no others.
            foreach (string item in _tempOrderIDs.Keys)
            {
                string[] items = item.Split('|');
                if (order.FrontID.ToString() != items[0] ||
                    order.SessionID != items[1] ||
                    order.OrderRef != items[2])
                {
                    continue;
                }

                key = item;
                parentOrderID = _tempOrderIDs[item];
                break;
            }

            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            lock (_objLock)
            {
                ParentOrder old = ParentOrders.Find(x => x.ParentOrderID == parentOrderID);
                if (old == null)
                {
                    return;
                }

                if (old.ChildOrderIDs.TryGetValue(order.BrokerAccount.AccountID, out string orderID) &&
                    orderID == key)
                {
                    old.ChildOrderIDs[order.BrokerAccount.AccountID] = order.OrderID;
                    SaveFile();
                }
            }
        }

        private void CheckOrderID(string parentOrderID, string orderID)
        {
            // TryAdd keeps the first parent registered for a given temporary ID.
            int temp = orderID.Split('|').Count();
            if (temp < 3)
            {
                return;
            }

            _tempOrderIDs.TryAdd(orderID, parentOrderID);
        }

        /// <summary>
        /// Saves only when at least one parent lost an entry for this account.
        /// </summary>
        public async Task Remove(BrokerAccount account)
        {
            lock (_objLock)
            {
                bool isChangedData = false;
                foreach (ParentOrder parentOrder in ParentOrders)
                {
                    if (parentOrder.ChildOrderIDs.ContainsKey(account.AccountID))
                    {
                        bool isSuccess = parentOrder.ChildOrderIDs.Remove(account.AccountID);
                        isChangedData = isChangedData ? true : isSuccess;
                    }
                }

                if (isChangedData)
                {
                    SaveFile();
                }
            }
        }

        /// <summary>
        /// Saves even when no parent belonged to the group.
        /// </summary>
        public async Task Remove(string groupID)
        {
            lock (_objLock)
            {
                ParentOrders.RemoveAll(x => x.GroupID == groupID);
                SaveFile();
            }
        }

        private void SaveFile()
        {
            try
            {
                var orderListModel = new ParentOrderListModel();
                // The model wraps the live list, not a copy; on failure the error is logged and
                // the in-memory change stays.
                orderListModel.ParentOrderList = ParentOrders;
                AppService.ConfigAccessor.Set(orderListModel);
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
            }
        }

        private void LoadFile()
        {
            try
            {
                var orderListModel = AppService.ConfigAccessor.Get<ParentOrderListModel>();
                if (orderListModel != null)
                {
                    // A null model leaves the current list in place; a null list inside the model
                    // becomes empty.
                    ParentOrders = orderListModel.ParentOrderList ?? new List<ParentOrder>();
                    if (ParentOrders.Count > 0)
                    {
                        // Example: IDs "12" and "40" with OrderRef 35 give 40; with OrderRef 50 it
                        // stays 50.
                        var temp = Math.Max(OrderRef, ParentOrders.Select(x => x.ParentOrderID.ToLong()).Max());
                        OrderRef = temp;
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "OrderParentManager.LoadFile", "");
            }
        }
    }
}

/*
 * Keeps an in-memory list of condition parent orders and mirrors every change into
 * MultiCondiOrderDB. Each parent maps broker account IDs to the child order IDs placed for it. The
 * static constructor loads the list once, and a parent must be registered through the public
 * AddParentOrder before BindOrder can attach children to it. UpdateOrder, ModifyOrder and
 * DeleteOrder act on a parent's stored condition order; when they are handed a null parent, they
 * instead unlink the account's child through RemoveChildOrder. All reads and writes of the list
 * and of each child map take _objLock, and every database write runs inside it except those in
 * DeleteOrder and Remove, which run after the lock is released.
 */
using Flight.Base;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Flight.Sdk.Condition
{
    public class MultiCondiOrderManager
    {
        /// <summary>
        /// One lock is shared by every member that touches ParentDetailOrders or a parent's
        /// ChildOrderIDs, so a lookup and the change that follows it happen as one step.
        /// </summary>
        private static readonly object _objLock = new object();

        /// <summary>
        /// Exposes the live list rather than a copy; within this class only LoadData replaces it,
        /// by swapping in the stored list.
        /// </summary>
        public static List<CondiParentOrder> ParentDetailOrders { get; private set; } = new List<CondiParentOrder>();

        /// <summary>
        /// Runs before any static member is first used, so the list is already filled from the
        /// database when the first lookup arrives.
        /// </summary>
        static MultiCondiOrderManager()
        {
            LoadData();
        }

        /// <summary>
        /// Finds the parent whose child map holds conditionOrderID as a value, under any account. A
        /// non-empty tradeGroupID first narrows the search to that group's parents, while the
        /// default empty string searches them all. Returns the first match, or null when nothing
        /// matches or the ID is empty.
        /// </summary>
        public static CondiParentOrder GetParentOrder(string conditionOrderID, string tradeGroupID = "")
        {
            if (string.IsNullOrEmpty(conditionOrderID))
            {
                return null;
            }

            lock (_objLock)
            {
                var traders = ParentDetailOrders;

                if (!string.IsNullOrEmpty(tradeGroupID))
                {
                    traders = ParentDetailOrders.FindAll(x => x.GroupID == tradeGroupID);
                }

                var order = traders.Find(x => x.ChildOrderIDs.Values.Contains(conditionOrderID));

                return order;
            }
        }

        /// <summary>
        /// Returns the live parent object, or null, so later changes made by the manager show
        /// through the returned reference.
        /// </summary>
        public static CondiParentOrder GetParentOrderByID(string parentOrderID)
        {
            lock (_objLock)
            {
                var order = ParentDetailOrders.Find(x => x.ParentOrderID == parentOrderID);

                return order;
            }
        }

        /// <summary>
        /// Silently ignores an empty parent or order ID. Otherwise it hands off to the private
        /// overload, which also does nothing when the parent was never registered.
        /// </summary>
        public static void BindOrder(string parentOrderID, BrokerAccount account, string orderID, CondiRespOrder order = null)
        {
            if (string.IsNullOrEmpty(parentOrderID))
            {
                return;
            }

            if (string.IsNullOrEmpty(orderID))
            {
                return;
            }

            AddParentOrder(parentOrderID, account, orderID, order);
        }

        /// <summary>
        /// Registers a parent only once. A second call with the same ParentOrderID leaves the
        /// stored entry and its children untouched and writes nothing. A new entry starts with an
        /// empty child map and no condition order.
        /// </summary>
        public static void AddParentOrder(ParentOrder parentOrder)
        {
            if (parentOrder == null)
            {
                return;
            }

            lock (_objLock)
            {
                var item = ParentDetailOrders.Find(x => x.ParentOrderID == parentOrder.ParentOrderID);
                if (item == null)
                {
                    item = new CondiParentOrder
                    {
                        GroupID = parentOrder.GroupID,
                        ParentOrderID = parentOrder.ParentOrderID,
                        ChildOrderIDs = new Dictionary<string, string>(),
                    };
                    ParentDetailOrders.Add(item);

                    MultiCondiOrderDB.Insert(item);
                }
            }
        }

        /// <summary>
        /// The parent must already exist. For each account the first order ID bound is kept, and
        /// later IDs for the same account are not stored. The condition order is replaced on every
        /// call, even with null.
        /// </summary>
        private static void AddParentOrder(string parentOrderID, BrokerAccount account, string orderID, CondiRespOrder order)
        {
            CondiParentOrder parentOrder;
            lock (_objLock)
            {
                parentOrder = ParentDetailOrders.Find(x => x.ParentOrderID == parentOrderID);
                if (parentOrder == null)
                {
                    return;
                }

                if (!parentOrder.ChildOrderIDs.ContainsKey(account.AccountID))
                {
                    parentOrder.ChildOrderIDs.Add(account.AccountID, orderID);
                }
                parentOrder.ConditionOrder = order;

                // The database write stays under the lock, as it reads the child map that other
                // callers change.
                MultiCondiOrderDB.Update(parentOrder);
            }
        }

        /// <summary>
        /// order must not be null, because its order_no is read before any check. A null
        /// parentOrder unlinks this account's child instead of updating anything.
        /// </summary>
        public static void UpdateOrder(ParentOrder parentOrder, BrokerAccount account, CondiRespOrder order)
        {
            if (!CheckOrder(parentOrder, account, order.order_no))
            {
                return;
            }

            CondiParentOrder item;
            lock (_objLock)
            {
                var index = ParentDetailOrders.FindIndex(x => x.ParentOrderID == parentOrder.ParentOrderID);
                if (index < 0)
                {
                    return;
                }

                // CompareSame returns false when the stored order is null, so the first order
                // always gets stored. An identical repeat is dropped without a database write.
                if (CompareSame(order, ParentDetailOrders[index].ConditionOrder))
                {
                    return;
                }

                ParentDetailOrders[index].ConditionOrder = order;
                item = ParentDetailOrders[index];

                MultiCondiOrderDB.Update(item);
            }
        }

        /// <summary>
        /// Clears the stored condition order instead of storing a new one. This empties the slot so
        /// that UpdateOrAddOrder, which fills only an empty slot, can record the next order.
        /// </summary>
        public static void ModifyOrder(ParentOrder parentOrder, BrokerAccount account, string orderID)
        {
            if (!CheckOrder(parentOrder, account, orderID))
            {
                return;
            }

            CondiParentOrder item;
            lock (_objLock)
            {
                var index = ParentDetailOrders.FindIndex(x => x.ParentOrderID == parentOrder.ParentOrderID);
                if (index < 0)
                {
                    return;
                }

                ParentDetailOrders[index].ConditionOrder = null;
                item = ParentDetailOrders[index];

                MultiCondiOrderDB.Update(item);
            }
        }

        /// <summary>
        /// Doubles as cleanup: with a null parent, it unlinks the account's child for orderID and
        /// returns false so the caller stops.
        /// </summary>
        private static bool CheckOrder(ParentOrder parentOrder, BrokerAccount account, string orderID)
        {
            if (parentOrder == null)
            {
                RemoveChildOrder(account, orderID);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Drops the whole parent with all of its children, not just this account's link.
        /// </summary>
        public static void DeleteOrder(ParentOrder parentOrder, BrokerAccount account, string orderID)
        {
            if (!CheckOrder(parentOrder, account, orderID))
            {
                return;
            }

            lock (_objLock)
            {
                var index = ParentDetailOrders.FindIndex(x => x.ParentOrderID == parentOrder.ParentOrderID);
                if (index < 0)
                {
                    return;
                }

                ParentDetailOrders.RemoveAt(index);
            }

            MultiCondiOrderDB.Delete(parentOrder.ParentOrderID);
        }

        /// <summary>
        /// Finds the parent by this account's link to the order ID and removes that link. When the
        /// last child goes, the parent is dropped from memory and the database; otherwise the
        /// shrunken map is saved.
        /// </summary>
        private static void RemoveChildOrder(BrokerAccount account, string orderID)
        {
            CondiParentOrder condiOrder;
            lock (_objLock)
            {
                // Matches on both the account key and its order ID, so a parent where this account
                // holds a different order is left alone.
                condiOrder = ParentDetailOrders.Find(x => x.ChildOrderIDs.TryGetValue(account.AccountID, out var childOrderID) && childOrderID == orderID);
                if (condiOrder == null)
                {
                    return;
                }

                condiOrder.ChildOrderIDs.Remove(account.AccountID);

                if (condiOrder.ChildOrderIDs.Count == 0)
                {
                    ParentDetailOrders.Remove(condiOrder);
                    MultiCondiOrderDB.Remove(condiOrder.ParentOrderID);

                    return;
                }

                MultiCondiOrderDB.Update(condiOrder);
            }
        }

        /// <summary>
        /// Only orders with condition_type 32 and at least one nested condition are considered. The
        /// parent is found by pre_order_no among its child IDs, and an existing condition order is
        /// never overwritten here.
        /// </summary>
        public static void UpdateOrAddOrder(BrokerAccount account, CondiRespOrder order)
        {
            if (order.condition_type != 32)
            {
                return;
            }

            if (order.NestConditionInfos == null || order.NestConditionInfos.Count <= 0)
            {
                return;
            }

            if (ParentDetailOrders.Count == 0)
            {
                return;
            }

            lock (_objLock)
            {
                var item = ParentDetailOrders.Find(x => x.ChildOrderIDs.ContainsValue(order.pre_order_no));
                if (item == null)
                {
                    return;
                }

                if (item.ConditionOrder == null)
                {
                    item.ConditionOrder = order;

                    MultiCondiOrderDB.Update(item);
                }
            }
        }

        /// <summary>
        /// Unlinks the account from every parent of the old group. Unlike RemoveChildOrder, it
        /// keeps parents left with no children in the list and the database. The batch update is
        /// still called when no parent held the account.
        /// </summary>
        public static void RemoveAccount(BrokerAccount account, string oldGroupID)
        {
            if (string.IsNullOrEmpty(oldGroupID))
            {
                return;
            }

            var modifyParentOrders = new List<CondiParentOrder>();
            lock (_objLock)
            {
                var traders = ParentDetailOrders.FindAll(x => x.GroupID == oldGroupID);
                if (traders.Count == 0)
                {
                    return;
                }

                foreach (var item in traders)
                {
                    if (item.ChildOrderIDs.ContainsKey(account.AccountID))
                    {
                        item.ChildOrderIDs.Remove(account.AccountID);
                        modifyParentOrders.Add(item);
                    }
                }

                MultiCondiOrderDB.Update(modifyParentOrders);
            }
        }

        /// <summary>
        /// Removes every parent of the group from memory under the lock, then deletes them from the
        /// database using the list captured before removal.
        /// </summary>
        public static void Remove(string groupID)
        {
            List<CondiParentOrder> orders;
            lock (_objLock)
            {
                orders = ParentDetailOrders.FindAll(x => x.GroupID == groupID);
                if (orders.Count == 0)
                {
                    return;
                }

                ParentDetailOrders.RemoveAll(x => x.GroupID == groupID);
            }

            MultiCondiOrderDB.Remove(orders.Select(x => x.ParentOrderID).ToList());
        }

        #region 私有 
        /// <summary>
        /// A null query result keeps the empty list set by the field initializer, which runs before
        /// the static constructor.
        /// </summary>
        private static void LoadData()
        {
            var dataList = MultiCondiOrderDB.Query();
            if (dataList != null)
            {
                ParentDetailOrders = dataList;
            }
        }

        /// <summary>
        /// Compares two condition orders field by field, and treats either one being null as a
        /// difference. Nested conditions match when both lists are the same object, or when they
        /// have equal counts and equal condition values in the same order; for example, A,B against
        /// A,B matches, while A,B against B,A does not.
        /// </summary>
        private static bool CompareSame(CondiRespOrder rh1, CondiRespOrder rh2)
        {
            if (rh1 == null || rh2 == null)
            {
                return false;
            }
            if (rh1.business_type != rh2.business_type)
            {
                return false;
            }
            if (rh1.comb_offset_flag != rh2.comb_offset_flag)
            {
                return false;
            }
            if (rh1.condition != rh2.condition)
            {
                return false;
            }
            if (rh1.condition_status != rh2.condition_status)
            {
                return false;
            }
            if (rh1.condition_type != rh2.condition_type)
            {
                return false;
            }
            if (rh1.direction != rh2.direction)
            {
                return false;
            }
            if (rh1.expire_date != rh2.expire_date)
            {
                return false;
            }
            if (rh1.instrument_id != rh2.instrument_id)
            {
                return false;
            }
            if (rh1.limit_price != rh2.limit_price)
            {
                return false;
            }
            if (rh1.order_price_type != rh2.order_price_type)
            {
                return false;
            }
            if (rh1.source != rh2.source)
            {
                return false;
            }
            if (rh1.valid_period_count != rh2.valid_period_count)
            {
                return false;
            }
            if (rh1.volume_total_original != rh2.volume_total_original)
            {
                return false;
            }
            if (rh1.NestConditionInfos != rh2.NestConditionInfos)
            {
                if (rh1.NestConditionInfos == null && rh2.NestConditionInfos == null)
                {
                    return true;
                }

                if (rh1.NestConditionInfos != null && rh2.NestConditionInfos != null && rh1.NestConditionInfos.Count == rh2.NestConditionInfos.Count)
                {
                    for (int i = 0; i < rh1.NestConditionInfos.Count; i++)
                    {
                        if (rh1.NestConditionInfos[i].condition != rh2.NestConditionInfos[i].condition)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        #endregion
    }

    /// <summary>
    /// Adds the latest condition order reported for the parent. It is null until one is stored and
    /// is reset to null by ModifyOrder.
    /// </summary>
    public class CondiParentOrder : ParentOrder
    {
        public CondiRespOrder? ConditionOrder { get; set; }
    }
}

/*
 * Keeps an in-memory list of conditional parent orders and mirrors every change to it into
 * MultiCondiOrderDB. Each parent maps broker account IDs to the child order ID placed for that
 * account. The list is loaded once from the store in the constructor and is then searched and
 * changed under _objLock. A parent must be registered with AddParentOrder(ParentOrder) before
 * BindOrder can attach child orders to it, because binding skips unknown parents. Order responses
 * then update, clear or delete the stored condition order, and group-level calls drop one account
 * or a whole group.
 */
using Flight.Base;
using Flight.TradeCenter;
using Privotec.Interface.Rpc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;
using System.Security.Cryptography;

namespace Product.Data
{
    public class MultiCondiOrderManager : IMultiCondiOrderManagerService
    {
        /// <summary>
        /// Guards ParentDetailOrders and the child maps inside its entries. Methods take it before
        /// they search or change them, and most store writes happen while it is held, so the list
        /// and the store change together.
        /// </summary>
        private readonly Object _objLock = new object();

        /// <summary>
        /// Replaced wholesale by LoadData when the store returns a list, otherwise it starts empty.
        /// AddParentOrder(ParentOrder) only adds an ID that is not already present, which keeps
        /// ParentOrderID unique among the entries it adds.
        /// </summary>
        private List<CondiParentOrder> ParentDetailOrders { get; set; } = new List<CondiParentOrder>();

        public MultiCondiOrderManager()
        {
            LoadData();
        }

        /// <summary>
        /// Finds the parent whose child map holds conditionOrderID as a value, meaning the order
        /// placed for any one account. A group ID narrows the search to that group's parents first,
        /// so the same order ID under another group is not matched. The first match in list order
        /// wins, and null comes back when nothing matches or the ID is empty.
        /// </summary>
        public CondiParentOrder GetParentOrder(string conditionOrderID,string tradeGroupID="")
        {
            if (string.IsNullOrEmpty(conditionOrderID))
            {
                return null;
            }

            lock (_objLock)
            {   
                List<CondiParentOrder> preParent = ParentDetailOrders;

                if (!string.IsNullOrEmpty(tradeGroupID))
                {
                    preParent = ParentDetailOrders.FindAll(x => x.GroupID == tradeGroupID);
                }

                return preParent.Find(x => x.ChildOrderIDs.Values.Contains(conditionOrderID));
            }
        }

        public CondiParentOrder GetParentOrderByID(string parentOrderID)
        {
            lock (_objLock)
            {
                return ParentDetailOrders.Find(x => x.ParentOrderID == parentOrderID);
            }
        }

        /// <summary>
        /// Links orderID as the child order for the account under an already registered parent and
        /// stores the response as that parent's condition order. Empty IDs return early, and the
        /// private overload does nothing when the parent is unknown.
        /// </summary>
        public void BindOrder(string parentOrderID, BrokerAccount account, string orderID, CondiRespOrder order = null)
        {
            if (string.IsNullOrEmpty(parentOrderID) || string.IsNullOrEmpty(orderID))
            {
                return;
            }

            AddParentOrder(parentOrderID, account, orderID, order);
            
        }

        public void AddParentOrder(ParentOrder parentOrder)
        {
            if(parentOrder == null)
            {
                return;
            }

            lock (_objLock)
            {
                var findParentOrder = ParentDetailOrders.Find(x => x.ParentOrderID == parentOrder.ParentOrderID);

                if (findParentOrder == null)
                {
                    findParentOrder = new CondiParentOrder()
                    {
                        GroupID = parentOrder.GroupID,
                        ParentOrderID = parentOrder.ParentOrderID,
                        ChildOrderIDs = new Dictionary<string, string>()
                    };

                    ParentDetailOrders.Add(findParentOrder);

                    MultiCondiOrderDB.Insert(findParentOrder);
                }
            }
        }

        /// <summary>
        /// An account that is already linked keeps its first order ID, because the add is skipped
        /// when the key exists. ConditionOrder is still replaced, with null when none was passed,
        /// and the record is rewritten. Example: binding A to O1 and then A to O2 leaves A mapped
        /// to O1.
        /// </summary>
        private void AddParentOrder(string parentOrderID, BrokerAccount account, string orderID, CondiRespOrder order)
        {
            CondiParentOrder modifyModel;

            lock (_objLock)
            {
                var findParentOrder = ParentDetailOrders.Find(x => x.ParentOrderID == parentOrderID);

                if (findParentOrder == null)
                {
                    return;
                }

                if (!findParentOrder.ChildOrderIDs.ContainsKey(account.AccountID))
                {
                    findParentOrder.ChildOrderIDs.Add(account.AccountID, orderID);
                }

                findParentOrder.ConditionOrder = order;
                modifyModel = findParentOrder;

                // The store write stays under the lock, as it reads the child map that other
                // callers change.
                MultiCondiOrderDB.Update(modifyModel);
            }
        }

        /// <summary>
        /// 普通报单返回更新关联条件单主条件
        /// </summary>
        /// <param name="parentOrder"></param>
        /// <param name="account"></param>
        /// <param name="order"></param>
        public void UpdateOrder(ParentOrder parentOrder, BrokerAccount account, CondiRespOrder order)
        {
            // order must not be null, since its order_no is read here. A null parent removes the
            // account's link to that order number and ends the call.
            if(!CheckOrder(parentOrder,account,order.order_no))
            {
                return;
            }

            CondiParentOrder modifyModel;

            lock (_objLock)
            {
                var index = ParentDetailOrders.FindIndex(x => x.ParentOrderID == parentOrder.ParentOrderID);

                if (index < 0)
                {
                    return;
                }

                // Skips the store write when the new response equals the stored one on the fields
                // that CompareSame checks. A null stored order always counts as different, so the
                // first response is always saved.
                if (CompareSame(order, ParentDetailOrders[index].ConditionOrder))
                {
                    return;
                }

                ParentDetailOrders[index].ConditionOrder = order;

                modifyModel = ParentDetailOrders[index];

                MultiCondiOrderDB.Update(modifyModel);
            }
        }

        /// <summary>
        /// Clears the stored condition order but keeps the child links. UpdateOrAddOrder only fills
        /// a null condition order, so after this call it can set a new one.
        /// </summary>
        public void ModifyOrder(ParentOrder parentOrder, BrokerAccount account, string orderID)
        {
            if (!CheckOrder(parentOrder, account, orderID))
            {
                return;
            }

            CondiParentOrder modifyModel;

            lock (_objLock)
            {
                var index = ParentDetailOrders.FindIndex(x => x.ParentOrderID == parentOrder.ParentOrderID);

                if (index < 0)
                {
                    return;
                }

                ParentDetailOrders[index].ConditionOrder = null;

                modifyModel = ParentDetailOrders[index];

                MultiCondiOrderDB.Update(modifyModel);
            }
        }

        /// <summary>
        /// Returns whether the parent is present. When the parent is null, the link matching
        /// account and orderID is removed as a side effect, and that can drop the whole parent.
        /// </summary>
        private bool CheckOrder(ParentOrder parentOrder, BrokerAccount account, string orderID)
        {
            if (parentOrder == null)
            {
                RemoveChildOrder(account, orderID);

                return false;
            }

            return true;
        }

        public void DeleteOrder(ParentOrder parentOrder, BrokerAccount account, string orderID)
        {
            if (!CheckOrder(parentOrder, account, orderID))
            {
                return;
            }

            lock (_objLock)
            {
                var index = ParentDetailOrders.FindIndex(x => x.ParentOrderID == parentOrder.ParentOrderID);
                if(index < 0)
                {
                    return;
                }

                ParentDetailOrders.RemoveAt(index);
            }

            // The store delete runs after the lock is released and uses the ID taken from the
            // argument.
            MultiCondiOrderDB.Delete(parentOrder.ParentOrderID);
        }

        private void RemoveChildOrder(BrokerAccount account, string orderID)
        {
            CondiParentOrder modifyModel;

            lock (_objLock)
            {
                // The parent is found by this account's link to the order ID, and that link is the
                // one removed.
                var findParentOrder = ParentDetailOrders.Find(x => x.ChildOrderIDs.TryGetValue(account.AccountID, out var childOrderID) && childOrderID == orderID);

                if(findParentOrder == null)
                {
                    return;
                }

                findParentOrder.ChildOrderIDs.Remove(account.AccountID);

                modifyModel = findParentOrder;

                // A parent whose last child link is gone is removed from both the list and the
                // store instead of being updated.
                if (findParentOrder.ChildOrderIDs.Count == 0)
                {
                    ParentDetailOrders.Remove(findParentOrder);

                    MultiCondiOrderDB.Remove(findParentOrder.ParentOrderID);

                    return;
                }

                MultiCondiOrderDB.Update(modifyModel);
            }
        }

        /// <summary>
        /// Only responses with condition_type 32 and at least one nested condition are handled. The
        /// parent is the one whose child map holds order.pre_order_no. Its condition order is set
        /// only while it is still null, so a stored one is never overwritten here.
        /// </summary>
        public void UpdateOrAddOrder(BrokerAccount account, CondiRespOrder order)
        {
            if(order.condition_type == 32)
            {
                if (order.NestConditionInfos != null && order.NestConditionInfos.Count > 0)
                {
                    if (ParentDetailOrders.Count == 0)
                    {
                        return;
                    }

                    lock (_objLock)
                    {
                        var findParentOrder = ParentDetailOrders.Find(x =>
                        {
                            return x.ChildOrderIDs.ContainsValue(order.pre_order_no);
                        });

                        if (findParentOrder == null)
                        {
                            return;
                        }

                        if(findParentOrder.ConditionOrder == null)
                        {
                            findParentOrder.ConditionOrder = order;

                            MultiCondiOrderDB.Update(findParentOrder);
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Drops the account's link from every parent in oldGroupID and writes the changed parents
        /// as one batch. Parents left with no links stay in the list, unlike in RemoveChildOrder.
        /// </summary>
        public void RemoveAccount(BrokerAccount account, string oldGroupID)
        {
            if (string.IsNullOrEmpty(oldGroupID))
            {
                return;
            }

            List<CondiParentOrder> modifyList = new List<CondiParentOrder>();

            lock (_objLock)
            {
                var preModifyList = ParentDetailOrders.FindAll(x => x.GroupID == oldGroupID);

                if(preModifyList.Count == 0)
                {
                    return;
                }

                foreach(CondiParentOrder order in preModifyList)
                {
                    if (order.ChildOrderIDs.ContainsKey(account.AccountID))
                    {
                        order.ChildOrderIDs.Remove(account.AccountID);

                        modifyList.Add(order);
                    }
                }

                MultiCondiOrderDB.Update(modifyList);
            }
        }

        /// <summary>
        /// Drops all parents of groupID from memory under the lock, then deletes them from the
        /// store by ParentOrderID outside it. Nothing is written when the group has no parents.
        /// </summary>
        public void Remove(string groupID)
        {
            List<CondiParentOrder> modifyList;

            lock (_objLock)
            {
                modifyList = ParentDetailOrders.FindAll(x => x.GroupID == groupID);

                if (modifyList.Count == 0)
                {
                    return;
                }

                ParentDetailOrders.RemoveAll(x => x.GroupID == groupID);
            }

            MultiCondiOrderDB.Remove(modifyList.Select(x => x.ParentOrderID).ToList());
        }

        private void LoadData()
        {
            var data = MultiCondiOrderDB.Query();

            if (data != null)
            {
                ParentDetailOrders = data;
            }
        }

        /// <summary>
        /// Two responses count as the same when both are non-null, all thirteen listed fields are
        /// equal and the nested conditions match. The nested conditions match when both lists
        /// compare equal with ==, both are null, or they have equal length and an equal condition
        /// at each index in order. A null list against a non-null one gives false, and so do lists
        /// of different length.
        /// </summary>
        private bool CompareSame(CondiRespOrder rh1,CondiRespOrder rh2)
        {
            if (rh1 == null || rh2 == null)
            {
                return false;
            }

            if(rh1.business_type == rh2.business_type &&
                rh1.comb_offset_flag == rh2.comb_offset_flag &&
                rh1.condition == rh2.condition &&
                rh1.condition_status == rh2.condition_status &&
                rh1.condition_type ==rh2.condition_type &&
                rh1.direction == rh2.direction &&
                rh1.expire_date == rh2.expire_date &&
                rh1.instrument_id == rh2.instrument_id &&
                rh1.limit_price == rh2.limit_price &&
                rh1.order_price_type == rh2.order_price_type &&
                rh1.source == rh2.source &&
                rh1.valid_period_count == rh2.valid_period_count &&
                rh1.volume_total_original == rh2.volume_total_original)
            {
                if(rh1.NestConditionInfos == rh2.NestConditionInfos)
                {
                    return true;
                }
                else if(rh1.NestConditionInfos == null && rh2.NestConditionInfos==null)
                {
                    return true;
                }
                else if(rh1.NestConditionInfos!= null && rh2.NestConditionInfos != null)
                {
                    if (rh1.NestConditionInfos.Count == rh2.NestConditionInfos.Count)
                    {
                        for(int i = 0; i < rh1.NestConditionInfos.Count; i++)
                        {
                            if (rh1.NestConditionInfos[i].condition != rh2.NestConditionInfos[i].condition)
                            {
                                return false;
                            }
                        }

                        return true;
                    }
                }
            }

            return false;
        }

    }
}

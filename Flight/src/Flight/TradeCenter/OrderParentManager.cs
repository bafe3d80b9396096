/*
 * Keeps parent orders for the current user and trade date, each mapping broker account IDs to one
 * child order ID, and writes the whole list to a Base64-encoded JSON file after changes. The
 * static constructor loads that file once. Public methods then add parent orders, attach child
 * orders, look up parents by child or parent ID, and remove accounts or groups, all under one
 * lock. A child ID with at least three '|'-separated parts is held as a pending key. Once such an
 * ID has been seen, the class listens to the order center's change events, so a matching order
 * replaces the pending key with its real order ID.
 */
using Flight.Base;
using Flight.TradeCenter.DataCenter;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Flight.TradeCenter
{
    /// <summary>
    /// 母订单管理
    /// </summary>
    public class OrderParentManager
    {
        /// <summary>
        /// 临时存储，待处理订单映射的现价委托号
        /// </summary>
        private static ConcurrentDictionary<string, string> _tempOrderIDs = null;

        /// <summary>
        /// 文件名
        /// 交易日yyyyMMdd
        /// </summary>
        private static string FileName
        {
            get
            {
                // Rebuilt on every access from the trade date, so if the returned trade date
                // changes, later saves and loads use a new file named yyyyMMdd with no extension.
                string filePath = Path.Combine(FilePath, TradeDate.GetTradeDate().ToString("yyyyMMdd"));
                return filePath;
            }
        }

        /// <summary>
        /// 文件目录
        /// </summary>
        private static string FilePath
        {
            get
            {
                string root = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users");
                // Resolves to <base directory>/users/<user account>/multi/TD. The account is read
                // on each access, so it must be available when the class is first used.
                return System.IO.Path.Combine(root, InnerUser.GetUserAccount(), "multi", "TD");
            }
        }

        /// <summary>
        /// 本地最大OrderRef
        /// </summary>
        public static long OrderRef { get; private set; }

        /// <summary>
        /// 对象锁
        /// </summary>
        private static readonly object _objLock = new object();

        /// <summary>
        /// 母订单集合
        /// </summary>
        protected static List<ParentOrder> ParentOrders { get; private set; } = new List<ParentOrder>();

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static OrderParentManager()
        {
            // Runs once, on first use of the class, so the directory exists and the current trade
            // date's parent orders are in memory before any member runs. A failed load is only
            // logged.
            LoadFile();
        }

        /// <summary>
        /// 获取母单
        /// 根据子单号获取
        /// </summary>
        public static ParentOrder GetParentOrder(string orderID, string tradeGroupID = "")
        {
            if (string.IsNullOrEmpty(orderID))
            {
                return null;
            }

            lock (_objLock)
            {
                // Without a group ID every parent is searched; with one, only that group's parents
                // are searched.
                List<ParentOrder> parentOrders = ParentOrders;
                if (!string.IsNullOrEmpty(tradeGroupID))
                {
                    parentOrders = ParentOrders.FindAll(x => x.GroupID == tradeGroupID);
                }
                // Returns the first parent holding orderID as any account's child ID, or null when
                // none does. A pending 'a|b|c' key matches here only until it is converted.
                return parentOrders.Find(x => x.ChildOrderIDs.Values.Contains(orderID));
            }
        }

        /// <summary>
        /// 获取母单
        /// </summary>
        public static ParentOrder GetParentOrderByID(string parentOrderID)
        {
            lock (_objLock)
            {
                // Returns the first parent with exactly this ID, or null when none matches.
                return ParentOrders.Find(x => x.ParentOrderID == parentOrderID);
            }
        }

        /// <summary>
        /// 添加子订单
        /// </summary>
        /// <param name="parentOrderID">母单号</param>
        /// <param name="account">账户</param>
        /// <param name="orderID">报入订单号</param>
        public static void AddOrder(string parentOrderID, BrokerAccount account, string orderID)
        {
            //这里很有可能收到空的orderID,是成交单推过来引起的
            if (string.IsNullOrEmpty(orderID) || string.IsNullOrEmpty(parentOrderID))
            {
                return;
            }

            lock (_objLock)
            {
                try
                {
                    ParentOrder po = ParentOrders.Find(x => x.ParentOrderID == parentOrderID);
                    // An unknown parent, or an order ID already attached to it under any account,
                    // ends the method here. That also skips the pending-key tracking below.
                    if (po == null || po.ChildOrderIDs.Values.Contains(orderID))
                    {
                        return;
                    }

                    // Keyed by account, so a parent holds at most one child per account. A second
                    // Add for the same account throws, and the catch below logs it without saving.
                    po.ChildOrderIDs.Add(account.AccountID, orderID);
                    // Saves inside the lock so the file matches the list at this point.
                    SaveFile();
                }
                catch (Exception ex)
                {
                    LogHelper.Trade.LogInfo(account.AccountID + ":" + orderID);
                    LogHelper.Trade.LogError(ex.ToString());
                }
            }

            // Created on the first AddOrder that gets this far. Detaching the handler before
            // attaching it keeps it subscribed only once.
            if (_tempOrderIDs == null)
            {
                _tempOrderIDs = new ConcurrentDictionary<string, string>();
                DataCenterManger.OrderCenter.OrderDataChanged -= OrderCenter_OrderDataChanged;
                DataCenterManger.OrderCenter.OrderDataChanged += OrderCenter_OrderDataChanged;
            }
            // Reached only when the child was added or the add threw, not after the early returns
            // above.
            CheckOrderID(parentOrderID, orderID);
        }

        /// <summary>
        /// 添加母单
        /// </summary>
        public static void AddParentOrder(ParentOrder parentOrder)
        {
            if (parentOrder == null)
            {
                return;
            }

            lock (_objLock)
            {
                ParentOrder po = ParentOrders.Find(x => x.ParentOrderID == parentOrder.ParentOrderID);
                // A parent ID that is already present is ignored, so repeated calls keep the first
                // entry and its child orders.
                if (po != null)
                {
                    return;
                }

                // Only the group and parent IDs are copied; child orders on the argument are
                // dropped, and the stored parent starts with none.
                po = new ParentOrder
                {
                    GroupID = parentOrder.GroupID,
                    ParentOrderID = parentOrder.ParentOrderID,
                    ChildOrderIDs = new Dictionary<string, string>()
                };
                ParentOrders.Add(po);
                SaveFile();
            }
        }

        /// <summary>
        /// 添加OrderRef
        /// </summary>
        private static void OrderCenter_OrderDataChanged(BrokerAccount account, OrderInfo order)
        {
            // Events do nothing until at least one pending key has been recorded.
            if (_tempOrderIDs == null || _tempOrderIDs.Count == 0)
            {
                return;
            }

            ConvertOrderID(order);
        }

        /// <summary>
        /// 将现报的待转换成正式的委托编号
        /// </summary>
        private static void ConvertOrderID(OrderInfo order)
        {
            string requestID = string.Empty;
            string parentOrderID = string.Empty;

            // Keys are 'FrontID|SessionID|OrderRef', so '1|5|42' matches an order with FrontID 1,
            // SessionID "5" and OrderRef "42". The first matching key wins. The scan runs outside
            // the lock on the concurrent dictionary.
            foreach (string key in _tempOrderIDs.Keys)
            {
                string[] keyArr = key.Split('|');
                if (order.FrontID.ToString() == keyArr[0] && order.SessionID == keyArr[1] && order.OrderRef == keyArr[2])
                {
                    requestID = key;
                    parentOrderID = _tempOrderIDs[key];
                    break;
                }
            }
            // No pending key matches this order, so nothing changes.
            if (string.IsNullOrEmpty(requestID))
            {
                return;
            }

            lock (_objLock)
            {
                ParentOrder po = ParentOrders.Find(x => x.ParentOrderID == parentOrderID);
                if (po == null)
                {
                    return;
                }

                string tempOrderID;
                // The account's child ID is replaced only while it still equals the pending key. A
                // child that is already converted or different is left alone.
                if (po.ChildOrderIDs.TryGetValue(order.BrokerAccount.AccountID, out tempOrderID))
                {
                    if (tempOrderID == requestID)
                    {
                        po.ChildOrderIDs[order.BrokerAccount.AccountID] = order.OrderID;
                        SaveFile();
                    }
                }
            }
        }

        /// <summary>
        /// 检查main客户端现报订单，避免转换失败询报引起的
        /// </summary>
        private static void CheckOrderID(string parentOrderID, string orderID)
        {
            // Only IDs with at least three '|'-separated parts become pending keys; any other ID
            // is not tracked.
            if (orderID.Split('|').Count() < 3)
            {
                return;
            }
            // If the same key is added again, TryAdd keeps the parent recorded first.
            _tempOrderIDs.TryAdd(orderID, parentOrderID);
        }

        /// <summary>
        /// 移除账户
        /// </summary>
        public static void Remove(BrokerAccount account)
        {
            lock (_objLock)
            {
                bool isChanged = false;
                // Removes the account's child from every parent that has one.
                foreach (ParentOrder po in ParentOrders)
                {
                    if (po.ChildOrderIDs.ContainsKey(account.AccountID))
                    {
                        bool remove = po.ChildOrderIDs.Remove(account.AccountID);
                        // Turns true on the first successful removal and stays true, so the file
                        // is written once, and not at all when nothing was removed.
                        isChanged = !isChanged ? remove : isChanged;
                    }
                }

                if (isChanged)
                {
                    SaveFile();
                }
            }
        }

        /// <summary>
        /// 移除主订单
        /// </summary>
        public static void Remove(string groupID)
        {
            lock (_objLock)
            {
                // Drops every parent in the group, and the file is rewritten even when none
                // matched.
                ParentOrders.RemoveAll(x => x.GroupID == groupID);
                SaveFile();
            }
        }

        #region 本地记录
        /// <summary>
        /// 保存文件
        /// </summary>
        private static void SaveFile()
        {
            try
            {
                // Serializes the whole list and overwrites the trade date's file. Every caller in
                // this class holds _objLock, so writes do not interleave.
                string orderjson = JsonHelper.SerializeObjectByModel(ParentOrders);
                string orderjsonBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(orderjson));
                System.IO.File.WriteAllText(FileName, orderjsonBase64);
            }
            catch (Exception ex)
            {
                // A failed write is only logged, and the in-memory change stays, so the file can
                // lag until the next successful save.
                LogHelper.Trade.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// 加载本地文件
        /// </summary>
        private static void LoadFile()
        {
            try
            {
                // Creates the per-user directory first so the cleanup and later saves have a place
                // to work.
                if (!Directory.Exists(FilePath))
                {
                    Directory.CreateDirectory(FilePath);
                }

                if (!File.Exists(FileName))
                {
                    // History cleanup runs only when the current trade date has no file yet, and
                    // in that case there is nothing to load.
                    ClearHistoryFiles();
                    return;
                }

                string base64 = File.ReadAllText(FileName);
                // Reverses SaveFile, going from Base64 text to UTF-8 JSON to the list, and
                // replaces the empty startup list.
                ParentOrders = JsonHelper.DeserializeObjectByString<List<ParentOrder>>(Encoding.UTF8.GetString(Convert.FromBase64String(base64)));
                // OrderRef only grows, taking the largest parent ID read as a number. An empty
                // saved list makes Max throw; the catch logs it, and OrderRef stays unchanged.
                OrderRef = Math.Max(OrderRef, ParentOrders.Select(x => x.ParentOrderID.ToInt()).Max());
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// 清理历史文件
        /// </summary>
        /// <param name="saveDays">保留天数</param>
        private static void ClearHistoryFiles(int saveDays = 90)
        {
            foreach (string filePath in Directory.GetFiles(FilePath))
            {
                FileInfo fileInfo = new FileInfo(filePath);
                // Deletes any file in the directory last written more than saveDays ago; with the
                // default of 90, a file untouched for 91 days is removed.
                if (fileInfo.LastWriteTime < DateTime.Now.AddDays(saveDays * -1))
                {
                    fileInfo.Delete();
                }
            }
        }
        #endregion
    }
}

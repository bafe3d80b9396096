/*
 * Keeps an in-memory list of trade executions for each account. A full query to the trade caller
 * fills the list, and pushed single executions and batch notify messages amend it. Register
 * subscribes to a caller's events, waits, then runs an initial query, while UnRegister detaches
 * and drops that account's data. A full query replaces the account's list with a time-descending
 * copy, and a pushed execution is inserted at the front. All list reads and writes happen under
 * _objLock, and Get hands out deep copies. Subscribers receive a null trade when a whole list was
 * refreshed or a batch finished.
 */
#region [[ Referenced Namespaces ]]

using Flight.Base;
using Flight.TradeCore;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

#endregion [[ Referenced Namespaces ]]

namespace Flight.TradeCenter.DataCenter
{
    using ITradeCaller = Privotec.Interface.ITradeCaller;
    /// <summary>
    /// 成交主数据
    /// </summary>
    public class TransactionDataCenter : BaseDataCenter
    {
        /// <summary>
        /// 成交推送
        /// </summary>
        public event Action<BrokerAccount, TransactionInfo> TransactionDataChanged;

        /// <summary>
        /// Guards the per-account List contents: the concurrent dictionary only protects the
        /// mapping of account to list, not changes inside a list.
        /// </summary>
        private readonly object _objLock = new object();

        /// <summary>
        /// 成交数据
        /// </summary>
        private ConcurrentDictionary<BrokerAccount, List<TransactionInfo>> _transactionInfos = new ConcurrentDictionary<BrokerAccount, List<TransactionInfo>>();

        /// <summary>
        /// 构造
        /// </summary>
        public TransactionDataCenter() : base()
        {
            DataName = "TransactionData";
        }

        /// <summary>
        /// 账号绑定交易实例
        /// </summary>
        /// <param name="trader"></param>
        /// <returns></returns>
        public async Task Register(ITradeCaller trader)
        {
            trader.OnTransactionChanged += TradeAdapter_OnTradeChanged;
            trader.Notify += TradeAdapter_Notify;
            trader.OnConnected += TradeAdapter_OnConnected;

            // The account stays marked as not initialised until the delayed Init query below
            // finishes, and is then set to true.
            InitedAccounts.Add(trader.BrokerAccount, false);

            await Task.Delay(2000);
            await Request(trader.BrokerAccount, "Init", true).ConfigureAwait(false);

            InitedAccounts[trader.BrokerAccount] = true;
        }

        /// <summary>
        /// 取消交易实例绑定
        /// </summary>
        /// <param name="trader"></param>
        public void UnRegister(ITradeCaller trader)
        {
            trader.OnTransactionChanged -= TradeAdapter_OnTradeChanged;
            trader.Notify -= TradeAdapter_Notify;
            trader.OnConnected -= TradeAdapter_OnConnected;

            if (InitedAccounts.ContainsKey(trader.BrokerAccount))
                InitedAccounts.Remove(trader.BrokerAccount);

            //移除相关内存数据
            _transactionInfos.TryRemove(trader.BrokerAccount, out var _);
        }

        #region [事件处理]
        private async void TradeAdapter_OnConnected(BrokerAccount account, string address)
        {
            //1000会被夜盘切换干扰到
            await Task.Delay(3500);

            // The query is not awaited, so the handler returns as soon as the request starts.
            Request(account, "OnConnected");
        }

        private void TradeAdapter_Notify(BrokerAccount account, TradeMsg msg)
        {
            if (msg == null) return;

            // Only OnTransaction messages are handled; other message types are ignored.
            if (msg.MsgType == TradeMsgType.OnTransaction)
            {
                var transactionInfos = msg.Data as List<TransactionInfo>;

                if (transactionInfos == null || transactionInfos.Count == 0)
                    return;

                lock (_objLock)
                {
                    foreach (var info in transactionInfos)
                    {
                        if (_transactionInfos.TryGetValue(account, out var values))
                        {
                            // A batch only enriches executions already held, matched by
                            // ExecutionID alone; executions not yet stored are skipped, not added.
                            var transactionInfo = values.Find(x => x.ExecutionID == info.ExecutionID);
                            if (transactionInfo != null)
                            {
                                // CloseProfit is filled only for non-open offsets and only while
                                // still zero, so a nonzero value is never overwritten, whereas Fee
                                // is replaced every time; both are rounded to two decimals, e.g.
                                // 3.456 becomes 3.46.
                                if (transactionInfo.Offset != Offset.Open && transactionInfo.CloseProfit == 0)
                                    transactionInfo.CloseProfit = Math.Round(info.CloseProfit, 2);
                                transactionInfo.Fee = Math.Round(info.Fee, 2);
                            }
                        }
                    }
                }

                // Listeners are notified once, with a null trade, when the last message of the
                // batch arrives.
                if (msg.IsLast)
                    TransactionDataChanged?.Invoke(account, null);
            }
        }

        private void TradeAdapter_OnTradeChanged(BrokerAccount account, TransactionInfo trade)
        {
            lock (_objLock)
            {
                if (_transactionInfos.TryGetValue(account, out var values))
                {
                    // Duplicates are detected by ExecutionID plus OrderSide, so the same ID with a
                    // different side is stored as a separate entry; a repeat returns before any
                    // notification or re-query.
                    var orderInfo = values.Find(x => x.ExecutionID == trade.ExecutionID && x.OrderSide == trade.OrderSide);
                    if (orderInfo != null)
                        return;
                }
                else
                {
                    // The first push for an account creates an empty list so the insert below has
                    // a target.
                    _transactionInfos.TryAdd(account, new List<TransactionInfo>());
                }
                // Inserting at index 0 keeps the newest execution first, matching the descending
                // order a full query produces.
                trade.BrokerAccount = account;

                //在数据源处添加
                _transactionInfos[account].Insert(0, trade);
            }

            //通知
            TransactionDataChanged?.Invoke(account, trade);

            //有成交信息推送过来后且是回报驱动的，主动再请求一次 防止这里面有成交信息没有显示
            if (TradeCallerManager.Get(account) != null)
            {
                // For RTN counters every new push is followed by a full query, whose result then
                // replaces the whole list.
                if (TradeCallerManager.Get(account).CounterType == CounterType.RTN)
                    Request(account, "TradeAdapter_OnTradeChanged");
            }
        }
        #endregion [事件处理]

        #region [请求数据]

        /// <summary>
        /// 请求成交数据
        /// </summary>
        public async Task Request(BrokerAccount account, string source, bool init = false)
        {
            if (!CheckRequest(account, source, init, out var trader))
                return;

            //开始加载为防止一些冲突，直接请求也跳出
            LogHelper.Trade.LogWhenInnerUser($"{account.AccountID} Begin request TradeInfo from {source}");

            var result = await trader.GetTransactionInfo();
            // On an error result the stored list is left as it was and no notification is sent.
            if (result.IsError)
            {
                LogHelper.Trade.LogError($"{account.AccountID} Request TradeInfo Error:{result.ErrorMsg}");
                return;
            }
            ProcessTransactionInfos(account, result.Data);
        }

        /// <summary>
        /// 组装查询成交数据，处理
        /// </summary>
        /// <param name="account"></param>
        /// <param name="data"></param>
        private void ProcessTransactionInfos(BrokerAccount account, List<TransactionInfo> data)
        {
            // Null data changes nothing, but an empty list replaces the stored one and still
            // notifies.
            if (data == null)
                return;

            List<TransactionInfo> transactionInfos = new List<TransactionInfo>();
            foreach (var item in data)
            {
                item.BrokerAccount = account;
                transactionInfos.Add(item);
            }

            //以执行时间降序排序
            transactionInfos = transactionInfos.OrderByTimeDesc();

            //保存服务端交易信息 修改原来的数据源，这样收到通知之后访问是服务器的数据
            lock (_objLock)
            {
                // The list is replaced wholesale, so pushed executions absent from the query
                // result are dropped.
                _transactionInfos.AddOrUpdate(account, transactionInfos, (key, value) => transactionInfos);
            }

            //通知更新
            TransactionDataChanged?.Invoke(account, null);
        }
        #endregion [请求数据]

        #region [获取数据]
        /// <summary>
        /// 获取账户成交
        /// </summary>
        public List<TransactionInfo> Get(List<BrokerAccount> accounts)
        {
            List<TransactionInfo> allData = new List<TransactionInfo>();
            foreach (var account in accounts)
            {
                // Accounts with no stored list are skipped; results are concatenated in the order
                // the accounts are given.
                if (!_transactionInfos.ContainsKey(account))
                    continue;

                var values = Get(account);
                allData.AddRange(values);
            }
            return allData;
        }

        /// <summary>
        /// 获取账户成交
        /// </summary>
        public List<TransactionInfo> Get(BrokerAccount account)
        {
            // A null account yields an empty list instead of a lookup.
            if (account == null)
                return new List<TransactionInfo>();

            List<TransactionInfo> copyData = new List<TransactionInfo>();
            if (_transactionInfos.TryGetValue(account, out var values))
            {
                lock (_objLock)
                {
                    // Copies are taken under the lock, so callers cannot alter stored entries or
                    // see a list mid-update.
                    values.ForEach(x => copyData.Add(x.DeepCopy()));
                }
            }
            return copyData;
        }
        #endregion [获取数据]
    }
}

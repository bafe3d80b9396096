/*
 * Keeps a per-account cache of positions and position details fetched from trade counters, and
 * keeps their profit, market value and frozen quantities current between fetches. Register hooks a
 * trader's order, trade, exercise and connect events, and those events call Request. Request
 * fetches plain or combination positions, merges them into the cache under _objLock, reprices them
 * from cached quotes, raises PositionUpdatedNotify and subscribes quotes for the symbols and
 * option underlyings. Each quote push reprices the cached positions that match it and, in trading
 * time, hands snapshots to the asset center. Inserted or cancelled close orders adjust frozen and
 * today-enable counts locally, without a fetch.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flight.Base;
using Jalsavan.Sdk;
using Flight.TradeCore;
using Flight.Quote;
using Privotec.Util;
using Flight.Sdk.Condition;
using Flight.Sdk;
using VarietyInfo = Flight.Base.VarietyInfo;

namespace Flight.TradeCenter.DataCenter
{
    using ITradeCaller = Privotec.Interface.ITradeCaller;
    public class PositionDataCenter : BaseDataCenter, IDisposable
    {
        /// <summary>
        /// Raised after a fetch is merged and after a close order adjusts quantities locally. It
        /// carries a deep-copied snapshot of the account's whole cached list.
        /// </summary>
        public event Action<BrokerAccount, List<PositionInfo>> PositionUpdatedNotify;
        /// <summary>
        /// Raised for every accepted quote, even when nothing matched. It carries the quote's
        /// symbol and the cached PositionInfo objects themselves that were repriced, not copies.
        /// </summary>
        public event Action<string, List<PositionInfo>> PositionProfitUpdated;
        /// <summary>
        /// An account's position details after a detail fetch (the whole cached list).
        /// </summary>
        public event Action<BrokerAccount, List<PositionDetail>> PositionDetailUpdatedNotify;
        /// <summary>
        /// Option positions whose dollar greeks changed. No code computes dollar greeks
        /// (nothing writes PositionInfo.OptionInfo's greeks), so nothing raises it yet.
        /// </summary>
        public event Action<List<PositionInfo>> PositionDollarGreekUpdated;

        /// <summary>
        /// The dictionaries are concurrent, but their List values are not. Merging, copying,
        /// repricing and local quantity changes on those lists take this lock.
        /// </summary>
        private readonly object _objLock = new object();
        /// <summary>
        /// Per account, one list that mixes plain and combination positions. A plain fetch replaces
        /// only the plain entries and a combination fetch replaces only the combination entries.
        /// </summary>
        ConcurrentDictionary<BrokerAccount, List<PositionInfo>> _positionInfos = new ConcurrentDictionary<BrokerAccount, List<PositionInfo>>();
        /// <summary>
        /// Per account position details, merged by UpdatePositionDetails and read as deep copies by
        /// GetPositionDetail.
        /// </summary>
        ConcurrentDictionary<BrokerAccount, List<PositionDetail>> _positionDetails = new ConcurrentDictionary<BrokerAccount, List<PositionDetail>>();

        /// <summary>
        /// Accounts whose combination positions have been fetched successfully at least once. While
        /// an account is absent here, each combination Request is sent with init forced to true.
        /// </summary>
        readonly Dictionary<BrokerAccount, bool> _arbitrageInitedAccounts = new Dictionary<BrokerAccount, bool>();
        /// <summary>
        /// Per account, the tracked combination order IDs with their remaining unfilled quantity.
        /// An entry is added on Inserted, reduced by each trade, and dropped when it reaches zero
        /// or below or when the order is AllCancelled.
        /// </summary>
        readonly Dictionary<BrokerAccount, Dictionary<string, int>> _arbitrageOrderIdsAccounts = new Dictionary<BrokerAccount, Dictionary<string, int>>();
        /// <summary>
        /// Subscriber ID passed to QuoteRequestSub. It is overwritten on every Register.
        /// </summary>
        int _subQuoteID;
        /// <summary>
        /// Keeps the ReadyDataed handler from being attached more than once across several Register
        /// calls. Dispose resets it.
        /// </summary>
        bool _subQuote;

        /// <summary>
        /// The order-center subscription is made here, so DataCenterManger.OrderCenter must already
        /// exist when this object is built.
        /// </summary>
        public PositionDataCenter()
        {
            DataName = "PositionData";
            DataCenterManger.OrderCenter.OnEffectOrderChanged += OnEffectOrderChanged;
        }

        /// <summary>
        /// The account is first marked not inited, then an awaited init fetch runs, and only after
        /// it does the account become inited. Event handlers are attached before the fetch, so
        /// trades that arrive meanwhile already trigger their own Requests.
        /// </summary>
        public async Task Register(ITradeCaller trader)
        {
            if (!_subQuote)
            {
                QuoteManager.Instance.ReadyDataed += OnDepthMarketEventHandler;
                _subQuote = true;
            }
            trader.OnOrderChanged += TradeAdapter_OnOrderChanged;
            trader.OnTransactionChanged += TradeAdapter_OnTradeChanged;
            trader.OnExecOrderChanged += TradeAdapter_OnExecOrderChanged;
            trader.OnConnected += TradeAdapter_OnConnected;
            _subQuoteID = QuoteManager.Instance.InstanceID;
            InitedAccounts.Add(trader.BrokerAccount, false);
            // Plain positions with an asset refresh skipped and init set to true, which
            // CheckRequest receives.
            await Request(trader.BrokerAccount, "Init", false, false, true).ConfigureAwait(false);
            InitedAccounts[trader.BrokerAccount] = true;
        }

        /// <summary>
        /// Detaches this trader's handlers and drops every piece of per-account state, so later
        /// quotes no longer reprice this account. Quote subscriptions made by SubQuote are left as
        /// they are.
        /// </summary>
        public void UnRegister(ITradeCaller trader)
        {
            trader.OnOrderChanged -= TradeAdapter_OnOrderChanged;
            trader.OnTransactionChanged -= TradeAdapter_OnTradeChanged;
            trader.OnExecOrderChanged -= TradeAdapter_OnExecOrderChanged;
            trader.OnConnected -= TradeAdapter_OnConnected;
            if (InitedAccounts.ContainsKey(trader.BrokerAccount))
            {
                InitedAccounts.Remove(trader.BrokerAccount);
            }
            if (_arbitrageInitedAccounts.ContainsKey(trader.BrokerAccount))
            {
                _arbitrageInitedAccounts.Remove(trader.BrokerAccount);
            }
            if (_arbitrageOrderIdsAccounts.ContainsKey(trader.BrokerAccount))
            {
                _arbitrageOrderIdsAccounts.Remove(trader.BrokerAccount);
            }
            List<PositionInfo> res;
            _positionInfos.TryRemove(trader.BrokerAccount, out res);
            List<PositionDetail> positionDetails;
            _positionDetails.TryRemove(trader.BrokerAccount, out positionDetails);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the shared quote-ready handler is detached here. Per-trader handlers are detached
        /// by UnRegister.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            QuoteManager.Instance.ReadyDataed -= OnDepthMarketEventHandler;
            _subQuote = false;
        }

        #region Publish
        //获取持仓明细
        public List<PositionDetail> GetPositionDetail(List<BrokerAccount> accounts)
        {
            // Concatenates deep copies for each listed account that has cached details. Accounts
            // that are absent are skipped, so an empty or unknown list gives an empty result.
            List<PositionDetail> result = new List<PositionDetail>();
            foreach (BrokerAccount account in accounts)
            {
                if (!_positionDetails.ContainsKey(account))
                {
                    continue;
                }
                List<PositionDetail> positionDetails = GetPositionDetail(account);
                result.AddRange(positionDetails);
            }
            return result;
        }
        public List<PositionInfo> Get(List<BrokerAccount> accounts)
        {
            // Same as the detail version: deep copies per known account, concatenated in the order
            // of the accounts passed in.
            List<PositionInfo> result = new List<PositionInfo>();
            foreach (BrokerAccount account in accounts)
            {
                if (!_positionInfos.ContainsKey(account))
                {
                    continue;
                }
                List<PositionInfo> positions = Get(account);
                result.AddRange(positions);
            }
            return result;
        }

        public List<PositionInfo> Get(BrokerAccount account = null)
        {
            // A null account falls back to the main trader's account. With no main trader the
            // result is an empty list rather than an exception.
            if (account == null)
            {
                if (TradeCallerManager.Main == null)
                {
                    return new List<PositionInfo>();
                }
                account = TradeCallerManager.Main.BrokerAccount;
            }
            List<PositionInfo> copyData = new List<PositionInfo>();
            List<PositionInfo> data;
            if (_positionInfos.TryGetValue(account, out data))
            {
                // The copy is taken under the lock because merges and order adjustments change
                // these same list instances. Callers can edit the result without touching the
                // cache.
                lock (_objLock)
                {
                    data.ForEach(x => copyData.Add(x.DeepCopy()));
                }
            }
            return copyData;
        }

        //获取账部持仓明细
        public List<PositionDetail> GetPositionDetail(BrokerAccount account = null)
        {
            // Same fallback as Get: a null account means the main trader's account, or an empty
            // list when there is none.
            if (account == null)
            {
                if (TradeCallerManager.Main == null)
                {
                    return new List<PositionDetail>();
                }
                account = TradeCallerManager.Main.BrokerAccount;
            }
            List<PositionDetail> copyData = new List<PositionDetail>();
            List<PositionDetail> data;
            if (_positionDetails.TryGetValue(account, out data))
            {
                lock (_objLock)
                {
                    data.ForEach(x => copyData.Add(x.DeepCopy()));
                }
            }
            return copyData;
        }
        #endregion

        #region Event

        //每次登录/登出都以之前重连时的请求为依据，所以这里不用把相应账户虚拟持仓暂时剔除。
        async void TradeAdapter_OnConnected(BrokerAccount account, string address)
        {
            // Waits 2500 ms after a reconnect before fetching plain positions. The returned Task
            // is not awaited.
            await Task.Delay(2500);
            Request(account, "OnConnected");
        }

        void TradeAdapter_OnExecOrderChanged(BrokerAccount account, ExecOrderInfo execOrder)
        {
            // Only the terminal exercise statuses Done and Done_Fail refetch positions. They also
            // request an asset refresh.
            if (execOrder.Status == ExecOrderStatus.Done || execOrder.Status == ExecOrderStatus.Done_Fail)
            {
                Request(account, "OnExecOrderChanged", true, false);
            }
        }

        void TradeAdapter_OnTradeChanged(BrokerAccount account, TransactionInfo trade)
        {
            // Every trade refetches plain positions and assets, whatever order it belongs to.
            Request(account, "OnTradeChanged", true, false);

            Dictionary<string, int> dicArbitrageOrder;
            int arbitrageQuantity;
            // A trade on a tracked combination order also refetches combination positions and
            // lowers the remaining quantity. For example, tracked 5 and a fill of 3 leaves 2, and
            // a later fill of 2 leaves 0, which removes the entry.
            if (_arbitrageOrderIdsAccounts.TryGetValue(account, out dicArbitrageOrder)
                && dicArbitrageOrder.TryGetValue(trade.OrderID, out arbitrageQuantity))
            {
                Request(account, "OnTradeChanged Arbitrage", false, true);
                dicArbitrageOrder[trade.OrderID] = arbitrageQuantity - trade.Volume;
                if (dicArbitrageOrder[trade.OrderID] <= 0)
                {
                    dicArbitrageOrder.Remove(trade.OrderID);
                }
            }
            else if (trade.Offset != Offset.Open && trade.Offset != Offset.OpenByCombine)
            {
                RefreshArbitragePosition(account, trade);
            }

            Code_F code = new Code_F(trade.Symbol);
            // Option trades report code 114 to CbasCenter along with the offset's description.
            if (code.ProductClass == ProductClass.Options)
            {
                CbasCenter.SendCbas(114, Sdk.FKeyInput.TradeCenter, Sdk.FMouseInput.TradeList, new string[] { trade.Offset.GetEnumDescription(), "期权成交" });
            }
        }

        void TradeAdapter_OnOrderChanged(BrokerAccount account, OrderInfo order)
        {
            // PendingCancel for any product triggers a plain refetch. Beyond that, only
            // combination orders are handled here.
            if (order.Status == OrderStatus.PendingCancel)
            {
                Request(account, "OnOrderChangedPendingCancel");
                return;
            }
            if (order.ProductClass != ProductClass.Combination)
            {
                return;
            }
            // Inserted records the full Quantity once per order ID, so a repeated Inserted for the
            // same ID does not reset a quantity that fills have already reduced.
            if (order.Status == OrderStatus.Inserted)
            {
                Dictionary<string, int> dicArbitrageOrder;
                if (!_arbitrageOrderIdsAccounts.TryGetValue(account, out dicArbitrageOrder))
                {
                    // The first combination order for the account creates its inner dictionary.
                    _arbitrageOrderIdsAccounts[account] = new Dictionary<string, int>();
                    _arbitrageOrderIdsAccounts[account][order.OrderID] = order.Quantity;
                }
                else if (!dicArbitrageOrder.ContainsKey(order.OrderID))
                {
                    dicArbitrageOrder[order.OrderID] = order.Quantity;
                }
            }
            else if (order.Status == OrderStatus.AllCancelled)
            {
                // AllCancelled stops tracking, so fills reported afterwards go through
                // RefreshArbitragePosition instead.
                Dictionary<string, int> dicArbitrageOrder;
                if (_arbitrageOrderIdsAccounts.TryGetValue(account, out dicArbitrageOrder)
                    && dicArbitrageOrder.ContainsKey(order.OrderID))
                {
                    dicArbitrageOrder.Remove(order.OrderID);
                }
            }
        }

        public void OnEffectOrderChanged(BrokerAccount account, OrderInfo order)
        {
            // Open and OpenByCombine orders release nothing and are ignored. Only close orders
            // change frozen quantities.
            if (order.Offset == Offset.Open || order.Offset == Offset.OpenByCombine)
            {
                return;
            }
            //第一阶段兼容UFX要求
            if (TradeCallerManager.Get(account).CounterType == CounterType.UFX)
            {
                // UFX counters are refetched instead of adjusted locally. Combination orders
                // refetch combination positions and all other orders refetch plain positions.
                Request(account, "OnEffectOrderChanged UFX", false, order.ProductClass == ProductClass.Combination);
                return;
            }
            if (order.Status == OrderStatus.Inserted || order.Status == OrderStatus.AllCancelled)
            {
                // Subscribers are notified only if at least one matching cached position was found
                // and adjusted.
                if (!UpdatePositionInfo(account, order))
                {
                    return;
                }
                var handle = PositionUpdatedNotify;
                handle?.Invoke(account, Get(account));
            }
        }


        #endregion
        #region PublicAccount
        public async Task Request(BrokerAccount account, string source)
        {
            // Plain positions without an asset refresh.
            await Request(account, source, false, false).ConfigureAwait(false);
        }
        public async Task Request(BrokerAccount account, string source, bool requestArbitrage)
        {
            // No asset refresh. requestArbitrage chooses whether combination or plain positions
            // are fetched.
            await Request(account, source, false, requestArbitrage).ConfigureAwait(false);
        }

        //更新持仓成本，userName+字符串，防止MORNITOR 号户名配置错误。
        public async Task Request(BrokerAccount account, string source, bool requestAsset, bool requestArbitrage, bool init = false)
        {
            // Plain and combination requests for one account get distinct keys, the unique account
            // ID followed by "True" or "False", so CheckRequest treats them separately.
            string key = account.GetUniqueAccountID() + requestArbitrage.ToString();
            // Until a combination fetch has succeeded for this account, combination requests go
            // out with init set to true.
            if (requestArbitrage && !_arbitrageInitedAccounts.TryGetValue(account, out bool _))
            {
                init = true;
            }
            // CheckRequest in the base class decides whether this fetch proceeds and supplies the
            // trader. When it refuses, nothing is updated or raised.
            if (!CheckRequest(account, source, init, out TradeCaller trader, key))
            {
                return;
            }

            LogHelper.Trade.LogWhenInnerUser($"{account.AccountID} Request Position from {source ?? ""} needArbitrage {requestArbitrage}");
            ResultInfo<List<PositionInfo>> resultInfo = await trader.GetPositionInfo(true, requestArbitrage);

            // On error the cache and subscribers are left untouched. CheckError may schedule a
            // retry.
            if (resultInfo.IsError)
            {
                CheckError(account, requestArbitrage, resultInfo);
                return;
            }
            if (requestArbitrage)
            {
                // Set only after a successful fetch, so a failed first combination fetch keeps
                // init forced on the next attempt.
                _arbitrageInitedAccounts[account] = true;
            }

            // Merges the fetch and returns the fetched list, which holds only these new rows and
            // not the whole cache.
            List<PositionInfo> positions = UpdatePositionInfos(account, source, requestArbitrage, resultInfo);
            if (requestAsset)
            {
                DataCenterManger.AssestCenter.Request(account, "RequestPosition", false);
            }
            // Handler exceptions are caught and logged so quote subscription and the later steps
            // still run.
            try
            {
                var handle = PositionUpdatedNotify;
                handle?.Invoke(account, Get(account));
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(account.AccountID + "PositionUpdatedNotify Error:" + ex.ToString());
            }
            // Subscribes quotes only for the symbols just fetched.
            SubQuote(positions);

            //持仓更新清楚相应单边条件单
            if (!requestArbitrage)
            {
                StopOrderOp.RemoveAutoWhenPositionChanged(account, positions);
            }
            // Code 113 is reported to CbasCenter when the fetched list holds any option.
            if (positions.Exists(x => x.ProductClass == ProductClass.Options))
            {
                CbasCenter.SendCbas(113, Sdk.FKeyInput.TradeCenter, Sdk.FMouseInput.TradeList, new string[] { "期权持仓", "持仓" });
            }
        }

        public async Task UpdatePositionDetails(BrokerAccount account)
        {
            // Asks the account's trader for details. This path does not go through CheckRequest.
            ResultInfo<List<PositionDetail>> resultInfo = await TradeCallerManager.Get(account).GetPositionDetail(true);
            if (resultInfo.IsError)
            {
                CheckError(account, false, resultInfo);
                return;
            }
            // Merged with requestArbitrage false, so cached non-combination details are replaced.
            UpdatePositionDetails(account, false, resultInfo);
            PositionDetailUpdatedNotify?.Invoke(account, GetPositionDetail(account));
        }

        /// <summary>
        /// Fetches the account's positions from its counter, then returns the cached list.
        /// </summary>
        public async Task<List<PositionInfo>> GetAndRequest(BrokerAccount account)
        {
            // If CheckRequest refuses or the fetch fails, this still returns whatever is cached.
            await Request(account, nameof(GetAndRequest)).ConfigureAwait(false);
            return Get(account);
        }
        #endregion
        #region Private

        void CheckError(BrokerAccount account, bool requestArbitrage, ResultInfo<List<PositionInfo>> result)
        {
            // ErrorNo -3 schedules one retry on a pool thread after 3000 ms, without an asset
            // refresh. A retry that fails with -3 schedules another. Other errors are only logged.
            if (result.ErrorNo == -3)
            {
                Task.Run(async () =>
                {
                    await Task.Delay(3000);
                    Request(account, "Retry Position", false, requestArbitrage);
                });
            }
            LogHelper.Trade.LogError(account.AccountID + " Request Position Error:" + result.ErrorMsg);
        }
        void CheckError(BrokerAccount account, bool requestArbitrage, ResultInfo<List<PositionDetail>> result)
        {
            // The detail variant also schedules a position Request with the same flag, not a
            // detail fetch.
            if (result.ErrorNo == -3)
            {
                Task.Run(async () =>
                {
                    await Task.Delay(3000);
                    Request(account, "Retry Position", false, requestArbitrage);
                });
            }
            LogHelper.Trade.LogError(account.AccountID + " Request Position Error:" + result.ErrorMsg);
        }

        List<PositionInfo> UpdatePositionInfos(BrokerAccount account, string source, bool requestArbitrage, ResultInfo<List<PositionInfo>> result)
        {
            // A null Data is treated as empty. Rows are sorted by symbol and stamped with the
            // account before they are merged.
            List<PositionInfo> positions = result.Data ?? new List<PositionInfo>();
            positions = positions.OrderBy(x => x.Symbol).ToList();
            positions.ForEach(x => x.BrokerAccount = account);
            LogInfo(positions, account, source ?? "", requestArbitrage);

            lock (_objLock)
            {
                List<PositionInfo> positionsOld;
                // For an existing account only the fetched kind is replaced, and only rows of that
                // kind are added from the fetch. For example, cached {A, X-combo} plus a plain
                // fetch of {A', B} gives {X-combo, A', B}.
                if (_positionInfos.TryGetValue(account, out positionsOld))
                {
                    if (requestArbitrage)
                    {
                        // Combination frozen counts are recomputed from pending orders before the
                        // rows enter the cache.
                        UpdateCombinePositionFrozen(account, positions);
                    }
                    positionsOld.RemoveAll(x => requestArbitrage ? x.ProductClass == ProductClass.Combination : x.ProductClass != ProductClass.Combination);
                    positionsOld.AddRange(positions.FindAll(x => requestArbitrage ? x.ProductClass == ProductClass.Combination : x.ProductClass != ProductClass.Combination));
                }
                else
                {
                    // On the first fetch the whole fetched list, both kinds, becomes the cache
                    // entry itself.
                    _positionInfos.TryAdd(account, positions);
                }
                // Reprices only the fetched rows. These are the same objects now held in the
                // cache.
                UpdateProfit(positions, account);
            }
            return positions;
        }

        List<PositionDetail> UpdatePositionDetails(BrokerAccount account, bool requestArbitrage, ResultInfo<List<PositionDetail>> result)
        {
            // Same preparation as positions: null becomes empty, rows are sorted by symbol and
            // stamped with the account.
            List<PositionDetail> positions = result.Data ?? new List<PositionDetail>();
            positions = positions.OrderBy(x => x.Symbol).ToList();
            positions.ForEach(x => x.BrokerAccount = account);
            lock (_objLock)
            {
                List<PositionDetail> positionsOld;
                if (_positionDetails.TryGetValue(account, out positionsOld))
                {
                    // Removes cached details of the fetched kind, then appends every fetched
                    // detail without filtering by kind.
                    positionsOld.RemoveAll(x => requestArbitrage ? x.ProductClass == ProductClass.Combination : x.ProductClass != ProductClass.Combination);
                    positionsOld.AddRange(positions);
                }
                else
                {
                    _positionDetails.TryAdd(account, positions);
                }
                UpdateDetailProfit(positions, account);
            }
            return positions;
        }

        void SubQuote(List<PositionInfo> positions)
        {
            // Collects each position's symbol and, for options whose TargetContract is not IsBad,
            // the underlying. The two lists are subscribed with the same handler.
            List<Code_F> codes = new List<Code_F>();
            List<Code_F> underlyingCodes = new List<Code_F>();
            foreach (PositionInfo pos in positions)
            {
                Code_F code = new Code_F(pos.Symbol);
                codes.Add(code);
                if (code.ProductClass == ProductClass.Options && !code.TargetContract.IsBad)
                {
                    underlyingCodes.Add(code.TargetContract);
                }
            }
            QuoteManager.Instance.QuoteRequestSub(_subQuoteID, codes, OnDepthMarketEventHandler);
            QuoteManager.Instance.QuoteRequestSub(_subQuoteID, underlyingCodes, OnDepthMarketEventHandler);
        }

        void OnDepthMarketEventHandler(string symbol, QuoteInfo quote)
        {
            // Drops pushes with an empty symbol, a null quote or a NaN last price before any
            // repricing.
            if (string.IsNullOrEmpty(symbol) || quote == null || double.IsNaN(quote.LastPrice))
            {
                return;
            }
            OnQuoteChanged(symbol, quote);
        }

        void OnQuoteChanged(string symbol, QuoteInfo quote)
        {
            // varietyInfo stays null when the variety code is not registered in VarietyManager.
            List<PositionInfo> updatePositions = new List<PositionInfo>();
            VarietyInfo varietyInfo;
            Code_F code = new Code_F(symbol);
            VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out varietyInfo);

            // Reprices every account's cached positions for this symbol under the lock. Profit
            // subscribers are notified even when nothing matched.
            UpdateProfitByQuote(symbol, quote, varietyInfo, ref updatePositions);
            PositionProfitUpdated?.Invoke(symbol, updatePositions);

            // Asset updates go out only when IsTradingTime holds for the variety with the
            // arguments 10 and 10. Repricing above happens in any case.
            if (!TradeTimeServer.IsTradingTime(varietyInfo, 10, 10))
            {
                return;
            }

            Dictionary<BrokerAccount, List<PositionInfo>> tempDic = new Dictionary<BrokerAccount, List<PositionInfo>>();
            lock (_objLock)
            {
                // Each account holding the symbol gets a deep copy of its entire list, taken under
                // the lock. The asset center is then called outside the lock with these snapshots.
                foreach (KeyValuePair<BrokerAccount, List<PositionInfo>> p in _positionInfos)
                {
                    if (p.Value.Find(x => x.Symbol == symbol) != null)
                    {
                        tempDic.Add(p.Key, p.Value.Select(x => x.DeepCopy()).ToList());
                    }
                }
            }
            foreach (var item in tempDic)
            {
                DataCenterManger.AssestCenter.UpdateAssetInfo(item.Key, item.Value);
            }
        }

        public void UpdateDetailProfitByQuote(string symbol, QuoteInfo quote, VarietyInfo varietyInfo, ref List<PositionDetail> updatePositions)
        {
            // Scans every account's details for the symbol. Only those that
            // UpdateProfitDetailByQuote accepted are appended to the caller's list.
            lock (_objLock)
            {
                foreach (List<PositionDetail> positions in _positionDetails.Values)
                {
                    foreach (PositionDetail position in positions)
                    {
                        if (position.Symbol != symbol)
                        {
                            continue;
                        }
                        if (UpdateProfitDetailByQuote(position, quote, varietyInfo, position.BrokerAccount))
                        {
                            updatePositions.Add(position);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-prices the symbol's position details by its latest cached quote.
        /// </summary>
        public void UpdateDetailProfitByQuote(string symbol)
        {
            // Needs a cached quote for the symbol, otherwise nothing changes. The collected list
            // is discarded, so the effect is only on the cached details.
            if (string.IsNullOrEmpty(symbol) || !QuoteManager.Instance.GetQuoteInfo(symbol, out QuoteInfo quote))
            {
                return;
            }
            VarietyManager.VarietyInfos.TryGetValue(new Code_F(symbol).GetVarietyCode(), out VarietyInfo varietyInfo);
            var updated = new List<PositionDetail>();
            UpdateDetailProfitByQuote(symbol, quote, varietyInfo, ref updated);
        }

        void UpdateProfitByQuote(string symbol, QuoteInfo quote, VarietyInfo varietyInfo, ref List<PositionInfo> updatePositions)
        {
            // Same scan as the detail version, over positions. The appended objects are the cached
            // ones, not copies.
            lock (_objLock)
            {
                foreach (List<PositionInfo> positions in _positionInfos.Values)
                {
                    foreach (PositionInfo position in positions)
                    {
                        if (position.Symbol != symbol)
                        {
                            continue;
                        }
                        if (UpdateProfitByQuote(position, quote, varietyInfo, position.BrokerAccount))
                        {
                            updatePositions.Add(position);
                        }
                    }
                }
            }
        }

        void UpdateProfit(List<PositionInfo> positions, BrokerAccount account)
        {
            // Reprices from quotes already cached in QuoteManager. Positions with no cached quote
            // keep the values the counter returned.
            QuoteInfo quote;
            foreach (PositionInfo position in positions)
            {
                if (!QuoteManager.Instance.GetQuoteInfo(position.Symbol, out quote))
                {
                    continue;
                }
                Code_F code = new Code_F(position.Symbol);
                VarietyInfo varietyInfo;
                VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out varietyInfo);
                UpdateProfitByQuote(position, quote, varietyInfo, account);
            }
        }


        void UpdateDetailProfit(List<PositionDetail> positions, BrokerAccount account)
        {
            // Detail counterpart of UpdateProfit. Details with no cached quote keep the counter's
            // values.
            QuoteInfo quote;
            foreach (PositionDetail position in positions)
            {
                if (!QuoteManager.Instance.GetQuoteInfo(position.Symbol, out quote))
                {
                    continue;
                }
                Code_F code = new Code_F(position.Symbol);
                VarietyInfo varietyInfo;
                VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out varietyInfo);
                UpdateProfitDetailByQuote(position, quote, varietyInfo, account);
            }
        }

        public bool UpdateProfitDetailByQuote(PositionDetail position, QuoteInfo quote, VarietyInfo variety, BrokerAccount account)
        {
            //只会随着成交更新，不做change推送。
            position.PositionInfoEx.FundRatio = position.Margin.Divide(DataCenterManger.AssestCenter.Get(account).CurrentBalance, 0);
            if (quote == null)
            {
                return false;
            }
            // SettlementPx is used when UseSettlementPx holds and it is a number; otherwise
            // LastPrice is used. A NaN price, or a zero price on a non-combination, leaves the
            // detail unchanged.
            double price = UseSettlementPx(variety) && !double.IsNaN(quote.SettlementPx) ? quote.SettlementPx : quote.LastPrice;
            if (double.IsNaN(price) || (price == 0 && position.ProductClass != ProductClass.Combination))
            {
                return false;
            }
            // A zero OpenPrice zeroes every profit field. For example, OpenPrice 100, price 105,
            // Volume 2, TradeUnit 10 and BidUnit 1 give unit profit 5 and money profit 100; a Sell
            // side gives -5 and -100. Values are not rounded here.
            double profitUnit = position.OpenPrice == 0 ? 0 : price - position.OpenPrice;
            double realUnit = position.OpenPrice == 0 ? 0 : (price - position.OpenPrice) * position.Volume * variety.TradeUnit * variety.BidUnit;
            double holdDropIncome = position.OpenPrice == 0 ? 0 : (price - position.OpenPrice) * position.Volume * variety.TradeUnit * variety.BidUnit;
            if (position.PosSide == PosSide.Sell)
            {
                profitUnit *= -1;
                realUnit *= -1;
                holdDropIncome *= -1;
            }
            double ratio = realUnit.Divide(position.Margin, 0);
            // Market value is signed negative only for sold options. For the same numbers it is
            // 105*2*10*1 = 2100.
            double mvUnit = price * position.Volume * variety.TradeUnit * variety.BidUnit;
            if (position.ProductClass == ProductClass.Options && position.PosSide == PosSide.Sell)
            {
                mvUnit *= -1;
            }

            position.DropIncome = holdDropIncome;
            position.DropIncomeFloat = realUnit;
            //保证金实时更新，这个在TradePageSet那边会直接找quote取值计算。
            position.MarketValue = mvUnit;
            position.PositionInfoEx.ProfitUnit = profitUnit;
            position.PositionInfoEx.ProfitRatio = ratio;
            return true;
        }

        /// <summary>
        /// Same pricing as the detail method, with three differences: combinations go to
        /// UpdateArbitrageProfitByQuote, quantities exclude TasPosition, and results are rounded.
        /// </summary>
        public bool UpdateProfitByQuote(PositionInfo position, QuoteInfo quote, VarietyInfo variety, BrokerAccount account)
        {
            //只会随着成交更新，不做change推送。
            position.PositionInfoEx.FundRatio = position.Margin.Divide(DataCenterManger.AssestCenter.Get(account).CurrentBalance, 0);
            if (quote == null)
            {
                return false;
            }

            if (position.ProductClass == ProductClass.Combination)
            {
                return UpdateArbitrageProfitByQuote(position, quote, variety);
            }

            double price = UseSettlementPx(variety) && !double.IsNaN(quote.SettlementPx) ? quote.SettlementPx : quote.LastPrice;
            if (double.IsNaN(price) || (price == 0 && position.ProductClass != ProductClass.Combination))
            {
                return false;
            }
            // Unit profit is rounded to 3 decimals and money to whole units. DropIncomeFloat uses
            // OpenAvgPrice and DropIncome uses HoldAvgPrice. For example, Position 5, TasPosition
            // 1, open 3000, hold 3010, price 3020 and unit 10 give 20*4*10 = 800 and 10*4*10 =
            // 400.
            double profitUnit = Math.Round(position.OpenAvgPrice == 0 ? 0 : price - position.OpenAvgPrice, 3);
            double realUnit = Math.Round(position.OpenAvgPrice == 0 ? 0 : (price - position.OpenAvgPrice) * (position.Position - position.TasPosition) * variety.TradeUnit * variety.BidUnit, 0);
            double holdDropIncome = Math.Round(position.HoldAvgPrice == 0 ? 0 : (price - position.HoldAvgPrice) * (position.Position - position.TasPosition) * variety.TradeUnit * variety.BidUnit, 0);
            if (position.PosSide == PosSide.Sell)
            {
                profitUnit *= -1;
                realUnit *= -1;
                holdDropIncome *= -1;
            }
            double ratio = realUnit.Divide(position.Margin, 0);
            // Market value uses the full Position, TAS included. In the example that is 3020*5*10
            // = 151000, negated for sold options.
            double mvUnit = price * position.Position * variety.TradeUnit * variety.BidUnit;
            if (position.ProductClass == ProductClass.Options && position.PosSide == PosSide.Sell)
            {
                mvUnit *= -1;
            }

            position.DropIncome = holdDropIncome;
            position.DropIncomeFloat = realUnit;
            //保证金实时更新，这个在TradePageSet那边会直接找quote取值计算。
            position.MarketValue = mvUnit;
            position.PositionInfoEx.ProfitUnit = profitUnit;
            position.PositionInfoEx.ProfitRatio = ratio;
            return true;
        }

        bool UpdateArbitrageProfitByQuote(PositionInfo position, QuoteInfo quote, VarietyInfo variety)
        {
            // The combination's own quote is compared with PriceDiff, and only DropIncomeFloat
            // changes. There is no zero-price check, so a zero or negative spread price is
            // accepted.
            double price = UseSettlementPx(variety) && !double.IsNaN(quote.SettlementPx) ? quote.SettlementPx : quote.LastPrice;
            if (double.IsNaN(price) || double.IsNaN(position.PriceDiff))
            {
                return false;
            }

            // For example, price -5, PriceDiff -8, net quantity 2 and unit 10 give 3*2*10 = 60, or
            // -60 for a Sell combination.
            double realUnit = (price - position.PriceDiff) * (position.Position - position.TasPosition) * variety.TradeUnit * variety.BidUnit;
            if (position.PosSide == PosSide.Sell)
            {
                realUnit *= -1;
            }
            position.DropIncomeFloat = realUnit;

            return true;
        }

        public static bool UseSettlementPx(VarietyInfo variety)
        {
            // True when IsClosedTime holds for the variety but IsClosedTime with 3600 does not.
            // The pricing methods then prefer SettlementPx whenever it is a number.
            return TradeTimeServer.IsClosedTime(variety) && !TradeTimeServer.IsClosedTime(variety, 3600);
        }

        bool UpdatePositionInfo(BrokerAccount account, OrderInfo order)
        {
            bool ret = false;
            lock (_objLock)
            {
                // A Sell close order releases a Buy position and the reverse. An account with no
                // cached list returns false.
                PosSide posSid = order.OrderSide == OrderSide.Sell ? PosSide.Buy : PosSide.Sell;
                List<PositionInfo> infos;
                if (!_positionInfos.TryGetValue(account, out infos))
                {
                    return ret;
                }
                Dictionary<string, PosSide> dicTempPos = new Dictionary<string, PosSide>();
                dicTempPos[order.Symbol] = posSid;

                Code_F code = new Code_F(order.Symbol);
                // A combination order also adjusts its legs: leg 0 on the same side as the
                // combination and leg 1 on the opposite side. For example, a Sell order on a
                // combination of A and B touches the combination Buy, A Buy and B Sell. Keys are
                // symbols, so a repeated symbol is handled once.
                if (code.ProductClass == ProductClass.Combination)
                {
                    string legSym0 = code.GetLegSymbol(0);
                    dicTempPos[legSym0] = posSid;
                    string legSym1 = code.GetLegSymbol(1);
                    posSid = posSid == PosSide.Buy ? PosSide.Sell : PosSide.Buy;
                    dicTempPos[legSym1] = posSid;
                }

                foreach (var kv in dicTempPos)
                {
                    // True if any symbol matched a cached position.
                    ret |= UpdatePositionInfo(account, order, infos, kv.Key, kv.Value);
                }
            }
            return ret;
        }

        bool UpdatePositionInfo(BrokerAccount account, OrderInfo order, List<PositionInfo> infos, string symbol, PosSide posSide)
        {
            PositionInfo posInfo = null;
            // TAS symbols are matched against their future's symbol, because the cache holds the
            // future.
            int index = infos.FindIndex(x => x.Symbol == symbol && x.PosSide == posSide);
            Code_F code = new Code_F(symbol);
            if (code.IsTAS())
            {
                index = infos.FindIndex(x => x.Symbol == code.GetTASFutureSymbol() && x.PosSide == posSide);
            }
            if (index < 0)
            {
                return false;
            }
            posInfo = infos[index];
            int posi;
            // The order's unfilled quantity drives the adjustment, and posi is the part taken from
            // today's position.
            int enabled = order.Quantity - order.Filled;
            // When IsMoNi returns false on SHFE or INE, a CloseToday order takes its whole
            // unfilled quantity from today and any other offset takes none.
            if (!TradeCallerManager.Get(account).IsMoNi())
            {
                if (posInfo.Exchange == Exchange_F.SHFE || posInfo.Exchange == Exchange_F.INE)
                {
                    posi = order.Offset == Offset.CloseToday ? enabled : 0;// Quantity 而非 entrust
                }
                else
                {
                    // Otherwise yesterday's free quantity is used up first. For example, Position
                    // 10, TodayPositon 4 and Frozen 2 give 4 free; an unfilled 6 leaves -2, so
                    // posi is 2.
                    int dJ = posInfo.Position - posInfo.TodayPositon - posInfo.Frozen;
                    dJ = dJ < 0 ? 0 : dJ;
                    int cha = dJ - enabled;
                    posi = cha > 0 ? 0 : cha * -1;
                }
            }
            else
            {
                int dJ = posInfo.Position - posInfo.TodayPositon - posInfo.Frozen;
                dJ = dJ < 0 ? 0 : dJ;
                int cha = dJ - enabled;
                posi = cha > 0 ? 0 : cha * -1;
            }

            // Inserted subtracts posi from TodayEnablePosition, floored at 0, and adds the full
            // Quantity to Frozen, capped at Position.
            if (order.Status == OrderStatus.Inserted)
            {
                posInfo.TodayEnablePosition -= posi;
                posInfo.Frozen += order.Quantity;
                if (posInfo.TodayEnablePosition < 0)
                {
                    posInfo.TodayEnablePosition = 0;
                }
                if (posInfo.Frozen > posInfo.Position)
                {
                    posInfo.Frozen = posInfo.Position;
                }
            }
            else if (order.Status == OrderStatus.AllCancelled)
            {
                // AllCancelled adds posi back, capped at TodayPositon, and removes the unfilled
                // quantity from Frozen, floored at 0. Other statuses change nothing but still
                // return true.
                posInfo.TodayEnablePosition += posi;
                posInfo.Frozen -= enabled;
                if (posInfo.TodayEnablePosition > posInfo.TodayPositon)
                {
                    posInfo.TodayEnablePosition = posInfo.TodayPositon;
                }
                if (posInfo.Frozen < 0)
                {
                    posInfo.Frozen = 0;
                }
            }
            return true;
        }

        void LogInfo(List<PositionInfo> positions, BrokerAccount account, string source, bool isNeedArbitrage)
        {
            // The count summary is always logged. Inner users also get one line per position with
            // its symbol, exchange, quantities, margin and average prices.
            string ret = $"{account.AccountID} position {positions.Count} needArbitrage {isNeedArbitrage}";
            if (InnerUser.IsInner())
            {
                ret += " Result:...{PosSide,Total,Today,Frozen,TodayEnable,Margin}...Request from " + source + Environment.NewLine;
                foreach (PositionInfo x in positions)
                {
                    ret += $"{x.Symbol},{x.Exchange},{x.PosSide},{x.Position},{x.TodayPositon},{x.Frozen},{x.TodayEnablePosition},{x.Margin},{x.OpenAvgPrice},{x.HoldAvgPrice};" + Environment.NewLine;
                }
            }
            LogHelper.Trade.LogInfo(ret);
        }

        void RefreshArbitragePosition(BrokerAccount account, TransactionInfo trade)
        {
            try
            {
                List<PositionInfo> positions;
                // Combination symbols are split as a prefix, a space, then legs joined by "&". A
                // leg symbol that is not in the list gives index -1 and never matches.
                if (!_positionInfos.TryGetValue(account, out positions))
                {
                    return;
                }
                List<PositionInfo> arbitrageInfos = positions.FindAll(r => r.ProductClass == ProductClass.Combination);
                foreach (PositionInfo ePos in arbitrageInfos)
                {
                    // The trade must be the closing side of a leg: for a Buy combination that
                    // means selling leg 0 or buying leg 1. For example, a Buy combination on A and
                    // B with a Sell trade on A triggers a combination refetch.
                    OrderSide thisLeg = ePos.PosSide == PosSide.Buy ? OrderSide.Sell : OrderSide.Buy;
                    OrderSide anotherLeg = ePos.PosSide == PosSide.Buy ? OrderSide.Buy : OrderSide.Sell;
                    List<string> legSymbols = ePos.Symbol.Split(' ')[1].Split('&').ToList();
                    int index = legSymbols.IndexOf(trade.Symbol);
                    if (index == 0 && trade.OrderSide == thisLeg
                        || index == 1 && trade.OrderSide == anotherLeg)
                    {
                        // At most one combination refetch per trade, whichever combination matches
                        // first.
                        Request(account, "SingleLeg OnOrderChanged", true);
                        break;
                    }
                }
            }
            catch (Exception err)
            {
                LogHelper.Trade.LogError(err.ToString());
            }
        }

        void UpdateCombinePositionFrozen(BrokerAccount account, List<PositionInfo> combinePositions)
        {
            var counter = CompanyCollection.GetCounter(account);
            // Only CTP and XTP counters are recomputed. For other counters, and when no pending
            // combination close order exists, the counter's Frozen values stay.
            if (counter.CounterType == CounterType.CTP || counter.CounterType == CounterType.XTP)
            {
                // Orders that satisfy IsOpen and have an offset other than Open or OpenByCombine,
                // which means close orders.
                List<OrderInfo> orderList = DataCenterManger.OrderCenter.Get(account).FindAll(r => r.IsOpen() && r.Offset != Offset.OpenByCombine && r.Offset != Offset.Open);
                if (!orderList.Any(r => r.ProductClass == ProductClass.Combination))
                {
                    return;
                }
                foreach (PositionInfo combinePos in combinePositions)
                {
                    if (combinePos.ProductClass != ProductClass.Combination)
                    {
                        continue;
                    }
                    OrderSide oSide = combinePos.PosSide == PosSide.Buy ? OrderSide.Sell : OrderSide.Buy;
                    // Frozen becomes the unfilled quantity of same-symbol orders on the closing
                    // side, capped at Position. For example, a Buy combination of 3 with Sell
                    // orders of 2 unfilled and of 2 with 1 filled gives 2+1 = 3.
                    int combineFozen = orderList.FindAll(r => r.Symbol == combinePos.Symbol && r.OrderSide == oSide).Sum(r => r.Quantity - r.Filled);
                    combinePos.Frozen = Math.Min(combineFozen, combinePos.Position);
                }
            }
        }
        #endregion
    }
}

/*
 * Caches the latest AssetInfo for each broker account and raises OnAssetInfoChanged whenever a new
 * or modified value is stored. Register hooks a trade caller's events and awaits an init request.
 * Later requests come from reconnects, bank transfers, order changes and retries, and each one
 * passes the throttle and init checks inherited from BaseDataCenter. On CrudeOil counters, orders
 * that are not options or TAS are handled locally: an insert freezes commission and margin and
 * records them per order ID, and an unfilled cancel gives them back. UpdateAssetInfo recomputes
 * balance and available funds from position profit, and every Set call runs under _objLock.
 */
using Flight.Base;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalsavan.Sdk;

namespace Flight.TradeCenter.DataCenter
{
    using ITradeCaller = Privotec.Interface.ITradeCaller;
    public class AssetDataCenter : BaseDataCenter
    {
        #region actions
        public event Action<BrokerAccount, AssetInfo> OnAssetInfoChanged;
        #endregion

        #region params
        private readonly object _objLock = new object();

        /// <summary>
        /// One AssetInfo per account: Request replaces it with a fresh object, while the local
        /// updates change the stored object in place.
        /// </summary>
        private ConcurrentDictionary<BrokerAccount, AssetInfo> _assetInfos = new ConcurrentDictionary<BrokerAccount, AssetInfo>();
        /// <summary>
        /// Order IDs that have had a transaction reported or were fully cancelled;
        /// OnEffectOrderChanged ignores later events for them, and UpdateAssetWhenAccepted does not
        /// publish for them.
        /// </summary>
        List<string> _overedOrderID = new List<string>();
        /// <summary>
        /// Per order ID, the amounts UpdateAssetWhenAccepted took from the asset, kept so that
        /// UpdateAssetWhenCanceled can add back exactly those amounts.
        /// </summary>
        ConcurrentDictionary<string, AssetOfChange> _assetChangedDic = new ConcurrentDictionary<string, AssetOfChange>();
        #endregion

        #region constructor
        public AssetDataCenter()
        {
            DataName = "AssetData";
            // DataCenterManger's static constructor creates OrderCenter before this object, which
            // this subscription depends on.
            DataCenterManger.OrderCenter.OnEffectOrderChanged += OnEffectOrderChanged;
        }
        #endregion

        #region methods
        /// <summary>
        /// 注册
        /// </summary>
        /// <param name="trader"></param>
        public async Task Register(ITradeCaller trader)
        {
            trader.OnConnected += TradeAdapter_OnConnected;
            trader.OnBankBrokerChanged += TradeAdapter_OnBankBrokerChanged;
            trader.OnTransactionChanged += TradeAdapter_OnTradeChanged;
            // Dictionary.Add throws on an account that is already present, so an account must be
            // unregistered before it is registered again.
            InitedAccounts.Add(trader.BrokerAccount, false);
            // init
            await Request(trader.BrokerAccount, "Init", true).ConfigureAwait(false);
            // The flag turns true only after the init request finishes, so until then CheckRequest
            // skips every request that is not marked init.
            InitedAccounts[trader.BrokerAccount] = true;
        }

        /// <summary>
        /// 解除注册
        /// </summary>
        /// <param name="trader"></param>
        public void UnRegister(ITradeCaller trader)
        {
            trader.OnConnected -= TradeAdapter_OnConnected;
            trader.OnBankBrokerChanged -= TradeAdapter_OnBankBrokerChanged;
            trader.OnTransactionChanged -= TradeAdapter_OnTradeChanged;
            if (InitedAccounts.ContainsKey(trader.BrokerAccount))
            {
                InitedAccounts.Remove(trader.BrokerAccount);
            }
            AssetInfo info;
            // After removal, Get returns an empty AssetInfo for this account.
            _assetInfos.TryRemove(trader.BrokerAccount, out info);
        }

        private async void TradeAdapter_OnConnected(BrokerAccount account, string address)
        {
            // Waits three seconds after a connect before requesting; the request itself is not
            // awaited.
            await Task.Delay(3000);
            Request(account, "OnConnected");
        }

        private void TradeAdapter_OnBankBrokerChanged(BrokerAccount account)
        {
            Request(account, "OnBankBrokerChanged");
        }

        /// <summary>
        /// 请求
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public async Task Request(BrokerAccount account, string source, bool init = false)
        {
            TradeCaller tradeCaller;
            // CheckRequest refuses a null account, a missing trade caller, a repeat within 10 ms,
            // or a non-init request for an account that is not inited.
            if (!CheckRequest(account, source, init, out tradeCaller))
            {
                return;
            }
            LogHelper.Trade.LogWhenInnerUser($"{account.AccountID} Request {nameof(AssetInfo)} from " + source);
            var result = await tradeCaller.GetAssestInfo().ConfigureAwait(false);
            // On failure the cached value is left as it was.
            if (result.IsError || result.Data == null)
            {
                CheckError(account, result);
                return;
            }
            // Stamping the account keeps the info from being dropped by Get(List), which skips
            // entries without one.
            result.Data.BrokerAccount = account;
            // Derives OptionBalance and MarketValue from current positions before the value is
            // stored.
            FilledAssetInfo(account, result.Data);
            lock (_objLock)
            {
                Set(account, result.Data);
            }
        }

        private void CheckError(BrokerAccount account, ResultInfo<AssetInfo> result)
        {
            // Only this error number schedules a new Request three seconds later, which goes
            // through CheckRequest again; every error is logged.
            if (result.ErrorNo == -3)
            {
                //未登录
                Task.Run(async () =>
                {
                    await Task.Delay(3000);
                    Request(account, "Retry " + nameof(AssetInfo));
                });
            }
            LogHelper.Trade.LogError($"{account.AccountID} Request {nameof(AssetInfo)} Error:" + result.ErrorMsg);
        }

        /// <summary>
        /// 获取资金信息
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public AssetInfo Get(BrokerAccount account)
        {
            // Callers never get null here: a null or unknown account yields a new empty AssetInfo.
            if (account == null)
            {
                return new AssetInfo();
            }
            AssetInfo assetInfo;
            if (_assetInfos.TryGetValue(account, out assetInfo))
            {
                return assetInfo;
            }
            return new AssetInfo();
        }

        public List<AssetInfo> Get(List<BrokerAccount> accounts)
        {
            List<AssetInfo> assets = new List<AssetInfo>();
            if (accounts.Count == 0)
            {
                return assets;
            }
            foreach (var account in accounts)
            {
                var info = Get(account);
                // Entries without a BrokerAccount are left out, so the list can be shorter than
                // the input.
                if (info == null || info.BrokerAccount == null)
                {
                    continue;
                }
                assets.Add(info);
            }
            return assets;
        }
        /// <summary>
        /// 设置
        /// </summary>
        /// <param name="account"></param>
        /// <param name="value"></param>
        private void Set(BrokerAccount account, AssetInfo value)
        {
            // The new value replaces any existing one; the event fires synchronously while the
            // caller still holds _objLock.
            _assetInfos.AddOrUpdate(account, value, (k, v) => { return value; });
            OnAssetInfoChanged?.Invoke(account, value);
        }

        /// <summary>
        /// 持仓更新触发：当前余额，可用金额，浮动盈亏（份额不变的情况下，MarketValue随Available的变化而变化）
        /// </summary>
        /// <param name="account"></param>
        /// <param name="positionInfos"></param>
        public void UpdateAssetInfo(BrokerAccount account, List<PositionInfo> positionInfos)
        {
            // Nothing is recalculated when there are no positions, no cached asset, or a balance
            // that is not yet positive.
            if (positionInfos.Count == 0)
            {
                return;
            }
            AssetInfo assetInfo;
            if (!_assetInfos.TryGetValue(account, out assetInfo))
            {
                return;
            }
            //为null、或者还未初始化成功
            if (assetInfo == null || assetInfo.CurrentBalance <= 0)
            {
                return;
            }

            // Example: PreBalance 1000, InBalance 200, OutBalance 100, CloseProfit 50, futures
            // DropIncome 30, Premium 0, Commission 5 and no mortgage give a current balance of
            // 1000+200-100+50+30-5 = 1175.
            lock (_objLock)
            {
                //期货盈亏
                var total = positionInfos.FindAll(x => x.ProductClass == ProductClass.Futures).Select(x => x.DropIncome).Sum();

                //当前余额=期初余额-入金+出金+平仓盈亏+权利金+货币市价，期权为正，期货为负;订单的权利金已经返回，不需要计入
                var currentBalance = assetInfo.PreBalance + assetInfo.InBalance - assetInfo.OutBalance + assetInfo.CloseProfit + total + assetInfo.Premium - assetInfo.Commission + assetInfo.MortgageIn - assetInfo.MortgageOut;

                //掉期费盈亏算在可用资金里；//订单的权利金已经返回，不需要计入
                var available = GetAvailable(account, assetInfo, currentBalance, total);

                assetInfo.CurrentBalance = currentBalance;
                assetInfo.Available = available;
                assetInfo.DropIncome = total;
                // Runs after Available is updated, because MarketValue is built from Available.
                FilledAssetInfo(account, assetInfo);

                Set(account, assetInfo);
            }
        }

        /// <summary>
        /// Changes the given object only; it neither stores it nor raises the event. Example:
        /// Available 875, Margin 300, no frozen amounts and option positions worth 120 give
        /// MarketValue 1295.
        /// </summary>
        public void FilledAssetInfo(BrokerAccount account, AssetInfo assetInfo)
        {
            //可用资金 + 期货保证金 + 冻结保证金 + 冻结金额
            var currentBalance = assetInfo.Available + assetInfo.Margin + assetInfo.FrozenMargin + assetInfo.FrozenBalance;

            var positionInfos = DataCenterManger.PositionCenter.Get(account);
            //期权市值
            var optionBalance = positionInfos.FindAll(x => x.ProductClass == ProductClass.Options).Select(x => x.MarketValue).Sum();
            //		期货账户要把可用资金加上期权市值
            assetInfo.OptionBalance = optionBalance;
            //资产总值=可用资金 + 期货保证金 + 冻结保证金 + 冻结金额 + 期权市值
            assetInfo.MarketValue = currentBalance + optionBalance;
        }

        /// <summary>
        /// Starts from current minus margin, frozen margin, frozen balance and frozen commission.
        /// With no trade caller the Futures rule applies. Example: base 875 with profitDrop 30
        /// gives 845 under both rules; with profitDrop -20, Stock gives 895 and Futures keeps 875.
        /// Any other algorithm value leaves the base unchanged.
        /// </summary>
        private double GetAvailable(BrokerAccount account, AssetInfo asset, double current, double profitDrop)
        {
            var trader = TradeCallerManager.Get(account);

            var available = current - asset.Margin - asset.FrozenMargin - asset.FrozenBalance - asset.FrozenCommission;
            var profitAlogrithm = trader == null ? ProfitAlgorithm.Futures : trader.AdapterCfg.ProfitAlgorithm;
            //逐笔浮动
            if (profitAlogrithm == ProfitAlgorithm.Stock)
            {
                available -= profitDrop;
            }
            //逐日浮动
            else if (profitAlogrithm == ProfitAlgorithm.Futures)
            {
                available -= Math.Max(0, profitDrop);
            }
            return available;
        }

        /// <summary>
        /// Marking the order here keeps OnEffectOrderChanged from applying local estimates to an
        /// order that has already traded.
        /// </summary>
        private void TradeAdapter_OnTradeChanged(BrokerAccount account, TransactionInfo trade)
        {
            if (!_overedOrderID.Contains(trade.OrderID))
            {
                _overedOrderID.Add(trade.OrderID);
            }
        }

        /// <summary>
        /// Checks run in order: statuses that move no funds, orders already traded or cancelled,
        /// and accounts without a caller are ignored. Non-CrudeOil counters, options and TAS always
        /// requery. CrudeOil inserts and unfilled cancels are handled locally, and all other cases
        /// requery.
        /// </summary>
        private async void OnEffectOrderChanged(BrokerAccount account, OrderInfo order)
        {
            if (order.Status == OrderStatus.Rejected || order.Status == OrderStatus.Wait || order.Status == OrderStatus.New || order.Status == OrderStatus.Expired)
            {
                return;
            }
            if (_overedOrderID.Contains(order.OrderID))
            {
                return;
            }
            if (TradeCallerManager.Get(account) == null)
            {
                return;
            }
            if (TradeCallerManager.Get(account).CounterType != CounterType.CrudeOil)
            {
                await Request(account, nameof(OnEffectOrderChanged));
                return;
            }
            // The parsed symbol supplies the instrument ID for the request source and the TAS
            // check.
            var aid = new Code_F(order.Symbol);
            if (order.ProductClass == ProductClass.Options || order.ProductClass == ProductClass.SpecialOption)
            {
                await Request(account, aid.InstrumentId + " " + nameof(OnEffectOrderChanged));
                return;
            }
            if (aid.IsTAS())
            {
                await Request(account, aid.InstrumentId + " " + nameof(OnEffectOrderChanged));
                return;
            }
            if (order.Status == OrderStatus.Inserted)
            {
                await UpdateAssetWhenAccepted(account, order).ConfigureAwait(false);
                return;
            }
            if (order.Status == OrderStatus.AllCancelled)
            {
                // Marking the order first means later events for the same ID stop at the earlier
                // check.
                if (!_overedOrderID.Contains(order.OrderID))
                {
                    _overedOrderID.Add(order.OrderID);
                }
                // A partly filled cancel, or a cancel with no recorded freeze, falls through to a
                // full requery.
                if (order.Filled == 0 && _assetChangedDic.ContainsKey(order.OrderID))
                {
                    UpdateAssetWhenCanceled(account, order);
                    return;
                }
            }
            await Request(account, nameof(OnEffectOrderChanged) + " Last");
        }

        /// <summary>
        /// 订单委托
        /// </summary>
        /// <param name="account"></param>
        /// <param name="order"></param>
        private async Task UpdateAssetWhenAccepted(BrokerAccount account, OrderInfo order)
        {
            AssetInfo asset;
            // This first lookup avoids the remote commission and margin calls when nothing is
            // cached; the lookup is repeated inside the lock because the awaits come in between.
            if (!_assetInfos.TryGetValue(account, out asset))
            {
                return;
            }
            var trader = TradeCallerManager.Get(account);
            if (trader == null)
            {
                return;
            }
            // Both values are fetched before taking the lock, because C# does not allow await
            // inside a lock body.
            var commission = await trader.GetCommision(order).ConfigureAwait(false);
            var margin = await trader.GetMargin(order.Symbol, order.Price, order.Quantity).ConfigureAwait(false);
            // Buy orders use MarginLong; all other sides use MarginShort.
            var useMargin = order.OrderSide == OrderSide.Buy ? margin.MarginLong : margin.MarginShort;
            AssetOfChange assetChange = new AssetOfChange();
            lock (_objLock)
            {
                if (!_assetInfos.TryGetValue(account, out asset))
                {
                    return;
                }
                asset.FrozenCommission += commission;
                asset.Available -= commission;

                assetChange.CommissionAdd += commission;
                assetChange.AvailableLess += commission;
                // Only opening orders freeze margin; closing orders freeze commission alone.
                // Example: commission 5 and margin 300 on an open raise FrozenCommission by 5 and
                // FrozenMargin by 300, and lower Available by 305.
                if (order.Offset == Offset.Open)
                {
                    asset.FrozenMargin += useMargin;
                    asset.Available -= useMargin;

                    assetChange.MarginAdd += useMargin;
                    assetChange.AvailableLess += useMargin;
                }
                // TryAdd keeps the first record if this order ID already has one.
                _assetChangedDic.TryAdd(order.OrderID, assetChange);
                // If the order traded or was cancelled during the awaits, the changes stay on the
                // cached object and in _assetChangedDic, but no event is raised.
                if (_overedOrderID.Contains(order.OrderID))
                {
                    return;
                }

                Set(account, asset);
            }
        }

        /// <summary>
        /// 订单撤单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="order"></param>
        private void UpdateAssetWhenCanceled(BrokerAccount account, OrderInfo order)
        {
            lock (_objLock)
            {
                AssetInfo asset;
                if (!_assetInfos.TryGetValue(account, out asset))
                {
                    return;
                }
                AssetOfChange assetChange;
                if (!_assetChangedDic.TryGetValue(order.OrderID, out assetChange))
                {
                    return;
                }
                // Reverses the recorded amounts; the earlier example adds 305 back to Available
                // and removes 5 and 300 from the frozen fields.
                asset.Available += assetChange.AvailableLess;
                asset.FrozenCommission -= assetChange.CommissionAdd;
                asset.FrozenMargin -= assetChange.MarginAdd;
                // A negative frozen amount triggers a fresh request, which is not awaited, instead
                // of publishing the adjusted values.
                if (asset.FrozenCommission < 0 || asset.FrozenMargin < 0)
                {
                    Request(account, "recovery");
                    return;
                }

                Set(account, asset);
            }
        }
        #endregion

        /// <summary>
        /// The deductions recorded for a single order; each field holds the amount removed or
        /// frozen at insert time.
        /// </summary>
        protected class AssetOfChange
        {
            /// <summary>
            /// 可用资金减少值
            /// </summary>
            internal double AvailableLess { get; set; }

            /// <summary>
            /// 保证金增加值
            /// </summary>
            internal double MarginAdd { get; set; }

            /// <summary>
            /// 手续费增加值
            /// </summary>
            internal double CommissionAdd { get; set; }
        }
    }
}

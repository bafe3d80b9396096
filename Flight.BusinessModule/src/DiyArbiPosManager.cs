/*
 * Keeps a per-account cache of arbitrage strategy positions, rebuilt from the trade center's
 * position details and updated in place from market quotes. Refreshes are started by arbitrage
 * order fills, arbitrage order list updates, and closing trades that touch a held strategy leg;
 * each one goes through RequestInOrder, so only one Request runs at a time. Request maps each
 * position detail to its strategy. SumPositionDetails then merges the details per symbol and
 * replaces the account's cached list, and SubQuote subscribes those symbols so that quote
 * callbacks can recompute profit figures under the same lock that guards the cache. Readers get
 * deep copies through Get, and the two lame-cleaning methods send closing orders for leg volume
 * left over beyond complete parts.
 */
using Flight.Base;
using Flight.BusinessModule.DiyArbitrageTrade;
using Flight.Quote;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;

namespace Flight.BusinessModule
{
    public class DiyArbiPosManager
    {
        #region 属性
        private const char SplitChar = '|';
        private static object _lockObject = new object();
        private static DiyArbiPosManager _instance;
        /// <summary>
        /// Lazily created singleton using a double-checked lock, so the constructor and its three
        /// event subscriptions run only once per process.
        /// </summary>
        public static DiyArbiPosManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new DiyArbiPosManager();
                        }
                    }
                }
                return _instance;
            }
        }
        public event Action<string, List<StrategyPositionInfo>> ArbitragePositionProfitUpdated;
        public event Action<BrokerAccount, List<StrategyPositionInfo>> ArbitragePositionUpdatedNotify;
        // 持仓明细字典
        private readonly object _objLock = new object();
        /// <summary>
        /// Each account's list is replaced as a whole by SumPositionDetails and has its items
        /// changed in place by quote updates, both under _objLock. Code outside those paths should
        /// read through Get rather than touch these lists.
        /// </summary>
        private ConcurrentDictionary<BrokerAccount, List<StrategyPositionInfo>> _positionInfos = new ConcurrentDictionary<BrokerAccount, List<StrategyPositionInfo>>();
        /// <summary>
        /// Quote subscription id taken from QuoteManager at construction; SubQuote registers this
        /// manager's symbols under it.
        /// </summary>
        private int _subQuoteID;
        /// <summary>
        /// Held by RequestInOrder so that overlapping refresh triggers run Request one after
        /// another instead of interleaving their cache writes.
        /// </summary>
        private readonly SemaphoreSlim _requestLock = new SemaphoreSlim(1, 1);
        #endregion
        private DiyArbiPosManager()
        {
            _subQuoteID = QuoteManager.Instance.InstanceID;
            DiyArbiOrderManager.Instance.ArbitrageOrderDataChanged += Instance_ArbitrageOrderDataChanged;
            DiyArbiOrderManager.Instance.ArbitrageOrderListUpdatedNotify += Instance_ArbitrageOrderListUpdatedNotify;
            AppService.TradeDataCenter.TransactionDataChanged += TradeCenter_TransactionDataChanged;
        }
        /// <summary>
        /// 获取持仓数据
        /// </summary>
        /// <param name="account"></param>
        /// <param name="contract">null时返回所有策略</param>
        /// <returns></returns>
        public List<StrategyPositionInfo> Get(BrokerAccount account, ArbitrageContract contract = null, OrderSide side = OrderSide.Buy)
        {
            List<StrategyPositionInfo> result = new List<StrategyPositionInfo>();
            if (account == null)
                return result;

            lock (_objLock)
            {
                if (_positionInfos.TryGetValue(account, out List<StrategyPositionInfo> list))
                {
                    foreach (var pos in list)
                    {
                        // With a null contract the side argument is ignored and every position of
                        // the account is returned; otherwise both contract and strategy side must
                        // match.
                        if (contract == null || (contract != null && pos.Contract == contract && pos.StrategyOrderSide == side))
                        {
                            // Copies are returned so that callers cannot change the shared cache
                            // that quote updates write to.
                            result.Add(pos.DeepCopy());
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 检查是否持有该合约持仓数据
        /// </summary>
        /// <param name="account"></param>
        /// <param name="symbol"></param>
        /// <param name="posSide"></param>
        /// <returns></returns>
        public bool Contains(BrokerAccount account, string symbol, PosSide posSide)
        {
            // Matches across all strategies of the account, so this is true if any strategy holds
            // that symbol on that side.
            var pos = Get(account).Find(r => r.Symbol == symbol && r.PosSide == posSide);
            return pos != null;
        }

        /// <summary>
        /// 获取合约持仓明细
        /// </summary>
        /// <param name="account"></param>
        /// <param name="symbol"></param>
        /// <param name="posSide"></param>
        /// <returns></returns>
        public List<StrategyPositionInfo> GetPositionInfos(BrokerAccount account, string symbol, PosSide posSide)
        {
            List<StrategyPositionInfo> arg = Get(account).FindAll(r => r.Symbol == symbol && r.PosSide == posSide);
            if (arg != null)
                return arg;
            return new List<StrategyPositionInfo>();
        }

        /// <summary>
        /// Computes, for every strategy group of the account, how much each leg holds beyond the
        /// number of complete parts. It sums that leftover per symbol and side, then sends
        /// market-priced closing orders for every positive leftover.
        /// </summary>
        public async Task<ResultInfo> CleanLames(BrokerAccount account)
        {
            var allPos = Get(account);
            var posGroup = allPos.GroupBy(r => r.GetUniqueKey());
            Dictionary<string, int> dicLame = new Dictionary<string, int>();

            foreach (var group in posGroup)
            {
                // Only the segment of the unique key before the first '|' is used to look up the
                // arbitrage contract and its ordered legs.
                var variety = DiyArbitrageHelper.GetSecurity(group.Key.Split(SplitChar)[0]);
                var arbitrageCt = await DiyArbitrageContractManager.GetDiyArbitrageContract(variety);
                List<DiyArbitrageLegOrderArg> orderList = await DiyArbiTradeHelper.ConvertToOrderList(arbitrageCt.GetOrderedList());

                List<StrategyPositionInfo> posList = group.ToList();
                // Complete parts are counted once per group and then applied to every leg of that
                // group.
                Int32 parts = DiyArbiTradeHelper.GetCompleteParts(posList, orderList);

                foreach (var pos in posList)
                {
                    string posKey = pos.Symbol + SplitChar + pos.PosSide.ToString();
                    var arg = orderList.Find(r => r.OrderCode.InstrumentId == pos.Symbol);
                    if (arg == null)
                    {
                        LogHelper.Trade.LogError("CleanLames orderArg is null " + pos.Symbol);
                        continue;
                    }

                    if (dicLame.ContainsKey(posKey))
                    {
                        // Leftover = held volume minus parts times the leg's per-part quantity;
                        // e.g. position 7, parts 3, quantity 2 gives 1 lot to close. Leftovers
                        // from several groups on the same symbol and side are added together.
                        var left = pos.Position - parts * arg.Quantity;
                        dicLame[posKey] += left;
                    }
                    else
                    {
                        var left = pos.Position - parts * arg.Quantity;
                        dicLame[posKey] = left;
                    }
                }
            }

            foreach (var item in dicLame)
            {
                var arr = item.Key.Split(SplitChar);
                Code_F code = new Code_F(arr[0]);
                if (!Enum.TryParse(arr[1], out PosSide posSide))
                    continue;
                // A long leftover is closed by selling and a short one by buying; the side also
                // decides which quote price is looked up.
                OrderSide side = posSide == PosSide.Long ? OrderSide.Sell : OrderSide.Buy;

                double price = double.NaN;
                if (item.Value > 0)
                {
                    // The price type comes from the configured CleanOrderType; if no such price is
                    // available, a warning tip is shown and only this symbol is skipped.
                    var closeType = AppService.ConfigAccessor.GetProperty((DiyArbitrageSettingConfig s) => s.CleanOrderType);
                    if (!QuoteManager.Instance.GetOrderQuote(code.InstrumentId, closeType, side, out price))
                    {
                        LogHelper.Trade.LogError("CleanLames GetOrderQuote error " + code.InstrumentId);
                        var closeTips = code.InstrumentId + "获取" + closeType.GetDescription() + "失败";
                        MessageTipWindowShow.GlobalTipShow(closeTips, "GeometryGroup.Warning");
                        continue;
                    }
                    // Zero or negative leftovers never reach this point, so only a positive volume
                    // is turned into one or more closing order arguments.
                    List<SendOrderArg> closeArgs = TradeHelper.GetCloseOrderArgs(posSide, code, account, item.Value, price);
                    foreach (var arg in closeArgs)
                    {
                        arg.BrokerAccount = account;
                        ResultInfo result = await AppService.GetService<ITradeCallerService>().SendOrder(arg);
                        // A failed send is logged and shown to the user, but the remaining orders
                        // are still sent.
                        if (result.IsError)
                        {
                            LogHelper.Trade.LogError($"CleanLames SendOrder error:{result.ErrorMsg} {arg.Symbol} {arg.OrderSide} {arg.Price} {arg.Quantity} {arg.Offset}");
                            MessageTip.SetError("平仓失败", result.ErrorMsg, account);
                        }
                    }
                }
            }

            // The result is OK whenever the loops finish, even if some quotes or sends failed;
            // failures only surface through logs and tips.
            return new ResultInfo(NoticeType.OK, "ok");
        }

        /// <summary>
        /// 手动强平仅针对策略合约
        /// </summary>
        /// <param name="account"></param>
        /// <param name="contract"></param>
        /// <param name="oSide"></param>
        /// <param name="orderList"></param>
        /// <returns></returns>
        public async Task<ResultInfo> CleanStrategyLames(BrokerAccount account, ArbitrageContract contract, OrderSide oSide, List<DiyArbitrageLegOrderArg> orderList)
        {
            var allStrategyPos = Get(account, contract, oSide);
            // Same leftover logic as CleanLames, limited to one contract and strategy side and
            // using the caller's leg list instead of the contract's.
            Int32 part = DiyArbiTradeHelper.GetCompleteParts(allStrategyPos, orderList);

            Dictionary<string, int> dicLame = new Dictionary<string, int>();
            foreach (var pos in allStrategyPos)
            {
                string posKey = $"{pos.Symbol}{SplitChar}{pos.PosSide.ToString()}";
                var arg = orderList.Find(r => r.OrderCode.InstrumentId == pos.Symbol);
                // Positions whose symbol is not among the supplied legs are skipped without a log
                // entry.
                if (arg != null)
                {
                    if (dicLame.ContainsKey(posKey))
                    {
                        int left = pos.Position - part * arg.Quantity;
                        dicLame[posKey] += left;
                    }
                    else
                    {
                        int left = pos.Position - part * arg.Quantity;
                        dicLame[posKey] = left;
                    }
                }
            }

            // The sending loop is started on the UI dispatcher. InvokeAsync with an async lambda
            // yields the lambda's Task, so the first await gives that inner task and the second
            // await waits for the loop and its result.
            Task<ResultInfo> task = await Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                foreach (var item in dicLame)
                {
                    var arr = item.Key.Split(SplitChar);
                    Code_F code = new Code_F(arr[0]);
                    if (!Enum.TryParse(arr[1], out PosSide posSide))
                        continue;
                    OrderSide side = posSide == PosSide.Long ? OrderSide.Sell : OrderSide.Buy;

                    double price = double.NaN;
                    if (item.Value > 0)
                    {
                        var closeType = AppService.ConfigAccessor.GetProperty((DiyArbitrageSettingConfig s) => s.CleanOrderType);
                        if (!QuoteManager.Instance.GetOrderQuote(code.InstrumentId, closeType, side, out price))
                        {
                            LogHelper.Trade.LogError("CleanStrategyLames GetOrderQuote error " + code.InstrumentId);
                            var closeTips = code.InstrumentId + "获取" + closeType.GetDescription() + "失败";
                            MessageTipWindowShow.GlobalTipShow(closeTips, "GeometryGroup.Warning");
                            continue;
                        }
                        List<SendOrderArg> closeArgs = TradeHelper.GetCloseOrderArgs(posSide, code, account, item.Value, price);
                        foreach (var arg in closeArgs)
                        {
                            arg.BrokerAccount = account;
                            ResultInfo result = await AppService.GetService<ITradeCallerService>().SendOrder(arg);
                            if (result.IsError)
                            {
                                LogHelper.Trade.LogError($"CleanStrategyLames SendOrder error:{result.ErrorMsg} {arg.Symbol} {arg.OrderSide} {arg.Price} {arg.Quantity} {arg.Offset}");
                                MessageTip.SetError("平仓失败", result.ErrorMsg, account);
                            }
                        }
                    }
                }
                return new ResultInfo(NoticeType.OK, "ok");
            });

            return await task;
        }

        public async Task Request(BrokerAccount account)
        {
            // Details are refreshed from the broker first, so the list read next reflects the
            // latest positions.
            await AppService.TradeDataCenter.UpdatePositionDetails(account);
            List<PositionDetail> list = AppService.TradeDataCenter.GetPositionDetail(account);

            Dictionary<string, List<PositionDetail>> dicPositions = new Dictionary<string, List<PositionDetail>>();
            foreach (PositionDetail posDetail in list)
            {
                // Empty or negative details are dropped, which also keeps every volume used later
                // in averaging positive.
                if (posDetail.Volume <= 0)
                {
                    continue;
                }
                // Details whose execution id belongs to no arbitrage strategy are ordinary
                // positions and are left out of this cache.
                if (!DiyArbiOrderManager.Instance.TryGetStrategy(account, posDetail.ExecutionID, out string strategyID))
                {
                    continue;
                }

                DiyArbiStrategy strategy = DiyArbiStrategyManager.Instance.GetStrategy(account, strategyID);
                if (strategy == null)
                {
                    continue;
                }

                // Key is the contract code and strategy side joined by '|'; SumPositionDetails
                // splits it back into those two parts.
                string key = strategy.Contract.Code + SplitChar + strategy.OrderSide.ToString();
                if (!dicPositions.TryGetValue(key, out List<PositionDetail> values))
                {
                    values = new List<PositionDetail>();
                    dicPositions[key] = values;
                }

                // 给开仓日赋值
                DateTime openDate = DiyArbiOrderManager.Instance.GetTradeDate(account, strategyID, posDetail.ExecutionID);
                // MinValue means no trade date was found for this execution, so the detail keeps
                // the open date it already had.
                if (openDate != DateTime.MinValue)
                {
                    posDetail.OpenDate = openDate;
                }
                values.Add(posDetail);
            }

            var arg = await SumPositionDetails(account, dicPositions);
            SubQuote(arg);

            // Listeners receive copies of the freshly stored list, not the cached objects.
            ArbitragePositionUpdatedNotify?.Invoke(account, Get(account));
        }

        /// <summary>
        /// 合并PositionDetail
        /// </summary>
        /// <param name="account"></param>
        /// <param name="dicPositions"></param>
        /// <returns></returns>
        private async Task<List<StrategyPositionInfo>> SumPositionDetails(BrokerAccount account, Dictionary<string, List<PositionDetail>> dicPositions)
        {
            // The current trade date decides which details count as opened today and how hold
            // prices are valued.
            DateTime currentTradeDate = await TradeDate.GetTradeDateAsync();
            List<StrategyPositionInfo> posDic = new List<StrategyPositionInfo>();
            foreach (KeyValuePair<string, List<PositionDetail>> posPair in dicPositions)
            {
                // Within one strategy key, each symbol becomes its own position entry; key 'X|Buy'
                // with two symbols yields two entries.
                var posGroup = posPair.Value.GroupBy(r => r.Symbol);
                foreach (var group in posGroup)
                {
                    List<PositionDetail> symbolPositionDetails = group.ToList();
                    if (symbolPositionDetails == null)
                    {
                        continue;
                    }

                    PositionDetail firstDetail = symbolPositionDetails.First()!;
                    string[] arr = posPair.Key.Split(SplitChar);
                    var variety = DiyArbitrageHelper.GetSecurity(arr[0]);
                    ArbitrageContract contract = await DiyArbitrageContractManager.GetDiyArbitrageContract(variety);
                    // Groups whose side part does not parse, or whose variety is unknown, are left
                    // out of the rebuilt list.
                    if (!Enum.TryParse(arr[1], out OrderSide strategyOrderSide))
                        continue;

                    Code_F code = new Code_F(firstDetail.Symbol);
                    if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out VarietyInfo varietyInfo))
                    {
                        continue;
                    }
                    
                    StrategyPositionInfo posInfo = new StrategyPositionInfo
                    {
                        Contract = contract,
                        StrategyOrderSide = strategyOrderSide,
                        BrokerAccount = firstDetail.BrokerAccount,
                        Symbol = firstDetail.Symbol,
                        Exchange = firstDetail.Exchange,
                        PosSide = firstDetail.PosSide,
                        ProductClass = firstDetail.ProductClass,
                        HedgeFlag = firstDetail.HedgeFlag
                    };

                    posInfo.Position = symbolPositionDetails.Sum(r => r.Volume);
                    // Today's position counts only details whose open date falls on the current
                    // trade date.
                    posInfo.TodayPositon = symbolPositionDetails.Where(r=>r.OpenDate.Date == currentTradeDate.Date).Sum(r => r.Volume);
                    posInfo.OpenAvgPrice = Math.Round(CalculateOpenPrice(symbolPositionDetails), 6);
                    posInfo.Margin = Math.Round(symbolPositionDetails.Sum(r => r.Margin), 2);
                    posInfo.MarketValue = symbolPositionDetails.Sum(r => r.MarketValue);
                    posInfo.HoldAvgPrice = Math.Round(CalculateHoldPrice(symbolPositionDetails, currentTradeDate), 6);

                    posDic.Add(posInfo);
                }
            }

            lock (_objLock)
            {
                // The account's whole list is replaced, so positions that no longer exist
                // disappear and an account with none gets an empty list.
                _positionInfos[account] = posDic;
            }
            return posDic;
        }

        /// <summary>
        /// Volume-weighted running average of open prices; e.g. 2 lots at 100 then 3 at 110 gives
        /// (2×100 + 3×110) / 5 = 106. Volumes are positive because Request drops the others.
        /// </summary>
        private static double CalculateOpenPrice(List<PositionDetail> symbolPositionDetails)
        {
            double openPrice = 0;
            int totalVolume = 0;
            for (Int32 index = 0; index < symbolPositionDetails.Count; index++)
            {
                PositionDetail posDetail = symbolPositionDetails[index];
                var tempPrice = posDetail.OpenPrice;
                openPrice = (totalVolume * openPrice + tempPrice * posDetail.Volume) / (totalVolume + posDetail.Volume);
                totalVolume += posDetail.Volume;
            }
            return openPrice;
        }
        private static double CalculateHoldPrice(List<PositionDetail> symbolPositionDetails, DateTime tradeDate)
        {
            double holdPrice = 0;
            // Without a cached quote the hold price stays 0, and UpdateProfitByQuote then reports
            // a settlement-based income of 0.
            if (!QuoteManager.Instance.GetQuoteInfo(symbolPositionDetails.First()!.Symbol, out QuoteInfo quote))
            {
                return holdPrice;
            }

            int totalVolume = 0;
            for (Int32 index = 0; index < symbolPositionDetails.Count; index++)
            {
                PositionDetail posDetails = symbolPositionDetails[index];
                var tempPrice = posDetails.OpenPrice;
                // Lots opened before the trade date are valued at the previous settlement price
                // and today's lots at their open price; e.g. 2 old lots with pre-settlement 100
                // plus 2 new lots at 104 gives 102.
                if (posDetails.OpenDate.Date != tradeDate.Date)
                {
                    tempPrice = quote.PreSettlementPx;
                }   
                if (index == 0)
                {
                    holdPrice = tempPrice;
                }
                else
                {
                    //计算总持均价 = SUM 下单数量 × 昨结算价|成交价  / SUM 下单数量
                    holdPrice = (totalVolume * holdPrice + tempPrice * posDetails.Volume) / (totalVolume + posDetails.Volume);
                }
                totalVolume += posDetails.Volume;
            }

            return holdPrice;
        }

        //订阅合约行情
        private void SubQuote(List<StrategyPositionInfo> positionInfos)
        {
            List<Code_F> readySymbols = new List<Code_F>();
            foreach (var item in positionInfos)
            {
                Code_F code = new Code_F(item.Symbol);
                readySymbols.Add(code);
            }
            // Subscribes every current position symbol under this manager's id, with the depth
            // handler as the callback.
            QuoteManager.Instance.QuoteRequestSub(_subQuoteID, readySymbols, OnDepthMarketEventHandler);

            // Removing before adding keeps repeated Request calls from attaching the handler more
            // than once.
            QuoteManager.Instance.ReadyDataed -= OnDepthMarketEventHandler;
            QuoteManager.Instance.ReadyDataed += OnDepthMarketEventHandler;
        }

        private void Instance_ArbitrageOrderDataChanged(BrokerAccount account, string strategyID, OrderInfo info)
        {
            // Only fully or partly filled arbitrage orders change positions, so other status
            // updates are ignored.
            if (info == null || (info.Status != OrderStatus.AllDealed && info.Status != OrderStatus.PartialDealed))
            {
                return;
            }
            // Not awaited: the refresh runs in the background, one at a time, and its errors are
            // logged.
            RequestInOrder(account);
        }

        private async void RequestInOrder(BrokerAccount account)
        {
            await _requestLock.WaitAsync();
            try
            {
                await Request(account);
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError("Request error " + ex);
            }
            finally
            {
                _requestLock.Release();
            }
        }
        private async void TradeCenter_TransactionDataChanged(BrokerAccount account, TransactionInfo info)
        {
            // Opening trades are ignored here; new arbitrage positions arrive through order fills
            // instead.
            if (info == null || info.Offset == Offset.Open)
            {
                return;
            }
            // 套利委托的成交由委托回报处理
            bool result = await DiyArbiOrderManager.Instance.Contains(account, info.OrderID);
            if (result)
            {
                return;
            }

            // 持仓的平仓
            PosSide posSide = info.OrderSide == OrderSide.Buy ? PosSide.Short : PosSide.Long;
            if (Contains(account, info.Symbol, posSide))
            {
                RequestInOrder(account);
            }
        }
        private void Instance_ArbitrageOrderListUpdatedNotify(BrokerAccount account)
        {
            RequestInOrder(account);
        }

        private void OnDepthMarketEventHandler(string symbol, QuoteInfo quote)
        {
            // Quotes without a symbol or with a NaN last price are dropped before any position is
            // touched.
            if (string.IsNullOrEmpty(symbol) || quote == null || double.IsNaN(quote.LastPrice))
            {
                return;
            }
            OnQuoteChanged(symbol, quote);
        }
        private void OnQuoteChanged(string symbol, QuoteInfo quote)
        {
            Code_F code = new Code_F(symbol);
            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out VarietyInfo variety))
            {
                return;
            }

            List<StrategyPositionInfo> infos = new List<StrategyPositionInfo>();

            this.UpdateProfitByQuote(symbol, quote, variety, ref infos);

            // Subscribers are called even when no cached position matched, in which case the list
            // is empty; the list holds live cached objects, not copies.
            if (ArbitragePositionProfitUpdated != null)
            {
                ArbitragePositionProfitUpdated(symbol, infos);
            }
        }

        private void UpdateProfitByQuote(string symbol, QuoteInfo quote, VarietyInfo varietyInfo, ref List<StrategyPositionInfo> updatePositions)
        {
            lock (_objLock)
            {
                // The same symbol may be held by several accounts and strategies, and every
                // matching entry is updated.
                foreach (List<StrategyPositionInfo> infoDic in _positionInfos.Values)
                {
                    foreach (var pos in infoDic)
                    {
                        if (pos.Symbol != symbol)
                        {
                            continue;
                        }

                        if (UpdateProfitByQuote(pos, quote, varietyInfo))
                        {
                            updatePositions.Add(pos);
                        }
                    }
                }
            }
        }

        private static bool UpdateProfitByQuote(StrategyPositionInfo pos, QuoteInfo quote, VarietyInfo variety)
        {   
            if (quote == null)
            {
                return false;
            }

            // The fund ratio is stored before the price checks, so it changes even when the method
            // later returns false.
            double fundRatio = pos.Margin.Divide(AppService.TradeDataCenter.GetAssetInfo(pos.BrokerAccount).CurrentBalance, 0);
            pos.PositionInfoEx.FundRatio = fundRatio;

            Code_F code = new Code_F(pos.Symbol);
            // The previous close is used when the last price is missing or zero; if both are
            // unusable nothing else is updated.
            double lastPx = !double.IsNaN(quote.LastPrice) && quote.LastPrice != 0 ? quote.LastPrice : quote.PreClosePx;
            if (double.IsNaN(lastPx) || lastPx == 0)
            {
                return false;
            }

            double settlingPay = 0;
            // Settlement-based income uses the settlement price when it is present, otherwise the
            // last price, otherwise the previous settlement. Varieties not using settlement prices
            // take the last price directly.
            if (TradeTimeServer.UseSettlementPx(variety))
            {
                if (!double.IsNaN(quote.SettlementPx) && quote.SettlementPx != 0)
                {
                    settlingPay = quote.SettlementPx;
                }
                else if (!double.IsNaN(quote.LastPrice) && quote.LastPrice != 0)
                {
                    settlingPay = quote.LastPrice;
                }
                else
                {
                    settlingPay = quote.PreSettlementPx;
                }
            }
            else
            {
                settlingPay = quote.LastPrice;
            }

            if (double.IsNaN(settlingPay) || settlingPay == 0)
            {
                return false;
            }

            int Format = MathHelper.GetFormat(variety.PriceStep);
            // Figures are rounded to the price step's decimals; e.g. long 2 lots, open avg 100,
            // last 105, coefficient 10 gives a unit profit of 5 and an income of 100.
            double priceUnit = Math.Round(pos.OpenAvgPrice == 0 ? 0 : lastPx - pos.OpenAvgPrice, Format);
            double incomeUnit = Math.Round(pos.OpenAvgPrice == 0 ? 0 : (lastPx - pos.OpenAvgPrice) * pos.Position * VarietyManager.GetTradeCoefficient(code), Format);
            double dropIncomeFloat = Math.Round(pos.HoldAvgPrice == 0 ? 0 : (settlingPay - pos.HoldAvgPrice) * pos.Position * VarietyManager.GetTradeCoefficient(code), Format);

            // For shorts the signs are flipped, so a rising price shows as a loss.
            if (pos.PosSide == PosSide.Short)
            {
                priceUnit *= -1;
                incomeUnit *= -1;
                dropIncomeFloat *= -1;
            }

            double ratio = incomeUnit.Divide(pos.Margin, 0);

            double marketValue = lastPx * pos.Position * VarietyManager.GetTradeCoefficient(code);
            // Short option positions carry a negative market value; short futures do not.
            if (code.ProductClass == ProductClass.Options && pos.PosSide == PosSide.Short)
            {
                marketValue *= -1;
            }
            // DropIncome takes the settlement-based figure, while DropIncomeFloat takes the
            // last-price income.
            pos.DropIncome = dropIncomeFloat.ToDouble();
            pos.DropIncomeFloat = incomeUnit.ToDouble();
            pos.MarketValue = Math.Round(marketValue.ToDouble());
            pos.PositionInfoEx.ProfitUnit = priceUnit.ToDouble();
            pos.PositionInfoEx.ProfitRatio = ratio.ToDouble();

            return true;
        }
    }
}

/*
 * Keeps, for each broker account, the futures positions that can be traced to arbitrage
 * strategies, together with their floating profit. Request reloads the account's position details,
 * links each detail to a strategy through its execution ID, and groups the details by contract
 * code and order side. SumPositionDetails then merges them per symbol and replaces the account's
 * stored list. Quotes are subscribed for those symbols, and each quote callback recalculates
 * profit in place on the stored objects before raising ArbitragePositionProfitUpdated. CleanLames
 * and CleanStrategyLames work out the leg quantities left over beyond complete strategy parts and
 * send close orders for them. Fill and order-list events from DiyArbitrageOrderManager start the
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.Threading.Tasks;

using Privotec.Util;
using Privotec.Sdk;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using Privotec.CompositeControl;

using Flight.Base;
using Flight.Quote;
using Flight.Sdk;
using Flight.TradeCore;
using Flight.TradeCenter;
using Flight.TradeCenter.DataCenter;

namespace Flight.BusinessModule
{
    /// <summary>
    /// 交易策略持仓汇总
    /// </summary>
    public class DiyArbitragePositionManager
    {
        /// <summary>
        /// Guards only the lazy creation of the singleton; stored positions are guarded by
        /// _objLock.
        /// </summary>
        private static object _lockObject = new object();
        private static DiyArbitragePositionManager _instance;
        public static DiyArbitragePositionManager Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops two threads that both passed the outer check from
                // building two managers.
                if (_instance == null)
                {
                    lock (_lockObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new DiyArbitragePositionManager();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 持仓浮动盈亏更新/合约变化通知
        /// </summary>
        public event Action<string, List<StrategyPositionInfo>> ArbitragePositionProfitUpdated;
        /// <summary>
        /// 持仓更新通知
        /// </summary>
        public event Action<BrokerAccount, List<StrategyPositionInfo>> ArbitragePositionUpdatedNotify;

        /// <summary>
        /// The dictionary is concurrent, but the position objects inside its lists are changed in
        /// place by quote updates. Reads that copy them and the replacement of a list therefore
        /// take this lock.
        /// </summary>
        private readonly object _objLock = new object();
        /// <summary>
        /// Taken from QuoteManager at construction and passed as the subscriber ID in every
        /// QuoteRequestSub call.
        /// </summary>
        private int _subQuoteID = 0;
        /// <summary>
        /// Each value is replaced as a whole by SumPositionDetails, never appended to. An account
        /// that was never requested has no entry.
        /// </summary>
        private ConcurrentDictionary<BrokerAccount, List<StrategyPositionInfo>> _positionInfos = new ConcurrentDictionary<BrokerAccount, List<StrategyPositionInfo>>();

        private DiyArbitragePositionManager()
        {
            _subQuoteID = QuoteManager.Instance.InstanceID;

            DiyArbitrageOrderManager.Instance.ArbitrageOrderDataChanged += Instance_ArbitrageOrderDataChanged;
            DiyArbitrageOrderManager.Instance.ArbitrageOrderListUpdatedNotify += Instance_ArbitrageOrderListUpdatedNotify;

            QuoteManager.Instance.ReadyDataed += OnDepthMarketEventHandler;
        }

        /// <summary>
        /// 查询持仓
        /// </summary>
        /// <param name="account"></param>
        /// <param name="contract"></param>
        /// <param name="side"></param>
        /// <returns></returns>
        public List<StrategyPositionInfo> Get(BrokerAccount account, ArbitrageContract contract = null, OrderSide side = OrderSide.Buy)
        {
            // Deep copies are returned so callers cannot change the objects that quote updates
            // rewrite. An unknown account gives an empty list.
            List<StrategyPositionInfo> list = new List<StrategyPositionInfo>();
            List<StrategyPositionInfo> oldList;
            if (_positionInfos.TryGetValue(account, out oldList))
            {
                lock (_objLock)
                {
                    foreach (var item in oldList)
                    {
                        // With no contract, every position passes. With a contract, both the
                        // contract (compared with !=) and the strategy side must match, and the
                        // default side Buy then applies.
                        if (contract != null && (item.Contract != contract || item.StrategyOrderSide != side)) continue;

                        list.Add(item.DeepCopy());
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 是否持有仓位
        /// </summary>
        public bool Contains(BrokerAccount account,string symbol,PosSide posSide)
        {
            // Works on the copies from Get, matching by symbol and position side across all of the
            // account's strategies.
            List<StrategyPositionInfo> list = Get(account);

            var item =list.Find(r => r.Symbol==symbol&&r.PosSide==posSide);
            return item!=null;
        }

        /// <summary>
        /// 平仓前重新计算持仓
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public async Task<ResultInfo> CleanLames(BrokerAccount account)
        {
            TradeCaller trader = TradeCallerManager.Get(account);
            // A missing trader returns code 0 with a message, the same code as the success result
            // at the end.
            if (trader == null)
            {

                return new ResultInfo(0, $"{account} already exit");
            }

            // The first '|' field of each group's unique key is read below as the contract code.
            List<StrategyPositionInfo> listAll = Get(account);

            var groups = listAll.GroupBy(r => r.GetUniqueKey());

            Dictionary<string, int> dicLame = new Dictionary<string, int>();

            foreach (var group in groups)
            {
                string[] arr = group.Key.Split('|');

                ArbitrageContract contract = DiyArbitrageContractManager.TryGetDiyArbitrageInfo(DiyArbitrageHelper.GetSecurity(arr[0]));

                List<StrategyPositionInfo> posList = group.ToList();

                // totalParts comes from the initiative leg, and completeParts is the smallest
                // number of passive-leg parts, capped by totalParts. A passive leg met before the
                // initiative leg is capped at 0. Example: initiative qty 1, position 5 gives 5;
                // passive qty 2, position 8 gives 4; passive qty 1, position 6 gives min(4,6)=4.
                // Integer division drops remainders.
                int totalParts = 0;
                int completeParts = 0;
                bool passiveSeen = false;
                //重新计算持仓
                foreach (var orderArg in contract.GetOrderedList())
                {
                    string symbol = await orderArg.Leg.GetSecurity().GetFutOrderCode();
                    StrategyPositionInfo pos = posList.Find(r => r.Symbol == symbol);

                    if (pos != null)
                    {
                        if (orderArg.IsInitiative)
                        {
                            totalParts = pos.Position / orderArg.Quantity;
                        }
                        else
                        {
                            int parts = pos.Position / orderArg.Quantity;
                            // completeParts is the smallest over all matched passive legs.
                            completeParts = passiveSeen ? Math.Min(completeParts, parts) : Math.Min(totalParts, parts);
                            passiveSeen = true;
                        }
                    }
                }

                foreach (StrategyPositionInfo pos in posList)
                {
                    // Keyed by symbol and position side, so the same leg held under several
                    // strategies adds up into one entry across groups.
                    string key = $"{pos.Symbol}-{pos.PosSide}";

                    DiyArbitrageLegArg orderArg = contract.SendOrderArgList.Find(r => r.Leg.CodeStr == pos.Symbol);

                    if (dicLame.ContainsKey(key))
                    {
                        // Leftover is the position minus what complete parts use. In the example
                        // above this gives 1, 0 and 2. Zero or negative values are kept here but
                        // never closed below.
                        dicLame[key] += pos.Position - completeParts * orderArg.Quantity;
                    }
                    else
                    {
                        dicLame[key] = pos.Position - completeParts * orderArg.Quantity;
                    }
                }
            }


            foreach (KeyValuePair<string, int> lame in dicLame)
            {
                // The key is split on its last '-', so a symbol that itself contains '-' stays whole.
                int sepIndex = lame.Key.LastIndexOf('-');
                // The last '-' separates the symbol from the PosSide name written into the key
                // above.
                string[] arr = { lame.Key.Substring(0, sepIndex), lame.Key.Substring(sepIndex + 1) };

                Code_F code = new Code_F(arr[0]);
                PosSide side;
                Enum.TryParse<PosSide>(arr[1], out side);
                // A long position is closed by selling and a short one by buying.
                OrderSide orderSide = side == PosSide.Long ? OrderSide.Sell : OrderSide.Buy;

                double price = double.NaN;

                if (lame.Value > 0)
                {
                    // Price comes from the configured CleanOrderType. If no quote is available,
                    // the failure is logged and shown, and only this symbol is skipped.
                    if (!QuoteManager.Instance.GetOrderQuote(code.InstrumentId, DiyArbitrageSettingManager.Instance.SettingConfig.CleanOrderType, orderSide, out price))
                    {
                        LogHelper.Trade.LogError("CleanLames GetOrderQuote error " + code.InstrumentId);
                        MessageTipWindowShow.GlobalTipShow(code.InstrumentId + "获取" + DiyArbitrageSettingManager.Instance.SettingConfig.CleanOrderType.GetDescription() + "失败", "DrawingGroup.Warning");
                        continue;
                    }

                    // The close may come back as several order arguments. They are sent one after
                    // another, and a failed send is logged and shown without stopping the rest.
                    List<SendOrderArg> orderArgs = TradeHelper.GetCloseOrderArgs(side, code, account, lame.Value, price);

                    foreach (SendOrderArg arg in orderArgs)
                    {
                        ResultInfo result = await trader.SendOrder(arg);

                        if (result.IsError)
                        {
                            LogHelper.Trade.LogError($"CleanLames SendOrder error {arg.Symbol} {arg.OrderSide} {arg.Price} {arg.Quantity} {arg.Offset}");
                            MessageTip.SetError("平仓失败", result.ErrorMsg, account);
                        }
                    }
                }
            }

            // Returned after the loop whatever the individual sends returned.
            return new ResultInfo(0, "ok");
        }
        /// <summary>
        /// 平仓前重新计算持仓
        /// </summary>
        /// <param name="account"></param>
        /// <param name="contract"></param>
        /// <param name="oSide"></param>
        /// <returns></returns>
        public async Task<ResultInfo> CleanStrategyLames(BrokerAccount account, ArbitrageContract contract, OrderSide oSide)
        {
            TradeCaller trader = TradeCallerManager.Get(account);
            if (trader == null)
            {

                return new ResultInfo(0, $"{account} already exit");
            }

            // Only positions of this contract and strategy side are considered, so other
            // strategies' legs are left alone.
            List<StrategyPositionInfo> posList = Get(account, contract, oSide);

            int totalParts = 0;
            int completeParts = 0;
            //重新计算持仓
            foreach (var orderArg in contract.GetOrderedList())
            {
                string symbol = await orderArg.Leg.GetSecurity().GetFutOrderCode();
                StrategyPositionInfo pos = posList.Find(r => r.Symbol == symbol);

                if (pos != null)
                {
                    if (orderArg.IsInitiative)
                    {
                        totalParts = pos.Position / orderArg.Quantity;
                    }
                    else
                    {
                        int parts = pos.Position / orderArg.Quantity;
                        completeParts = Math.Min(totalParts, parts);
                    }
                }
            }

            Dictionary<string, int> dicLame = new Dictionary<string, int>();

            foreach (StrategyPositionInfo pos in posList)
            {
                string key = $"{pos.Symbol}-{pos.PosSide}";

                DiyArbitrageLegArg orderArg = contract.SendOrderArgList.Find(r => r.Leg.CodeStr == pos.Symbol);

                if (dicLame.ContainsKey(key))
                {
                    dicLame[key] += pos.Position - completeParts * orderArg.Quantity;
                }
                else
                {
                    dicLame[key] = pos.Position - completeParts * orderArg.Quantity;
                }
            }
            foreach (KeyValuePair<string, int> lame in dicLame)
            {
                string[] arr = lame.Key.Split('-');

                Code_F code = new Code_F(arr[0]);
                PosSide side;
                Enum.TryParse<PosSide>(arr[1], out side);
                // Same side mapping and quote, order and error handling as CleanLames, limited to
                // this strategy's legs.
                OrderSide orderSide = side == PosSide.Long ? OrderSide.Sell : OrderSide.Buy;

                double price = double.NaN;

                if (lame.Value > 0)
                {
                    if (!QuoteManager.Instance.GetOrderQuote(code.InstrumentId, DiyArbitrageSettingManager.Instance.SettingConfig.CleanOrderType, orderSide, out price))
                    {
                        LogHelper.Trade.LogError("CleanStrategyLames GetOrderQuote error " + code.InstrumentId);
                        MessageTipWindowShow.GlobalTipShow(code.InstrumentId + "获取" + DiyArbitrageSettingManager.Instance.SettingConfig.CleanOrderType.GetDescription() + "失败", "DrawingGroup.Warning");
                        continue;
                    }

                    List<SendOrderArg> orderArgs = TradeHelper.GetCloseOrderArgs(side, code, account, lame.Value, price);

                    foreach (SendOrderArg arg in orderArgs)
                    {
                        ResultInfo result = await trader.SendOrder(arg);

                        if (result.IsError)
                        {
                            LogHelper.Trade.LogError($"CleanStrategyLames SendOrder error {arg.Symbol} {arg.OrderSide} {arg.Price} {arg.Quantity} {arg.Offset}");
                            MessageTip.SetError("平仓失败", result.ErrorMsg, account);
                        }
                    }
                }
            }

            return new ResultInfo(0, "ok");
        }

        public async Task Request(BrokerAccount account)
        {
            // The position centre is refreshed first, so the details read next are current.
            await DataCenterManger.PositionCenter.UpdatePositionDetails(account);
            List<PositionDetail> positionDetails = DataCenterManger.PositionCenter.GetPositionDetail(account);

            Dictionary<string, List<PositionDetail>> dicPosDetails = new Dictionary<string, List<PositionDetail>>();

            foreach (PositionDetail detail in positionDetails)
            {
                // Rows with no volume are not counted.
                if (detail.Volume <= 0) continue;

                string strategyID;
                // Details whose execution ID is not linked to a strategy of this account are left
                // out, so manual positions never appear here.
                if (!DiyArbitrageOrderManager.Instance.TryGetStrategy(account, detail.ExecutionID, out strategyID))
                {
                    continue;
                }


                DiyArbitrageStrategy strategy = DiyArbitrageStrategyManager.Instance.GetStrategy(account, strategyID);
                if (strategy == null)
                {
                    continue;
                }
                // Grouping key "contract code|order side". SumPositionDetails splits it back on
                // '|'.
                string key = strategy.Contract.Code + "|" + strategy.OrderSide.ToString();

                List<PositionDetail> detailList;
                if (!dicPosDetails.TryGetValue(key, out detailList))
                {
                    detailList = new List<PositionDetail>();
                    dicPosDetails[key] = detailList;
                }
                detailList.Add(detail);
            }

            // Replaces the stored list, then subscribes quotes for its symbols, then notifies with
            // deep copies.
            List<StrategyPositionInfo> positionList = SumPositionDetails(account, dicPosDetails);
            SubQuote(positionList);

            ArbitragePositionUpdatedNotify?.Invoke(account, Get(account));
        }

        /// <summary>
        /// Builds one entry per symbol within each strategy key. Position, Margin (rounded to 2
        /// places) and MarketValue are sums. OpenAvgPrice averages OpenPrice with each detail row
        /// counting once: rows of volume 1 at 100 and volume 3 at 110 give 105.
        /// </summary>
        private List<StrategyPositionInfo> SumPositionDetails(BrokerAccount account, Dictionary<string, List<PositionDetail>> dicPositions)
        {
            List<StrategyPositionInfo> list = new List<StrategyPositionInfo>();
            foreach (var pair in dicPositions)
            {
                List<PositionDetail> details = pair.Value;
                var groups = details.GroupBy(r => r.Symbol);
                foreach (var group in groups)
                {
                    List<PositionDetail> descadeGroups = group.ToList();
                    if (descadeGroups == null) continue;

                    PositionDetail d = descadeGroups.First();
                    string[] arr = pair.Key.Split('|');
                    ArbitrageContract contract = DiyArbitrageContractManager.TryGetDiyArbitrageInfo(DiyArbitrageHelper.GetSecurity(arr[0]));
                    OrderSide orderSide;
                    // A key whose side part does not parse as OrderSide is skipped for that
                    // symbol.
                    if (!Enum.TryParse<OrderSide>(arr[1], out orderSide)) continue;

                    StrategyPositionInfo strategyPosition = new StrategyPositionInfo
                    {
                        Contract = contract,
                        StrategyOrderSide = orderSide,
                        BrokerAccount = d.BrokerAccount,
                        Symbol = d.Symbol,
                        Exchange = d.Exchange,
                        PosSide = d.PosSide,
                        ProductClass = d.ProductClass,
                        HedgeFlag = d.HedgeFlag,
                        Position = descadeGroups.Sum(r => r.Volume),
                        OpenAvgPrice = descadeGroups.Average(r => r.OpenPrice),
                        Margin = Math.Round(descadeGroups.Sum(r => r.Margin), 2),
                        MarketValue = descadeGroups.Sum(r => r.MarketValue)
                    };
                    list.Add(strategyPosition);
                }

            }
            lock (_objLock)
            {
                // Swapped under the lock so a quote update never walks a half-built list. An
                // account with no strategy positions gets an empty list.
                _positionInfos[account] = list;
            }
            return list;
        }

        /// <summary>
        /// One code per position, so a symbol held under several strategies is passed more than
        /// once.
        /// </summary>
        private void SubQuote(List<StrategyPositionInfo> positionInfos)
        {
            List<Code_F> codes = new List<Code_F>();
            foreach (StrategyPositionInfo info in positionInfos)
            {
                Code_F symbol = new Code_F(info.Symbol);
                codes.Add(symbol);
            }
            QuoteManager.Instance.QuoteRequestSub(_subQuoteID, codes, OnDepthMarketEventHandler);
        }

        private void Instance_ArbitrageOrderDataChanged(BrokerAccount account, string strategyID, OrderInfo info)
        {
            // Only fills change positions, so other status changes do not start a reload.
            if (info != null && (info.Status == OrderStatus.PartTraded || info.Status == OrderStatus.AllTraded))
            {
                Request(account);
            }
        }

        private void Instance_ArbitrageOrderListUpdatedNotify(BrokerAccount account, ConcurrentDictionary<string, List<string>> strategyDic)
        {
            Request(account);
        }

        private void OnDepthMarketEventHandler(string symbol, QuoteInfo quote)
        {
            // Quotes with no symbol, or with a NaN last price, are dropped before any
            // recalculation.
            if ((quote != null && !string.IsNullOrEmpty(symbol)))
            {
                if (double.IsNaN(quote.LastPrice)) return;
                OnQuoteChanged(symbol, quote);
            }
        }

        private void OnQuoteChanged(string symbol, QuoteInfo quote)
        {
            Code_F code = new Code_F(symbol);
            VarietyInfo varietyInfo;
            VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out varietyInfo);

            List<StrategyPositionInfo> positions = new List<StrategyPositionInfo>();

            // Collects the stored position objects themselves, so event handlers receive live
            // objects rather than the copies that Get hands out.
            UpdateProfitByQuote(symbol, quote, varietyInfo, ref positions);

            ArbitragePositionProfitUpdated?.Invoke(symbol, positions);
        }

        private void UpdateProfitByQuote(string symbol, QuoteInfo quote, VarietyInfo varietyInfo, ref List<StrategyPositionInfo> updatePositions)
        {
            lock (_objLock)
            {
                // Every account is scanned, because the same symbol can be held in several
                // accounts.
                foreach (var list in _positionInfos.Values)
                {
                    foreach (StrategyPositionInfo pos in list)
                    {
                        if (pos.Symbol != symbol) continue;

                        //未改变不通知刷新
                        if (UpdateProfitByQuote(pos, quote, varietyInfo))
                        {
                            updatePositions.Add(pos);
                        }
                    }
                }
            }
        }

        private bool UpdateProfitByQuote(StrategyPositionInfo pos, QuoteInfo quote, VarietyInfo variety)
        {
            if (quote == null)
            {
                return false;
            }

            // The margin share is measured against the account's current balance in the asset
            // centre.
            double funds = DataCenterManger.AssestCenter.Get(pos.BrokerAccount).CurrentBalance;
            //资金占比
            double fundRatio = pos.Margin.Divide(funds);

            pos.PositionInfoEx.FundRatio = fundRatio;

            Code_F code = new Code_F(pos.Symbol);

            // The settlement price is used when the variety calls for it and the quote carries
            // one. Otherwise the last price is used.
            double closePrice = PositionDataCenter.UseSettlementPx(variety) && !double.IsNaN(quote.SettlementPx) ? quote.SettlementPx : quote.LastPrice;

            if (double.IsNaN(closePrice)) return false;

            //浮动点数
            double dropDrop = Math.Round(pos.OpenAvgPrice == 0 ? 0 : closePrice - pos.OpenAvgPrice, 3);
            //浮动盈亏
            double dropIncome = Math.Round(pos.OpenAvgPrice == 0 ? 0 : (closePrice - pos.OpenAvgPrice) * pos.Position * variety.TradeUnit * variety.BidUnit, 0);
            if (pos.PosSide == PosSide.Short)
            {
                dropDrop *= -1;
                dropIncome *= -1;
            }
            //浮动收益率
            double dropIncomeRatio = dropIncome.Divide(pos.Margin);

            //持仓合约市值
            double marketValue = closePrice * pos.Position * variety.TradeUnit * variety.BidUnit;
            // Short options carry a negative market value. Short futures keep a positive one.
            if (code.ProductClass == ProductClass.Option && pos.PosSide == PosSide.Short)
            {
                marketValue *= -1;
            }

            // Writes straight into the stored objects while the caller holds _objLock.
            pos.DropIncomeFloat = dropIncome;
            pos.MarketValue = marketValue;
            pos.PositionInfoEx.ProfitUnit = dropDrop;
            pos.PositionInfoEx.ProfitRatio = dropIncomeRatio;

            return true;
        }
    }
}

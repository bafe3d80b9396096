/*
 * Keeps a process-wide cache of quotes and a registry of which requester wants which symbols.
 * Quotes come from two sources: the IQuoteAdapter chosen by Load fills ctpQuoteDict, and
 * PrivotecClientQuote fills clientQuoteDict; lookups prefer the client cache. Requesters,
 * identified by numbers from InstanceID, add symbols through QuoteRequestSub. serverCodes tracks
 * the symbols subscribed upstream, and the unsubscribe overloads only drop a symbol upstream when
 * no other requester still holds it. Whether subscriptions go to clientQuote or to the adapter
 * depends on ApiController.Instance.ProductType. Dispose sets a closing flag that turns later
 * subscription calls into no-ops, then detaches every handler and clears all state.
 */
using Flight.API;
using Flight.Base;
using Privotec.Api.Quotes;
using Privotec.Core;
using Privotec.Sdk;
using Jalsavan.Sdk;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Flight.Quote
{
    public class QuoteManager
    {
        public static QuoteManager _instance;
        /// <summary>
        /// The getter creates the manager on first read. Assigning a value disposes the current
        /// instance first, releasing its handlers and caches; assigning null lets the next read
        /// build a fresh manager.
        /// </summary>
        public static QuoteManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new QuoteManager();
                }
                return _instance;
            }
            set
            {
                if (_instance != null)
                {
                    _instance.Dispose();
                }
                _instance = value;
            }
        }

        /// <summary>
        /// QuoteRequestSub and the QuoteRequestUnSub overloads hold this lock while they read or
        /// change RequestorSubers and serverCodes, which are plain, non-concurrent collections.
        /// </summary>
        private object objLock = new object();
        //行情数据字典
        private ConcurrentDictionary<string, QuoteInfo> ctpQuoteDict = new ConcurrentDictionary<string, QuoteInfo>();
        //客户行情数据字典
        private ConcurrentDictionary<string, QuoteInfo> clientQuoteDict = new ConcurrentDictionary<string, QuoteInfo>();
        public IQuoteAdapter QuoterAdapter { get; set; }

        public QuoteAdapterCfg QuoteAdapterCfg { get; set; }

        //关键: 请求者与它关注的行情
        private Dictionary<int, List<string>> RequestorSubers = new Dictionary<int, List<string>>();

        //关键: 建立需要订阅全部行情
        private List<string> serverCodes = new List<string>();

        //行情回调
        public event Action<string, QuoteInfo> ReadyDataed;

        PrivotecClientQuote clientQuote;

        private int _instanceID = 1;
        /// <summary>
        /// Every read increments the counter, so the first read returns 2 and two reads never give
        /// the same number (until int wraps). A caller must read it once and keep the value, as
        /// RequestOrderQuote does.
        /// </summary>
        public int InstanceID
        {
            get
            {
                return Interlocked.Increment(ref _instanceID);
            }
        }

        /// <summary>
        /// Hooks up the client quote source, the data-center online event, market-change messages
        /// and the price-axis chart setting. Dispose undoes each of these hookups.
        /// </summary>
        public QuoteManager()
        {
            this.clientQuote = new PrivotecClientQuote();
            this.clientQuote.OnQuoteReceived += new Action<string, QuoteInfo>(this.HandleClienHqMessage);
            this.clientQuote.GetOldQuoteFunc += ClientGetOldQuote;

            NewProtocol.DataCenter.Onlined += this.DataCenter_Onlined;
            DistributedEventBus.Instance.Subscribe<MarketChangedArg>(this.DataService_MarketChanged);

            ChartConfigManager.SubscribeChartConfigEvent(this.PirceModeChanged, new ChartConfigEunm[]
            {
                ChartConfigEunm.BOSS_PriceAxisMode
            });
        }

        /// <summary>
        /// JALSAVAN and unknown counters leave QuoterAdapter as it was, so on a fresh manager Load
        /// returns false. SimQuoteAdapter.Init always fails, so SIM and SIM2 also return false.
        /// </summary>
        public bool Load(CounterType counter, QuoteAdapterCfg adapterCfg)
        {
            QuoteAdapterCfg = adapterCfg;
            switch (counter)
            {
                case CounterType.CTP:
                    QuoterAdapter = new CTPQuoteAdapter();
                    break;
                case CounterType.HSSGIT:
                    QuoterAdapter = new UFXQuoteAdapter();
                    break;
                case CounterType.HONEST:
                    QuoterAdapter = new KSFTQuoteAdapter();
                    break;
                case CounterType.Fix:
                    QuoterAdapter = new FixQuoteAdapter();
                    break;
                case CounterType.SIM:
                    QuoterAdapter = new SimQuoteAdapter();
                    break;
                case CounterType.SIM2:
                    QuoterAdapter = new SimQuoteAdapter();
                    break;
                case CounterType.JALSAVAN:
                    break;
                default:
                    break;
            }

            // A null configuration also fails here, before any handler is attached to the new
            // adapter.
            if (QuoteAdapterCfg == null || QuoterAdapter == null)
            {
                return false;
            }
            // The handler is attached before Init, so quotes delivered during Init already reach
            // ctpQuoteDict.
            QuoterAdapter.OnQuoteReceived += new Action<string, QuoteInfo>(this.QuoterAdapter_OnQuoteReceived);

            QuoterAdapter.AdapterCfg = QuoteAdapterCfg;

            return QuoterAdapter.Init();
        }

        public bool GetQuoteInfo(string symbol, out QuoteInfo quote)
        {
            // On a false return, quote is a fresh empty QuoteInfo rather than null, which is what
            // ClientGetOldQuote ends up returning.
            quote = new QuoteInfo();

            if (string.IsNullOrWhiteSpace(symbol))
            {
                return false;
            }

            // Client quotes take priority: when both caches hold a symbol, the ctpQuoteDict entry
            // is ignored.
            if (clientQuoteDict.ContainsKey(symbol))
            {
                quote = clientQuoteDict[symbol];
            }
            else if (ctpQuoteDict.ContainsKey(symbol))
            {
                quote = ctpQuoteDict[symbol];
            }
            else
            {
                return false;
            }

            return true;
        }


        public bool GetOrderQuote(string symbol, OrderType orderType, OrderSide orderSide, out double price)
        {
            price = 0;
            QuoteInfo quoteInfo;
            if (!GetQuoteInfo(symbol, out quoteInfo))
            {
                return false;
            }

            // LMT joins the order's own side of the book; MKT crosses to the opposite side;
            // Protection uses the daily limit in the order's direction.
            switch (orderType)
            {
                case OrderType.LMT://限价
                    price = orderSide == OrderSide.Buy ? quoteInfo.BidPrice1 : quoteInfo.AskPrice1;
                    break;
                case OrderType.MKT://市价
                    price = orderSide == OrderSide.Buy ? quoteInfo.AskPrice1 : quoteInfo.BidPrice1;
                    break;
                case OrderType.Protection://保护价
                    price = orderSide == OrderSide.Buy ? quoteInfo.UpperLimitPx : quoteInfo.LowerLimitPx;
                    break;
                case OrderType.CPT://对价
                    // Midpoint of best ask and best bid. For example, ask 10.6 and bid 10.3 give p
                    // = 10.45.
                    double p = (quoteInfo.AskPrice1 + quoteInfo.BidPrice1) / 2;
                    price = p;
                    //对价计算不满足最小变动单位时采用中间值处理
                    var code = new Code_F(symbol);
                    VarietyInfo varityInfo;
                    // If the variety is unknown, the raw midpoint stays as the price.
                    if (VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out varityInfo))
                    {
                        bool onStep = false;
                        // Casting NaN or infinity to decimal throws OverflowException, so the
                        // remainder is only computed for finite values with a positive step.
                        if (!double.IsNaN(p) && !double.IsInfinity(p) && varityInfo.PriceStep > 0 && !double.IsInfinity(varityInfo.PriceStep))
                        {
                            // The remainder is computed in decimal so that values such as 10.4 and
                            // 0.2 divide exactly, where a double remainder could leave a tiny
                            // non-zero residue.
                            onStep = (decimal)p % (decimal)varityInfo.PriceStep == 0;
                        }
                        if (!onStep)
                        {
                            // Truncates to the step below, and a buy then moves up one step. With
                            // p = 10.45 and step 0.2: (int)52.25 = 52, giving about 10.4 for a
                            // sell and 10.6 for a buy.
                            price = (int)(p / varityInfo.PriceStep) * varityInfo.PriceStep;
                            price += orderSide == OrderSide.Buy ? varityInfo.PriceStep : 0;
                        }
                    }
                    break;
                default:
                    price = quoteInfo.LastPrice;
                    break;
            }

            // Only NaN is treated as failure. A zero price from an empty quote side still returns
            // true.
            if (double.IsNaN(price))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The order price as GetOrderQuote gives it; a symbol with no cached quote is subscribed
        /// and its first quote awaited (3 s at most). NaN when no price comes.
        /// </summary>
        public async Task<double> RequestOrderQuote(string symbol, OrderType orderType, OrderSide orderSide)
        {
            if (GetOrderQuote(symbol, orderType, orderSide, out double price))
            {
                return price;
            }
            // TrySetResult keeps repeated invocations of the callback harmless once the task is
            // already complete.
            var received = new TaskCompletionSource<bool>();
            int requestID = InstanceID;
            QuoteRequestSub(requestID, new List<Code_F> { new Code_F(symbol) }, (s, q) => received.TrySetResult(true));
            // Whichever task finishes first ends the wait. A timeout does not throw; the cache is
            // simply read again afterwards.
            await Task.WhenAny(received.Task, Task.Delay(3000));
            // Drops only this temporary request's symbol; it stays subscribed upstream if another
            // requester holds it.
            QuoteRequestUnSub(requestID, symbol);
            return GetOrderQuote(symbol, orderType, orderSide, out price) ? price : double.NaN;
        }

        private bool _isClosingQuote = false;//是否正在关闭

        //请求订阅行情
        public void QuoteRequestSub(int requestID,List<Code_F> codes, Action<string, QuoteInfo> data_callback = null)
        {
            if (_isClosingQuote)
                return;
            if (codes == null || codes.Count == 0)
                return;


            // Deduplicated by InstrumentId, so repeated codes in one call are handled once.
            List<string> reqCodes = codes.Select(x => x.InstrumentId).Distinct().ToList();
            List<string> needGetOldDataSubList = new List<string>();
            lock (objLock)
            {
                List<string> nowReadySubList = new List<string>();
                List<string> newSubList = new List<string>();
                // A new requester stores reqCodes itself as its list, so the Contains check below
                // finds every code already present.
                if (!RequestorSubers.ContainsKey(requestID))
                {
                    RequestorSubers.Add(requestID, reqCodes);
                }

                foreach (var code in reqCodes)
                {
                    if (string.IsNullOrWhiteSpace(code)) continue;

                    if (!RequestorSubers[requestID].Contains(code))
                    {
                        RequestorSubers[requestID].Add(code);
                    }


                    // A code already in serverCodes is already subscribed upstream: it is queued
                    // for replay from the cache and re-requested. Otherwise it joins serverCodes
                    // and is subscribed. For example, if A holds rb and B then asks for rb and cu,
                    // only cu is newly subscribed.
                    if (serverCodes.Contains(code))
                    {
                        if (!needGetOldDataSubList.Contains(code))
                        {
                            needGetOldDataSubList.Add(code);
                        }

                        nowReadySubList.Add(code);
                    }
                    else
                    {
                        newSubList.Add(code);
                        serverCodes.Add(code);
                    }
                }

                if (newSubList.Count > 0)
                {
                    // Both client product types route through clientQuote; any other type uses the
                    // adapter, and nothing is sent if Load never set an adapter.
                    if (ApiController.Instance.ProductType == ProductType.BossClient || ApiController.Instance.ProductType == ProductType.CloudBossClient)
                    {
                        clientQuote.RequestAndSubscribeQuote(newSubList);
                    }
                    else if(QuoterAdapter != null)
                    {           
                        // The adapter call runs on a pool thread and is not awaited, so this
                        // method returns without its result, and the lock is not held while Sub
                        // runs.
                        Task.Run(() =>
                        {
                            QuoterAdapter.Sub(newSubList);
                        });
                    }                
                }

                foreach (var code in nowReadySubList)
                {
                    clientQuote.RequestQuotation(code, true);
                }
            }

            // Runs outside the lock. The callback is only called for already-served codes that
            // have a cached quote; codes with no cache entry get no callback here.
            foreach (var code in needGetOldDataSubList)
            {
                QuoteInfo info;
                if (GetQuoteInfo(code, out info))
                {
                    if (data_callback != null)
                    {
                        data_callback(code, info);
                    }
                }
            }
        }

        //解除订阅行情
        public void QuoteRequestUnSub(int request_id)
        {
            if (_isClosingQuote)
                return;
            lock (objLock)
            {
                if (RequestorSubers.ContainsKey(request_id))
                {
                    RequestorSubers.Remove(request_id);
                    List<string> tempSubList = new List<string>();
                    // Rebuilds the union of symbols still wanted by the remaining requesters.
                    // serverCodes is replaced by this union, and what drops out goes upstream. For
                    // example, with A{rb,cu} and B{rb}, removing A leaves {rb} and unsubscribes
                    // cu.
                    foreach (KeyValuePair<int, List<string>> item in RequestorSubers)
                    {
                        foreach (string code in item.Value)
                        {
                            if (tempSubList.IndexOf(code) < 0)
                                tempSubList.Add(code);
                        }
                    }

                    List<string> removeCodes = new List<string>();
                    foreach (string code in serverCodes)
                    {
                        if (tempSubList.IndexOf(code) < 0)
                            removeCodes.Add(code);
                    }

                    serverCodes = tempSubList;
                    if (removeCodes.Count > 0)
                        UnSubscribeQuote(removeCodes);
                }
            }
        }

        //解除订阅行情
        public void QuoteRequestUnSub(int requestID, string symbol)
        {
            if (_isClosingQuote)
                return;

            lock (objLock)
            {
                if (!RequestorSubers.TryGetValue(requestID,out List<string> newSubers)) return;
                if (!newSubers.Contains(symbol)) return;

                List<string> newUnSubList = new List<string>() { symbol };
                // The requester keeps its entry even if its list becomes empty.
                RequestorSubers[requestID].Remove(symbol);

                // If any other requester still holds the symbol, the pending list is emptied, so
                // serverCodes and the upstream subscription stay unchanged.
                foreach (var item in RequestorSubers)
                {
                    if (item.Key != requestID)
                    {
                        if (item.Value.FindIndex(x => x.Equals(symbol)) >= 0)
                        {
                            newUnSubList.Clear();
                            break;
                        }
                    }

                }

                if (newUnSubList.Count > 0)
                {
                    serverCodes.Remove(symbol);
                    UnSubscribeQuote(newUnSubList);
                }
            }
        }

        //解除订阅行情
        public void QuoteRequestUnSub(string symbol)
        {
            if (_isClosingQuote)
                return;
            lock (objLock)
            {
                List<string> newUnSubList = new List<string>();
                // Strips the symbol from every requester. The upstream unsubscribe happens only if
                // at least one requester held it.
                foreach (List<string> symbols in RequestorSubers.Values)
                {
                    if (symbols.FindIndex(x => x.Equals(symbol)) >= 0)
                    {
                        if (!newUnSubList.Contains(symbol))
                            newUnSubList.Add(symbol);
                        symbols.Remove(symbol);
                    }

                }

                if (newUnSubList.Count > 0)
                {
                    serverCodes.Remove(symbol);
                    UnSubscribeQuote(newUnSubList);
                }
            }
        }

        private void UnSubscribeQuote(List<string> removeCodes)
        {
            if (removeCodes == null || removeCodes.Count == 0)
                return;

            // Uses the same routing as QuoteRequestSub; the adapter call is likewise
            // fire-and-forget on a pool thread.
            if (ApiController.Instance.ProductType == ProductType.BossClient || ApiController.Instance.ProductType == ProductType.CloudBossClient)
            {
                clientQuote.UnSubscribeQuote(removeCodes);
            }
            else if(QuoterAdapter != null)
            {
                Task.Run(() =>
                {
                    QuoterAdapter.UnSub(removeCodes);
                });
            }
        }

        /// <summary>
        /// 获取一次行情（异步）
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public async Task<QuoteInfo> GetRealTimeQuote(string symbol)
        {
            if (string.IsNullOrWhiteSpace(symbol))
            {
                return null;
            }

            // Only the two client product types have a source here; for any other type, and when
            // clientQuote is gone, the result is null.
            if (ApiController.Instance.ProductType == ProductType.BossClient || ApiController.Instance.ProductType == ProductType.CloudBossClient)
            {
                if (clientQuote != null)
                    return await clientQuote.RequestQuotation(symbol, false);
            }
            return null;
        }

        private void QuoterAdapter_OnQuoteReceived(string symbol, QuoteInfo info)
        {
            // Adapter quotes are always cached, but ReadyDataed is raised for them only in
            // TradeClient mode; client quotes are always raised.
            ctpQuoteDict[symbol] = info;
            if (ApiController.Instance.ProductType == ProductType.TradeClient)
            {
                ReadyDataed?.Invoke(symbol, info);
            }
        }

        private void HandleClienHqMessage(string symbol, QuoteInfo info)
        {
            clientQuoteDict[symbol] = info;
            ReadyDataed?.Invoke(symbol, info);
        }

        private QuoteInfo ClientGetOldQuote(string symbol)
        {
            QuoteInfo info;
            GetQuoteInfo(symbol, out info);
            return info;
        }

        private void DataCenter_Onlined()
        {
            // After the data center comes back online, all client subscriptions are dropped and
            // the full serverCodes set is subscribed again.
            this.clientQuote.UnAllSubscribe();
            this.clientQuote.RequestAndSubscribeQuote(this.serverCodes);
        }

        private void DataService_MarketChanged(MarketChangedArg e)
        {
            if (e.MarketString.Length != 2)
                return;

            foreach (var market in MarketTypeExtension.FlightMarketList)
            {
                // Only a market whose name has the two-character string first occurring at index 1
                // matches. For example, "AB" matches a name like "XAB" but not "ABX".
                if (market.ToString().IndexOf(e.MarketString) == 1)
                {
                    this.clientQuote.RequestQuoteByMarket(this.serverCodes, market);
                }
            }
        }

        private void PirceModeChanged(ChartShowConfig obj)
        {
            // A change of the price-axis mode re-requests every served symbol through clientQuote.
            this.clientQuote.RequestAndSubscribeQuote(this.serverCodes);
        }

        public void Dispose()
        {
            // Set first, so subscription calls arriving during teardown return at once instead of
            // touching collections that are being cleared.
            this._isClosingQuote = true;
            if (this.clientQuote != null)
            {
                this.clientQuote.OnQuoteReceived -= new Action<string, QuoteInfo>(this.HandleClienHqMessage);
                this.clientQuote.GetOldQuoteFunc -= ClientGetOldQuote;
                this.clientQuote.Dispose();
                this.clientQuote = null;
            }

            if (this.QuoterAdapter != null)
            {
                this.QuoterAdapter.OnQuoteReceived -= new Action<string, QuoteInfo>(this.QuoterAdapter_OnQuoteReceived);
                this.QuoterAdapter.Dispose();
            }

            NewProtocol.DataCenter.Onlined -= this.DataCenter_Onlined;
            DistributedEventBus.Instance.Unsubscribe<MarketChangedArg>(this.DataService_MarketChanged);

            ChartConfigManager.StopSubscribeChartConfigEvent(this.PirceModeChanged, new ChartConfigEunm[]
            {
                ChartConfigEunm.BOSS_PriceAxisMode
            });

            ctpQuoteDict.Clear();
            clientQuoteDict.Clear();

            RequestorSubers.Clear();
            serverCodes.Clear();
        }
    }
}

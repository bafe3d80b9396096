/*
 * Computes per-order margin and commission figures for futures, futures options and stock options.
 * It combines broker-side rate queries made through ITradeCallerService with variety data from
 * VarietyManager and quote data from QuoteManager. The Code_F overload of GetMargin dispatches on
 * the code's ProductClass and exchange. Plain futures use the contract's margin ratios. CFFEX
 * options use the broker's option trade cost, or a local formula on simulator counters. Other
 * futures options build the seller margin from the underlying future's margin, and stock options
 * use a fixed-percentage formula. The *Async variants take previous settlement and close prices as
 * arguments instead of reading them from QuoteManager, and missing varieties, quotes or rate data
 * mostly produce a default MarginInfo or a commission of 0.
 */
using Flight.Base;
using System;
using System.Linq;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Privotec.Api.Quotes;
using Privotec.Interface;
using System.Collections.Concurrent;

namespace Flight.Quote
{
    public static class TradeCallerExtension
    {
        /// <summary>
        /// Convenience overload that prices a speculative order and returns only the side the order
        /// would pay: MarginLong for Buy, MarginShort otherwise. Volume is passed through, so the
        /// result already covers all lots.
        /// </summary>
        public static async Task<double> GetMargin(this BrokerAccount account, string symbol, double price, int volume, OrderSide side)
        {
            var t = await TradeCallerExtension.GetMargin(account, symbol, price, volume, HedgeFlag.Speculation).ConfigureAwait(false);
            return side == OrderSide.Buy ? t.MarginLong : t.MarginShort;
        }

        /// <summary>
        /// 期货合约的保证金计算
        /// 获取合约保证金信息
        /// </summary>
        /// <param name="account">交易账户</param>
        /// <param name="symbol">期货合约</param>
        /// <param name="price">价格</param>
        /// <param name="hedgeFlag">投保类型</param>
        /// <returns>合约保证金信息</returns>
        public static async Task<MarginInfo> GetMargin(this BrokerAccount account, string symbol, double price, int volume = 1, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            // Parses the raw symbol into a Code_F and defers to the Code_F overload; this string
            // overload defaults to one lot and speculative hedging.
            var code = new Code_F(symbol);
            return await GetMargin(account, code, price, volume, hedgeFlag).ConfigureAwait(false); ;
        }
        /// <summary>
        /// Central dispatcher. Each branch fills MarginLong and MarginShort as per-lot amounts, and
        /// the multiplication by volume at the end scales them. Early returns skip that scaling and
        /// hand back the default MarginInfo.
        /// </summary>
        public static async Task<MarginInfo> GetMargin(this BrokerAccount account, Code_F code, double price, int volume, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            MarginInfo marginEntity = default;
            var varietyCode = code.GetVarietyCode();
            // An unknown variety and a NaN price both end in a default result, because the trade
            // coefficient and every by-money formula below need them.
            if (!VarietyManager.VarietyInfos.ContainsKey(varietyCode))
            {
                return marginEntity;
            }

            if (double.IsNaN(price))
            {
                return marginEntity;
            }
            // Spot codes carry no margin here and get the default result.
            if (code.ProductClass == ProductClass.Spot)
            {
                return marginEntity; ;
            }

            else if (code.ProductClass == ProductClass.Options)
            {
                // CFFEX options go through the broker trade-cost path, or the simulator formula.
                // Options on other exchanges derive the seller margin from the underlying future's
                // margin.
                if (code.Exchange == Exchange_F.CFFEX)
                {
                    marginEntity = await GetCFFEXOptionMargin(account, code.InstrumentId, price, hedgeFlag).ConfigureAwait(false);
                }
                else
                {
                    marginEntity = await GetOptionMargin(account, code, price, hedgeFlag).ConfigureAwait(false);
                }
            }
            else if (code.ProductClass == ProductClass.StockOption)
            {
                marginEntity = await GetStockOptionMargin(account, code, price).ConfigureAwait(false);
            }
            else
            {
                // Futures and any other product class use the contract's margin ratios, or get a
                // default result if no ratios are available.
                var dt = await GetContractMargin(account, code, hedgeFlag).ConfigureAwait(false);
                if (dt == null)
                {
                    return marginEntity;
                }
                // The by-volume ratios are fixed amounts per lot and are written first. The
                // by-money ratios are written afterwards, so when both are positive the by-money
                // figure wins for that side.
                if (dt.LongMarginRatioByVolume > 0)
                {
                    var tResult = VarietyManager.GetTradeCoefficient(code);
                    marginEntity.MarginLong = dt.LongMarginRatioByVolume;
                }
                if (dt.ShortMarginRatioByVolume > 0)
                {
                    var tResult = VarietyManager.GetTradeCoefficient(code);
                    marginEntity.MarginShort = dt.ShortMarginRatioByVolume;
                }
                if (dt.LongMarginRatioByMoney > 0)
                {
                    // Example: price 3500, coefficient 10 and LongMarginRatioByMoney 0.1 give 3500
                    // * 10 * 0.1 = 3500 per lot; with volume 2 the scaling below makes it 7000.
                    marginEntity.MarginLong = price * VarietyManager.GetTradeCoefficient(code) * dt.LongMarginRatioByMoney;
                }
                if (dt.ShortMarginRatioByMoney > 0)
                {
                    marginEntity.MarginShort = price * VarietyManager.GetTradeCoefficient(code) * dt.ShortMarginRatioByMoney;
                }
            }
            // Runs for every branch that reaches this point, including the option helpers, which
            // return per-lot values.
            marginEntity.MarginLong *= volume;
            marginEntity.MarginShort *= volume;

            return marginEntity;
        }

        /// <summary>
        /// Asks the trade caller service for the account's margin rates on this contract and hedge
        /// flag, and returns the first record. It returns null for a null code, a null or error
        /// response, or an empty list, and callers treat null as rates being unavailable.
        /// </summary>
        public static async Task<ContractMargin> GetContractMargin(BrokerAccount account, Code_F code, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            if (code == null)
            {
                return null;
            }
            var result = await AppService.GetService<ITradeCallerService>().GetContractMargin(new GetContractMarginArg()
            {
                Symbol = code.InstrumentId,
                Exchange = code.Exchange,
                ProductClass = code.ProductClass,
                HedgeFlag = hedgeFlag,
                BrokerAccount = account,
            }).ConfigureAwait(false);
            if (result == null || result.IsError || result.Data == null || result.Data.Count == 0)
            {
                return null;
            }
            return result.Data.FirstOrDefault();
        }

        /// <summary>
        /// Prices a stock option from explicitly supplied prices. The buyer pays the premium, which
        /// is price times the trade coefficient. The seller's figure starts from the option's
        /// previous settlement and adds the larger of two amounts: 12% of the underlying's previous
        /// close minus the out-of-the-money amount, or 7% of that close.
        /// </summary>
        public static async Task<MarginInfo> GetStockOptionMargin(BrokerAccount account, Code_F code, double price, double optionPreSettlementPx, double futurePreClosePx)
        {
            if (!Jalsavan.Sdk.VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var variety))
            {
                return default;
            }

            var royaltyBuy = price * VarietyManager.GetTradeCoefficient(code);
            double royaltySell = 0;
            if (code.OptionSide == OptionSide.C)
            {
                // Call example: strike 4000, underlying close 3800 and settlement 50 give an
                // out-of-money amount of 200. Then 0.12*3800 - 200 = 256 is compared with
                // 0.07*3800 = 266, so the seller pays (50 + 266) times the coefficient.
                var outValue_Call = Math.Max(code.ExecutePrice - futurePreClosePx, 0);
                royaltySell = (optionPreSettlementPx + Math.Max(0.12 * futurePreClosePx - outValue_Call, 0.07 * futurePreClosePx)) * VarietyManager.GetTradeCoefficient(code);
            }
            else
            {
                // For a put, the out-of-money amount is how far the close sits above the strike,
                // and the total is capped at the strike. With strike 4000, close 3800 and
                // settlement 50 the put is in the money, so the figure is min(50 + 456, 4000) =
                // 506 times the coefficient.
                var outValue_Put = Math.Max(futurePreClosePx - code.ExecutePrice, 0);
                royaltySell = Math.Min(optionPreSettlementPx + Math.Max(0.12 * futurePreClosePx - outValue_Put, 0.07 * futurePreClosePx), code.ExecutePrice) * VarietyManager.GetTradeCoefficient(code);
            }

            return new MarginInfo
            {
                MarginLong = royaltyBuy,
                MarginShort = royaltySell,
            };
        }

        /// <summary>
        /// Computes non-CFFEX futures option margin from supplied prices. The seller pays the
        /// premium at the option's previous settlement, plus the underlying future's one-lot long
        /// margin at its previous settlement. That margin is reduced by half the out-of-money
        /// amount, but never below half of itself.
        /// </summary>
        public static async Task<MarginInfo> GetOptionMarginAsync(BrokerAccount account, Code_F code, double price, double optionPreSettlementPx, double futurePreSettlementPx, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var variety))
            {
                return default;
            }
            double royaltyBuy = price * VarietyManager.GetTradeCoefficient(code);
            double royaltySell = optionPreSettlementPx * VarietyManager.GetTradeCoefficient(code);
            double outValue = GetOutValue(code, variety, futurePreSettlementPx);

            // Goes back through the string GetMargin overload for the underlying future, so it
            // takes the contract-ratio branch. An unknown underlying yields 0, which leaves only
            // the seller premium.
            var marginFuture = await GetMargin(account, code.TargetContract.InstrumentId, futurePreSettlementPx, 1, hedgeFlag).ConfigureAwait(false);
            // Example: an underlying margin of 5000 and an out-of-money amount of 2000 give
            // max(5000 - 1000, 2500) = 4000, added to the seller premium.
            var preMargin = marginFuture.MarginLong;
            //如果是虚值期权，则 卖header1 = 卖权利金 + Max( 合约保证金 - 期权虚值/2, 合约保证金/2)
            //-->0.5*保证金+权利金-0.5*虚值  ==equl==  卖header1 = 卖权利金 + Max( 合约保证金 - 期权虚值/2, 合约保证金/2)
            var royaltySellMargin = royaltySell + Math.Max(preMargin - (outValue / 2), preMargin / 2);
            return new MarginInfo()
            {
                MarginLong = royaltyBuy,
                MarginShort = royaltySellMargin
            };
        }

        /// <summary>
        /// Computes CFFEX option margin from supplied prices. Simulator and WebSim counters compute
        /// it locally from the previous prices. Live counters ask the broker for the option trade
        /// cost and use its FixedMargin and MiniMargin.
        /// </summary>
        public static async Task<MarginInfo> GetCFFEXOptionMarginAsync(BrokerAccount account, string symbol, double price, double optionPreSettlementPx, double futurePreClosePx, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            MarginInfo marginEntity = default;
            var code = new Code_F(symbol);
            if (code.IsBad)
            {
                return marginEntity;
            }
            var varietyCode = code.GetVarietyCode();
            if (!VarietyManager.VarietyInfos.ContainsKey(varietyCode))
            {
                return marginEntity;
            }
            var variety = VarietyManager.VarietyInfos[varietyCode];
            if (account.GetCounterType() == CounterType.Simulator || account.GetCounterType() == CounterType.WebSim)
            {
                return await CalSimCFFEXOptionMarginAsync(account, code, variety, price, optionPreSettlementPx, futurePreClosePx).ConfigureAwait(false);
            }
            var result = await AppService.GetService<ITradeCallerService>().GetCFFEXOptionMargin(new GetOptionTradeCostArg()
            {
                Symbol = symbol,
                InputPrice = price,
                Exchange = code.Exchange,
                HedgeFlag = hedgeFlag,
                BrokerAccount = account,
            }).ConfigureAwait(false);
            if (result.IsError || result.Data == null || result.Data.Count == 0)
            {
                return default;
            }
            // Both sides here are based on the order price, not on a previous settlement.
            var royaltyBuy = VarietyManager.GetTradeCoefficient(code) * price;
            var optionTradeCost = result.Data.First();
            // The seller pays the larger of two amounts: the order-price premium plus the broker's
            // fixed margin, or the broker's minimum margin. Example: premium 5000, FixedMargin
            // 30000 and MiniMargin 20000 give 35000.
            var royaltySell = Math.Max(royaltyBuy + optionTradeCost.FixedMargin, optionTradeCost.MiniMargin);
            return new MarginInfo()
            {
                MarginLong = royaltyBuy,
                MarginShort = royaltySell,
            };
        }

        /// <summary>cffex
        /// 模拟情况下计算中金所期权保证金公实现模拟情况下计算中金所期权保证金公式参考:
        /// https://index.sfit.com.cn/index/vs_system/61/index.html
        /// </summary>
        private static async Task<MarginInfo> CalSimCFFEXOptionMarginAsync(BrokerAccount account, Code_F code, VarietyInfo variety, double orderPrice, double optionPreSettlementPx, double futurePreClosePx)
        {
            //存在这种前置连接中无法请求到前结算价等行情数据
            MarginInfo marginEntity = default;

            // NaN becomes 0 here, and for the close below, so the formula stays finite; the seller
            // premium and the underlying-based terms then drop to 0.
            var preSettlementPx = double.IsNaN(optionPreSettlementPx) ? 0 : optionPreSettlementPx;
            var royaltyBuy = orderPrice * VarietyManager.GetTradeCoefficient(code);
            var royaltySell = preSettlementPx * VarietyManager.GetTradeCoefficient(code);
            marginEntity.MarginLong = royaltyBuy;

            var preClosePx = double.IsNaN(futurePreClosePx) ? 0 : futurePreClosePx;
            var outValue = GetOutValue(code, variety, preClosePx);

            // The option's own margin record supplies the adjustment ratio through
            // LongMarginRatioByMoney. Without that record the result carries only the buyer
            // premium and a default MarginShort.
            var margin = await GetContractMargin(account, code).ConfigureAwait(false);
            if (margin == null)
            {
                return marginEntity;
            }
            var marginRatio = margin.LongMarginRatioByMoney;   //交易所调整比例
            // Seller margin = seller premium + max(underlying value * ratio - out-of-money amount,
            // half the underlying value * ratio). Example: close 4000, coefficient 100 and ratio
            // 0.1 give 40000; an out-of-money amount of 5000 gives max(35000, 20000) = 35000, plus
            // the premium.
            if (code.OptionSide == OptionSide.C)
            {
                marginEntity.MarginShort = royaltySell + Math.Max(preClosePx * VarietyManager.GetTradeCoefficient(code) * marginRatio - outValue, 0.5 * preClosePx * VarietyManager.GetTradeCoefficient(code) * marginRatio);
            }
            else
            {
                // For puts the floor uses the strike instead of the previous close: 0.5 * strike *
                // coefficient * ratio.
                marginEntity.MarginShort = royaltySell + Math.Max(preClosePx * VarietyManager.GetTradeCoefficient(code) * marginRatio - outValue, 0.5 * code.ExecutePrice * VarietyManager.GetTradeCoefficient(code) * marginRatio);
            }
            return marginEntity;
        }
        /// <summary>
        /// Simulator CFFEX path for the quote-driven dispatcher. It reads the option's previous
        /// settlement and the underlying's previous close from QuoteManager, leaving NaN when a
        /// quote is missing; the Async variant then treats NaN as 0.
        /// </summary>
        private static async Task<MarginInfo> CalSimCFFEXOptionMargin(BrokerAccount account, Code_F code, VarietyInfo variety, double orderPrice)
        {
            var preSettlementPx = double.NaN;
            var preClosePx = double.NaN;
            if (QuoteManager.Instance.GetQuoteInfo(code.InstrumentId, out var quoteOption))
            {
                preSettlementPx = quoteOption.PreSettlementPx;
            }
            if (QuoteManager.Instance.GetQuoteInfo(code.TargetContract.InstrumentId, out var quoteFuture))
            {
                preClosePx = quoteFuture.PreClosePx;
            }
            return await CalSimCFFEXOptionMarginAsync(account, code, variety, orderPrice, preSettlementPx, preClosePx);
        }
        #region TraderCaller原对应方法

        /// <summary>
        /// 期权保证金计算
        /// </summary>
        /// <param name="account"></param>
        /// <param name="code"></param>
        /// <param name="price"></param>
        /// <returns></returns>
        public static async Task<MarginInfo> GetStockOptionMargin(BrokerAccount account, Code_F code, double price)
        {
            // Uses the same formula as the overload that takes explicit prices, but the option's
            // previous settlement and the underlying's previous close come from QuoteManager. A
            // missing variety or either missing quote returns zero margins.
            var marginEntity = new MarginInfo();
            if (!Jalsavan.Sdk.VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var variety))
            {
                return marginEntity;
            }
            if (!QuoteManager.Instance.GetQuoteInfo(code.InstrumentId, out var optionQuote))
            {
                return marginEntity;
            }
            if (!QuoteManager.Instance.GetQuoteInfo(code.TargetContract.InstrumentId, out var futureQuote))
            {
                return marginEntity;
            }
            if (double.IsNaN(optionQuote.PreSettlementPx))
            {
                // A NaN settlement is set to 0 on the quote so the seller figure below stays
                // finite.
                optionQuote.PreSettlementPx = 0;
            }

            var royaltyBuy = price * VarietyManager.GetTradeCoefficient(code);
            double royaltySell = 0;
            if (code.OptionSide == OptionSide.C)
            {
                var outValue_Call = Math.Max(code.ExecutePrice - futureQuote.PreClosePx, 0);
                royaltySell = (optionQuote.PreSettlementPx + Math.Max(0.12 * futureQuote.PreClosePx - outValue_Call, 0.07 * futureQuote.PreClosePx)) * VarietyManager.GetTradeCoefficient(code);
            }
            else
            {
                var outValue_Put = Math.Max(futureQuote.PreClosePx - code.ExecutePrice, 0);
                royaltySell = Math.Min(optionQuote.PreSettlementPx + Math.Max(0.12 * futureQuote.PreClosePx - outValue_Put, 0.07 * futureQuote.PreClosePx), code.ExecutePrice) * VarietyManager.GetTradeCoefficient(code);
            }

            return new MarginInfo
            {
                MarginLong = royaltyBuy,
                MarginShort = royaltySell,
            };
        }

        /// <summary>
        /// Quote-driven twin of GetOptionMarginAsync. The option's previous settlement and the
        /// underlying future's previous settlement come from QuoteManager, and a missing variety or
        /// quote returns the default result.
        /// </summary>
        private static async Task<MarginInfo> GetOptionMargin(BrokerAccount account, Code_F code, double price, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            MarginInfo marginEntity = default;
            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var variety))
            {
                return marginEntity;
            }
            if (!QuoteManager.Instance.GetQuoteInfo(code.InstrumentId, out var quoteOption))
            {
                return marginEntity;
            }
            if (!QuoteManager.Instance.GetQuoteInfo(code.TargetContract.InstrumentId, out var quoteFuture))
            {
                return marginEntity;
            }
            else
            {
                if (double.IsNaN(quoteOption.PreSettlementPx))
                {
                    quoteOption.PreSettlementPx = 0;
                }
            }
            double royaltyBuy = price * VarietyManager.GetTradeCoefficient(code);
            double royaltySell = quoteOption.PreSettlementPx * VarietyManager.GetTradeCoefficient(code);
            double outValue = GetOutValue(code, variety, quoteFuture.PreSettlementPx);
            // The future's previous settlement serves both for the out-of-money amount and for
            // pricing one lot of the future's margin.
            var marginFuture = await GetMargin(account, code.TargetContract.InstrumentId, quoteFuture.PreSettlementPx, 1, hedgeFlag).ConfigureAwait(false);
            var preMargin = marginFuture.MarginLong;
            //如果是虚值期权，则 卖header1 = 卖权利金 + Max( 合约保证金 - 期权虚值/2, 合约保证金/2)
            //-->0.5*保证金+权利金-0.5*虚值  ==equl==  卖header1 = 卖权利金 + Max( 合约保证金 - 期权虚值/2, 合约保证金/2)
            var royaltySellMargin = royaltySell + Math.Max(preMargin - (outValue / 2), preMargin / 2);
            return new MarginInfo()
            {
                MarginLong = royaltyBuy,
                MarginShort = royaltySellMargin
            };
        }

        /// <summary>
        /// Quote-driven twin of GetCFFEXOptionMarginAsync. Only the simulator branch differs: it
        /// reads the previous prices from QuoteManager instead of taking them as arguments.
        /// </summary>
        private static async Task<MarginInfo> GetCFFEXOptionMargin(BrokerAccount account, string symbol, double price, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            MarginInfo marginEntity = default;
            var code = new Code_F(symbol);
            if (code.IsBad)
            {
                return marginEntity;
            }
            var varietyCode = code.GetVarietyCode();
            if (!VarietyManager.VarietyInfos.ContainsKey(varietyCode))
            {
                return marginEntity;
            }
            var variety = VarietyManager.VarietyInfos[varietyCode];
            if (account.GetCounterType() == CounterType.Simulator || account.GetCounterType() == CounterType.WebSim)
            {
                return await CalSimCFFEXOptionMargin(account, code, variety, price).ConfigureAwait(false);
            }
            var result = await AppService.GetService<ITradeCallerService>().GetCFFEXOptionMargin(new GetOptionTradeCostArg()
            {
                Symbol = symbol,
                InputPrice = price,
                Exchange = code.Exchange,
                HedgeFlag = hedgeFlag,
                BrokerAccount = account,
            }).ConfigureAwait(false);
            if (result.IsError || result.Data == null || result.Data.Count == 0)
            {
                return default;
            }
            var royaltyBuy = VarietyManager.GetTradeCoefficient(code) * price;
            var optionTradeCost = result.Data.First();
            var royaltySell = Math.Max(royaltyBuy + optionTradeCost.FixedMargin, optionTradeCost.MiniMargin);
            return new MarginInfo()
            {
                MarginLong = royaltyBuy,
                MarginShort = royaltySell,
            };
        }
        #endregion

        #region 期权费用相关
        /// <summary>
        /// 虚值额
        /// </summary>
        /// <param name="code"></param>
        /// <param name="variety"></param>
        /// <param name="preSettlePx"></param>
        /// <returns></returns>
        private static double GetOutValue(Code_F code, VarietyInfo variety, double preSettlePx)
        {
            // Only the NearestMoney classification counts as out of the money here; at-the-money
            // and in-the-money options return 0. Example: a call with strike 4000, price 3800 and
            // coefficient 10 gives |4000 - 3800| * 10 = 2000.
            var optionMoneyType = GetOptionMoneyType(code, preSettlePx);
            if (optionMoneyType != OptionMoneyType.NearestMoney)
            {
                return 0;
            }
            return Math.Abs(code.ExecutePrice - preSettlePx) * VarietyManager.GetTradeCoefficient(code);
        }


        /// <summary>
        /// 获取当前报单的手续费 如果没有查询到费率信息 将返回0
        /// </summary>
        /// <param name="account"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static async Task<double> GetCommision(this BrokerAccount account, OrderInfo order)
        {
            // Looks up the contract's commission rates and prices the order's full quantity.
            // Orders pass no close-today hint, so only Offset.CloseToday selects the close-today
            // rates.
            var ret = await AppService.GetService<ITradeCallerService>().GetContractCommision(new GetContractCommisionArg()
            {
                Symbol = order.Symbol,
                Exchange = order.Exchange,
                BrokerAccount = account,
            }).ConfigureAwait(false);
            // An empty or missing rate list yields 0.
            if (ret.Data != null && ret.Data.Count > 0)
            {
                return CalCommision(order.Symbol, ret.Data.First(), order.Price, order.Quantity, order.Offset, null);
            }
            return 0;
        }


        /// <summary>
        /// 获取当前成交的手续费 如果没有查询到费率信息 将返回0
        /// </summary>
        /// <param name="account"></param>
        /// <param name="trade"></param>
        /// <param name="isCloseToday"></param>
        /// <returns></returns>
        public static async Task<double> GetCommision(this BrokerAccount account, TransactionInfo trade, bool? isCloseToday)
        {
            // Trade version of the lookup. isCloseToday lets the caller force close-today rates
            // for a trade whose offset is a plain Close.
            var ret = await AppService.GetService<ITradeCallerService>().GetContractCommision(new GetContractCommisionArg()
            {
                Symbol = trade.Symbol,
                Exchange = trade.Exchange,
                BrokerAccount = account,
            }).ConfigureAwait(false);
            if (ret.Data != null && ret.Data.Count > 0)
            {
                return CalCommision(trade.Symbol, ret.Data.First(), trade.Price, trade.Volume, trade.Offset, isCloseToday);
            }
            return 0;
        }

        /// <summary>
        /// Commission = volume * (per-lot fee + notional * by-money rate), where notional is price
        /// times the trade coefficient. Example: 2 lots at 3500, coefficient 10, OpenRatioByMoney
        /// 0.0001 and OpenRatioByVolume 0 give 2 * 3.5 = 7. Non-positive volume or an unknown
        /// variety gives 0.
        /// </summary>
        private static double CalCommision(string symbol, ContractCommision commision, double price, int vol, Offset offset, bool? isCloseToday)
        {
            if (commision == null || vol <= 0)
            {
                return 0;
            }
            var code = new Code_F(symbol);
            var varietyCode = code.GetVarietyCode();
            if (!VarietyManager.VarietyInfos.TryGetValue(varietyCode, out var variety))
            {
                return 0;
            }
            // The order of checks matters. Open is checked first, so an isCloseToday hint never
            // changes an opening fee; CloseToday or a true hint takes precedence over the plain
            // Close rates; any other offset costs 0.
            if (offset == Offset.Open)
            {
                return vol * (commision.OpenRatioByVolume + (price * VarietyManager.GetTradeCoefficient(code)) * commision.OpenRatioByMoney);
            }
            else if (offset == Offset.CloseToday || isCloseToday == true)
            {
                return vol * (commision.CloseTodayRatioByVolume + (price * VarietyManager.GetTradeCoefficient(code)) * commision.CloseTodayRatioByMoney);
            }
            else if (offset == Offset.Close)
            {
                return vol * (commision.CloseRatioByVolume + (price * VarietyManager.GetTradeCoefficient(code)) * commision.CloseRatioByMoney);
            }
            return 0;
        }

        /// <summary>
        /// Classifies an option by comparing its strike with an underlying price. Equal is
        /// AtTheMoney, and a call priced above the strike or a put priced below it is InTheMoney.
        /// Everything else is NearestMoney, including non-option codes and option sides other than
        /// C and P, and GetOutValue treats NearestMoney as out of the money.
        /// </summary>
        private static OptionMoneyType GetOptionMoneyType(Code_F code, double price)
        {
            if (code.ProductClass != ProductClass.Options && code.ProductClass != ProductClass.StockOption)
            {
                return OptionMoneyType.NearestMoney;
            }
            if (code.ExecutePrice == price)
            {
                return OptionMoneyType.AtTheMoney;
            }
            if (code.OptionSide == OptionSide.C)
            {
                return price > code.ExecutePrice ? OptionMoneyType.InTheMoney : OptionMoneyType.NearestMoney;
            }
            if (code.OptionSide == OptionSide.P)
            {
                return price < code.ExecutePrice ? OptionMoneyType.InTheMoney : OptionMoneyType.NearestMoney;
            }
            return OptionMoneyType.NearestMoney;
        }
        #endregion
    }
}

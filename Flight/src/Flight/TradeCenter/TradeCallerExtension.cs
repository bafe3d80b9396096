/*
 * Works out margin and commission amounts for orders and trades placed through a TradeCaller.
 * Futures margin comes from the counter's per-contract ratios: per-lot amounts are overridden by
 * ratios on contract value (price times TradeUnit times BidUnit), and the result is scaled by
 * volume. Option margin is split by exchange. CFFEX options use the counter's option trade-cost
 * query, or a formula from quotes and ratios on two simulated counter types. Other options combine
 * the option's quotes with one lot of the underlying's margin. Commission picks open, close-today
 * or close rates by offset, and a moneyness check supplies the out-of-the-money amount used in the
 * option formulas.
 */
using Flight.API;
using Flight.Base;
using Flight.Quote;
using Flight.TradeCore;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using VarietyInfo = Flight.Base.VarietyInfo;

namespace Flight.TradeCenter
{
    /// <summary>
    /// Extension methods on TradeCaller. Margin lookups that find no data return zero in the
    /// affected MarginInfo fields.
    /// </summary>
    public static class TradeCallerExtension
    {
        /// <summary>
        /// 是否为模拟账户
        /// </summary>
        public static bool IsMoNi(this TradeCaller tradeCaller)
        {
            // True only for these two counter types; every other counter type gives false.
            if (tradeCaller.CounterType == CounterType.线下普通模拟
                || tradeCaller.CounterType == CounterType.上海黄金期货模拟)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 获取合约信息是否为从Hevo接口获取，或是模拟类型的账户
        /// </summary>
        public static bool IsGetContractInfosFromPrivotec(this TradeCaller tradeCaller)
        {
            // Ignores tradeCaller and checks only the global product type, so every caller gets
            // the same answer.
            if (ApiController.Instance.ProductType == ProductType.pnet模拟
                || ApiController.Instance.ProductType == ProductType.pnet法米特模拟)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 所需保证金校验
        /// </summary>
        /// <param name="tradeCaller">交易接口</param>
        /// <param name="symbol">合约</param>
        /// <param name="price">价格</param>
        /// <param name="volume">数量</param>
        public static async Task<double> GetMargin(this TradeCaller tradeCaller, string symbol, double price, int volume, OrderSide side)
        {
            MarginInfo marginEntity = await tradeCaller.GetMargin(symbol, price, volume).ConfigureAwait(false);
            // Buy takes the long margin; any other side value, not only Sell, takes the short
            // margin.
            return side == OrderSide.Buy ? marginEntity.MarginLong : marginEntity.MarginShort;
        }

        /// <summary>
        /// 所需保证金校验
        /// </summary>
        /// <param name="tradeCaller">交易接口</param>
        /// <param name="symbol">合约</param>
        /// <param name="price">价格</param>
        /// <param name="volume">数量</param>
        public static async Task<MarginInfo> GetMargin(this TradeCaller tradeCaller, string symbol, double price, int volume)
        {
            // Parses the symbol and passes it to the Code_F overload, where all validation
            // happens.
            Code_F code = new Code_F(symbol);

            return await tradeCaller.GetMargin(code, price, volume).ConfigureAwait(false);
        }

        /// <summary>
        /// 所需保证金校验
        /// </summary>
        /// <param name="tradeCaller">交易接口</param>
        /// <param name="code">合约</param>
        /// <param name="price">价格</param>
        /// <param name="volume">数量</param>
        public static async Task<MarginInfo> GetMargin(this TradeCaller tradeCaller, Code_F code, double price, int volume)
        {
            MarginInfo marginEntity = new MarginInfo();

            // A null caller, an unknown variety, a NaN price or a stock contract each return zero
            // margins.
            if (tradeCaller == null) return marginEntity;
            string varietyCode = code.GetVarietyCode();
            if (!VarietyManager.VarietyInfos.ContainsKey(varietyCode))
            {
                return marginEntity;
            }
            if (double.IsNaN(price))
            {
                return marginEntity;
            }
            if (code.ProductClass == ProductClass.Stock)
            {
                return marginEntity;
            }
            if (code.ProductClass == ProductClass.Options)
            {
                // CFFEX options go through the symbol-based overload, which asks the counter for
                // trade costs. Options on other exchanges go through the quote-based overload.
                if (code.Exchange == Exchange_F.CFFEX)
                {
                    marginEntity = await GetOptionMargin(tradeCaller, code.InstrumentId, price).ConfigureAwait(false);
                }
                else
                {
                    marginEntity = await GetOptionMargin(tradeCaller, code, price).ConfigureAwait(false);
                }
            }
            else
            {
                VarietyInfo varietyInfo = VarietyManager.VarietyInfos[varietyCode];
                ContractMargin contractMargin = await tradeCaller.GetContractMargin(code).ConfigureAwait(false);
                // A missing ratio record gives zero margins on both sides.
                if (contractMargin == null)
                {
                    return marginEntity;
                }

                // Per-lot amounts are set first and the money-based checks run after them, so when
                // both kinds are positive the money-based amount wins.
                if (contractMargin.LongMarginRatioByVolume > 0)
                {
                    // Example: 2000 per lot gives 2000 per lot before it is multiplied by volume.
                    marginEntity.MarginLong = contractMargin.LongMarginRatioByVolume;
                }
                if (contractMargin.ShortMarginRatioByVolume > 0)
                {
                    marginEntity.MarginShort = contractMargin.ShortMarginRatioByVolume;
                }
                // The money ratio applies to contract value: price 4000, TradeUnit 10, BidUnit 1
                // and ratio 0.1 give 4000 per lot.
                if (contractMargin.LongMarginRatioByMoney > 0)
                {
                    marginEntity.MarginLong = price * varietyInfo.TradeUnit * varietyInfo.BidUnit * contractMargin.LongMarginRatioByMoney;
                }
                if (contractMargin.ShortMarginRatioByMoney > 0)
                {
                    marginEntity.MarginShort = price * varietyInfo.TradeUnit * varietyInfo.BidUnit * contractMargin.ShortMarginRatioByMoney;
                }
            }
            // Scaling also applies to option results, so the option methods return per-lot
            // figures. With 4000 per lot, volume 3 gives 12000 and volume 0 gives 0.
            marginEntity.MarginLong *= volume;
            marginEntity.MarginShort *= volume;

            return marginEntity;
        }

        /// <summary>
        /// 获取保证金比例
        /// </summary>
        /// <param name="code">合约</param>
        /// <returns>保证金比例，获取失败时为null</returns>
        public static async Task<ContractMargin> GetContractMargin(this TradeCaller tradeCaller, Code_F code)
        {
            // The query is filtered by instrument, exchange and product class.
            ResultInfo<List<ContractMargin>> resultInfo = await tradeCaller.GetContractMargin(new GetContractMarginArg
            {
                Symbol = code.InstrumentId,
                Exchange = code.Exchange,
                ProductClass = code.ProductClass,
            }).ConfigureAwait(false);
            // An error or a null list gives null. An empty list also gives null through
            // FirstOrDefault; otherwise only the first record is used.
            if (resultInfo.IsError || resultInfo.Data == null)
            {
                return null;
            }

            return resultInfo.Data.FirstOrDefault();
        }

        /// <summary>
        /// 获取期权最大最小保证金
        /// </summary>
        /// <param name="code">合约</param>
        public static async Task<MarginInfo> GetOptionMargin(TradeCaller tradeCaller, Code_F code, double price)
        {
            // A missing variety, or a missing quote for the option or its underlying, gives zero
            // margins.
            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out VarietyInfo variety))
            {
                return new MarginInfo();
            }
            QuoteInfo quote = default(QuoteInfo);
            if (!QuoteManager.Instance.GetQuoteInfo(code.InstrumentId, out quote))
            {
                return new MarginInfo();
            }
            QuoteInfo futureQuote = default(QuoteInfo);
            if (!QuoteManager.Instance.GetQuoteInfo(code.TargetContract.InstrumentId, out futureQuote))
            {
                return new MarginInfo();
            }
            // A NaN option pre-settlement price counts as 0, so the first term of the short margin
            // becomes 0.
            if (double.IsNaN(quote.PreSettlementPx))
            {
                quote.PreSettlementPx = 0;
            }
            // Long margin is the full value at the order price: price 50, TradeUnit 10 and BidUnit
            // 1 give 500 per lot.
            double marginLong = price * variety.TradeUnit * variety.BidUnit;
            double futureMarginLong = quote.PreSettlementPx * variety.TradeUnit * variety.BidUnit;
            // Moneyness uses the underlying's pre-settlement price. A call struck at 4200 with the
            // underlying at 4000 is out of the money by 200 per unit.
            double outValue = GetOutValue(code, variety, futureQuote.PreSettlementPx);

            // Calls the string GetMargin for one lot of the underlying at its pre-settlement
            // price, and only its MarginLong is used. With MarginLong 5000 and outValue 2000, the
            // formula below takes the larger of 4000 and 2500.
            MarginInfo futureMargin = await GetMargin(tradeCaller, code.TargetContract.InstrumentId, futureQuote.PreSettlementPx, 1).ConfigureAwait(false);
            // The short option margin is the option premium plus the larger of the future's margin
            // minus half the out-of-the-money value, and half the future's margin.
            double futureMarginShort = futureMarginLong + Math.Max(futureMargin.MarginLong - outValue / 2, futureMargin.MarginLong / 2);
            
            return new MarginInfo()
            {
                MarginLong = marginLong,
                MarginShort = futureMarginShort
            };
        }

        /// <summary>
        /// 中金所获取期权最大最小保证金
        /// </summary>
        /// <param name="symbol">合约</param>
        /// <param name="price">委托价格</param>
        public static async Task<MarginInfo> GetOptionMargin(TradeCaller tradeCaller, string symbol, double price)
        {
            MarginInfo marginEntity = new MarginInfo();
            Code_F code = new Code_F(symbol);
            // An unparsable symbol or an unknown variety gives zero margins.
            if (code.IsBad)
            {
                return marginEntity;
            }

            string varietyCode = code.GetVarietyCode();
            if (!VarietyManager.VarietyInfos.ContainsKey(varietyCode))
            {
                return marginEntity;
            }
            VarietyInfo variety = VarietyManager.VarietyInfos[varietyCode];

            // These two counter types skip the counter query and are computed from quotes in
            // CalSimCFFEXOptionMargin.
            if (tradeCaller.CounterType == CounterType.上海黄金期货模拟
                || tradeCaller.CounterType == CounterType.SimNow)
            {
                return await CalSimCFFEXOptionMargin(tradeCaller, code, variety, price).ConfigureAwait(false);
            }

            // Asks the counter for the option's trade cost at this order price; an error or an
            // empty result gives zero margins.
            ResultInfo<List<OptionTradeCost>> res = await tradeCaller.GetOptionMargin(new GetOptionTradeCostArg
            {
                Symbol = symbol,
                InputPrice = price,
                Exchange = code.Exchange
            }).ConfigureAwait(false);
            if (res.IsError || res.Data == null || res.Data.Count == 0)
            {
                return new MarginInfo();
            }

            double marginLong = variety.TradeUnit * variety.BidUnit * price;
            OptionTradeCost tradeCost = res.Data.First();
            // Short margin is the premium plus FixedMargin, with MiniMargin as the floor. Premium
            // 3000, FixedMargin 10000 and MiniMargin 8000 give 13000; with FixedMargin 4000 the
            // result would be 8000.
            double marginShort = Math.Max(marginLong + tradeCost.FixedMargin, tradeCost.MiniMargin);

            return new MarginInfo()
            {
                MarginLong = marginLong,
                MarginShort = marginShort
            };
        }

        /// <summary>
        /// 中金所获取模拟 期权最大最小保证金
        /// </summary>
        /// <param name="code">合约</param>
        /// <param name="variety">品种</param>
        /// <param name="orderPrice">委托价格</param>
        private static async Task<MarginInfo> CalSimCFFEXOptionMargin(TradeCaller tradeCaller, Code_F code, VarietyInfo variety, double orderPrice)
        {
            QuoteInfo quote = default(QuoteInfo);
            // Without an option quote nothing is computed. Later gaps still return the long
            // margin, because it needs only the order price.
            if (!QuoteManager.Instance.GetQuoteInfo(code.InstrumentId, out quote))
            {
                return new MarginInfo();
            }

            double preSettlePx = double.IsNaN(quote.PreSettlementPx) ? 0 : quote.PreSettlementPx;
            double marginLong = orderPrice * variety.TradeUnit * variety.BidUnit;
            double futureMarginLong = preSettlePx * variety.TradeUnit * variety.BidUnit;
            double outValue;

            QuoteInfo futureQuote = default(QuoteInfo);
            if (!QuoteManager.Instance.GetQuoteInfo(code.TargetContract.InstrumentId, out futureQuote))
            {
                return new MarginInfo() { MarginLong = marginLong };
            }
            // The underlying's previous close, not its pre-settlement price, drives both moneyness
            // and the margin terms here. A NaN value counts as 0.
            double futurePreClosePx = double.IsNaN(futureQuote.PreClosePx) ? 0 : futureQuote.PreClosePx;
            outValue = GetOutValue(code, variety, futurePreClosePx);

            // The ratio is looked up for the option code itself, and its LongMarginRatioByMoney is
            // used for both calls and puts.
            ContractMargin contractMargin = await tradeCaller.GetContractMargin(code).ConfigureAwait(false);
            if (contractMargin == null)
            {
                return new MarginInfo() { MarginLong = marginLong };
            }
            double marginRatio = contractMargin.LongMarginRatioByMoney;
            double marginShort;
            // For a call, take underlying 4000, TradeUnit times BidUnit 100 and ratio 0.1, which
            // give 40000. With outValue 10000, the larger of 30000 and 20000 is 30000, and that is
            // added to the option's pre-settlement value.
            if (code.OptionSide == OptionSide.C)
            {
                marginShort = futureMarginLong + Math.Max((futurePreClosePx * variety.TradeUnit * variety.BidUnit) * marginRatio - outValue,
                    (futurePreClosePx * variety.TradeUnit * variety.BidUnit) * marginRatio * 0.5);
            }
            else
            {
                // For a put the floor uses the strike instead of the underlying price, so a strike
                // of 3800 in that example gives a floor of 19000.
                marginShort = futureMarginLong + Math.Max((futurePreClosePx * variety.TradeUnit * variety.BidUnit) * marginRatio - outValue,
                    (code.ExecutePrice * variety.TradeUnit * variety.BidUnit) * marginRatio * 0.5);
            }

            return new MarginInfo()
            {
                MarginLong = marginLong,
                MarginShort = marginShort
            };
        }

        /// <summary>
        /// 获取价值
        /// </summary>
        private static double GetOutValue(Code_F code, VarietyInfo variety, double preSettlePx)
        {
            // An option that is at the money or in the money adds no value.
            if (GetOptionMoneyType(code, preSettlePx) != OptionMoneyType.OutofTheMoney)
            {
                return 0.0;
            }

            // The out-of-the-money value is the strike gap times contract size: strike 4200, price
            // 4000, TradeUnit 10 and BidUnit 1 give 2000.
            return Math.Abs(code.ExecutePrice - preSettlePx) * variety.TradeUnit * variety.BidUnit;
        }

        /// <summary>
        /// 获取手续费
        /// </summary>
        public static async Task<double> GetCommision(this TradeCaller tradeCaller, OrderInfo order)
        {
            // Queries by symbol only and uses the first record of any non-empty list. No data
            // gives 0, and the order's offset alone picks the rate.
            ResultInfo<List<ContractCommision>> res = await tradeCaller.GetContractCommision(new GetContractCommisionArg
            {
                Symbol = order.Symbol
            }).ConfigureAwait(false);
            if (res.Data != null && res.Data.Count > 0)
            {
                return CalCommision(order.Symbol, res.Data.First(), order.Price, order.Quantity, order.Offset, null);
            }

            return 0;
        }

        /// <summary>
        /// 获取手续费
        /// </summary>
        public static async Task<double> GetCommision(this TradeCaller tradeCaller, TransactionInfo trade, bool? isCloseToday)
        {
            // Works like the order overload but passes isCloseToday, which can switch a trade to
            // close-today rates.
            ResultInfo<List<ContractCommision>> res = await tradeCaller.GetContractCommision(new GetContractCommisionArg
            {
                Symbol = trade.Symbol
            }).ConfigureAwait(false);
            if (res.Data != null && res.Data.Count > 0)
            {
                return CalCommision(trade.Symbol, res.Data.First(), trade.Price, trade.Volume, trade.Offset, isCloseToday);
            }

            return 0;
        }

        /// <summary>
        /// 计算手续费
        /// </summary>
        public static double CalCommision(string symbol, ContractCommision commision, double price, int vol, Offset offset, bool? isCloseToday)
        {
            // Returns zero for a null rate record, a non-positive volume or an unknown variety.
            if (commision == null || vol <= 0)
            {
                return 0;
            }

            string varietyCode = new Code_F(symbol).GetVarietyCode();
            if (!VarietyManager.VarietyInfos.TryGetValue(varietyCode, out VarietyInfo info))
            {
                return 0;
            }

            //开仓
            if (offset == Offset.Open)
            {
                // A per-lot fixed fee plus the money ratio on contract value, times lots. Volume
                // 2, price 4000, TradeUnit 10, BidUnit 1, fixed fee 3 and ratio 0.0001 give 2 × (3
                // + 4) = 14.
                return vol * (commision.OpenRatioByVolume + price * info.TradeUnit * info.BidUnit * commision.OpenRatioByMoney);
            }
            //平今
            if (offset == Offset.CloseToday || (isCloseToday == true))
            {
                // Open is tested first, so isCloseToday never affects opening. Any other offset
                // with isCloseToday true, including Close, is charged close-today rates.
                return vol * (commision.CloseTodayRatioByVolume + price * info.TradeUnit * info.BidUnit * commision.CloseTodayRatioByMoney);
            }
            //平仓
            if (offset == Offset.Close)
            {
                return vol * (commision.CloseRatioByVolume + price * info.TradeUnit * info.BidUnit * commision.CloseRatioByMoney);
            }

            // Any remaining offset with isCloseToday not true costs nothing.
            return 0;
        }

        /// <summary>
        /// 获取期权成交种类
        /// </summary>
        /// <param name="code">合约代码</param>
        /// <param name="price">金额</param>
        /// <returns>期权虚实类型</returns>
        public static OptionMoneyType GetOptionMoneyType(Code_F code, double price)
        {
            // Anything that is not an option counts as out of the money.
            if (code.ProductClass != ProductClass.Options)
            {
                return OptionMoneyType.OutofTheMoney;
            }

            // Uses exact floating-point equality, so a price that differs from the strike by any
            // amount is not at the money.
            if (code.ExecutePrice == price)
            {
                return OptionMoneyType.AtTheMoney;
            }
            else if (code.OptionSide == OptionSide.C && price > code.ExecutePrice)
            {
                return OptionMoneyType.InTheMoney;
            }
            else if (code.OptionSide == OptionSide.P && price < code.ExecutePrice)
            {
                // A put struck at 3.0 with price 2.8 is in the money; a call with the same strike
                // and price is not.
                return OptionMoneyType.InTheMoney;
            }
            else
            {
                // Calls below the strike, puts above it, and any other side value end up here.
                return OptionMoneyType.OutofTheMoney;
            }
        }
    }
}

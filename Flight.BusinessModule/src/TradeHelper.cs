/*
 * Turns trading-panel input into order arguments and checks before orders go out. Buy and Sell
 * buttons become one opening limit order. Close requests go through CloseOrderArgs, which splits
 * the volume into close-today and close-yesterday parts for SHFE and INE. Before an opening order
 * is sent, CheckRiskRate adds the new margin to the account's current usage and asks the user to
 * confirm when the limit is reached. Other helpers work out default volumes, over-prices,
 * price-step checks, trading days and option moneyness from shared settings, variety tables and
 * quotes.
 */
using Flight.Base;
using Flight.Quote;
using Flight.Sdk;
using Flight.TradeCenter;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.UI;
using Privotec.UI.StandardWindows;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Jalsavan.Sdk;

namespace Flight.BusinessModule
{
    /// <summary>
    /// The class has no fields of its own. Results depend on shared state read at call time
    /// (VarietyManager.VarietyInfos, AppService settings, the trade data center and quotes), so the
    /// same call can return different values as that state changes.
    /// </summary>
    public static class TradeHelper
    {
        /// <summary>
        /// 委托类型
        /// </summary>
        /// <param name="type">界面选中的委托类型</param>
        /// <returns></returns>
        public static OrderType GetOrderType(string type)
        {
            // Starts at LMT so that any label not listed below, including null, falls back to a
            // limit order.
            var t = OrderType.LMT;
            switch (type)
            {
                case "排队价":
                    t = OrderType.LINE;
                    break;
                case "对手价":
                    t = OrderType.CPT;
                    break;
                case "市价":
                    t = OrderType.MKT;
                    break;
                case "中间价":
                    t = OrderType.MID;
                    break;
                case "最新价":
                    t = OrderType.LAST;
                    break;
                // Both labels fall through to the same limit-order result.
                case "指定价":
                case "限价":
                    t = OrderType.LMT;
                    break;
                case "超价":
                    t = OrderType.OVER;
                    break;
            }
            return t;
        }

        public static double GetPriceValue(string symbol, double price)
        {
            // The price step is looked up per variety, not per contract, so all contracts of one
            // variety share the same rounding.
            var code = new Code_F(symbol);
            if (VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var variety))
            {
                return price.CustomRound(variety.PriceStep);
            }
            // With no variety info the price is still bounded to four decimals, so callers always
            // get a rounded value.
            return Math.Round(price, 4);
        }

        /// <summary>
        /// 是否是证券通
        /// </summary>
        /// <param name="counterTypes"></param>
        /// <returns></returns>
        public static bool SupportStockOption(List<CounterType> counterTypes = null)
        {
            // The null-conditional makes a null list yield null, and comparing with true turns
            // that into false, so calling with no argument returns false.
            return counterTypes?.Any(r => r == CounterType.个股期权 || r == CounterType.个股期权1) == true;
        }

        public static bool SupportArbitrage(List<CounterType> counterTypes)
        {
            // Null and empty lists are both treated as having no arbitrage support.
            if (counterTypes == null || !counterTypes.Any())
            {
                return false;
            }
            // Only these four counter types allow arbitrage. The first three are also the ones
            // IsNativeTestSpeed accepts.
            var list = new List<CounterType>() { CounterType.极星7_专业版, CounterType.恒生UFX15专业版, CounterType.飞创TTS, CounterType.极星6 };
            return counterTypes.Any(r => list.Contains(r));
        }

        #region 国密证券柜台
        public static bool IsGuoMiCounter(Counter counter)
        {
            if (counter == null || counter.ApiInfos == null || counter.ApiInfos.Count == 0)
            {
                return false;
            }
            // One API entry whose trade address begins with "sm" is enough for the whole counter
            // to count.
            return counter.ApiInfos.Find(x => x.TradeIP.StartsWith("sm")) != null;
        }

        public static bool IsXJYXone(string companyID, int counterID)
        {
            var company = CompanyCollection.Companies.Find(x => x.CompanyID == companyID);
            var counter = company?.CounterList?.Find(o => o.CounterID == counterID);
            // All three must hold: the company exists, its ID is exactly "XJYqh", and the matching
            // counter has type 星之火. Any lookup miss returns false.
            if (company != null && company.CompanyID == "XJYqh" && counter != null
                && counter.CounterType == CounterType.星之火)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region 发单参数构建

        /// <summary>
        /// 构建下单参数：不涉及平仓所有方式
        /// </summary>
        /// <param name="code"></param>
        /// <param name="orderPrice"></param>
        /// <param name="volume"></param>
        /// <param name="buttonType"></param>
        /// <returns></returns>
        public static List<SendOrderArg> BuildSendOrderArgs(Code_F code, double orderPrice, int volume, TradeButtonType buttonType, PositionInfo position = null, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            // For Buy and Sell this list ends up with one element. For Close it is replaced by the
            // list from CloseOrderArgs. Any other button type returns it empty.
            var list = new List<SendOrderArg>();
            // This template is used only for opening orders. Close orders are rebuilt from the
            // position, so they take the position's hedge flag, not the hedgeFlag parameter.
            var orderArg = new SendOrderArg()
            {
                Exchange = code.Exchange,
                Symbol = code.InstrumentId,
                Price = orderPrice,
                HedgeFlag = hedgeFlag,
                OrderType = OrderType.LMT,
            };
            if (buttonType == TradeButtonType.Close)
            {
                // With a null position CloseOrderArgs returns an empty list, so no order is built.
                list = CloseOrderArgs(position, volume, orderPrice);
            }
            else if (buttonType == TradeButtonType.Sell)
            {
                orderArg.Offset = Offset.Open;
                orderArg.Quantity = volume;
                orderArg.OrderSide = OrderSide.Sell;
                list.Add(orderArg);
            }
            else if (buttonType == TradeButtonType.Buy)
            {
                orderArg.Offset = Offset.Open;
                orderArg.Quantity = volume;
                orderArg.OrderSide = OrderSide.Buy;
                list.Add(orderArg);
            }
            return list;
        }
        /// <summary>
        /// 构建下单参数，允许平仓数量小于0
        /// </summary>
        /// <param name="code"></param>
        /// <param name="brokerAccount"></param>
        /// <param name="posSide"></param>
        /// <param name="volumn"></param>
        /// <param name="price"></param>
        /// <param name="hedgeFlag"></param>
        /// <returns></returns>
        public static ResultInfo<List<SendOrderArg>> GetCloseOrderArgsWithOutTips(PosSide posSide, Code_F code, BrokerAccount brokerAccount, int volumn, double price, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            // Same lookup and clamping as GetCloseOrderArgs, but it shows no dialogs. Failures
            // come back as a ResultInfo with code -1 and a message, instead of an empty list.
            var list = new List<SendOrderArg>();
            // The position must match on symbol, side and hedge flag all at once. A hedge position
            // is not found when asking for speculation.
            var position = AppService.TradeDataCenter.GetPositionInfos(brokerAccount)?.Find(o => o.Symbol == code.InstrumentId && o.PosSide == posSide && o.HedgeFlag == hedgeFlag);
            if (position == null || code.InstrumentId != position.Symbol)
            {
                return new ResultInfo<List<SendOrderArg>>(-1, $"{code.InstrumentId} {posSide.GetDescription()} 持仓不存在", null);
            }
            // Available quantity is total minus frozen, for example 10 held with 3 frozen gives 7.
            var max = position.Position - position.Frozen;
            if (max <= 0)
            {
                return new ResultInfo< List<SendOrderArg>> (-1,"持仓可用不足", null);
            }
            // A request above the available quantity is cut down without asking. With 7 available,
            // a request for 9 closes 7.
            if (max < volumn)
            {
                volumn = max;
            }

            // This passes the clamped volume. The result code is 0 even if CloseOrderArgs returns
            // several orders.
            list = CloseOrderArgs(position, volumn, price);
            return new ResultInfo<List<SendOrderArg>>(0, "ok", list);
        }

        /// <summary>
        /// 构建下单参数，允许平仓数量小于0
        /// </summary>
        /// <param name="code"></param>
        /// <param name="brokerAccount"></param>
        /// <param name="posSide"></param>
        /// <param name="volumn"></param>
        /// <param name="price"></param>
        /// <param name="hedgeFlag"></param>
        /// <returns></returns>
        public static List<SendOrderArg> GetCloseOrderArgs(PosSide posSide, Code_F code, BrokerAccount brokerAccount, int volumn, double price, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            var list = new List<SendOrderArg>();
            // Same position match as GetCloseOrderArgsWithOutTips. A missing position returns an
            // empty list with no message.
            var position = AppService.TradeDataCenter.GetPositionInfos(brokerAccount)?.Find(o => o.Symbol == code.InstrumentId && o.PosSide == posSide && o.HedgeFlag == hedgeFlag);
            if (position == null || code.InstrumentId != position.Symbol)
            {
                return list;
            }
            var max = position.Position - position.Frozen;
            if (max <= 0)
            {
                // Unlike a missing position, an exhausted position shows a failure tip before
                // returning nothing.
                MessageTipWindowShow.GlobalTipShow("可用仓位不足", TipIconKeys.Fail);
                return list;
            }
            // The confirm dialog's setting depends on the product class. Stock options use the
            // basic stock-option setting, ETF options use the stock setting, and everything else
            // uses the general CloseAvailableConfirm key for that class.
            if (max < volumn)
            {
                if (code.ProductClass == ProductClass.StockOption)
                {
                    if (StockOptionSettingManager.StockOptionConfig.StockOptionBasicSetting.
                            CloseAvailableConfirm)
                    {
                        // Any answer other than OK cancels the whole close and returns an empty
                        // list. The request is not sent even in reduced form.
                        if (DialogWindowShow.Show($"可用持仓手数：{max}\r\n确认按照可用手数发出委托？", "平仓手数确认",
                                    "确认委托", "取消") != StandardDialogResult.OK)
                        {
                            return list;
                        }
                    }
                }
                else if (code.ProductClass == ProductClass.EtfOption)
                {
                    if (StockOptionSettingManager.StockOptionConfig.StockSettingConfig.
                            CloseAvailableConfirm)
                    {
                        if (DialogWindowShow.Show($"可用持仓手数：{max}\r\n确认按照可用手数发出委托？", "平仓手数确认",
                                    "确认委托", "取消") != StandardDialogResult.OK)
                        {
                            return list;
                        }
                    }
                }
                else if (SettingManager.Instance.GetValue(ConfigureKeys.CloseAvailableConfirm, code.ProductClass) == "true")
                {
                    if (DialogWindowShow.Show($"可用持仓手数：{max}\r\n确认按照可用手数发出委托？", "平仓手数确认",
                    "确认委托", "取消") != StandardDialogResult.OK)
                    {
                        return list;
                    }
                }
                // Reached when the user confirmed or the confirmation is off. Either way the close
                // is cut down to the available quantity.
                volumn = max;
            }

            list = CloseOrderArgs(position, volumn, price);
            return list;
        }

        /// <summary>
        /// 构建平仓下单参数
        /// </summary>
        /// <param name="position"></param>
        /// <param name="volume"></param>
        /// <param name="price"></param>
        /// <returns></returns>
        public static List<SendOrderArg> CloseOrderArgs(this PositionInfo position, int volume, double price)
        {
            var list = new List<SendOrderArg>();
            if (position == null)
            {
                return list;
            }
            var code = new Code_F(position.Symbol);
            // Long positions are closed with Sell and short positions with Buy.
            var _orderSide = position.PosSide == PosSide.Long ? OrderSide.Sell : OrderSide.Buy;
            int canClose = 0;
            //除上期所和能源中心外无平今 平昨
            if (position.Exchange != Exchange_F.SHFE && position.Exchange != Exchange_F.INE)
            {
                // Exchanges other than SHFE and INE get one plain Close order for the full volume,
                // with no today/yesterday split.
                var args = new SendOrderArg()
                {
                    Exchange = position.Exchange,
                    Symbol = position.Symbol,
                    Price = price,
                    OrderType = OrderType.LMT,
                    Offset = Offset.Close,
                    Quantity = volume,
                    OrderSide = _orderSide,
                    HedgeFlag = position.HedgeFlag
                };
                list.Add(args);
                // For a stock-option underlying the order is turned into an Open-Sell, so the
                // close goes out with that offset and side whatever the position's side.
                if (code.IsStockOptionSubject())
                {
                    list?.ForEach(o => o.Offset = Offset.Open);
                    list?.ForEach(o => o.OrderSide = OrderSide.Sell);
                }
                return list;
            }
            // This is the closable quantity from earlier days: total minus frozen minus today's
            // closable part. With 10 held, 0 frozen and 4 closable today, it gives 6.
            canClose = position.Position - position.Frozen - position.TodayEnablePosition;
            #region 交易所平昨平今平仓
            
            // This setting decides which part is closed first. When it is false, earlier-day
            // quantity goes first with Close and the rest uses CloseToday. When it is true,
            // today's quantity goes first with CloseToday and the rest uses Close.
            if (!SettingHelpers.GetIsFirstToday(code))
            {
                // If canClose is zero or negative, tmp is not positive, so no order is added and
                // the whole volume moves on to the CloseToday order.
                var tmp = Math.Min(canClose, volume);
                if (tmp > 0)
                {
                    // This order carries the position's HedgeFlag, like the other orders built here.
                    var args1 = new SendOrderArg()
                    {
                        Exchange = position.Exchange,
                        HedgeFlag = position.HedgeFlag,
                        Symbol = position.Symbol,
                        Price = price,
                        OrderType = OrderType.LMT,
                        Offset = Offset.Close,
                        Quantity = tmp,
                        OrderSide = _orderSide
                    };
                    list.Add(args1);
                    volume = volume - tmp;
                }
                // The remainder is not checked against today's closable quantity. With canClose 6
                // and volume 12, this branch sends Close 6 and then CloseToday 6.
                if (volume > 0)
                {
                    var args2 = new SendOrderArg()
                    {
                        Exchange = position.Exchange,
                        Symbol = position.Symbol,
                        HedgeFlag = position.HedgeFlag,
                        Price = price,
                        OrderType = OrderType.LMT,
                        Offset = Offset.CloseToday,
                        Quantity = volume,
                        OrderSide = _orderSide
                    };
                    list.Add(args2);
                }
            }
            else
            {
                // Trace with 4 closable today and volume 8: CloseToday 4, then Close 4 for the
                // remainder.
                var tmp = Math.Min(position.TodayEnablePosition, volume);
                if (tmp > 0)
                {
                    var args1 = new SendOrderArg()
                    {
                        Exchange = position.Exchange,
                        HedgeFlag = position.HedgeFlag,
                        Symbol = position.Symbol,
                        Price = price,
                        OrderType = OrderType.LMT,
                        Offset = Offset.CloseToday,
                        Quantity = tmp,
                        OrderSide = _orderSide
                    };
                    list.Add(args1);
                    volume = volume - tmp;
                }
                if (volume > 0)
                {
                    var args2 = new SendOrderArg()
                    {
                        Exchange = position.Exchange,
                        Symbol = position.Symbol,
                        HedgeFlag = position.HedgeFlag,
                        Price = price,
                        OrderType = OrderType.LMT,
                        Offset = Offset.Close,
                        Quantity = volume,
                        OrderSide = _orderSide
                    };
                    list.Add(args2);
                }
            }
            #endregion


            return list;
        }
        #endregion

        /// <summary>
        /// 计算昨交易日
        /// </summary>
        /// <param name="closeTime"></param>
        /// <returns></returns>
        public static async Task<DateTime> GetLastTradeDay(string closeTime = "150000")
        {
            // Before closeTime on a trading day, or on any non-trading day, the previous trading
            // day is used instead of today.
            if (await TradeDate.IsTradeDay(DateTime.Now))
            {
                // A plain string compare works because both values are six-digit HHmmss text, so
                // the text order is the same as the time order. At 15:30:00, "153000" is greater
                // than "150000", so today counts.
                if (DateTime.Now.ToString("HHmmss").CompareTo(closeTime) > 0)
                {
                    // The returned value keeps the current time of day. Only its date is
                    // meaningful.
                    return DateTime.Now;
                }
            }
            var info = await Privotec.Util.TradeDate.GetLastTradeDay(DateTime.Now);
            if (!info.IsError)
            {
                return info.Data;
            }
            // If the trade calendar call fails, it falls back to the previous calendar day, which
            // may not be a trading day.
            return DateTime.Now.AddDays(-1);
        }

        /// <summary>
        /// 计算当前交易日：当前交易日 -> 当前日期
        /// </summary>
        /// <param name="openTime"></param>
        /// <returns></returns>
        public static async Task<DateTime> GetCurrentTradeDay(string openTime = "210000")
        {
            // Before openTime on a trading day, today is the current trading day. From openTime
            // onward, the session counts toward the next trading day.
            if (await TradeDate.IsTradeDay(DateTime.Now))
            {
                if (DateTime.Now.ToString("HHmmss").CompareTo(openTime) < 0)
                {
                    return DateTime.Now;
                }
            }

            // Looks 1 to 14 days ahead for the next trading day. From a Friday evening this finds
            // Monday when the weekend days are not trading days.
            for (int i = 1; i < 15; i++)
            {
                var tempDT = DateTime.Now.AddDays(i);
                if (await TradeDate.IsTradeDay(tempDT))
                {
                    return tempDT;
                }
            }
            // If no trading day is found within two weeks, it returns tomorrow.
            return DateTime.Now.AddDays(1);
        }

        /// <summary>
        /// Snaps a price onto the tick grid. Buys round down to the tick below and sells round up
        /// to the tick above, so the order is never at a worse price than asked.
        /// </summary>
        public static decimal GetNearestPrice(double price, double priceStep, OrderSide orderSide)
        {
            var d = price.ToDecimal();
            var step = priceStep.ToDecimal();
            // A zero step would make the decimal modulo throw, so the price is returned unchanged.
            if (step == decimal.Zero)
            {
                return d;
            }
            if (d % step == decimal.Zero)
            {
                return d;
            }
            // With price 3.27 and step 0.05 this gives 65 ticks, so value is 3.25. A buy gets 3.25
            // and a sell gets 3.30.
            var tick = (int)(price / priceStep);
            var value = step * tick;
            if (orderSide != OrderSide.Sell)
            {
                return value;
            }
            return value + step;
        }

        public static double GetOverPrice(Code_F code, PosSide posSid)
        {
            // The position side becomes the side that closes it, so a long position is priced as a
            // sell.
            var _orderSide = posSid == PosSide.Long ? OrderSide.Sell : OrderSide.Buy;
            // The ResultInfo is thrown away, so any failure shows up here only as an over-price of
            // 0.
            TryGetOverPrice(code, _orderSide, out var overPrice);
            return overPrice;
        }

        public static ResultInfo TryGetOverPrice(Code_F code, PosSide posSid, out double overPrice)
        {
            var _orderSide = posSid == PosSide.Long ? OrderSide.Sell : OrderSide.Buy;
            return TryGetOverPrice(code, _orderSide, out overPrice);
        }

        public static ResultInfo TryGetOverPrice(Code_F code, OrderSide orderSide, out double overPrice)
        {
            // This stays 0 on every failure path, so callers must check the returned code before
            // using the price.
            overPrice = 0;
            OrderType orderType;
            int tickNumber;
            // Stock options read their over-price settings (base quote type and tick count) from
            // the stock-option manager. Everything else reads them from the general settings.
            if (code.IsStockOption())
            {
                StockOptionSettingManager.GetOverPricePoint(code.InstrumentId, code.Exchange, orderSide, out orderType, out tickNumber);
            }
            else
            {
                SettingHelpers.GetOverPricePoint(code.InstrumentId, code.Exchange, orderSide, out orderType, out tickNumber);
            }
            // The base price is the quote chosen by the configured quote type, for example the
            // opposite price, read for this order side.
            if (!QuoteManager.Instance.GetOrderQuote(code.InstrumentId, orderType, orderSide, out var quote_price))
            {
                return new ResultInfo(-1, $"{orderType.GetEnumDescription()}行情获取失败：{code.InstrumentId}");
            }

            var _key = code.GetVarietyCode();
            if (!VarietyManager.VarietyInfos.ContainsKey(_key))
            {
                return new ResultInfo(-1, $"不支持的合约");
            }
            var step = VarietyManager.VarietyInfos[_key].PriceStep;

            // Buys add ticks and sells subtract them, so both cross the market. With quote 100,
            // step 0.5 and 2 ticks, a buy gives 101 and a sell gives 99. Decimal is used so the
            // sum does not pick up binary fraction errors.
            overPrice = (double)(orderSide == OrderSide.Buy
                    ? quote_price.ToDecimal() + tickNumber * step.ToDecimal()
                    : quote_price.ToDecimal() - tickNumber * step.ToDecimal());
            return new ResultInfo(0, "ok");
        }

        /// <summary>
        /// 开仓时判断风险度大于阈值进行提醒
        /// </summary>
        /// <param name="orderArgs"></param>
        /// <param name="account"></param>
        /// <returns></returns>
        public static async Task<bool> CheckRiskRate(List<SendOrderArg> orderArgs, BrokerAccount account, Window ownerWindow = null)
        {
            // A return of true means the order may proceed. The check is skipped when there are no
            // orders or the tip is turned off. Stock and stock-option accounts store the switch as
            // the text "true", while other accounts use a boolean setting.
            if (orderArgs == null || orderArgs.Count == 0 || (CompanyCollection.IsStockOptionOrStockAccount(account)
                    ? StockOptionSettingManager.StockOptionConfig.TradeSecuritySetting.TipRiskRate != "true"
                    : !AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.SecurityTipRiskRate)))
            {
                return true;
            }
            // Only opening orders add risk, so a batch of pure close orders needs no check.
            if (!orderArgs.Any(r => r.Offset == Offset.Open))
            {
                return true;
            }

            var success = true;
            var riskRateLimit = CompanyCollection.IsStockOptionOrStockAccount(account)
                    ? StockOptionSettingManager.StockOptionConfig.TradeSecuritySetting.RiskRateLimit
                    : AppService.ConfigAccessor.GetProperty<TradeSettings, int>(s => s.Common.SecurityRiskRateLimit).ToString();
            // If the limit does not parse, the check is skipped and the order proceeds, so a bad
            // setting never blocks trading.
            if (!double.TryParse(riskRateLimit, out double rateLimit))
            {
                return true;
            }
            // The limit is stored as a percentage, so 70 becomes 0.7 to compare against the risk
            // ratio.
            rateLimit /= 100.0;

            var assetInfo = AppService.TradeDataCenter.GetAssetInfo(account);
            // Current risk is the share of balance already in use. A balance of 100000 with 40000
            // available gives 0.6.
            double riskRate = 1 - assetInfo.Available.Divide(assetInfo.CurrentBalance, 0);
            foreach (var order in orderArgs)
            {
                if (order.Offset == Offset.Open)
                {
                    var margin = await account.GetMargin(order.Symbol, order.Price, order.Quantity, order.OrderSide);
                    // Each opening order's margin is added as a share of balance. Another 15000 of
                    // margin brings 0.6 up to 0.75.
                    riskRate += margin / assetInfo.CurrentBalance;
                }
            }
            // Rounding to three places happens before the compare, so a value of 0.6995 becomes
            // 0.7 and meets a limit of 0.7.
            riskRate = Math.Round(riskRate, 3, MidpointRounding.AwayFromZero);
            if (riskRate >= rateLimit)
            {
                // The dialog shows the ratio as a percentage with one decimal (75.0) next to the
                // limit string as the user entered it (70).
                var dialogResult = DialogWindowShow.NoTipShow(
                    string.Format("确认继续开仓？预期账户风险度为{0}%\r\n提醒：账户风险度不宜超{1}%", (riskRate * 100).ToString("f1"), riskRateLimit),
                    out bool checkBoxIsChecked, "风险提示", "确认开仓", "取消", ownerWindow);
                success = dialogResult == StandardDialogResult.OK;
                // Ticking the don't-show-again box is only honoured together with a confirm.
                // Cancelling leaves the tip turned on.
                if (success && checkBoxIsChecked)
                {
                    OnRiskRateNoMoreShow("Security-TipRiskRate", account);
                }
            }
            return success;
        }

        /// <summary>
        /// 发起条件单时判断风险度大于阈值进行提醒
        /// </summary>
        /// <param name="condiOrderInfo"></param>
        /// <param name="account"></param>
        /// <returns></returns>
        public static async Task<bool> CheckRiskRate(CondiOrderInfo condiOrderInfo, BrokerAccount account, System.Windows.Window ownerWindow = null)
        {
            var isStockOption = CompanyCollection.IsStockOptionOrStockAccount(account);
            // Close and CloseYesterday orders skip the check. All other offsets, including
            // CloseToday, are treated as opening here.
            if (condiOrderInfo == null || condiOrderInfo.Offset == Offset.Close || condiOrderInfo.Offset == Offset.CloseYesterday ||
                (isStockOption ? StockOptionSettingManager.StockOptionConfig.TradeSecuritySetting.TipRiskRate != "true"
                        : !AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.SecurityTipRiskRate)))
            {
                return true;
            }

            var riskRateLimit = isStockOption ? StockOptionSettingManager.StockOptionConfig.TradeSecuritySetting.RiskRateLimit
                    : AppService.ConfigAccessor.GetProperty<TradeSettings, int>(s => s.Common.SecurityRiskRateLimit).ToString();
            if (!double.TryParse(riskRateLimit, out double rateLimit))
            {
                return true;
            }
            rateLimit /= 100.0;

            var assetInfo = AppService.TradeDataCenter.GetAssetInfo(account);
            double riskRate = 1 - assetInfo.Available.Divide(assetInfo.CurrentBalance, 0);
            double price = 0;
            // A limit order uses its own price. For other order types the price is taken from the
            // trigger condition, but only for the two price-threshold condition types.
            if (condiOrderInfo.OrderType == OrderType.LMT)
            {
                price = condiOrderInfo.OrderPrice;
            }
            else if (condiOrderInfo.ConditionType == ConditionType.PriceLowerThanEqual
                    || condiOrderInfo.ConditionType == ConditionType.PriceHigherThanEqual)
            {
                // PriceLowerThanEqual reads Condition and PriceHigherThanEqual reads
                // ConditionAdded. The comparison signs are stripped, so text such as ">=3500"
                // parses as 3500.
                if (!double.TryParse((condiOrderInfo.ConditionType == ConditionType.PriceLowerThanEqual
                        ? condiOrderInfo.Condition : condiOrderInfo.ConditionAdded).Replace("<", "").Replace(">", "").Replace("=", "").Trim(),
                        out price))
                {
                    LogHelper.Trade.LogWarn("CheckRiskRate 时间/时间附加价格条件单取价格出错，Condition:" + condiOrderInfo.Condition + "，ConditionAdded:" + condiOrderInfo.ConditionAdded);
                    // If the price cannot be parsed, a warning is logged and the order is allowed.
                    return true;
                }
            }
            else
            {
                // Other condition types, such as time conditions, have no usable price, so the
                // check is skipped and the order proceeds.
                return true;
            }

            var margin = await account.GetMargin(condiOrderInfo.Symbol, price, condiOrderInfo.Volume, condiOrderInfo.OrderSide);
            riskRate += margin / assetInfo.CurrentBalance;
            riskRate = Math.Round(riskRate, 3, MidpointRounding.AwayFromZero);

            var success = true;
            if (riskRate >= rateLimit)
            {
                // The dialog is marshalled to the UI thread because code after the earlier awaits
                // may not be running there. Awaiting the call makes sure success is set before it
                // is returned.
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    var dialogResult = DialogWindowShow.NoTipShow(
                    string.Format("确认继续开仓？预期账户风险度为{0}%\r\n提醒：账户风险度不宜超{1}%", (riskRate * 100).ToString("f1"), riskRateLimit),
                    out bool checkBoxIsChecked, "风险提示", "确认开仓", "取消", ownerWindow);
                    success = dialogResult == StandardDialogResult.OK;
                    if (success && checkBoxIsChecked)
                    {
                        OnRiskRateNoMoreShow("Security-TipRiskRate", account);
                    }
                });
            }
            return success;
        }

        /// <summary>
        /// Called when the user asks not to see the risk tip again. The current flag and limit are
        /// read and passed to the event first, and only then is the tip setting written as off.
        /// </summary>
        private static void OnRiskRateNoMoreShow(string configureKey, BrokerAccount account)
        {
            if (CompanyCollection.IsStockOptionOrStockAccount(account))
            {
                var isRiskRateTip = StockOptionSettingManager.StockOptionConfig.TradeSecuritySetting.TipRiskRate == "true";
                var riskRateLimit = StockOptionSettingManager.StockOptionConfig.TradeSecuritySetting.RiskRateLimit;
                AppService.GetService<IConsoleEventService>().InvokeRiskRateChanged(isRiskRateTip, riskRateLimit);
                // Stock and stock-option accounts keep the switch as text, so "false" is written.
                // Other accounts get a boolean false.
                AppService.ConfigAccessor.SetProperty<StockOptionConfig, string>(s => s.TradeSecuritySetting.TipRiskRate, "false");
            }
            else
            {
                var isRiskRateTip = AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.SecurityTipRiskRate);
                var riskRateLimit = AppService.ConfigAccessor.GetProperty<TradeSettings, int>(s => s.Common.SecurityRiskRateLimit).ToString();
                AppService.GetService<IConsoleEventService>().InvokeRiskRateChanged(isRiskRateTip, riskRateLimit);
                AppService.ConfigAccessor.SetProperty<TradeSettings, bool>(s => s.Common.SecurityTipRiskRate, false);
            }
        }

        #region 期权期末计算

        /// <summary>
        /// 获取期权期末状态：实值 虚值 平值
        /// </summary>
        /// <param name="code"></param>
        /// <param name="price"></param>
        /// <returns></returns>
        public static OptionMoneyType GetOptionMoneyType(Code_F code, double price)
        {
            // Only Options and StockOption contracts are evaluated. A missing price, either NaN or
            // 0, also gives None.
            if ((code.ProductClass != ProductClass.Options && code.ProductClass != ProductClass.StockOption)
                || double.IsNaN(price) || price == 0)
            {
                return OptionMoneyType.None;
            }

            // Exact floating equality with the strike counts as at the money.
            if (code.ExecutePrice == price)
            {
                return OptionMoneyType.Flat;
            }
            if (code.OptionSide == OptionSide.C)
            {
                // A call is in the money when the price is above the strike, for example price 3.2
                // against strike 3.0. Any other case returns None.
                return price > code.ExecutePrice ? OptionMoneyType.InMoney : OptionMoneyType.None;
            }
            else if (code.OptionSide == OptionSide.P)
            {
                // A put is in the money when the price is below the strike.
                return price < code.ExecutePrice ? OptionMoneyType.InMoney : OptionMoneyType.None;
            }
            return OptionMoneyType.None;
        }

        #endregion

        public static string GetFirstSymbol(CounterType counterType)
        {
            // The symbol saved at the last exit is reused only for futures or options, or for a
            // combination when this counter supports arbitrage.
            var setting = AppService.ConfigAccessor.GetProperty<TradeSettings, string>(s => s.Common.LastSymbolBeforeExit);
            if (!string.IsNullOrWhiteSpace(setting))
            {
                var code = new Code_F(setting);
                if (code.ProductClass == ProductClass.Futures || code.ProductClass == ProductClass.Options
                    || (code.ProductClass == ProductClass.Combination && SupportArbitrage(new List<CounterType>() { counterType })))
                {
                    return setting;
                }
            }
            var infos = QuerySupport.ContractInfosFromQuotes;
            if (infos == null || !infos.Any())
            {
                // Returns an empty string when no contract list is loaded, but null when contracts
                // exist and none is on SHFE.
                return "";
            }
            ContractInfo tmp = null;
            // It tries an SHFE main contract first, then any SHFE future.
            tmp = infos.Find(x => x.Exchange == Exchange_F.SHFE && QuerySupport.IsMainContract(new Code_F(x.Symbol)));
            if (tmp == null)
            {
                tmp = infos.Find(x => x.Exchange == Exchange_F.SHFE && x.ProductClass == ProductClass.Futures);
            }
            return tmp?.Symbol;
        }

        #region 价格

        /// <summary>
        /// 判断价格是否匹配合约最小跳动
        /// </summary>
        /// <param name="code"></param>
        /// <param name="price"></param>
        /// <returns></returns>
        public static bool IsMatchPriceStep(Code_F code, double price)
        {
            try
            {
                if (code == null || code.IsBad)
                {
                    return false;
                }
                // NaN or values outside the decimal range cannot be converted for the modulo, so
                // they are let through as matching rather than rejected.
                if (double.IsNaN(price) || price > (double)decimal.MaxValue || price < (double)decimal.MinValue)
                {
                    return true;
                }
                var _key = code.GetVarietyCode();
                // A variety with no step info is treated as matching, so only known steps can
                // reject a price.
                if (VarietyManager.VarietyInfos.ContainsKey(_key))
                {
                    var step = VarietyManager.VarietyInfos[_key].PriceStep;
                    // Decimal modulo avoids binary fraction errors. Price 3.25 with step 0.05
                    // leaves 0 and matches, while 3.27 leaves 0.02 and does not.
                    if ((decimal)price % (decimal)step != decimal.Zero)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                // The exception is logged, then thrown again to the caller.
                APMLogger.AddTradeExceptionAndLocal(e, $"TradeHelper.IsMatchPriceStep", e.ToString() ?? "");
                throw e;
            }
        }
        #endregion

        /// <summary>
        /// 得到默认下单数量
        /// </summary>
        /// <param name="code_F"></param>
        /// <returns></returns>
        public static async Task<int> GetDefaultVolume(Code_F code_F, BrokerAccount account)
        {
            // 1 is the fallback for every early exit, such as a bad code, a missing quote or zero
            // balance.
            var result = 1;
            if (code_F == null || code_F.IsBad)
            {
                return result;
            }
            var isPercent = AppService.ConfigAccessor.GetTradeSettingProperty<bool>(s => s.MoneyPercentEnabled, code_F.ProductClass);
            // Percentage mode is chosen by a type value of 1 in the stock-option settings, or by
            // the MoneyPercentEnabled flag for other product classes.
            if ((code_F.IsStockOption() && StockOptionSettingManager.StockOptionConfig.StockOptionDefaultLotsSettingConfig.DefalutLotsType == 1)
                || (!code_F.IsStockOption() && isPercent))
            {
                decimal ratio = 0;
                if (code_F.IsStockOption())
                {
                    ratio = StockOptionSettingManager.StockOptionConfig.StockOptionDefaultLotsSettingConfig.MoneyPercent;
                }
                else
                {
                    ratio = AppService.ConfigAccessor.GetTradeSettingProperty<decimal>(s => s.MoneyPercent, code_F.ProductClass);
                }
                int volume = 1;
                // The cached quote is tried first. A live request is made only on a miss, and if
                // that also fails the result is 1.
                if (!QuoteManager.Instance.GetQuoteInfo(code_F.InstrumentId, out var info))
                {
                    info = await QuoteManager.Instance.GetRealTimeQuote(code_F.InstrumentId);
                    if (info == null)
                    {
                        return result;
                    }
                }
                var margin = await account.GetMargin(code_F, info.LastPrice, 1);
                var assets = AppService.TradeDataCenter.GetAssetInfo(account);
                if (assets == null || assets.CurrentBalance == 0)
                {
                    return result;
                }
                // The count of whole lots affordable at the current price is truncated first, then
                // scaled by the percentage. With 100000 available, 8000 margin per long lot and 50
                // percent, 12 lots give 6.
                volume = (int)((int)assets.Available.Divide(margin.MarginLong, 0) * ratio / 100);
                // A zero or negative result is raised to 1, so the default is always at least one
                // lot.
                result = volume > 0 ? volume : 1;
            }
            else
            {
                if (VarietyManager.VarietyInfos.Count == 0)
                {
                    return result;
                }
                if (!VarietyManager.VarietyInfos.ContainsKey(code_F.GetVarietyCode()))
                {
                    return result;
                }
                // In fixed mode the lot count is stored per variety type string.
                var sType = VarietyManager.VarietyInfos[code_F.GetVarietyCode()].Type;
                if (code_F.ProductClass == ProductClass.Combination)
                {
                    // Combinations are keyed by exchange plus "Combination" instead of the variety
                    // type, so they share one lot setting per exchange.
                    sType = code_F.Exchange.ToString() + ProductClass.Combination.ToString();
                }
                string lots = string.Empty;

                if (code_F.IsStockOption())
                {
                    lots = StockOptionSettingManager.GetLotsByVariety(sType);
                }
                else
                {
                    lots = SettingManager.Instance.GetLotsByVariety(sType, code_F.ProductClass);
                }
                // A missing or non-numeric setting falls back to 1.
                if (!int.TryParse(lots, out result))
                {
                    result = 1;
                }
            }
            return result;
        }

        /// <summary>
        /// Extension method that picks which product tab to show for a counter. Combination is kept
        /// only when the counter supports arbitrage, and everything else falls back to Futures.
        /// </summary>
        public static ProductClass GetDefaultProductClass(this CounterType counterType, Code_F code = null)
        {
            if (code == null)
            {
                // With no code given, the current user's main code is used.
                code = UserManager.Current.MainCode;
            }
            if (code.ProductClass == ProductClass.Options)
            {
                return ProductClass.Options;
            }
            else if (code.ProductClass == ProductClass.Combination)
            {
                if (TradeHelper.SupportArbitrage(new List<CounterType>() { counterType }))
                {
                    return ProductClass.Combination;
                }
            }
            else if (code.ProductClass == ProductClass.StockOption)
            {
                return ProductClass.StockOption;
            }
            else if (code.ProductClass == ProductClass.EtfOption)
            {
                return ProductClass.EtfOption;
            }

            return ProductClass.Futures;
        }

        /// <summary>
        /// 判断是否原生测速
        /// </summary>
        /// <param name="cType"></param>
        /// <returns></returns>
        public static bool IsNativeTestSpeed(CounterType cType)
        {
            // Only these three counter types count as native. Everything else returns false.
            switch (cType)
            {
                case CounterType.极星7_专业版:
                case CounterType.恒生UFX15专业版:
                case CounterType.飞创TTS:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// 获取产品名
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public static string GetUintName(this string symbol)
        {
            // Returns "份" for symbols that are stock-option underlyings and "手" for everything
            // else.
            if (!new Code_F(symbol).IsStockOptionSubject())
                return "手";
            else
                return "份";
        }
    }
}

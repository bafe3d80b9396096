/*
 * Static converters between the Femas trading API's enums and raw record fields and the program's
 * Flight.Base types, mostly as pairs that map each way. GetOrderInfo and GetExecOrderInfo build
 * OrderInfo and ExecOrderInfo from raw order callbacks, using the smaller enum mappers,
 * GetExchange and the status converters. GetOrderInfo needs ConvertOrderStatus and its own OrderID
 * rule to treat a blank or "0" OrderSysID in the same way. GetUserOrderLocalID builds a local ID
 * that GetRequestIdByLocalID and GetOrderRefByLocalID split back into its two parts. GetExchange
 * and ToExchangeStr rename ZCE and CZCE in opposite directions, so exchange codes round-trip.
 */
using System;
using System.Linq;
using Femas;
using Flight.Base;

namespace Flight.TradeCore
{
    public class FemasConvert
    {
        /// <summary>
        /// 1人民币2港币
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static Currency GetCurrency(string currency)
        {
            // Only the exact string "2" gives HK; any other input, including null or empty, gives
            // RMB.
            Currency ret = Currency.RMB;
            if (currency == "2")
                ret = Currency.HK;

            return ret;
        }

        /// <summary>
        /// 将Currency类型转成交易软件类型
        /// </summary>
        public static string ConvertCurrency(Currency currency)
        {
            // The inverse of GetCurrency: every Currency other than HK is sent as "1".
            string ret = "1";
            if (currency == Currency.HK)
                ret = "2";
            return ret;
        }

        /// <summary>
        /// 方向
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static PosSide GetPosSide(EnumDirectionType arg)
        {
            // The default case keeps Buy, so a direction not listed below is reported as a buy
            // position.
            var direct = PosSide.Buy;
            switch (arg)
            {
                case EnumDirectionType.BUY:
                    direct = PosSide.Buy;
                    break;
                case EnumDirectionType.SELL:
                    direct = PosSide.Sell;
                    break;
                case EnumDirectionType.FORCECLOSE:
                    // A force-close direction has no buy or sell side here and maps to the net
                    // position.
                    direct = PosSide.NetPos;
                    break;

                default:
                    break;
            }
            return direct;
        }

        /// <summary>
        /// 投保标志
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static HedgeFlag GetHedgeFlag(EnumHedgeFlagType arg)
        {
            // A hedge flag not listed below falls back to Speculation; ToHedgeFlag below maps the
            // same four values back.
            var direct = HedgeFlag.Speculation;
            switch (arg)
            {
                case EnumHedgeFlagType.SPECULATOR:
                    direct = HedgeFlag.Speculation;
                    break;
                case EnumHedgeFlagType.ARBITRAGE:
                    direct = HedgeFlag.Arbitrage;
                    break;
                case EnumHedgeFlagType.HEDGE:
                    direct = HedgeFlag.Hedge;
                    break;
                case EnumHedgeFlagType.MARKETMAKER:
                    direct = HedgeFlag.MarketMaker;
                    break;

                default:
                    break;
            }
            return direct;
        }

        public static EnumHedgeFlagType ToHedgeFlag(HedgeFlag arg)
        {
            // The reverse of GetHedgeFlag, with SPECULATOR as the fallback for unlisted values.
            var direct = EnumHedgeFlagType.SPECULATOR;
            switch (arg)
            {
                case HedgeFlag.Speculation:
                    direct = EnumHedgeFlagType.SPECULATOR;
                    break;
                case HedgeFlag.Arbitrage:
                    direct = EnumHedgeFlagType.ARBITRAGE;
                    break;
                case HedgeFlag.Hedge:
                    direct = EnumHedgeFlagType.HEDGE;
                    break;
                case HedgeFlag.MarketMaker:
                    direct = EnumHedgeFlagType.MARKETMAKER;
                    break;

                default:
                    break;
            }
            return direct;
        }

        /// <summary>
        /// 报单信息
        /// </summary>
        public static OrderInfo GetOrderInfo(UstpFtdcOrderField data)
        {
            var order = new OrderInfo();

            //1.订单ID = 报单编号 + 交易所代码
            order.OrderID = string.Empty;
            // An OrderSysID of "0" or blank means no system ID has been assigned yet. OrderID is
            // then left empty, and that empty value is what the New→Inserted promotion below
            // depends on.
            if (!string.IsNullOrWhiteSpace(data.OrderSysID) && data.OrderSysID != "0")
                order.OrderID = data.OrderSysID + "-" + data.ExchangeID;          

            // The exchange goes through GetExchange, so "ZCE" from the counter is stored as CZCE.
            order.Exchange = GetExchange(data.ExchangeID);
            order.Symbol = data.InstrumentID;
            order.Price = data.LimitPrice;
            order.Quantity = data.Volume;
            order.Filled = data.VolumeTraded;
            order.Offset = GetOffset(data.OffsetFlag);
            order.OrderSide = GetOrderSide(data.Direction);
            order.OrderTime = ConvertHelper.ConvertDateTime(data.ActionDay, data.InsertTime);
            order.OrderType = GetOrderType(data.OrderPriceType);
            // The raw OrderSysID is passed on because NOTRADEQUEUEING maps to New or Inserted
            // depending on whether an ID is present.
            order.Status = ConvertOrderStatus(data.OrderStatus, data.OrderSysID);

            // After this step, New survives only while OrderID is empty. This relies on
            // OrderID being built from the same OrderSysID that ConvertOrderStatus checked.
            if (order.Status == OrderStatus.New && !string.IsNullOrEmpty(order.OrderID))
            {
                //深交所柜台，撤单时会先成功返回一个OrderStatus.New，再发一个成功的Order,再发一个撤单成功
                order.Status = OrderStatus.Inserted;
            }

            // FrontID, SessionID and the local ID are joined with no separator, e.g. FrontID 1,
            // SessionID 23 and local ID "X" give "123X"; GetExecOrderInfo builds ReportID the same
            // way.
            order.ReportID = data.FrontID.ToString() + data.SessionID.ToString() + data.UserOrderLocalID;
            // Unlike OrderID, ConfirmID keeps the raw OrderSysID, so it may be blank or "0" before
            // the exchange assigns an ID.
            order.ConfirmID = data.OrderSysID;
            order.SessionID = data.SessionID.ToString();
            order.FrontID = data.FrontID;
            order.OrderRef = data.UserOrderLocalID;
            order.HedgeFlag = GetHedgeFlag(data.HedgeFlag);
            // If TradingDay is not an exact yyyyMMdd string, TradingDay is left at whatever
            // OrderInfo starts with.
            if (DateTime.TryParseExact(data.TradingDay, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture,
                    System.Globalization.DateTimeStyles.None, out var tradingDay))
            {
                order.TradingDay = tradingDay;
            }
            // An immediate order with volume condition CV becomes FOK; any other volume condition
            // gives FAK.
            if (data.TimeCondition == EnumTimeConditionType.IMMEDIATE)
            {
                order.Command = data.VolumeCondition == EnumVolumeConditionType.CV
                    ? OrderCommand.FOK
                    : OrderCommand.FAK;
            }
            // Time conditions other than IMMEDIATE and GFD leave Command unset.
            if (data.TimeCondition == EnumTimeConditionType.GFD)
            {
                order.Command = OrderCommand.GFD;
            }
            return order;
        }

        /// <summary>
        /// 开平标志
        /// </summary>
        /// <param name="flag"></param>
        /// <returns></returns>
        public static Offset GetOffset(EnumOffsetFlagType flag)
        {
            // An offset flag not listed below returns default(Offset), the enum's zero value.
            Offset offset = default;
            switch (flag)
            {
                case EnumOffsetFlagType.OPEN:
                    offset = Offset.Open;
                    break;
                case EnumOffsetFlagType.CLOSE:
                    offset = Offset.Close;
                    break;
                case EnumOffsetFlagType.CLOSETODAY:
                    offset = Offset.CloseToday;
                    break;
                case EnumOffsetFlagType.CLOSEYESTERDAY:
                    offset = Offset.CloseYesterday;
                    break;
                case EnumOffsetFlagType.FORCECLOSE:
                    offset = Offset.ForceClose;
                    break;
            }
            return offset;
        }

        public static EnumOffsetFlagType ToOffset(Offset offset)
        {
            // The reverse of GetOffset; an unlisted Offset is sent as OPEN.
            EnumOffsetFlagType flag = EnumOffsetFlagType.OPEN;
            switch (offset)
            {
                case Offset.Open:
                    flag = EnumOffsetFlagType.OPEN;
                    break;
                case Offset.Close:
                    flag = EnumOffsetFlagType.CLOSE;
                    break;
                case Offset.CloseYesterday:
                    flag = EnumOffsetFlagType.CLOSEYESTERDAY;
                    break;
                case Offset.CloseToday:
                    flag = EnumOffsetFlagType.CLOSETODAY;
                    break;
                case Offset.ForceClose:
                    flag = EnumOffsetFlagType.FORCECLOSE;
                    break;

                default:
                    break;
            }
            return flag;
        }

        public static OrderSide GetOrderSide(EnumDirectionType arg)
        {
            // Unlike GetPosSide, this has no case for FORCECLOSE, so that direction and any other
            // unlisted one give Buy.
            OrderSide direct = OrderSide.Buy;
            switch (arg)
            {
                case EnumDirectionType.BUY:
                    direct = OrderSide.Buy;//买
                    break;
                case EnumDirectionType.SELL:
                    direct = OrderSide.Sell;//卖
                    break;
            }
            return direct;
        }

        public static OrderType GetOrderType(EnumOrderPriceTypeType arg)
        {
            OrderType pricing = OrderType.LMT;

            // Only LIMIT counts as a limit order; every other price type is treated as a market
            // order.
            if (arg == EnumOrderPriceTypeType.LIMIT)
                pricing = OrderType.LMT;   //限价
            else
                pricing = OrderType.MKT;  //市价

            return pricing;
        }

        /// <summary>
        /// 订单状态
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public static OrderStatus ConvertOrderStatus(EnumOrderStatusType arg, string orderID)
        {
            // A status not listed below falls back to Inserted.
            OrderStatus status = OrderStatus.Inserted;
            switch (arg)
            {
                case EnumOrderStatusType.ALLTRADED:
                    status = OrderStatus.AllDealed;//全部成交
                    break;
                // Partial fills still in the queue are PartialDealed, while the next case, partial
                // fills no longer queued, is treated as cancelled.
                case EnumOrderStatusType.PARTTRADEDQUEUEING:
                    status = OrderStatus.PartialDealed;//部分成交
                    break;
                case EnumOrderStatusType.PARTTRADEDNOTQUEUEING:
                    status = OrderStatus.AllCancelled;//部分成交，不在队列中
                    break;
                // This is the case behind the New-to-Inserted promotion in GetOrderInfo: an ID
                // decides between New and Inserted.
                case EnumOrderStatusType.NOTRADEQUEUEING:
                    // A blank orderID or the placeholder "0" counts as missing here, as in
                    // GetOrderInfo.
                    if (string.IsNullOrWhiteSpace(orderID) || orderID == "0")
                        status = OrderStatus.New;//没有orderid返回是Pending的状态，标记下，转换一下ConfirmID
                    else
                        status = OrderStatus.Inserted;//有orderid返回是Active的状态
                    break;
                case EnumOrderStatusType.NOTRADENOTQUEUEING:
                    status = OrderStatus.Rejected;//柜台认为订单不合法
                    break;
                case EnumOrderStatusType.CANCELED:
                    status = OrderStatus.AllCancelled;//已撤销
                    break;
                case EnumOrderStatusType.ACCEPTEDNOREPLY:
                    status = OrderStatus.New;//已报入，未应答
                    break;
                // UNKNOWN maps to None, which differs from the Inserted fallback that other
                // unlisted statuses get.
                case EnumOrderStatusType.UNKNOWN:
                    status = OrderStatus.None;
                    break;
            }

            return status;
        }


        public static ProductClass GetProductClass(EnumProductClassType arg)
        {
            // Product classes other than the three below return default(ProductClass).
            var productClass = default(ProductClass);
            switch (arg)
            {
                case EnumProductClassType.FUTURE:
                    productClass = ProductClass.Futures;
                    break;
                case EnumProductClassType.OPTION:
                    productClass = ProductClass.Options;
                    break;
                case EnumProductClassType.ARBITRAGE:
                    productClass = ProductClass.Combination;
                    break;
                default:
                    break;
            }
            return productClass;
        }

        /// <summary>
        /// Used for position details: buy and sell map directly, and anything else, FORCECLOSE
        /// included, gives Buy.
        /// </summary>
        public static PosSide GetDetailPosSide(EnumDirectionType arg)
        {
            var direct = PosSide.Buy;
            switch (arg)
            {
                case EnumDirectionType.BUY:
                    direct = PosSide.Buy;
                    break;
                case EnumDirectionType.SELL:
                    direct = PosSide.Sell;
                    break;
            }
            return direct;
        }

        public static EnumOrderTypeType ToActionType(ActionType actionType)
        {
            // Anything other than Execute is sent as ABANDON, and GetActionType maps every
            // non-EXEC value back to Abandon.
            if (actionType == ActionType.Execute)
                return EnumOrderTypeType.EXEC;
            return EnumOrderTypeType.ABANDON;
        }

        public static ActionType GetActionType(EnumOrderTypeType actionType)
        {
            if (actionType == EnumOrderTypeType.EXEC)
                return ActionType.Execute;
            return ActionType.Abandon;
        }

        public static ExecOrderInfo GetExecOrderInfo(UstpFtdcExecOrderField pExecOrder)
        {
            ExecOrderInfo info = new ExecOrderInfo();
            // Unlike GetOrderInfo, OrderID is the raw OrderSysID with no exchange suffix and no
            // check for blank or "0".
            info.OrderID = pExecOrder.OrderSysID;
            info.Symbol = pExecOrder.InstrumentID;
            info.Exchange = GetExchange(pExecOrder.ExchangeID);
            info.Quantity = pExecOrder.Volume;
            info.ActionType = GetActionType(pExecOrder.OrderType);
            // The record gives only an insert time, so the date part is fixed to 1900-01-01 and
            // only the time of OrderTime carries information.
            info.OrderTime = ConvertHelper.ConvertDateTime("19000101", pExecOrder.InsertTime);
            info.HedgeFlag = GetHedgeFlag(pExecOrder.HedgeFlag);
            // The exec status uses its own mapping, not ConvertOrderStatus.
            info.Status = ConvertExecOrderStatus(pExecOrder.OrderStatus);
            info.ReportID = pExecOrder.FrontID.ToString() + pExecOrder.SessionID.ToString() + pExecOrder.UserOrderLocalID;
            info.ConfirmID = pExecOrder.OrderSysID;
            info.FrontID = pExecOrder.FrontID;
            info.SessionID = pExecOrder.SessionID.ToString();
            info.OrderRef = pExecOrder.UserOrderLocalID;
            return info;
        }

        public static ExecOrderStatus ConvertExecOrderStatus(EnumOrderStatusType statusType)
        {
            // Statuses not listed below, such as partial fills or ACCEPTEDNOREPLY, stay Unknow.
            var status = ExecOrderStatus.Unknow;
            switch (statusType)
            {
                case EnumOrderStatusType.ALLTRADED:
                    status = ExecOrderStatus.Accepted;
                    break;
                case EnumOrderStatusType.NOTRADEQUEUEING:
                    status = ExecOrderStatus.Sended;
                    break;
                case EnumOrderStatusType.NOTRADENOTQUEUEING:
                    status = ExecOrderStatus.Rejected;
                    break;
                case EnumOrderStatusType.CANCELED:
                    status = ExecOrderStatus.Cancelled;
                    break;
            }
            return status;
        }

        /// <summary>
        /// A symbol is a combination only in the form "&lt;head&gt; &lt;leg&gt;&amp;&lt;leg&gt;",
        /// e.g. "X A&amp;B": one space-separated head, then exactly two legs joined by '&amp;'. Any
        /// other shape is STD.
        /// </summary>
        public static EnumArbiTypeType GetArbiType(string symbol)
        {
            if (string.IsNullOrEmpty(symbol) || symbol.Contains(' ') == false)
            {
                return EnumArbiTypeType.STD;
            }

            // With empty entries removed, repeated spaces do not add parts, but a third word does,
            // and it makes the symbol STD.
            var const_call = symbol.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (const_call.Length != 2)
            {
                return EnumArbiTypeType.STD;
            }
           
            var symbols = const_call[1].Split('&', StringSplitOptions.RemoveEmptyEntries);
            if(symbols.Length!=2)
            {
                return EnumArbiTypeType.STD;
            }

            // The whole symbol is passed on; if the SDK cannot resolve both legs, the symbol is
            // treated as STD.
            if (Jalsavan.Sdk.CodeFExtension.TryGetLegCodes(symbol, out var leg1,out var leg2) == false)
            {
                return EnumArbiTypeType.STD;
            }
            // Legs of the same variety give a calendar spread; otherwise it is a cross-variety
            // spread.
            if (Jalsavan.Sdk.CodeConvert.IsSameVariety(leg1.CodeModel?.TradeCode, leg2.CodeModel?.TradeCode))
            {
                return EnumArbiTypeType.CALANDER;
            }
            return EnumArbiTypeType.CROSS;
        }

        public static Exchange_F GetExchange(string exchangeID)
        {
            // The match is exact and case-sensitive; other codes pass unchanged to
            // ConvertHelper.GetExchange.
            if (exchangeID.Equals("ZCE"))//飞马的ZCE要换成CZCE
                exchangeID = "CZCE";
            return ConvertHelper.GetExchange(exchangeID);
        }

        public static string ToExchangeStr(Exchange_F exchange)
        {
            // The reverse of GetExchange: it uses the enum name and renames only CZCE to ZCE for
            // the counter.
            string ex = exchange.ToString();
            if (ex.Equals("CZCE"))
                ex = "ZCE";//飞马的ZCE要换成CZCE
            return ex;
        }

        public static string GetUserOrderLocalID(int requestID, string orderRef)
        {
            // requestID is left-padded with zeros to 10 characters and orderRef to 9, joined by
            // '-'. For example, requestID 42 and orderRef "7" give "0000000042-000000007". Longer
            // values are not cut.
            int need = requestID.ToString().Length < 10 ? 10 - requestID.ToString().Length : 0;
            string strReqIdFormat = new string('0', need);

            int orderRefZeroCount = orderRef.Length < 9 ? 9 - orderRef.Length : 0;
            string strOrderRefFormat = new string('0', orderRefZeroCount);

            return $"{strReqIdFormat}{requestID.ToString()}-{strOrderRefFormat}{orderRef}";
        }

        /// <summary>
        /// Decodes the first part of a GetUserOrderLocalID result. 0 is returned for empty input, a
        /// split into anything other than two parts, or a non-numeric first part, so a real request
        /// ID of 0 looks the same as a failure.
        /// </summary>
        public static int GetRequestIdByLocalID(string userOrderLocalID)
        {
            if (String.IsNullOrEmpty(userOrderLocalID))
            {
                return 0;
            }

            // A '-' inside orderRef or a negative requestID gives more than two parts, so such IDs
            // fall into the 0 case below.
            var ids = userOrderLocalID.Split('-', StringSplitOptions.None);

            if (ids == null || ids.Count() != 2)
            {
                return 0;
            }

            // int.TryParse accepts the padding zeros, so "0000000042" gives 42.
            if (int.TryParse(ids[0], out int requestID))
            {
                return requestID;
            }

            return 0;
        }

        /// <summary>
        /// Decodes the second part of a GetUserOrderLocalID result, returning "" under the same
        /// two-part rule as GetRequestIdByLocalID.
        /// </summary>
        public static string GetOrderRefByLocalID(string userOrderLocalID)
        {
            if (String.IsNullOrEmpty(userOrderLocalID))
            {
                return "";
            }

            var ids = userOrderLocalID.Split('-', StringSplitOptions.None);

            if (ids == null || ids.Count() != 2)
            {
                return "";
            }

            if (string.IsNullOrEmpty(ids[1]))
            {
                return "";
            }

            // Trimming takes off every leading zero, including zeros that were part of orderRef:
            // "000000007" gives "7", but an orderRef of "007" also comes back as "7", and "0"
            // comes back as "".
            var orderRef = ids[1].TrimStart('0');//去掉前面补的0

            return orderRef; 
        }
    }

}

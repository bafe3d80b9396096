/*
 * Translates records and enum codes from the CtpStockOption API into the program's own order,
 * lock, exec-order and position types, and turns the program's values back into API enums or
 * one-character codes for outgoing requests. The record builders GetOrderInfo, GetCoverLockInfo
 * and GetExecOrderInfo call the small enum mappers beside them. Flag fields that arrive as strings
 * are reduced to their first character before matching. Most mappers start from a default and
 * overwrite it in a switch, so an unlisted input yields that default instead of failing. The class
 * keeps no state, and GetExchange and ToExchangeStr rename ZCE and CZCE so the two directions
 * agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Flight.Base;
using CtpStockOption;

namespace Flight.TradeCore
{
    public static class CTPStockOptionConvert
    {
        /// <summary>
        /// Builds a new list of the same length and order, filling it with a fresh copy of each
        /// detail from the single-item Clone below. Changing a copied detail therefore leaves the
        /// source list's items untouched.
        /// </summary>
        public static List<ThostFtdcInvestorPositionDetailField> Clone(this List<ThostFtdcInvestorPositionDetailField> data)
        {
            List<ThostFtdcInvestorPositionDetailField> detailList = new List<ThostFtdcInvestorPositionDetailField>();
            // data must not be null, because the foreach enumerates it directly. An empty list
            // gives an empty copy.
            foreach (var item in data)
            {
                ThostFtdcInvestorPositionDetailField sourceItem = Clone(item);
                detailList.Add(sourceItem);
            }
            return detailList;
        }

        /// <summary>
        /// Only the twelve members listed in the initializer are carried over. Any other member of
        /// ThostFtdcInvestorPositionDetailField keeps its default value in the copy, so a newly
        /// used field has to be added here too.
        /// </summary>
        public static ThostFtdcInvestorPositionDetailField Clone(this ThostFtdcInvestorPositionDetailField item)
        {
            return new ThostFtdcInvestorPositionDetailField
            {
                InstrumentID = item.InstrumentID,
                Direction = item.Direction,
                CloseVolume = item.CloseVolume,
                Volume = item.Volume,
                OpenDate = item.OpenDate,
                OpenPrice = item.OpenPrice,
                CloseProfitByDate = item.CloseProfitByDate,
                CloseProfitByTrade = item.CloseProfitByTrade,
                TradeID = item.TradeID,
                TradingDay = item.TradingDay,
                TradeType = item.TradeType,
                HedgeFlag = item.HedgeFlag
            };
        }
        /// <summary>
        /// Maps the API position direction to PosSide. NET, LONG and SHORT map one to one, and any
        /// other value falls back to the starting value, Long.
        /// </summary>
        public static PosSide GetPosSide(EnumPosiDirectionType arg)
        {
            PosSide ret = PosSide.Long;
            switch (arg)
            {
                case EnumPosiDirectionType.NET:
                    ret = PosSide.Net;
                    break;
                case EnumPosiDirectionType.LONG:
                    ret = PosSide.Long;
                    break;
                case EnumPosiDirectionType.SHORT:
                    ret = PosSide.Short;
                    break;
                default:
                    break;
            }
            return ret;
        }
        /// <summary>
        /// Only the seven listed instrument states are translated. Any other state, with no default
        /// case, is returned as NotActive.
        /// </summary>
        public static TradeStatus GetContractStatus(EnumInstrumentStatusType instrumentStatus)
        {
            TradeStatus Status = TradeStatus.NotActive;
            switch (instrumentStatus)
            {
                case EnumInstrumentStatusType.BeforeTrading:
                    Status = TradeStatus.BeforeTrading;
                    break;
                case EnumInstrumentStatusType.NoTrading:
                    Status = TradeStatus.NoTrading;
                    break;
                case EnumInstrumentStatusType.Continous:
                    Status = TradeStatus.Continous;
                    break;
                case EnumInstrumentStatusType.AuctionOrdering:
                    Status = TradeStatus.AuctionOrdering;
                    break;
                case EnumInstrumentStatusType.AuctionBalance:
                    Status = TradeStatus.AuctionBalance;
                    break;
                case EnumInstrumentStatusType.AuctionMatch:
                    Status = TradeStatus.AuctionMatch;
                    break;
                case EnumInstrumentStatusType.Closed:
                    Status = TradeStatus.Closed;
                    break;
            }
            return Status;
        }

        /// <summary>
        /// Maps the API hedge enum to HedgeFlag. MARKETMAKER becomes Market, and anything unlisted
        /// becomes Speculation.
        /// </summary>
        public static HedgeFlag GetHedgeFlag(EnumHedgeFlagType arg)
        {
            HedgeFlag ret = HedgeFlag.Speculation;
            switch (arg)
            {
                case EnumHedgeFlagType.SPECULATION:
                    ret = HedgeFlag.Speculation;
                    break;
                case EnumHedgeFlagType.ARBITRAGE:
                    ret = HedgeFlag.Arbitrage;
                    break;
                case EnumHedgeFlagType.HEDGE:
                    ret = HedgeFlag.Hedge;
                    break;
                case EnumHedgeFlagType.COVERED:
                    ret = HedgeFlag.Covered;
                    break;
                case EnumHedgeFlagType.MARKETMAKER:
                    ret = HedgeFlag.Market;
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Market is written with the MARKETMAKER code, matching ToHedgeFlag.
        /// </summary>
        public static string ToStringHedgeFlag(HedgeFlag arg)
        {
            // Speculation, Arbitrage, Hedge and Covered are written as fixed one-character
            // strings. Any HedgeFlag not listed falls back to the same "1" that Speculation gets.
            string ret = "1";
            switch (arg)
            {
                case HedgeFlag.Speculation:
                    ret = "1";
                    break;
                case HedgeFlag.Arbitrage:
                    ret = "2";
                    break;
                case HedgeFlag.Hedge:
                    ret = "3";
                    break;
                case HedgeFlag.Covered:
                    ret = "4";
                    break;
                case HedgeFlag.Market:
                    ret = ((char)EnumHedgeFlagType.MARKETMAKER).ToString();
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Reverse of GetHedgeFlag(EnumHedgeFlagType) for the five listed flags. Any other
        /// HedgeFlag is sent as SPECULATION.
        /// </summary>
        public static EnumHedgeFlagType ToHedgeFlag(HedgeFlag arg)
        {
            EnumHedgeFlagType ret = EnumHedgeFlagType.SPECULATION;
            switch (arg)
            {
                case HedgeFlag.Speculation:
                    ret = EnumHedgeFlagType.SPECULATION;
                    break;
                case HedgeFlag.Arbitrage:
                    ret = EnumHedgeFlagType.ARBITRAGE;
                    break;
                case HedgeFlag.Hedge:
                    ret = EnumHedgeFlagType.HEDGE;
                    break;
                case HedgeFlag.Market:
                    ret = EnumHedgeFlagType.MARKETMAKER;
                    break;
                case HedgeFlag.Covered:
                    ret = EnumHedgeFlagType.COVERED;
                    break;
                default:
                    break;
            }
            return ret;
        }
        /// <summary>
        /// Assembles an OrderInfo from one order report. It calls GetExchange, GetOffset,
        /// GetOrderSide, GetOrderType, ConvertOrderStatus and GetHedgeFlag for the coded fields and
        /// ConvertHelper for the insert time.
        /// </summary>
        public static OrderInfo GetOrderInfo(ThostFtdcOrderField data)
        {
            OrderInfo order = new OrderInfo();
            order.OrderID = string.Empty;
            // OrderID is filled only when the exchange has assigned a system id. A blank id or "0"
            // leaves it empty. For example, OrderSysID "A1" with ExchangeID "EX" gives "A1-EX".
            if (!string.IsNullOrWhiteSpace(data.OrderSysID) && data.OrderSysID != "0")
            {
                order.OrderID = data.OrderSysID + "-" + data.ExchangeID;
            }
            order.Exchange = GetExchange(data.ExchangeID);
            order.Symbol = data.InstrumentID;
            order.Price = data.LimitPrice;
            order.Quantity = data.VolumeTotalOriginal;
            order.Filled = data.VolumeTraded;
            // CombOffsetFlag is a string, so the string overload is used, and only its first
            // character decides the offset.
            order.Offset = CTPStockOptionConvert.GetOffset(data.CombOffsetFlag);
            order.OrderSide = CTPStockOptionConvert.GetOrderSide(data.Direction);
            order.OrderTime = ConvertHelper.ConvertDateTime(data.InsertDate, data.InsertTime);
            order.OrderType = CTPStockOptionConvert.GetOrderType(data.OrderPriceType);
            // The status depends on both the order status and the submit status. The step below
            // can then adjust it once OrderID is known.
            order.Status = ConvertOrderStatus(data.OrderStatus, data.OrderSubmitStatus);
            order.Note = data.StatusMsg;

            //补充从报单回报来的交易所的OrderId
            if (order.Status == OrderStatus.Sended && !string.IsNullOrEmpty(order.OrderID))
            {
                // This must run after both OrderID and Status are set. A report still mapped to
                // Sended but already carrying an exchange id is treated as queueing.
                order.Status = OrderStatus.NoTradeQueueing;
            }
            // The key concatenates FrontID, SessionID and OrderRef with no separator. For example,
            // FrontID 1, SessionID 23 and OrderRef "7" give "1237".
            order.ReportID = data.FrontID.ToString() + data.SessionID.ToString() + data.OrderRef;
            // ConfirmID keeps the bare OrderSysID, while OrderID carries the exchange suffix. When
            // OrderSysID is "0", ConfirmID is "0" and OrderID is empty.
            order.ConfirmID = data.OrderSysID;
            order.SessionID = data.SessionID.ToString();
            order.FrontID = data.FrontID;
            order.OrderRef = data.OrderRef;
            // Only the first character of CombHedgeFlag is used. A blank string becomes
            // Speculation.
            order.HedgeFlag = GetHedgeFlag(data.CombHedgeFlag);
            // TradingDay must be eight digits such as "20240105", with no separators. If parsing
            // fails, order.TradingDay is left at whatever OrderInfo's constructor gave it.
            if (DateTime.TryParseExact(data.TradingDay, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out DateTime date))
            {
                order.TradingDay = date;
            }
            return order;
        }

        /// <summary>
        /// Copies a lock report into CoverLockInfo, mapping the exchange, lock status and lock type
        /// through this class's mappers. The date and time are parsed separately and stored in two
        /// fields.
        /// </summary>
        public static CoverLockInfo GetCoverLockInfo(ThostFtdcLockField data)
        {
            CoverLockInfo coverLockInfo = new CoverLockInfo();
            coverLockInfo.LockSysID = data.LockSysID;
            coverLockInfo.Exchange = CTPStockOptionConvert.GetExchange(data.ExchangeID);
            coverLockInfo.Symbol = data.InstrumentID;
            coverLockInfo.LockStatus = CTPStockOptionConvert.GetLockStatus(data.LockStatus);
            coverLockInfo.LockType = CTPStockOptionConvert.GetLockType(data.LockType);
            coverLockInfo.StatusMessage = data.StatusMsg;
            coverLockInfo.Volumn = data.Volume;
            // InsertDate uses the compact yyyyMMdd form. A value that fails to parse leaves
            // InsertDate unset.
            if (DateTime.TryParseExact(data.InsertDate, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out DateTime date))
            {
                coverLockInfo.InsertDate = date;
            }
            // A time-only format gives a DateTime whose date part is the current date, not
            // InsertDate. Callers that need the full moment must combine the date from InsertDate
            // with the time of day from InsertTime.
            if (DateTime.TryParseExact(data.InsertTime, "HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out DateTime time))
            {
                coverLockInfo.InsertTime = time;
            }
            return coverLockInfo;
        }

        /// <summary>
        /// A null, empty or whitespace-only string returns Speculation without looking further.
        /// </summary>
        public static HedgeFlag GetHedgeFlag(string arg)
        {
            if (string.IsNullOrWhiteSpace(arg))
            {
                return HedgeFlag.Speculation;
            }
            // Only the first character counts, cast to sbyte and matched against the enum's
            // character codes. For example, "3xyz" is read as if it were "3".
            return CTPStockOptionConvert.GetHedgeFlag((sbyte)arg.First());
        }

        /// <summary>
        /// Same table as the EnumHedgeFlagType overload, but it takes the raw code so it works for
        /// characters taken from strings. An unmatched code gives Speculation.
        /// </summary>
        public static HedgeFlag GetHedgeFlag(sbyte arg)
        {
            HedgeFlag ret = HedgeFlag.Speculation;
            switch (arg)
            {
                case (sbyte)EnumHedgeFlagType.SPECULATION:
                    ret = HedgeFlag.Speculation;
                    break;
                case (sbyte)EnumHedgeFlagType.ARBITRAGE:
                    ret = HedgeFlag.Arbitrage;
                    break;
                case (sbyte)EnumHedgeFlagType.HEDGE:
                    ret = HedgeFlag.Hedge;
                    break;
                case (sbyte)EnumHedgeFlagType.COVERED:
                    ret = HedgeFlag.Covered;
                    break;
                case (sbyte)EnumHedgeFlagType.MARKETMAKER:
                    ret = HedgeFlag.Market;
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// A blank string yields Offset.None. Otherwise only the first character is passed to the
        /// sbyte overload.
        /// </summary>
        public static Offset GetOffset(string arg)
        {
            if (string.IsNullOrWhiteSpace(arg))
            {
                return Offset.None;
            }
            return CTPStockOptionConvert.GetOffset((sbyte)arg.First());
        }

        /// <summary>
        /// Maps the six listed API offset flags to Offset. Every other flag gives None, so a None
        /// result may mean an unknown code, not a missing one.
        /// </summary>
        public static Offset GetOffset(EnumOffsetFlagType offsetFlag)
        {
            Offset ret = Offset.None;
            switch (offsetFlag)
            {
                case EnumOffsetFlagType.CLOSE:
                    ret = Offset.Close;
                    break;
                case EnumOffsetFlagType.CLOSETODAY:
                    ret = Offset.CloseToday;
                    break;
                case EnumOffsetFlagType.CLOSEYESTERDAY:
                    ret = Offset.CloseYesterday;
                    break;
                case EnumOffsetFlagType.OPEN:
                    ret = Offset.Open;
                    break;
                case EnumOffsetFlagType.FORCECLOSE:
                    ret = Offset.ForceClose;
                    break;
                case EnumOffsetFlagType.FORCEOFF:
                    ret = Offset.ForceOff;
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Mirrors the enum overload case for case, comparing the raw character code. The two
        /// switches must be kept in step.
        /// </summary>
        public static Offset GetOffset(sbyte arg)
        {
            Offset ret = Offset.None;
            switch (arg)
            {
                case (sbyte)EnumOffsetFlagType.CLOSE:
                    ret = Offset.Close;
                    break;
                case (sbyte)EnumOffsetFlagType.CLOSETODAY:
                    ret = Offset.CloseToday;
                    break;
                case (sbyte)EnumOffsetFlagType.CLOSEYESTERDAY:
                    ret = Offset.CloseYesterday;
                    break;
                case (sbyte)EnumOffsetFlagType.OPEN:
                    ret = Offset.Open;
                    break;
                case (sbyte)EnumOffsetFlagType.FORCECLOSE:
                    ret = Offset.ForceClose;
                    break;
                case (sbyte)EnumOffsetFlagType.FORCEOFF:
                    ret = Offset.ForceOff;
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Produces the one-character offset string sent outward. Open and any unlisted value,
        /// including None, both give "0". LocalForceClose has its own code here, while
        /// ToEnumOffsetFlagType has no case for it.
        /// </summary>
        public static string ToOffset(Offset offset)
        {
            string ret = "0";
            switch (offset)
            {
                case Offset.Open:
                    ret = "0";
                    break;
                case Offset.Close:
                    ret = "1";
                    break;
                case Offset.CloseToday:
                    ret = "3";
                    break;
                case Offset.CloseYesterday:
                    ret = "4";
                    break;
                case Offset.ForceClose:
                    ret = "2";
                    break;
                case Offset.ForceOff:
                    ret = "5";
                    break;
                case Offset.LocalForceClose:
                    ret = "6";
                    break;
                default:
                    break;
            }
            return ret;
        }
        /// <summary>
        /// Only five offsets are listed. ForceOff, LocalForceClose and anything else fall to the
        /// OPEN default, so this is not the exact inverse of GetOffset.
        /// </summary>
        public static EnumOffsetFlagType ToEnumOffsetFlagType(Offset offset)
        {
            EnumOffsetFlagType ret = EnumOffsetFlagType.OPEN;
            switch (offset)
            {
                case Offset.Open:
                    ret = EnumOffsetFlagType.OPEN;
                    break;
                case Offset.Close:
                    ret = EnumOffsetFlagType.CLOSE;
                    break;
                case Offset.CloseToday:
                    ret = EnumOffsetFlagType.CLOSETODAY;
                    break;
                case Offset.CloseYesterday:
                    ret = EnumOffsetFlagType.CLOSEYESTERDAY;
                    break;
                case Offset.ForceClose:
                    ret = EnumOffsetFlagType.FORCECLOSE;
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Only BUY and SELL are tested, and any other direction code is treated as Buy.
        /// </summary>
        public static OrderSide GetOrderSide(EnumDirectionType arg)
        {
            OrderSide ret = OrderSide.Buy;
            if (arg == EnumDirectionType.BUY)
            {
                ret = OrderSide.Buy;
            }
            else if (arg == EnumDirectionType.SELL)
            {
                ret = OrderSide.Sell;
            }
            return ret;
        }

        /// <summary>
        /// Any price type other than LIMITPRICE, not only an explicit market price, is reported as
        /// Market.
        /// </summary>
        public static OrderType GetOrderType(EnumOrderPriceTypeType arg)
        {
            OrderType ret = OrderType.Limit;
            if (arg == EnumOrderPriceTypeType.LIMITPRICE)
            {
                ret = OrderType.Limit;
            }
            else
            {
                ret = OrderType.Market;
            }
            return ret;
        }

        /// <summary>
        /// Combines order status with submit status, because the order status alone cannot tell a
        /// rejection from a cancel. Any status not listed returns the starting value,
        /// NoTradeQueueing.
        /// </summary>
        public static OrderStatus ConvertOrderStatus(EnumOrderStatusType arg, EnumOrderSubmitStatusType submit)
        {
            OrderStatus ret = OrderStatus.NoTradeQueueing;
            switch (arg)
            {
                case EnumOrderStatusType.ALLTRADED:
                    ret = OrderStatus.AllTraded;
                    break;
                case EnumOrderStatusType.CANCELED:
                    // A canceled order whose insert, cancel or modify was rejected is reported as
                    // Rejected. Any other submit status makes it Canceled.
                    if (submit == EnumOrderSubmitStatusType.INSERT_REJECTED ||
                        submit == EnumOrderSubmitStatusType.CANCEL_REJECTED ||
                        submit == EnumOrderSubmitStatusType.MODIFY_REJECTED)
                    {
                        ret = OrderStatus.Rejected;
                    }
                    else
                    {
                        ret = OrderStatus.Canceled;
                    }

                    break;
                // An order that neither traded nor queued is treated as rejected, whatever its
                // submit status.
                case EnumOrderStatusType.NOTRADENOTQUEUEING:
                    ret = OrderStatus.Rejected;
                    break;
                case EnumOrderStatusType.TOUCHED:
                    ret = OrderStatus.Sended;
                    break;
                case EnumOrderStatusType.NOTRADEQUEUEING:
                    // While a cancel request is pending, a resting order is shown as Cancelling.
                    // Otherwise it remains NoTradeQueueing.
                    if (submit == EnumOrderSubmitStatusType.CANCEL_SUBMITTED)
                    {
                        ret = OrderStatus.Cancelling;
                    }
                    else
                    {
                        ret = OrderStatus.NoTradeQueueing;
                    }
                    break;
                case EnumOrderStatusType.NOTTOUCHED:
                    ret = OrderStatus.Unknow;
                    break;
                // A partly filled order no longer in the queue is reported as Canceled, so its
                // traded part survives only in Filled.
                case EnumOrderStatusType.PARTTRADEDNOTQUEUEING:
                    ret = OrderStatus.Canceled;
                    break;
                case EnumOrderStatusType.PARTTRADEDQUEUEING:
                    ret = OrderStatus.PartTradedQueueing;
                    break;
                // UNKNOWN is Sended only while the insert is still submitted.
                case EnumOrderStatusType.UNKNOWN:
                    if (submit == EnumOrderSubmitStatusType.INSERT_SUBMITTED)
                    {
                        ret = OrderStatus.Sended;
                    }
                    else
                    {
                        // Any other submit status with UNKNOWN returns the raw value -1 cast to
                        // OrderStatus, which GetOrderInfo passes through unchanged.
                        ret = (OrderStatus)(- 1);
                    }
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// The five listed product classes map directly. Every other class, including stocks and
        /// ETFs themselves, becomes Etf.
        /// </summary>
        public static ProductClass GetProductClass(EnumProductClassType arg)
        {
            ProductClass ret = ProductClass.Etf;
            switch (arg)
            {
                case EnumProductClassType.FUTURES:
                    ret = ProductClass.Future;
                    break;
                case EnumProductClassType.STOCK_OPTION:
                    ret = ProductClass.StockOption;
                    break;
                case EnumProductClassType.ETF_OPTION:
                    ret = ProductClass.EtfOption;
                    break;
                case EnumProductClassType.BOND_OPTION:
                    ret = ProductClass.BondOption;
                    break;
                case EnumProductClassType.INDEX_OPTION:
                    ret = ProductClass.IndexOption;
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Position details record the trade direction, not a position side, so BUY means Long and
        /// SELL means Short. Anything else stays Long.
        /// </summary>
        public static PosSide GetDetailPosSide(EnumDirectionType arg)
        {
            PosSide ret = PosSide.Long;
            switch (arg)
            {
                case EnumDirectionType.BUY:
                    ret = PosSide.Long;
                    break;
                case EnumDirectionType.SELL:
                    ret = PosSide.Short;
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Only Execute is passed through. Every other ActionType is sent as Abandon.
        /// </summary>
        public static EnumActionTypeType ToActionType(ActionType actionType)
        {
            if (actionType == ActionType.Execute)
            {
                return EnumActionTypeType.Execute;
            }
            return EnumActionTypeType.Abandon;
        }

        /// <summary>
        /// The same two-way rule inbound: anything other than Execute is read as Abandon.
        /// </summary>
        public static ActionType GetActionType(EnumActionTypeType actionType)
        {
            if (actionType == EnumActionTypeType.Execute)
            {
                return ActionType.Execute;
            }
            return ActionType.Abandon;
        }

        /// <summary>
        /// Inverse of GetPosSide for Net, Long and Short. Any other PosSide is sent as LONG.
        /// </summary>
        public static EnumPosiDirectionType ToPosSide(PosSide arg)
        {
            EnumPosiDirectionType ret = EnumPosiDirectionType.LONG;
            switch (arg)
            {
                case PosSide.Net:
                    ret = EnumPosiDirectionType.NET;
                    break;
                case PosSide.Long:
                    ret = EnumPosiDirectionType.LONG;
                    break;
                case PosSide.Short:
                    ret = EnumPosiDirectionType.SHORT;
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Three for-quote states map one to one. Any other state reads as Submitted.
        /// </summary>
        internal static ForQuoteStatus GetForQuoteStatus(EnumForQuoteStatusType forQuoteStatus)
        {
            ForQuoteStatus forQuote = ForQuoteStatus.Submitted;
            switch (forQuoteStatus)
            {
                case EnumForQuoteStatusType.SUBMITTED:
                    forQuote = ForQuoteStatus.Submitted;
                    break;
                case EnumForQuoteStatusType.ACCEPTED:
                    forQuote = ForQuoteStatus.Accepted;
                    break;
                case EnumForQuoteStatusType.REJECTED:
                    forQuote = ForQuoteStatus.Rejected;
                    break;
                default:
                    break;
            }
            return forQuote;
        }

        /// <summary>
        /// Lock reports carry an order-action status. SUBMITTED, ACCEPTED and REJECTED map
        /// directly, and anything else stays Submitted.
        /// </summary>
        internal static LockStatus GetLockStatus(EnumOrderActionStatusType orderActionStatusType)
        {
            LockStatus lockStatus = LockStatus.Submitted;
            switch (orderActionStatusType)
            {
                case EnumOrderActionStatusType.SUBMITTED:
                    lockStatus = LockStatus.Submitted;
                    break;
                case EnumOrderActionStatusType.ACCEPTED:
                    lockStatus = LockStatus.Accepted;
                    break;
                case EnumOrderActionStatusType.REJECTED:
                    lockStatus = LockStatus.Rejected;
                    break;
                default:
                    break;
            }
            return lockStatus;
        }

        /// <summary>
        /// Only the two security kinds are known. Any other lock type is reported as Cover.
        /// </summary>
        internal static LockType GetLockType(EnumLockTypeType lockType)
        {
            LockType lock_Type = LockType.Cover;
            switch (lockType)
            {
                case EnumLockTypeType.CoveredSecurity:
                    lock_Type = LockType.Cover;
                    break;
                case EnumLockTypeType.NoCoveredSecurity:
                    lock_Type = LockType.NoCovered;
                    break;
                default:
                    break;
            }
            return lock_Type;
        }

        /// <summary>
        /// Builds an ExecOrderInfo from one exec-order report. OrderID and ConfirmID are both the
        /// exchange's ExecOrderSysID with no exchange suffix, unlike GetOrderInfo. ReportID is
        /// FrontID, SessionID and ExecOrderRef joined the same way as for orders, and Status comes
        /// from ConvertExecOrderStatus.
        /// </summary>
        public static ExecOrderInfo GetExecOrderInfo(ThostFtdcExecOrderField pExecOrder)
        {
            return new ExecOrderInfo()
            {
                OrderID = pExecOrder.ExecOrderSysID,
                Symbol = pExecOrder.InstrumentID,
                Exchange = CTPStockOptionConvert.GetExchange(pExecOrder.ExchangeID),
                Quantity = pExecOrder.Volume,
                PosSide = GetPosSide(pExecOrder.PosiDirection),
                ActionType = CTPStockOptionConvert.GetActionType(pExecOrder.ActionType),
                OrderTime = ConvertHelper.ConvertDateTime(pExecOrder.InsertDate, pExecOrder.InsertTime),
                HedgeFlag = CTPStockOptionConvert.GetHedgeFlag(pExecOrder.HedgeFlag),
                Status = ConvertExecOrderStatus(pExecOrder.OrderSubmitStatus, pExecOrder.ExecResult),
                Note = pExecOrder.StatusMsg,
                ReportID = pExecOrder.FrontID.ToString() + pExecOrder.SessionID.ToString() + pExecOrder.ExecOrderRef,
                ConfirmID = pExecOrder.ExecOrderSysID,
                FrontID = pExecOrder.FrontID,
                SessionID = pExecOrder.SessionID.ToString(),
                OrderRef = pExecOrder.ExecOrderRef,
            };
        }


        /// <summary>
        /// Exec order status is read from the exec result first and the submit status second.
        /// NOEXEC with ACCEPTED becomes Accepted and with INSERT_REJECTED Rejected, and CANCELED
        /// becomes Cancelled only when the submit was accepted, otherwise Rejected. Every other
        /// combination stays Unknow.
        /// </summary>
        public static ExecOrderStatus ConvertExecOrderStatus(EnumOrderSubmitStatusType submit, EnumExecResultType result)
        {
            // Unknow is what remains when no branch returns, for example NOEXEC with a submit
            // status other than ACCEPTED or INSERT_REJECTED.
            ExecOrderStatus ret = ExecOrderStatus.Unknow;
            // The named results are tested before the numeric range below, so they are never
            // caught by it.
            if (result == EnumExecResultType.NOEXEC)
            {
                if (submit == EnumOrderSubmitStatusType.ACCEPTED)
                {
                    return ExecOrderStatus.Accepted;
                }
                if (submit == EnumOrderSubmitStatusType.INSERT_REJECTED)
                {
                    return ExecOrderStatus.Rejected;
                }
            }
            else if (result == EnumExecResultType.CANCELED)
            {
                if (submit == EnumOrderSubmitStatusType.ACCEPTED)
                {
                    return ExecOrderStatus.Cancelled;
                }
                return ExecOrderStatus.Rejected;
            }
            else if (result == EnumExecResultType.OK)
            {
                return ExecOrderStatus.OK;
            }
            else if (result == EnumExecResultType.UNKNOWN)
            {
                if (submit == EnumOrderSubmitStatusType.INSERT_SUBMITTED)
                {
                    return ExecOrderStatus.Sended;
                }
            }
            else if ((int)result >= '1' && (int)result <= '9')
            {
                // Any remaining result whose code lies between the characters '1' and '9' counts
                // as a rejection. For example, a code of '5' that matched none of the named
                // results above becomes Rejected.
                ret = ExecOrderStatus.Rejected;
            }
            return ret;
        }
        /// <summary>
        /// Renames the report's "ZCE" to "CZCE" before the shared lookup, and other ids pass
        /// through unchanged. exchangeID must not be null, because Equals is called on it.
        /// </summary>
        public static Exchange_F GetExchange(string exchangeID)
        {
            if (exchangeID.Equals("ZCE"))
            {
                exchangeID = "CZCE";
            }
            return ConvertHelper.GetExchange(exchangeID);
        }
        /// <summary>
        /// Reverse of GetExchange: the enum name is used as the string, except CZCE, which is
        /// written back as "ZCE". So GetExchange(ToExchangeStr(x)) returns to the same name.
        /// </summary>
        public static string ToExchangeStr(Exchange_F exchange)
        {
            string ret = exchange.ToString();
            if (ret.Equals("CZCE"))
            {
                ret = "ZCE";
            }
            return ret;
        }

    }
}

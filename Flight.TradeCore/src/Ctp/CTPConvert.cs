/*
 * Translates between the CTP trading API's raw types and the trading system's own types. Most
 * members are stateless lookups: a raw CTP code, usually an enum or a single character cast to
 * sbyte, becomes a system enum, and a few do the reverse. Any value a switch does not list falls
 * back to a fixed default rather than throwing. GetOrderInfo and GetExecOrderInfo build whole
 * order records out of these lookups. A set of string helpers builds and splits the order
 * identifiers, and the Clone extensions copy position and transaction lists so callers can work on
 * copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Ctp.Core;
using System.Globalization;
using Flight.Base;
using Privotec.Util;

namespace Flight.TradeCore.Ctp
{
    /// <summary>
    /// A static class with no fields, so every conversion is a pure function of its arguments and
    /// can be called from any thread.
    /// </summary>
    public static class CTPConvert
    {
        /// <summary>
        /// Declares a native export of WinDataCollect.dll that fills the caller's byte buffer and
        /// takes the buffer length by reference. The caller must size the buffer and pass its
        /// length in nLen.
        /// </summary>
        [DllImport("WinDataCollect.dll", EntryPoint = "?CTP_GetSystemInfo@@YAHPADAAH@Z", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CTP_GetSystemInfo(byte[] pSystemInfo, ref int nLen);

        /// <summary>
        /// 克隆持仓数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static List<InvestorPositionDetailResponseData> Clone(this List<InvestorPositionDetailResponseData> data)
        {
            List<InvestorPositionDetailResponseData> result = new List<InvestorPositionDetailResponseData>();
            // A null list throws on enumeration, and a null element throws inside the single-item
            // Clone. The result has one new object per element, in the same order.
            foreach (InvestorPositionDetailResponseData v in data)
            {
                InvestorPositionDetailResponseData d = Clone(v);
                result.Add(d);
            }
            return result;
        }

        /// <summary>
        /// 克隆单个持仓数据
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static InvestorPositionDetailResponseData Clone(this InvestorPositionDetailResponseData item)
        {
            // Only the properties assigned here are carried across. Any other property on the copy
            // keeps its default, so a property added to the type has to be added here too before
            // it survives cloning.
            var v = new InvestorPositionDetailResponseData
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
                TimeFirstVolume = item.TimeFirstVolume,
                TradeType=item.TradeType,
                TimeFirstCloseVolume = item.TimeFirstCloseVolume
            };
            return v;
        }

        /// <summary>
        /// 转换 TransactionInfo 集合
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static List<TransactionInfo> Clone(this List<TransactionInfo> data)
        {
            List<TransactionInfo> result = new List<TransactionInfo>();
            foreach (TransactionInfo v in data)
            {
                // Builds each copy inline rather than through a per-item helper. As with
                // positions, only the assigned properties are copied and a null element throws.
                TransactionInfo d = new TransactionInfo
                {
                    Symbol = v.Symbol,
                    Exchange = v.Exchange,
                    Offset = v.Offset,
                    OrderSide = v.OrderSide,
                    Price = v.Price,
                    Volume = v.Volume,
                    ExecutionID = v.ExecutionID,
                    ExecutionTime = v.ExecutionTime,
                    OrderID = v.OrderID,
                    ConfirmID = v.ConfirmID,
                    Fee = v.Fee,
                    CloseProfit = v.CloseProfit,
                    ProductClass = v.ProductClass
                };
                result.Add(d);
            }
            return result;
        }

        public static string GetOrderID(string orderSysID)
        {
            // Undoes ToOrderSysID by removing surrounding spaces, so "         123" becomes "123".
            // A null argument throws.
            return orderSysID.Trim();
        }

        public static string ToOrderSysID(string orderID)
        {
            // Right-aligns the ID in a 12-character field padded with spaces, so "123" becomes
            // nine spaces followed by "123". IDs of 12 or more characters come back unchanged.
            return orderID.PadLeft(12);
        }

        /// <summary>
        /// 拼接订单Id
        /// </summary>
        /// <param name="frontID"></param>
        /// <param name="sessionID"></param>
        /// <param name="orderRef"></param>
        /// <returns></returns>
        public static string GetOrderID(int frontID, int sessionID, string orderRef)
        {
            // Joins the three session values with '|', so frontID 1, sessionID 2 and orderRef
            // "abc" give "1|2|abc". ToOrderIDs splits this format back apart.
            return string.Format("{0}|{1}|{2}", frontID, sessionID, orderRef);
        }

        /// <summary>
        /// 转换订单Id为frontID,sessionID,orderRef
        /// </summary>
        /// <param name="orderID"></param>
        /// <param name="frontID"></param>
        /// <param name="sessionID"></param>
        /// <param name="orderRef"></param>
        /// <returns></returns>
        public static bool ToOrderIDs(string orderID, out int frontID, out int sessionID, out string orderRef)
        {
            // The out values are reset first so they always have a defined value. On failure,
            // though, a field parsed before the error keeps its value: with "5|x|r", frontID stays
            // 5 when sessionID fails.
            frontID = 0;
            sessionID = 0;
            orderRef = "";

            try
            {
                // Only the first three pieces are read, so "1|2|3|4" yields orderRef "3". For a
                // round trip with GetOrderID, orderRef must not contain '|'.
                string[] ss = orderID.Split('|');
                
                // Fewer than three pieces, an empty or non-numeric number, or a null orderID each
                // raise an exception that the catch turns into a logged error and a false result.
                frontID = Convert.ToInt32(ss[0]);
                sessionID = Convert.ToInt32(ss[1]);
                orderRef = ss[2];
                return true;
            }
            catch(Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 转换开平（CTP开平转换为系统开平）
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public static Offset GetOffset(string arg)
        {
            // A null, empty or all-whitespace flag means no offset was given.
            if (string.IsNullOrWhiteSpace(arg))
                return Offset.None;

            // Only the first character decides the result, so a multi-character flag string is
            // mapped by its first leg alone.
            sbyte value = (sbyte)arg.First();
            return GetOffset(value);
        }

        /// <summary>
        /// 转换开平（CTP开平转换为系统开平）
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public static Offset GetOffset(sbyte arg)
        {
            Offset offset = Offset.None;

            // The default case sits first but still only runs for unmatched codes; it leaves
            // Offset.None in place.
            switch (arg)
            {
                default:
                    break;
                case (sbyte)EnumOffsetFlagType.ForceClose:
                    offset = Offset.ForceClose;
                    break;
                case (sbyte)EnumOffsetFlagType.CloseToday:
                    offset = Offset.CloseToday;
                    break;
                case (sbyte)EnumOffsetFlagType.CloseYesterday:
                    offset = Offset.CloseYesterday;
                    break;
                case (sbyte)EnumOffsetFlagType.Open:
                    offset = Offset.Open;
                    break;
                case (sbyte)EnumOffsetFlagType.Close:
                    offset = Offset.Close;
                    break;
                case (sbyte)EnumOffsetFlagType.ForceOff:
                    offset = Offset.ForceOff;
                    break;
            }
            return offset;
        }

        /// <summary>
        /// 转换开平（系统开平转换为CTP开平）
        /// </summary>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static EnumOffsetFlagType ToOffset(this Offset offset)
        {
            // Open is the starting value, so Offset.None and any unlisted offset are sent to CTP
            // as an open.
            EnumOffsetFlagType offsetflag = EnumOffsetFlagType.Open;
            switch (offset)
            {
                case Offset.Open:
                    offsetflag = EnumOffsetFlagType.Open;
                    break;
                case Offset.Close:
                    //在上期中，平仓方式为EnumOffsetFlagType.Close 上期所做不了 平今平昨
                    offsetflag = EnumOffsetFlagType.Close;
                    break;
                case Offset.CloseToday:
                    offsetflag = EnumOffsetFlagType.CloseToday;
                    break;
                case Offset.CloseYesterday:
                    offsetflag = EnumOffsetFlagType.CloseYesterday;
                    break;
                case Offset.ForceClose:
                    offsetflag = EnumOffsetFlagType.ForceClose;
                    break;
                case Offset.ForceOff:
                    offsetflag = EnumOffsetFlagType.ForceOff;
                    break;
                default:
                    break;
            }
            return offsetflag;
        }

        /// <summary>
        /// 转换买卖方向(CTP买卖方向转换为系统买卖方向)
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public static OrderSide GetOrderSide(EnumDirectionType arg)
        {
            // Any direction other than Sell, including unknown codes, is reported as Buy.
            OrderSide orderSide = OrderSide.Buy;
            if (arg == EnumDirectionType.Buy)
            {
                orderSide = OrderSide.Buy;
            }
            else if (arg == EnumDirectionType.Sell)
            {
                orderSide = OrderSide.Sell;
            }
            return orderSide;
        }


        /// <summary>
        /// 转换报单价格条件(CTP报单价格条件转换为系统报单价格条件)
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public static OrderType GetOrderType(EnumOrderPriceTypeType arg)
        {
            // Only LimitPrice counts as a limit order; every other price type, known or not, is
            // mapped to MKT.
            OrderType orderType = OrderType.LMT;
            if (arg == EnumOrderPriceTypeType.LimitPrice)
            {
                orderType = OrderType.LMT;
            }
            else
            {
                orderType = OrderType.MKT;
            }
            return orderType;
        }

        /// <summary>
        ///  转换买卖方向(CTP买卖方向转换为系统买卖方向)(投资者持仓明细)
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public static PosSide GetDetailPosSide(EnumPosDetailDirectionType arg)
        {
            // Unlisted detail directions fall back to Long.
            PosSide productType = PosSide.Long;
            switch (arg)
            {
                case EnumPosDetailDirectionType.Long:
                    productType = PosSide.Long;
                    break;
                case EnumPosDetailDirectionType.Short:
                    productType = PosSide.Short;
                    break;
                default:
                    break;
            }
            return productType;
        }

        /// <summary>
        /// 转换买卖方向(CTP买卖方向转换为系统买卖方向)
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public static PosSide GetPosSide(EnumPosiDirectionType arg)
        {
            // Unlike the position-detail mapping, this one also knows Net; unknown codes still
            // fall back to Long.
            PosSide productType = PosSide.Long;
            switch (arg)
            {
                case EnumPosiDirectionType.Net:
                    productType = PosSide.Net;
                    break;
                case EnumPosiDirectionType.Long:
                    productType = PosSide.Long;
                    break;
                case EnumPosiDirectionType.Short:
                    productType = PosSide.Short;
                    break;
                default:
                    break;
            }
            return productType;
        }
        public static EnumPosiDirectionType ToPosSide(this PosSide arg)
        {
            // The reverse of GetPosSide, with the same Long fallback for unlisted values.
            EnumPosiDirectionType productType = EnumPosiDirectionType.Long;
            switch (arg)
            {
                case PosSide.Net:
                    productType = EnumPosiDirectionType.Net;
                    break;
                case PosSide.Long:
                    productType = EnumPosiDirectionType.Long;
                    break;
                case PosSide.Short:
                    productType = EnumPosiDirectionType.Short;
                    break;
                default:
                    break;
            }
            return productType;
        }

        /// <summary>
        /// 时间转换(将yyyyMMdd字符串转换)
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static DateTime ConvertDateTime(string date)
        {
            DateTime actionDay;
            // The return value of TryParseExact is ignored. When parsing fails the out value is
            // default(DateTime), so a bad or empty date comes back as DateTime.MinValue instead of
            // throwing. For example, "20240105" parses to 5 January 2024.
            DateTime.TryParseExact(date, "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out actionDay);
            return actionDay;
        }

        /// <summary>
        /// 转换报单状态(CTP报单状态转换为系统报单状态OrderStatus)
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public static OrderStatus ConvertOrderStatus(EnumOrderStatusType arg, EnumOrderSubmitStatusType submit)
        {
            // Inserted is the starting value, so any order status not named below is reported as
            // Inserted.
            OrderStatus orderStatus = OrderStatus.Inserted;
            switch (arg)
            {
                case EnumOrderStatusType.AllTraded:
                    orderStatus = OrderStatus.AllDealed;
                    break;
                case EnumOrderStatusType.Canceled:
                    // A cancelled status whose submit status is any of the three rejections is
                    // treated as a rejection, not a user cancel. For example, Canceled with
                    // InsertRejected gives Rejected, while Canceled with Accepted gives
                    // AllCancelled.
                    if (submit == EnumOrderSubmitStatusType.InsertRejected || submit == EnumOrderSubmitStatusType.CancelRejected || submit == EnumOrderSubmitStatusType.ModifyRejected)
                        orderStatus = OrderStatus.Rejected;
                    else
                        orderStatus = OrderStatus.AllCancelled;
                    break;
                // An order that neither traded nor queued is treated as rejected.
                case EnumOrderStatusType.NoTradeNotQueueing:
                    orderStatus = OrderStatus.Rejected;
                    break;
                case EnumOrderStatusType.Touched:
                    orderStatus = OrderStatus.New;
                    break;
                case EnumOrderStatusType.NoTradeQueueing:
                    // A queued order with a pending cancel request is reported as PendingCancel;
                    // otherwise it is simply Inserted.
                    if (submit == EnumOrderSubmitStatusType.CancelSubmitted)
                        orderStatus = OrderStatus.PendingCancel;
                    else
                        orderStatus = OrderStatus.Inserted;
                    break;
                case EnumOrderStatusType.NotTouched:
                    orderStatus = OrderStatus.None;
                    break;
                // A partly filled order that has left the queue is reported as AllCancelled. Any
                // filled volume is carried separately in OrderInfo.Filled by GetOrderInfo.
                case EnumOrderStatusType.PartTradedNotQueueing:
                    orderStatus = OrderStatus.AllCancelled;
                    break;
                case EnumOrderStatusType.PartTradedQueueing:
                    orderStatus = OrderStatus.PartialDealed;
                    break;
                // Unknown with InsertSubmitted means the insert is still in flight, so it becomes
                // New; GetOrderInfo may later promote New to Inserted.
                case EnumOrderStatusType.Unknown:
                    if (submit == EnumOrderSubmitStatusType.InsertSubmitted)
                        orderStatus = OrderStatus.New;
                    else
                        orderStatus = OrderStatus.None;
                    break;
            }
            return orderStatus;
        }

        /// <summary>
        /// 转换产品类型(CTP产品类型转换为系统产品类型)
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public static ProductClass GetProductClass(sbyte arg)
        {
            // All is the fallback for any class code not listed.
            ProductClass productType = ProductClass.All;
            switch (arg)
            {
                case (sbyte)EnumProductClassType.FUTURES:
                    productType = ProductClass.Futures;
                    break;
                case (sbyte)EnumProductClassType.OPTIONS:
                    productType = ProductClass.Options;
                    break;
                case (sbyte)EnumProductClassType.Combination:
                    productType = ProductClass.Combination;
                    break;
                // Two further raw class codes, '6' and '7', are folded into Options and Futures
                // respectively.
                case (sbyte)'6':
                    productType = ProductClass.Options;
                    break;
                case (sbyte)'7':
                    productType = ProductClass.Futures;
                    break;
                default:
                    break;
            }
            return productType;
        }

        public static EnumHedgeFlagType ToHedgeFlag(this HedgeFlag arg)
        {
            // Speculation is the fallback for any unlisted hedge flag.
            EnumHedgeFlagType hedge = EnumHedgeFlagType.Speculation;
            switch (arg)
            {
                case HedgeFlag.Speculation:
                    hedge = EnumHedgeFlagType.Speculation;
                    break;
                case HedgeFlag.Arbitrage:
                    hedge = EnumHedgeFlagType.Arbitrage;
                    break;
                case HedgeFlag.Hedge:
                    hedge = EnumHedgeFlagType.Hedge;
                    break;
                case HedgeFlag.MarketMaker:
                    hedge = EnumHedgeFlagType.MarketMaker;
                    break;
                default:
                    break;
            }
            return hedge;
        }

        public static HedgeFlag GetHedgeFlag(string arg)
        {
            // A blank flag string defaults to Speculation, and otherwise only its first character
            // is mapped.
            if (string.IsNullOrWhiteSpace(arg))
                return HedgeFlag.Speculation;
            sbyte value = (sbyte)arg.First();
            return GetHedgeFlag(value);
        }

        public static HedgeFlag GetHedgeFlag(sbyte arg)
        {
            // Unknown codes also come back as Speculation, so this method never fails.
            HedgeFlag flag = HedgeFlag.Speculation;
            switch (arg)
            {
                case (sbyte)EnumHedgeFlagType.Speculation:
                    flag = HedgeFlag.Speculation;
                    break;
                case (sbyte)EnumHedgeFlagType.Arbitrage:
                    flag = HedgeFlag.Arbitrage;
                    break;
                case (sbyte)EnumHedgeFlagType.Hedge:
                    flag = HedgeFlag.Hedge;
                    break;
                case (sbyte)EnumHedgeFlagType.MarketMaker:
                    flag = HedgeFlag.MarketMaker;
                    break;
                default:
                    break;
            }
            return flag;
        }
        /// <summary>
        /// 转换执行行为(系统行为转换为CTP执行行为)
        /// </summary>
        /// <param name="actionType"></param>
        /// <returns></returns>
        public static EnumActionType ToActionType(this ActionType actionType)
        {
            // Every action other than Execute, including any future value, is sent as an abandon.
            if (actionType == ActionType.Execute)
            {
                return EnumActionType.Exex;
            }
            //放弃
            return EnumActionType.Abandon;
        }

        /// <summary>
        /// 转换执行行为(CTP执行行为转换为系统行为)
        /// </summary>
        /// <param name="actionType"></param>
        /// <returns></returns>
        public static ActionType GetActionType(EnumActionType actionType)
        {
            // Any code other than Exex is read as an abandon, which mirrors ToActionType.
            if (actionType == EnumActionType.Exex)
            {
                return ActionType.Execute;
            }
            return ActionType.Abandon;
        }

        /// <summary>
        /// 转换执行结果(CTP执行行为转换为系统行为)
        /// </summary>
        /// <param name="submit"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static ExecOrderStatus ConvertExecOrderStatus(EnumOrderSubmitStatusType submit, EnumExecResult result)
        {
            // Unknow is returned for every combination the branches below do not settle. For
            // example, NoExec with InsertSubmitted gives Unknow.
            ExecOrderStatus execOrderStatus = ExecOrderStatus.Unknow;
            //执行结果NoExec是表示没有产生真实的执行结果,此时订单状态对应的是ExecOrderStatus提交的状态,Accepted、Rejected
            if (result == EnumExecResult.NoExec)
            {
                //待处理
                if (submit == EnumOrderSubmitStatusType.Accepted)
                    return ExecOrderStatus.Accepted;
                else if (submit == EnumOrderSubmitStatusType.InsertRejected)
                    return ExecOrderStatus.Rejected;
            }
            else
            {
                //已处理
                //未成交
                if (result == EnumExecResult.Canceled)
                {
                    // A Canceled result is a user cancel only when the submit status is Accepted;
                    // every other submit status makes it a rejection.
                    if (submit == EnumOrderSubmitStatusType.Accepted)
                        return ExecOrderStatus.Cancelled;
                    else
                        return ExecOrderStatus.Rejected;
                }
                //成交
                else if (result == EnumExecResult.OK)
                {
                    return ExecOrderStatus.OK;
                }
                else if (result == EnumExecResult.Unknown)
                {
                    // Unknown with InsertSubmitted means the request was sent but not yet
                    // answered. With any other submit status the method falls through to Unknow.
                    if (submit == EnumOrderSubmitStatusType.InsertSubmitted)
                        return ExecOrderStatus.Sended;
                }
                //已拒绝
                else if ((sbyte)result >= (sbyte)'1' && (sbyte)result <= (sbyte)'9')
                {
                    // A result code from '1' to '9' that none of the branches above matched is
                    // treated as a rejection reason.
                    execOrderStatus = ExecOrderStatus.Rejected;
                }
            }
            return execOrderStatus;
        }


        /// <summary>
        /// 转换报单信息(CTP报单转换为系统报单OrderInfo)
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static OrderInfo GetOrderInfo(RtnOrderResponseData data)
        {
            // OrderID starts empty and stays empty until the exchange has assigned a system ID.
            // The empty value is what later decides whether New is promoted to Inserted.
            OrderInfo orderInfo = new OrderInfo();
            orderInfo.OrderID = string.Empty;

            // A blank or "0" system ID means the exchange has not numbered the order yet.
            // Otherwise the ID is suffixed with the exchange, untrimmed, so OrderSysID "  123" and
            // exchange "X" give "  123-X".
            if (!string.IsNullOrWhiteSpace(data.OrderSysID) && data.OrderSysID != "0")
                orderInfo.OrderID = data.OrderSysID + "-" + data.ExchangeID;

            orderInfo.Exchange = ConvertHelper.GetExchange(data.ExchangeID);
            orderInfo.Symbol = data.InstrumentID;
            orderInfo.Price = data.LimitPrice;
            orderInfo.Quantity = data.VolumeTotalOriginal;
            orderInfo.Filled = data.VolumeTraded;
            orderInfo.Offset = GetOffset(data.CombOffsetFlag);
            orderInfo.OrderSide = GetOrderSide((EnumDirectionType)data.Direction);

            orderInfo.OrderTime = ConvertHelper.ConvertDateTime(data.InsertDate, data.InsertTime);
            orderInfo.OrderType = GetOrderType((EnumOrderPriceTypeType)data.OrderPriceType);

            // Both order status and submit status are needed, because ConvertOrderStatus splits
            // several order statuses by their submit status.
            orderInfo.Status = ConvertOrderStatus((EnumOrderStatusType)data.OrderStatus, (EnumOrderSubmitStatusType)data.OrderSubmitStatus);
            // Once the exchange has numbered the order, a New status is reported as Inserted
            // instead.
            if (orderInfo.Status == OrderStatus.New && !string.IsNullOrEmpty(orderInfo.OrderID))
            {
                orderInfo.Status = OrderStatus.Inserted;
            }
            orderInfo.Note = data.StatusMsg;
            // The three session values are joined with no separator, so FrontID 1, SessionID 23
            // and OrderRef "4" give "1234". This differs from the '|'-separated form that
            // GetOrderID builds.
            orderInfo.ReportID = data.FrontID.ToString() + data.SessionID.ToString() + data.OrderRef;

            // ConfirmID keeps the raw system ID, without the exchange suffix that OrderID carries.
            orderInfo.ConfirmID = data.OrderSysID;

            orderInfo.SessionID = data.SessionID.ToString();
            orderInfo.FrontID = data.FrontID;
            orderInfo.OrderRef = data.OrderRef;
            orderInfo.HedgeFlag = GetHedgeFlag(data.CombHedgeFlag);
            DateTime d;
            // TradingDay is set only when the string parses as yyyyMMdd; otherwise it keeps
            // whatever default OrderInfo gives it.
            if (DateTime.TryParseExact(data.TradingDay, "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out d))
            {
                orderInfo.TradingDay = d;
            }

            return orderInfo;

        }

        /// <summary>
        /// 转换执行订单信息{CTP执行行为转换为系统行为)
        /// </summary>
        /// <param name="pExecOrder"></param>
        /// <returns></returns>
        public static ExecOrderInfo GetExecOrderInfo(ExecOrderData pExecOrder)
        {
            // Unlike GetOrderInfo, OrderID here is the raw system ID with no exchange suffix, and
            // it may be blank before the exchange accepts the request. Status is derived from the
            // submit status and the execution result together, and TradingDay is not set.
            ExecOrderInfo info = new ExecOrderInfo
            {
                OrderID = pExecOrder.ExecOrderSysID,
                Symbol = pExecOrder.InstrumentID,
                Exchange = ConvertHelper.GetExchange(pExecOrder.ExchangeID),
                Quantity = pExecOrder.Volume,
                PosSide = CTPConvert.GetPosSide((EnumPosiDirectionType)pExecOrder.PosiDirection),
                ActionType = CTPConvert.GetActionType((EnumActionType)pExecOrder.ActionType),
                OrderTime = ConvertHelper.ConvertDateTime(pExecOrder.InsertDate, pExecOrder.InsertTime),
                HedgeFlag = CTPConvert.GetHedgeFlag(pExecOrder.HedgeFlag),
                Status = ConvertExecOrderStatus((EnumOrderSubmitStatusType)pExecOrder.OrderSubmitStatus, (EnumExecResult)pExecOrder.ExecResult),
                Note = pExecOrder.StatusMsg,
                ReportID = pExecOrder.FrontID.ToString() + pExecOrder.SessionID.ToString() + pExecOrder.ExecOrderRef,
                ConfirmID = pExecOrder.ExecOrderSysID,
                FrontID = pExecOrder.FrontID,
                SessionID = pExecOrder.SessionID.ToString(),
                OrderRef = pExecOrder.ExecOrderRef
            };
            return info;
        }

        /// <summary>
        /// 转换算法类型(CTP算法类型转换为系统算法类型)
        /// </summary>
        /// <param name="algorithmType"></param>
        /// <returns></returns>
        public static ProfitAlgorithm GetAlgorithmType(EnumAlgorithmType algorithmType)
        {
            // OnlyLost is the fallback for any algorithm code not listed.
            ProfitAlgorithm v = ProfitAlgorithm.OnlyLost;
            switch (algorithmType)
            {
                case EnumAlgorithmType.None:
                    v = ProfitAlgorithm.None;
                    break;
                case EnumAlgorithmType.All:
                    v = ProfitAlgorithm.All;
                    break;
                case EnumAlgorithmType.OnlyLost:
                    v = ProfitAlgorithm.OnlyLost;
                    break;
            }
            return v;
        }

        /// <summary>
        /// 交易状态
        /// </summary>
        /// <param name="instrumentStatus"></param>
        /// <returns></returns>
        public static TradeStatus GetContractStatus(EnumInstrumentStatus instrumentStatus)
        {
            // None is returned for any instrument status not listed, so new CTP states are
            // reported as None until they are added here.
            TradeStatus v = TradeStatus.None;
            switch (instrumentStatus)
            {
                case EnumInstrumentStatus.BeforeTrading:
                    v = TradeStatus.BeforeTrading;
                    break;
                case EnumInstrumentStatus.NoTrading:
                    v = TradeStatus.NoTrading;
                    break;
                case EnumInstrumentStatus.Continous:
                    v = TradeStatus.Continous;
                    break;
                case EnumInstrumentStatus.AuctionOrdering:
                    v = TradeStatus.AuctionOrdering;
                    break;
                case EnumInstrumentStatus.AuctionBalance:
                    v = TradeStatus.AuctionBalance;
                    break;
                case EnumInstrumentStatus.AuctionMatch:
                    v = TradeStatus.AuctionMatch;
                    break;
                case EnumInstrumentStatus.Closed:
                    v = TradeStatus.Closed;
                    break;
            }
            return v;
        }

        internal static ForQuoteStatus GetForQuoteStatus(sbyte forQuoteStatus)
        {
            // Submitted is the fallback, so an unrecognised quote-request status reads as still
            // pending.
            ForQuoteStatus status = ForQuoteStatus.Submitted;
            switch (forQuoteStatus)
            {
                case (sbyte)EnumForQuoteStatusType.Submitted:
                    status = ForQuoteStatus.Submitted;
                    break;
                case (sbyte)EnumForQuoteStatusType.Accepted:
                    status = ForQuoteStatus.Accepted;
                    break;
                case (sbyte)EnumForQuoteStatusType.Rejected:
                    status = ForQuoteStatus.Rejected;
                    break;
                default:
                    break;
            }
            return status;
        }
    }
}

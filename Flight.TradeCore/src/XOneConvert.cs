/*
 * Translates between the single-character codes and records of the XOneWrap trading API and the
 * Flight.Base domain types, in both directions. The Get* and Convert* methods read API codes into
 * domain values, and the To* methods turn domain values back into codes. GetOrderInfo and
 * GetExecOrderInfo build domain order records from API order fields by calling these converters
 * and ConvertHelper, and they derive status from pairs of codes. None of the converters throws on
 * an unmatched value; each falls back to a fixed default of its own. The class also declares a
 * native entry point for reading system information and a member-by-member copy for lists of
 * position details.
 */
namespace Flight.TradeCore
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Flight.Base;
    using XOneWrap;

    /// <summary>
    /// Holds no state, and every member is static, which C# requires for Clone to be declared here
    /// as an extension method.
    /// </summary>
    public static class XOneConvert
    {
        /// <summary>
        /// 获取本机系统信息
        /// </summary>
        /// <param name="pSystemInfo">数据缓存</param>
        /// <param name="nLen">数据长度（入：缓存大小/出：获取的数据长度）</param>
        [DllImport("libdfitc_collect.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Dfitc_GetSystemInfo(byte[] pSystemInfo, ref int nLen, int key = 0);

        /// <summary>
        /// Buy gives '0' and Sell gives '1'; GetOrderSide reverses this.
        /// </summary>
        public static EnumDirectionType GetDirection(OrderSide side)
        {
            // Any OrderSide other than Buy or Sell keeps this '0', the same code as Buy.
            EnumDirectionType type = ((EnumDirectionType)'0');
            if (side == OrderSide.Buy)
            {
                type = ((EnumDirectionType)'0');
            }
            else if (side == OrderSide.Sell)
            {
                type = ((EnumDirectionType)'1');
            }
            return type;
        }

        /// <summary>
        /// Reads a position-direction code: '1' gives Net, '2' gives Long and '3' gives Short.
        /// ToPosSide produces these same three codes.
        /// </summary>
        public static PosSide GetPosSide(EnumPosiDirectionType arg)
        {
            // Any code other than '1', '2' or '3' keeps Long.
            PosSide side = PosSide.Long;
            switch (arg)
            {
                case ((EnumPosiDirectionType)'1'):
                    side = PosSide.Net;
                    break;

                case ((EnumPosiDirectionType)'2'):
                    side = PosSide.Long;
                    break;

                case ((EnumPosiDirectionType)'3'):
                    side = PosSide.Short;
                    break;
            }
            return side;
        }

        /// <summary>
        /// Reads an order-direction code as a position side: '0' gives Long and '1' gives Short.
        /// Unlike the overload above, an unmatched code gives Net here, not Long.
        /// </summary>
        public static PosSide GetPosSide(EnumDirectionType arg)
        {
            PosSide side = PosSide.Net;
            switch (arg)
            {
                case ((EnumDirectionType)'0'):
                    side = PosSide.Long;
                    break;

                case ((EnumDirectionType)'1'):
                    side = PosSide.Short;
                    break;
            }
            return side;
        }

        /// <summary>
        /// Only '1', '2' and '5' are mapped. Any other code returns default(ProductClass), which is
        /// the enum's zero value.
        /// </summary>
        public static ProductClass GetProductClass(EnumProductClassType arg)
        {
            ProductClass productClass = default(ProductClass);
            switch (arg)
            {
                case ((EnumProductClassType)'1'):
                    productClass = ProductClass.Futures;
                    break;

                case ((EnumProductClassType)'2'):
                    productClass = ProductClass.Options;
                    break;

                case ((EnumProductClassType)'5'):
                    productClass = ProductClass.Combination;
                    break;
            }
            return productClass;
        }

        /// <summary>
        /// Any code other than '0' or '1' also gives Buy, so an unknown direction cannot be told
        /// apart from '0'.
        /// </summary>
        public static OrderSide GetOrderSide(EnumDirectionType type)
        {
            OrderSide orderSide = OrderSide.Buy;
            if (type == ((EnumDirectionType)'0'))
            {
                orderSide = OrderSide.Buy;
            }
            else if (type == ((EnumDirectionType)'1'))
            {
                orderSide = OrderSide.Sell;
            }
            return orderSide;
        }

        /// <summary>
        /// Only price type '2' gives LMT, and every other code, including unknown ones, gives MKT.
        /// The starting value here is replaced in both branches.
        /// </summary>
        public static OrderType GetOrderType(EnumOrderPriceTypeType arg)
        {
            OrderType orderType = OrderType.LMT;
            if (arg == ((EnumOrderPriceTypeType)'2'))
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
        /// Maps offset codes '0' through '6' to seven Offset values. Any other code gives
        /// default(Offset).
        /// </summary>
        public static Offset GetOffset(EnumOffsetFlagType flag)
        {
            Offset offset = default(Offset);
            switch (flag)
            {
                case ((EnumOffsetFlagType)'0'):
                    offset = Offset.Open;
                    break;

                case ((EnumOffsetFlagType)'1'):
                    offset = Offset.Close;
                    break;

                case ((EnumOffsetFlagType)'2'):
                    offset = Offset.CloseYesterday;
                    break;

                case ((EnumOffsetFlagType)'3'):
                    offset = Offset.ForceClose;
                    break;

                case ((EnumOffsetFlagType)'4'):
                    offset = Offset.CloseToday;
                    break;

                case ((EnumOffsetFlagType)'5'):
                    offset = Offset.ForceOff;
                    break;

                case ((EnumOffsetFlagType)'6'):
                    offset = Offset.LocalForceClose;
                    break;
            }
            return offset;
        }

        /// <summary>
        /// Codes '1', '2' and '4' are mapped. Any other code, such as '3', keeps 持仓盯市, the same
        /// result as '2'.
        /// </summary>
        public static ProfitAlgorithm GetAlgorithm(EnumAlgorithmType algorithmType)
        {
            ProfitAlgorithm algorithm = ProfitAlgorithm.持仓盯市;
            switch (algorithmType)
            {
                case ((EnumAlgorithmType)'1'):
                    algorithm = ProfitAlgorithm.逐日盯市;
                    break;

                case ((EnumAlgorithmType)'2'):
                    algorithm = ProfitAlgorithm.持仓盯市;
                    break;

                case ((EnumAlgorithmType)'4'):
                    algorithm = ProfitAlgorithm.逐笔对冲;
                    break;
            }
            return algorithm;
        }

        /// <summary>
        /// Any order status without a case stays Inserted. Only '3' reads orderID, and only '3' and
        /// '5' read submit.
        /// </summary>
        public static OrderStatus ConvertOrderStatus(EnumOrderStatusType arg, EnumOrderSubmitStatusType submit, string orderID)
        {
            OrderStatus status = OrderStatus.Inserted;
            switch (arg)
            {
                case ((EnumOrderStatusType)'0'):
                    status = OrderStatus.AllDealed;
                    break;

                case ((EnumOrderStatusType)'5'):
                    // This is the same submit set of '4', '5' and '6' that the '3' branch checks.
                    // Here it turns what would be AllCancelled into Rejected.
                    if (((submit == ((EnumOrderSubmitStatusType)'4')) || (submit == ((EnumOrderSubmitStatusType)'5'))) || (submit == ((EnumOrderSubmitStatusType)'6')))
                    {
                        status = OrderStatus.Rejected;
                    }
                    else
                    {
                        status = OrderStatus.AllCancelled;
                    }
                    break;

                case ((EnumOrderStatusType)'4'):
                    status = OrderStatus.Rejected;
                    break;

                // 'c', 'b' and '3' with a blank orderID all give New.
                case ((EnumOrderStatusType)'c'):
                    status = OrderStatus.New;
                    break;

                // For '3', an empty or blank orderID gives New. Any other orderID gives
                // Rejected when submit is '4', '5' or '6', and Inserted otherwise.
                case ((EnumOrderStatusType)'3'):
                    if (!string.IsNullOrWhiteSpace(orderID))
                    {
                        if (((submit == ((EnumOrderSubmitStatusType)'4')) || (submit == ((EnumOrderSubmitStatusType)'5'))) || (submit == ((EnumOrderSubmitStatusType)'6')))
                        {
                            status = OrderStatus.Rejected;
                            break;
                        }
                        status = OrderStatus.Inserted;
                        break;
                    }
                    status = OrderStatus.New;
                    break;

                case ((EnumOrderStatusType)'b'):
                    status = OrderStatus.New;
                    break;

                case ((EnumOrderStatusType)'2'):
                    status = OrderStatus.AllCancelled;
                    break;

                case ((EnumOrderStatusType)'1'):
                    status = OrderStatus.PartialDealed;
                    break;

                // 'a' is the only status mapped to None.
                case ((EnumOrderStatusType)'a'):
                    status = OrderStatus.None;
                    break;
            }
            return status;
        }

        /// <summary>
        /// Codes '1', '2', '3' and '5' are mapped. Any other code keeps Speculation, the same
        /// result as '1'.
        /// </summary>
        public static HedgeFlag GetHedgeFlag(EnumHedgeFlagType arg)
        {
            HedgeFlag hedgeFlag = HedgeFlag.Speculation;
            switch (arg)
            {
                case ((EnumHedgeFlagType)'1'):
                    hedgeFlag = HedgeFlag.Speculation;
                    break;

                case ((EnumHedgeFlagType)'2'):
                    hedgeFlag = HedgeFlag.Arbitrage;
                    break;

                case ((EnumHedgeFlagType)'3'):
                    hedgeFlag = HedgeFlag.Hedge;
                    break;

                case ((EnumHedgeFlagType)'5'):
                    hedgeFlag = HedgeFlag.MarketMaker;
                    break;
            }
            return hedgeFlag;
        }

        /// <summary>
        /// Builds an OrderInfo from an API order record. Scalar values are copied as they are, and
        /// codes are converted through this class and ConvertHelper. The result carries the
        /// composite OrderID used for status, and the FrontID, SessionID and OrderRef that make up
        /// ReportID.
        /// </summary>
        public static OrderInfo GetOrderInfo(ThostFtdcOrderField xOrder)
        {
            OrderInfo info = new OrderInfo();
            info.OrderID = string.Empty;
            // OrderID stays empty when OrderSysID is blank or the literal "0". Otherwise it joins
            // three values with dashes, for example OrderSysID "1001", ExchangeID "EX" and
            // OrderRef "5" give "1001-EX-5".
            if (!string.IsNullOrWhiteSpace(xOrder.OrderSysID) && (xOrder.OrderSysID != "0"))
            {
                info.OrderID = xOrder.OrderSysID + "-" + xOrder.ExchangeID + "-" + xOrder.OrderRef;
            }
            info.Exchange = ConvertHelper.GetExchange(xOrder.ExchangeID);
            info.Symbol = xOrder.InstrumentID;
            info.Price = xOrder.LimitPrice;
            info.Quantity = xOrder.VolumeTotalOriginal;
            info.Filled = xOrder.VolumeTraded;
            // Offset and hedge flag are read from the Comb* fields through ConvertHelper, not
            // through this class's GetOffset and GetHedgeFlag.
            info.Offset = ConvertHelper.GetOffset(xOrder.CombOffsetFlag);
            info.OrderSide = GetOrderSide(xOrder.Direction);
            info.OrderTime = ConvertHelper.ConvertDateTime(xOrder.InsertDate, xOrder.InsertTime);
            info.OrderType = GetOrderType(xOrder.OrderPriceType);
            // This must run after OrderID is set above, because the '3' branch of
            // ConvertOrderStatus reads that OrderID to choose between New, Inserted and
            // Rejected.
            info.Status = ConvertOrderStatus(xOrder.OrderStatus, xOrder.OrderSubmitStatus, info.OrderID);
            info.Note = xOrder.StatusMsg;
            // The three parts are joined with no separator. For example, FrontID 1, SessionID 23
            // and OrderRef "5" give "1235".
            info.ReportID = xOrder.FrontID.ToString() + xOrder.SessionID.ToString() + xOrder.OrderRef;
            // ConfirmID is the raw OrderSysID with whitespace trimmed, so it is set even when
            // OrderID was left empty above.
            info.ConfirmID = xOrder.OrderSysID.Trim();
            info.SessionID = xOrder.SessionID.ToString();
            info.FrontID = xOrder.FrontID;
            info.OrderRef = xOrder.OrderRef;
            info.HedgeFlag = ConvertHelper.GetHedgeFlag(xOrder.CombHedgeFlag);
            return info;
        }

        /// <summary>
        /// Builds an ExecOrderInfo from an API exec-order record. It uses the same ReportID scheme
        /// as GetOrderInfo, but it takes status from ConvertExecOrderStatus and reads position
        /// side, action type and hedge flag from single codes.
        /// </summary>
        public static ExecOrderInfo GetExecOrderInfo(ThostFtdcExecOrderField pExecOrder)
        {
            ExecOrderInfo info = new ExecOrderInfo();
            // OrderID here is the raw ExecOrderSysID. It has no exchange or ref suffix and no
            // blank or "0" check, unlike GetOrderInfo.
            info.OrderID = pExecOrder.ExecOrderSysID;
            info.Symbol = pExecOrder.InstrumentID;
            info.Exchange = ConvertHelper.GetExchange(pExecOrder.ExchangeID);
            info.Quantity = pExecOrder.Volume;
            info.PosSide = GetPosSide(pExecOrder.PosiDirection);
            info.ActionType = GetActionType(pExecOrder.ActionType);
            // Only the time of day comes from the record. The date passed is the fixed string
            // "19000101".
            info.OrderTime = ConvertHelper.ConvertDateTime("19000101", pExecOrder.InsertTime);
            info.HedgeFlag = GetHedgeFlag(pExecOrder.HedgeFlag);
            info.Status = ConvertExecOrderStatus(pExecOrder.OrderSubmitStatus, pExecOrder.ExecResult);
            info.Note = pExecOrder.StatusMsg;
            // FrontID, SessionID and ExecOrderRef are joined with no separator, the same way
            // ReportID is built in GetOrderInfo.
            info.ReportID = pExecOrder.FrontID.ToString() + pExecOrder.SessionID.ToString() + pExecOrder.ExecOrderRef;
            info.ConfirmID = pExecOrder.ExecOrderSysID;
            info.FrontID = pExecOrder.FrontID;
            info.SessionID = pExecOrder.SessionID.ToString();
            info.OrderRef = pExecOrder.ExecOrderRef;
            return info;
        }

        /// <summary>
        /// 'n' with submit '3' gives Accepted, and with submit '4' Rejected. 'c' gives Cancelled
        /// with submit '3' and Rejected otherwise. '0' gives OK, and 'a' with submit '0' gives
        /// Sended. Any other pairing, including 'n' or 'a' with another submit, stays Unknow.
        /// </summary>
        public static ExecOrderStatus ConvertExecOrderStatus(EnumOrderSubmitStatusType submit, EnumExecResultType result)
        {
            // This stays the result when no branch below returns early or assigns.
            ExecOrderStatus status = ExecOrderStatus.Unknow;
            if (result == ((EnumExecResultType)'n'))
            {
                if (submit == ((EnumOrderSubmitStatusType)'3'))
                {
                    return ExecOrderStatus.Accepted;
                }
                if (submit == ((EnumOrderSubmitStatusType)'4'))
                {
                    return ExecOrderStatus.Rejected;
                }
            }
            else
            {
                if (result == ((EnumExecResultType)'c'))
                {
                    if (submit == ((EnumOrderSubmitStatusType)'3'))
                    {
                        return ExecOrderStatus.Cancelled;
                    }
                    return ExecOrderStatus.Rejected;
                }
                if (result == ((EnumExecResultType)'0'))
                {
                    return ExecOrderStatus.OK;
                }
                // 'a' with any submit other than '0' leaves this if without assigning. Because the
                // else-if below is then skipped, the method returns Unknow.
                if (result == ((EnumExecResultType)'a'))
                {
                    if (submit == ((EnumOrderSubmitStatusType)'0'))
                    {
                        return ExecOrderStatus.Sended;
                    }
                }
                else if ((result >= ((EnumExecResultType)'1')) && (result <= ((EnumExecResultType)'9')))
                {
                    status = ExecOrderStatus.Rejected;
                }
            }
            return status;
        }

        /// <summary>
        /// Only '1' gives Execute, and every other code gives Abandon. ToActionType sends Execute
        /// back to '1'.
        /// </summary>
        public static ActionType GetActionType(EnumActionTypeType actionType)
        {
            if (actionType == ((EnumActionTypeType)'1'))
            {
                return ActionType.Execute;
            }
            return ActionType.Abandon;
        }

        /// <summary>
        /// Reverses GetOffset for six values. LocalForceClose and any other unlisted Offset keep
        /// '0', which GetOffset reads back as Open.
        /// </summary>
        public static EnumOffsetFlagType ToOffset(Offset offset)
        {
            EnumOffsetFlagType flag;
            flag = ((EnumOffsetFlagType)'0');
            switch (offset)
            {
                case Offset.Open:
                    flag = ((EnumOffsetFlagType)'0');
                    break;

                case Offset.Close:
                    flag = ((EnumOffsetFlagType)'1');
                    break;

                case Offset.ForceClose:
                    flag = ((EnumOffsetFlagType)'3');
                    break;

                case Offset.CloseToday:
                    flag = ((EnumOffsetFlagType)'4');
                    break;

                case Offset.CloseYesterday:
                    flag = ((EnumOffsetFlagType)'2');
                    break;

                case Offset.ForceOff:
                    flag = ((EnumOffsetFlagType)'5');
                    break;
            }

            return flag;
        }

        /// <summary>
        /// Reverses GetHedgeFlag for the four mapped flags. Any other HedgeFlag gives '1'.
        /// </summary>
        public static EnumHedgeFlagType ToHedgeFlag(HedgeFlag arg)
        {
            EnumHedgeFlagType hedgeFlag;
            hedgeFlag = ((EnumHedgeFlagType)'1');
            switch (arg)
            {
                case HedgeFlag.Speculation:
                    hedgeFlag = ((EnumHedgeFlagType)'1');
                    break;

                case HedgeFlag.Arbitrage:
                    hedgeFlag = ((EnumHedgeFlagType)'2');
                    break;

                case HedgeFlag.Hedge:
                    hedgeFlag = ((EnumHedgeFlagType)'3');
                    break;

                case HedgeFlag.MarketMaker:
                    hedgeFlag = ((EnumHedgeFlagType)'5');
                    break;
            }
            return hedgeFlag;
        }

        /// <summary>
        /// Any ActionType other than Execute gives '2', which GetActionType reads back as Abandon.
        /// </summary>
        public static EnumActionTypeType ToActionType(ActionType actionType)
        {
            if (actionType == ActionType.Execute)
            {
                return ((EnumActionTypeType)'1');
            }
            return ((EnumActionTypeType)'2');
        }

        /// <summary>
        /// Reverses GetPosSide(EnumPosiDirectionType) for Net, Long and Short. Any other value
        /// gives '2'.
        /// </summary>
        public static EnumPosiDirectionType ToPosSide(PosSide arg)
        {
            EnumPosiDirectionType type = ((EnumPosiDirectionType)'2');
            switch (arg)
            {
                case PosSide.Net:
                    type = ((EnumPosiDirectionType)'1');
                    break;

                case PosSide.Long:
                    type = ((EnumPosiDirectionType)'2');
                    break;

                case PosSide.Short:
                    type = ((EnumPosiDirectionType)'3');
                    break;
            }
            return type;
        }

        /// <summary>
        /// Returns a new list with one new element for each source element, in the same order. An
        /// empty list gives an empty list, and a null list throws when the foreach starts.
        /// </summary>
        public static List<ThostFtdcInvestorPositionDetailField> Clone(this List<ThostFtdcInvestorPositionDetailField> data)
        {
            List<ThostFtdcInvestorPositionDetailField> list = new List<ThostFtdcInvestorPositionDetailField>();
            foreach (ThostFtdcInvestorPositionDetailField field in data)
            {
                // Only the thirteen members assigned below are copied. Any other member of the
                // element keeps whatever the parameterless constructor sets.
                ThostFtdcInvestorPositionDetailField item = new ThostFtdcInvestorPositionDetailField();
                item.InstrumentID = field.InstrumentID;
                item.Direction = field.Direction;
                item.CloseVolume = field.CloseVolume;
                item.Volume = field.Volume;
                item.OpenDate = field.OpenDate;
                item.OpenPrice = field.OpenPrice;
                item.CloseProfitByDate = field.CloseProfitByDate;
                item.CloseProfitByTrade = field.CloseProfitByTrade;
                item.TradeID = field.TradeID;
                item.TradingDay = field.TradingDay;
                item.TimeFirstVolume = field.TimeFirstVolume;
                item.TradeType = field.TradeType;
                item.TimeFirstCloseVolume = field.TimeFirstCloseVolume;
                list.Add(item);
            }
            return list;
        }
    }
}

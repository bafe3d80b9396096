/*
 * Carries out four one-click actions on one instrument for quick trading: reversing, locking,
 * flattening the net position and cancelling every open order. The three order-sending actions
 * read the long and short positions and take the net volume as long minus short. They pick an
 * order type from settings, using a separate stock-option setting for stock options. When that
 * type is market, they send a limit order priced by TradeHelper.GetOverPrice instead. Failures go
 * through SetErrorTips, which uses the caller's type string to decide whether a tip is shown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Flight.Base;
using Flight.Quote;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.Interface;
using static Privotec.Sdk.KeyBoardTradeManager;
using Privotec.Util;
using Jalsavan.Sdk;

namespace Flight.BusinessModule
{
    public class FastTradePublicOperate
    {
        /// <summary>
        /// 快捷键键盘下单
        /// </summary>
        public const string KeyBoardTrade = "键盘下单";
        /// <summary>
        /// 旋风下单
        /// </summary>
        public const string MouseTrade = "旋风下单";

        /// <summary>
        /// Reverses whichever side has the larger available volume, counting only unfrozen lots.
        /// With 5 long and 2 short available, posVol is 3, so 3 long lots are closed and then
        /// reopened short through BackHandOperate.
        /// </summary>
        public static async Task BackHand(Code_F code, BrokerAccount brokerAccount, List<PositionInfo> positionInfos, string type, Window window)
        {
            int shortVol = 0;
            int longVol = 0;
            var shortPosition = positionInfos?.Find(o => o.PosSide == PosSide.Short);
            var longPosition = positionInfos?.Find(o => o.PosSide == PosSide.Long);
            if (positionInfos != null && positionInfos.Count > 0)
            {
                if (shortPosition != null)
                {
                    shortVol = shortPosition.Position - shortPosition.Frozen;
                }
                if (longPosition != null)
                {
                    longVol = longPosition.Position - longPosition.Frozen;
                }
            }

            // A positive value means net long, a negative value means net short.
            int posVol = longVol - shortVol;

            if (posVol == 0)
            {
                SetErrorTips(type, "反手无效", "当前合约可用净持仓数量为0", brokerAccount);
                return;
            }
            var cnt = Math.Abs(posVol);
            OrderType orderType = OrderType.LMT;
            if (code.IsStockOption())
            {
                orderType = StockOptionSettingManager.GetPriceOrderType(StockOptionSettingManager.StockOptionConfig.StockOptionBasicSetting.BackhandOrderType);
            }
            else
            {
                orderType = SettingHelpers.GetPriceOrderType(ConfigureKeys.BackhandOrderType, code.ProductClass);
            }

            double orderPrice = double.NaN;
            ResultInfo result = null;
            // With a non-market setting the price stays NaN, so SendBackHandOrder fetches the
            // quote for the close side itself. With a market setting the over price is fixed here
            // and the order goes out as a limit order.
            if (posVol > 0)
            {
                if (orderType == OrderType.MKT)
                {
                    if (longPosition == null)
                    {
                        return;
                    }
                    orderPrice = TradeHelper.GetOverPrice(code, PosSide.Long);
                    result = await BackHandOperate.SendBackHandOrder(brokerAccount, longPosition, cnt, OrderType.LMT, orderPrice);
                }
                else
                {
                    result = await BackHandOperate.SendBackHandOrder(brokerAccount, longPosition, cnt, orderType, orderPrice);
                }
            }
            else
            {
                if (orderType == OrderType.MKT)
                {
                    if (shortPosition == null)
                    {
                        return;
                    }
                    orderPrice = TradeHelper.GetOverPrice(code, PosSide.Short);
                    result = await BackHandOperate.SendBackHandOrder(brokerAccount, shortPosition, cnt, OrderType.LMT, orderPrice);
                }
                else
                {
                    result = await BackHandOperate.SendBackHandOrder(brokerAccount, shortPosition, cnt, orderType, orderPrice);
                }
            }
            // Only errors are shown; a successful request stays silent.
            if (result != null)
            {
                if (result.IsError)
                {
                    SetErrorTips(type, "反手无效", result.ErrorMsg, brokerAccount);
                }
            }
        }

        /// <summary>
        /// Locks by opening the opposite side for the net volume, counting frozen lots too. With 5
        /// long and 2 short, posVol is 3, so 3 lots are sell-opened and the account ends 5 long and
        /// 5 short.
        /// </summary>
        public static async Task ExecuteKeyLock(Code_F code, BrokerAccount brokerAccount, List<PositionInfo> positionInfos, string type, Window window, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            var shortPosition = positionInfos?.Find(o => o.PosSide == PosSide.Short);
            var longPosition = positionInfos?.Find(o => o.PosSide == PosSide.Long);
            var shortVol = shortPosition == null ? 0 : shortPosition.Position;
            var longVol = longPosition == null ? 0 : longPosition.Position;
            var posVol = longVol - shortVol;

            OrderType orderType = OrderType.LMT;
            if (code.IsStockOption())
            {
                orderType = StockOptionSettingManager.GetPriceOrderType(StockOptionSettingManager.StockOptionConfig.StockOptionBasicSetting.LockOrderType);
            }
            else
            {
                orderType = SettingHelpers.GetPriceOrderType(ConfigureKeys.LockOrderType, code.ProductClass);
            }

            List<SendOrderArg> argsList = new List<SendOrderArg>();
            // The order itself is always LMT; a market setting only changes how the price is
            // chosen.
            var arg = new SendOrderArg { Exchange = code.Exchange, Symbol = code.InstrumentId, OrderType = OrderType.LMT, HedgeFlag = hedgeFlag };
            double price = 0d;
            if (posVol == 0)
            {
                SetErrorTips(type, "锁仓无效", "当前合约净持仓数量为0", brokerAccount);
                return;
            }
            else if (posVol < 0)
            {
                // A net short is locked by a buy-open. A market setting uses the short side's over
                // price without reading a quote.
                if (orderType == OrderType.MKT)
                {
                    price = TradeHelper.GetOverPrice(code, PosSide.Short);
                }
                else if (!QuoteManager.Instance.GetOrderQuote(code.InstrumentId, orderType, OrderSide.Buy, out price))
                {
                    // Without a quote nothing is sent; the tip names the instrument.
                    SetErrorTips(type, "锁仓无效", $"{code.InstrumentId}{orderType.GetDescription()}行情获取失败！", brokerAccount);
                    return;
                }
                arg.Offset = Offset.Open;
                // posVol is negative here, so its negation is the lot count.
                arg.Quantity = -posVol;
                arg.Price = price;
                arg.OrderSide = OrderSide.Buy;
                arg.HedgeFlag = hedgeFlag;
                argsList.Add(arg);
            }
            else
            {
                // A net long is locked by a sell-open, priced from the long side's over price or
                // from the sell quote.
                if (orderType == OrderType.MKT)
                {
                    price = TradeHelper.GetOverPrice(code, PosSide.Long);
                }
                else if (!QuoteManager.Instance.GetOrderQuote(code.InstrumentId, orderType, OrderSide.Sell, out price))
                {
                    SetErrorTips(type, "锁仓无效", $"{code.InstrumentId}{orderType.GetDescription()}行情获取失败！", brokerAccount);
                    return;
                }
                arg.Offset = Offset.Open;
                arg.Quantity = posVol;
                arg.Price = price;
                arg.OrderSide = OrderSide.Sell;
                arg.HedgeFlag = hedgeFlag;
                argsList.Add(arg);
            }
            // The list holds at most one order, which goes through SendOrderAutoStop, the same
            // path used for back-hand opens.
            foreach (var orderArg in argsList)
            {
                var orderResult = await StopLossOpenOperate.SendOrderAutoStop(brokerAccount, orderArg);
                if (orderResult.IsError)
                {
                    SetErrorTips(type, "锁仓无效", orderResult.ErrorMsg, brokerAccount);
                }
            }
        }

        /// <summary>
        /// 执行平净持仓委托
        /// </summary>
        /// <param name="code">合约</param>
        /// <param name="brokerAccount">期货账户</param>
        /// <param name="type">操作来源类型</param>
        /// <param name="window">执行操作的窗体</param>
        /// <param name="price">委托价格</param>
        /// <param name="hedgeFlag">套保标识</param>
        /// <returns></returns>
        public static async Task ExecuteFlatNetPosition(Code_F code, BrokerAccount brokerAccount, string type, Window window, double price = double.NaN, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            // Positions are filtered to this instrument and hedge flag. A null result leaves both
            // sides null and posVol 0, which ends in the zero-net tip.
            List<PositionInfo> positionInfos = AppService.TradeDataCenter.GetPositionInfos(brokerAccount)?.FindAll(o => o.Symbol == code.InstrumentId && o.HedgeFlag == hedgeFlag);
            var shortPosition = positionInfos?.Find(o => o.PosSide == PosSide.Short);
            var longPosition = positionInfos?.Find(o => o.PosSide == PosSide.Long);
            // The net volume uses total positions; availability is checked later, and only on the
            // side that is closed.
            var shortVol = shortPosition == null ? 0 : shortPosition.Position;
            var longVol = longPosition == null ? 0 : longPosition.Position;
            var posVol = longVol - shortVol;
            OrderType orderType = OrderType.LMT;
            if (code.IsStockOption())
            {
                orderType = StockOptionSettingManager.GetPriceOrderType(StockOptionSettingManager.StockOptionConfig.StockOptionBasicSetting.RatioPingCang);
            }
            else
            {
                orderType = SettingHelpers.GetPriceOrderType(ConfigureKeys.RatioPingCang, code.ProductClass);
            }
            PositionInfo selectPosition = null;
            if (posVol > 0)
            {
                // A price given by the caller is used as is. Otherwise a market setting uses the
                // over price and other settings use the quote, and a missing quote returns with no
                // tip.
                if (double.IsNaN(price))
                {
                    if (longPosition != null)
                    {
                        if (orderType == OrderType.MKT)
                        {
                            price = TradeHelper.GetOverPrice(code, PosSide.Long);
                        }
                        else if (!QuoteManager.Instance.GetOrderQuote(longPosition.Symbol, orderType, OrderSide.Sell, out price))
                        {
                            return;
                        }
                    }
                }
                // The larger side is the one closed.
                selectPosition = longPosition;
            }
            else if (posVol < 0)
            {
                if (double.IsNaN(price))
                {
                    if (shortPosition != null)
                    {
                        if (orderType == OrderType.MKT && shortPosition != null)
                        {
                            price = TradeHelper.GetOverPrice(code, PosSide.Short);
                        }
                        else if (!QuoteManager.Instance.GetOrderQuote(shortPosition.Symbol, orderType, OrderSide.Buy, out price))
                        {
                            return;
                        }
                    }
                }
                selectPosition = shortPosition;
            }
            else
            {
                SetErrorTips(type, "平净持仓无效", "当前合约净持仓为0", brokerAccount);
                return;
            }
            if (selectPosition == null)
            {
                return;
            }
            // For example, 5 long with 1 frozen and 2 short gives a net of 3 and 4 available, so 3
            // long lots are closed. With 3 frozen only 2 are available, and the tip is shown
            // instead.
            posVol = Math.Abs(posVol);
            var enablePosVol = selectPosition.Position - selectPosition.Frozen;
            if (posVol > enablePosVol)
            {
                SetErrorTips(type, "平净持仓无效", "净持仓可用手数不足", brokerAccount);
                return;
            }

            // Close orders go straight to the trade caller, not SendOrderAutoStop. Each failure
            // raises its own tip while the remaining orders are still sent.
            var argList = TradeHelper.CloseOrderArgs(selectPosition, posVol, price);
            foreach (var arg in argList)
            {
                arg.BrokerAccount = selectPosition.BrokerAccount;
                var orderResult = await AppService.GetService<ITradeCallerService>().SendOrder(arg);
                if (orderResult.IsError)
                {
                    SetErrorTips(type, "平净持仓无效", orderResult.ErrorMsg, brokerAccount);
                }
            }
        }

        /// <summary>
        /// 执行全部撤单
        /// </summary>
        /// <param name="code"></param>
        /// <param name="brokerAccount"></param>
        /// <param name="type"></param>
        /// <param name="window"></param>
        /// <returns></returns>
        public static async Task ExecuteCancelAllOrders(Code_F code, BrokerAccount brokerAccount, string type, Window window, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            // Only open orders for this instrument and hedge flag are cancelled. All cancels are
            // started before any is awaited, so they run together, and their results are then
            // checked in order.
            List<Task<ResultInfo>> listTask = new List<Task<ResultInfo>>();
            List<OrderInfo> orderInfos = AppService.TradeDataCenter.GetOrderInfos(brokerAccount)?.FindAll(o => o.Symbol == code.InstrumentId && o.IsOpen() && o.HedgeFlag == hedgeFlag);
            if (orderInfos != null && orderInfos.Count > 0)
            {
                foreach (var orderInfo in orderInfos)
                {
                    CancelOrderArg cancelOrderArg = new CancelOrderArg
                    {
                        OrderID = orderInfo.OrderID,
                        Exchange = orderInfo.Exchange,
                        Symbol = orderInfo.Symbol,
                        BrokerAccount = brokerAccount
                    };
                    var task = AppService.GetService<ITradeCallerService>().CancelOrder(cancelOrderArg);
                    listTask.Add(task);
                }
                foreach (var task in listTask)
                {
                    var result = await task;
                    if (result.IsError)
                    {
                        SetErrorTips(type, "全部撤单无效", result.ErrorMsg, brokerAccount);
                    }
                }
            }
            else
            {
                // Covers both a null order list and a list with no matching open orders.
                SetErrorTips(type, "全部撤单无效", "当前合约没有委托", brokerAccount);
            }
        }

        /// <summary>
        /// Keyboard and mouse tips follow their own show-tips settings, and any other type always
        /// shows the tip. A null action is shown as an empty title.
        /// </summary>
        private static void SetErrorTips(string type, string action, string tips, BrokerAccount brokerAccount)
        {

            if (type == KeyBoardTrade)
            {
                if (KeyBoardOrderKeys.IsShowKeyboardTips)
                {
                    MessageTip.SetError(action ?? "", tips, brokerAccount);
                }
            }
            else if (type == MouseTrade)
            {
                if (AppService.ConfigAccessor.GetProperty<MouseOrderConfigModel, bool>(s => s.MouseOrderIsShowTips))
                {
                    MessageTip.SetError(action ?? "", tips, brokerAccount);
                }
            }
            else
            {
                MessageTip.SetError(action ?? "", tips, brokerAccount);
            }
        }
    }
}

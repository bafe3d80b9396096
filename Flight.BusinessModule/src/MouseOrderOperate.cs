/*
 * Carries out mouse-triggered trading actions for a single contract, broker account and hedge
 * flag, mostly by filtering that account's positions or working orders from the trade data center.
 * It then either builds order arguments itself or passes the matches to shared helpers for two-key
 * orders, closing, reversing, locking, flattening, cancelling and re-pricing. Failures are shown
 * through MessageTip. Messages for "nothing to act on" appear only when the MouseOrderIsShowTips
 * setting is on. The only stored state is the window given to the constructor, which owns the
 * confirmation dialogs and is passed to the fast-trade helpers.
 */
using Flight.Base;
using Flight.Sdk;
using Privotec.Api.Quotes;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.UI.TradePresentation.OrderWidget;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;
using VarietyInfo = Flight.Base.VarietyInfo;
using System.Linq.Expressions;
using Privotec.Util;

namespace Flight.BusinessModule
{
    public class MouseOrderOperate
    {
        /// <summary>
        /// Owner window for the buy/sell confirmation dialogs, also forwarded to
        /// FastTradePublicOperate calls; the risk check in ExecuteBuyOrSell uses the main window
        /// instead.
        /// </summary>
        Window _window { get; set; }
        public MouseOrderOperate(Window window)
        {
            this._window = window;
        }
        /// <summary>
        /// Hands the whole order to TradeGroupOrderOperate and only reports the outcome here. The
        /// group name is appended to the error title so the user can tell which group failed.
        /// </summary>
        public void TradeGroupSendOrder(TradeGroup tradeGroup, Code_F code, OrderSide orderSide, double price, int volume, TradeButtonType btnType, DependencyObject control)
        {
            ResultInfo resultInfo = TradeGroupOrderOperate.TradeGroupSendOrder(tradeGroup, code, orderSide,
                       price, volume,
                       btnType, control);

            if (resultInfo.IsError)
            {
                MessageTip.SetError("下单失败" + tradeGroup.GroupName, resultInfo.ErrorMsg);
            }
        }

        /// <summary>
        /// Builds a list of order arguments according to the direction type, runs the risk check on
        /// it, then stamps and sends each order. Order mode goes through the two-key path after a
        /// confirmation dialog. Open mode creates one limit open order. Close mode asks TradeHelper
        /// for close orders against the opposite position side. A direction type outside these
        /// three leaves the list empty.
        /// </summary>
        public async Task ExecuteBuyOrSell(MouseOrderDirectionType mouseOrderDirectionType, OrderSide orderSide, int volumn, Code_F code, BrokerAccount brokerAccount, double price,
            OrderCommand orderCommand = OrderCommand.OpenMarket, HedgeFlag hedgeFlag = default)
        {
            // An unsupported variety stops here, before any dialog is shown or any order is built.
            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out VarietyInfo info))
            {
                MessageTip.SetError("下单无效", "请输入支持的品种！", brokerAccount);
                return;
            }
            List<SendOrderArg> orderArgs = new List<SendOrderArg>();
            // If the user declines the dialog, orderArgs stays the empty list created above rather
            // than null. Execution therefore still reaches the risk check, but the send loop has
            // nothing to send.
            if (mouseOrderDirectionType == MouseOrderDirectionType.Order)
            {
                //是否自动撤单
                var autoCancelOrder = AppService.ConfigAccessor.GetProperty((TradeSettings s) => s.Common.AutoCancelOrder);
                //买二卖二
                if (orderSide == OrderSide.Buy)
                {
                    if (DialogWindowShow.QuestionAction(code.ProductClass, "委托", new List<string>() { code.InstrumentId, (price)
                        .ToString(), "买", "自动开平",hedgeFlag.GetEnumDescription() }, null, TradeType.FastTrade, _window))
                    {
                        orderArgs = await TwoKeyTradeOperate.GetTwoKeySendOrderAgrs(brokerAccount, code, volumn, price, TradeButtonType.Buy, autoCancelOrder, hedgeFlag);
                    }
                }
                else
                {
                    if (DialogWindowShow.QuestionAction(code.ProductClass, "委托", new List<string>() { code.InstrumentId, (price)
                        .ToString(), "卖", "自动开平",hedgeFlag.GetEnumDescription() }, null, TradeType.FastTrade, _window))
                    {
                        orderArgs = await TwoKeyTradeOperate.GetTwoKeySendOrderAgrs(brokerAccount, code, volumn, price, TradeButtonType.Sell, autoCancelOrder, hedgeFlag);
                    }
                }
                // Guards against the two-key helper returning null, which would otherwise fail in
                // the loop below.
                if (orderArgs == null)
                {
                    return;
                }
            }
            else if (mouseOrderDirectionType == MouseOrderDirectionType.Open)
            {
                // Open mode always sends a limit (LMT) order at the clicked price. Offset,
                // quantity and side are set just after the initializer.
                var orderArg = new SendOrderArg()
                {
                    Exchange = code.Exchange,
                    Symbol = code.InstrumentId,
                    Price = price,
                    OrderType = OrderType.LMT,
                    HedgeFlag = hedgeFlag,
                    OrderCommand = orderCommand
                };
                orderArg.Offset = Offset.Open;
                orderArg.Quantity = volumn;
                orderArg.OrderSide = orderSide;
                orderArgs.Add(orderArg);
            }
            else if (mouseOrderDirectionType == MouseOrderDirectionType.Close)
            {
                // The side to close is the opposite of the clicked side: a Buy click closes a
                // Short position and a Sell click closes a Long one.
                orderArgs = TradeHelper.GetCloseOrderArgs(orderSide == OrderSide.Buy ? PosSide.Short : PosSide.Long, code, brokerAccount, volumn, price, hedgeFlag);
                //如果没有可平仓持仓
                if (orderArgs == null || orderArgs.Count == 0)
                {
                    //获取平仓相关设置
                    var IsShowTips = AppService.ConfigAccessor.GetProperty((MouseOrderConfigModel s) => s.MouseOrderIsShowTips);
                    if (IsShowTips)
                    {
                        MessageTip.SetError("平仓无效", orderSide == OrderSide.Buy
                        ? "当前合约没有可用空仓持仓" : "当前合约没有可用多仓持仓", brokerAccount);
                    }
                    return;
                }
            }
            // Resolves the window that hosts the application's main window, used only as the owner
            // for risk-check prompts.
            var wind = Window.GetWindow(Application.Current.MainWindow);
            //风控检查
            if (!await TradeHelper.CheckRiskRate(orderArgs, brokerAccount, wind)) return;
            foreach (var order in orderArgs)
            {
                // These fields are overwritten on every argument, including ones returned by
                // helpers, so the caller's hedge flag, command and account always win.
                order.HedgeFlag = hedgeFlag;
                order.OrderCommand = orderCommand;
                order.BrokerAccount = brokerAccount;
                ResultInfo resultInfo;
                //下单
                if (mouseOrderDirectionType == MouseOrderDirectionType.Order) resultInfo = await AppService.GetService<ITradeCallerService>().SendOrder(order);
                else resultInfo = await StopLossOpenOperate.SendOrderAutoStop(brokerAccount, order);
                if (resultInfo.IsError)
                {
                    MessageTip.SetError("交易无效", resultInfo.ErrorMsg, brokerAccount);
                }
            }
        }

        /// <summary>
        /// Selects positions on this symbol and hedge flag; with isAll set, the posSide filter is
        /// ignored. The short match is closed first and awaited, then the long match. Each close
        /// passes 1, a NaN price and the given smart-trade settings.
        /// </summary>
        public async Task ExecuteClosePosition(Code_F code, BrokerAccount brokerAccount, bool isAll, PosSide posSide = PosSide.Short,
             SmartTradeType smartTradeType = SmartTradeType.TimeSlicing, BaseSmartTradeConfig baseSmartTradeConfig = null,
             HedgeFlag hedgeFlag = default)
        {
            var positionInfos = AppService.GetService<ITradeDataCenterService>().GetPositionInfos(brokerAccount)?.FindAll(o =>
            {
                if (o.Symbol == code.InstrumentId && (isAll ? true : o.PosSide == posSide) && o.HedgeFlag == hedgeFlag) return true;
                else return false;
            });
            // The price type is read from the stock-option settings for stock options and from the
            // product-class setting otherwise. It is computed before the empty check, so it is
            // unused when there are no positions.
            OrderType priceOrderType = OrderType.LMT;
            if (code.IsStockOption())
            {
                priceOrderType = StockOptionSettingManager.GetPriceOrderType(StockOptionSettingManager.StockOptionConfig.StockOptionBasicSetting.RatioPingCang);
            }
            else
            {
                priceOrderType = SettingHelpers.GetPriceOrderType(ConfigureKeys.RatioPingCang, code.ProductClass);
            }
            if (positionInfos == null || positionInfos.Count == 0)
            {
                if (AppService.ConfigAccessor.GetProperty((MouseOrderConfigModel s) => s.MouseOrderIsShowTips))
                {
                    MessageTip.SetError("平仓无效", "当前合约没有持仓", brokerAccount);
                }
                return;
            }

            if (positionInfos != null && positionInfos.Count > 0)
            {
                // Find takes only the first short position. If several matched, for example with
                // different hedge flags under isAll, only that first one is closed.
                var shortpositionInfo = positionInfos.Find(o => o.PosSide == PosSide.Short);
                if (shortpositionInfo != null)
                {
                    await PositionOperation.ClosePositionAsync(shortpositionInfo, 1,
                       priceOrderType, double.NaN, smartTradeType, baseSmartTradeConfig);
                }
                var longpositionInfo = positionInfos.Find(o => o.PosSide == PosSide.Long);
                if (longpositionInfo != null)
                {
                    await PositionOperation.ClosePositionAsync(longpositionInfo, 1,
                       priceOrderType, double.NaN, smartTradeType, baseSmartTradeConfig);
                }
            }
        }

        /// <summary>
        /// Requires at least one position on the symbol with this hedge flag, then passes them all
        /// to the shared reverse-position helper tagged with the 旋风下单 trade type.
        /// </summary>
        public async Task ExecuteBackhand(Code_F code, BrokerAccount brokerAccount, HedgeFlag hedgeFlag = default)
        {
            var positionInfos = AppService.TradeDataCenter.GetPositionInfos(brokerAccount)?.FindAll(
                o => o.Symbol == code.InstrumentId && o.HedgeFlag == hedgeFlag);
            if (positionInfos == null || positionInfos.Count == 0)
            {
                if (AppService.ConfigAccessor.GetProperty((MouseOrderConfigModel s) => s.MouseOrderIsShowTips))
                {
                    MessageTip.SetError("反手无效", "当前合约没有持仓", brokerAccount);
                }
                return;
            }
            await FastTradePublicOperate.BackHand(code, brokerAccount, positionInfos, SpeedTradeTypeEnum.旋风下单.ToString(), _window).ConfigureAwait(false);
        }

        /// <summary>
        /// Same position lookup as ExecuteBackhand. The matching positions and the hedge flag are
        /// passed to the shared one-key lock helper.
        /// </summary>
        public async Task ExecuteOneKeyLock(Code_F code, BrokerAccount brokerAccount, HedgeFlag hedgeFlag = default)
        {
            var positionInfos = AppService.TradeDataCenter.GetPositionInfos(brokerAccount)?.FindAll(o => o.Symbol == code.InstrumentId && o.HedgeFlag == hedgeFlag);
            if (positionInfos == null || positionInfos.Count == 0)
            {
                //获取平锁仓相关设置
                var IsShowTips = AppService.ConfigAccessor.GetProperty((MouseOrderConfigModel s) => s.MouseOrderIsShowTips);
                if (IsShowTips)
                {
                    MessageTip.SetError("锁仓无效", "当前合约没有持仓", brokerAccount);
                }
                return;
            }
            await FastTradePublicOperate.ExecuteKeyLock(code, brokerAccount, positionInfos,
                SpeedTradeTypeEnum.旋风下单.ToString(), _window, hedgeFlag).ConfigureAwait(false);
        }

        /// <summary>
        /// Performs no position lookup here; the helper receives the optional price, where NaN is
        /// the default.
        /// </summary>
        public async Task ExecuteFlatNetPosition(Code_F code, BrokerAccount brokerAccount, double price = double.NaN, HedgeFlag hedgeFlag = default)
        {
            await FastTradePublicOperate.ExecuteFlatNetPosition(code, brokerAccount, SpeedTradeTypeEnum.旋风下单.ToString(), _window, price, hedgeFlag).ConfigureAwait(false);
        }

        /// <summary>
        /// Cancels every open order on the symbol whose price exactly equals the given price. The
        /// match uses double equality, so 3500.0 matches only orders stored as 3500.0.
        /// </summary>
        public async Task ExecuteCancelOrders(Code_F code, BrokerAccount brokerAccount, double price, HedgeFlag hedgeFlag = default)
        {
            var cancelOrderResults = new List<Task<ResultInfo>>();
            var orderInfos = AppService.TradeDataCenter.GetOrderInfos(brokerAccount)?.FindAll
                (o => o.Symbol == code.InstrumentId && o.IsOpen() && o.Price == price && o.HedgeFlag == hedgeFlag);
            if (orderInfos != null && orderInfos.Count > 0)
            {
                foreach (var order in orderInfos)
                {
                    var cancelOrderArg = new CancelOrderArg()
                    {
                        OrderID = order.OrderID,
                        Exchange = order.Exchange,
                        Symbol = order.Symbol,
                        BrokerAccount = brokerAccount
                    };
                    // Every cancel request is started before any is awaited, so the requests run
                    // concurrently. The results are then collected in order.
                    var resultInfo = AppService.GetService<ITradeCallerService>().CancelOrder(cancelOrderArg);
                    cancelOrderResults.Add(resultInfo);
                }
                foreach (var resultInfo in cancelOrderResults)
                {
                    // Each failed cancel raises its own tip; one failure does not stop checking
                    // the rest.
                    var result = await resultInfo;
                    if (result.IsError)
                    {
                        MessageTip.SetError("撤单无效", result.ErrorMsg, brokerAccount);
                    }
                }
            }
            else
            {
                if (AppService.ConfigAccessor.GetProperty((MouseOrderConfigModel s) => s.MouseOrderIsShowTips))
                {
                    MessageTip.SetError("撤单无效", "当前合约可撤委托数量为0", brokerAccount);
                }
            }
        }

        /// <summary>
        /// Re-prices each open order currently resting at oriPrice as a limit order at price, where
        /// NaN is the default.
        /// </summary>
        public async Task ExecuteOrderFollowHandle(Code_F code, BrokerAccount brokerAccount, double oriPrice, double price = double.NaN, HedgeFlag hedgeFlag = default)
        {
            var orderInfos = AppService.TradeDataCenter.GetOrderInfos(brokerAccount)?.FindAll
                (o => o.Symbol == code.InstrumentId && o.IsOpen() && o.Price == oriPrice && o.HedgeFlag == hedgeFlag);
            if (orderInfos != null && orderInfos.Count > 0)
            {
                foreach (var order in orderInfos)
                {
                    var resultInfo = await OrderOperation.OrderFollow(order, OrderType.LMT, SpeedTradeTypeEnum.旋风下单.ToString(), price).ConfigureAwait(false);
                    // The first order that returns a non-zero error number ends the loop, so later
                    // matching orders are left unchanged.
                    if (resultInfo.ErrorNo != 0)
                    {
                        MessageTip.SetError("改价无效", resultInfo.ErrorMsg, brokerAccount);
                        return;
                    }
                    if (resultInfo.ErrorNo == 100)
                    {
                        //刷新界面
                        AppService.TradeDataCenter.RequestOrderInfo(order.BrokerAccount, $"QryOpenOrderWidget ErrorNo=100");
                    }
                }
            }
        }

        /// <summary>
        /// Delegates fully to the shared cancel-all helper for this symbol and hedge flag, with no
        /// local order lookup.
        /// </summary>
        public async Task ExecuteCancelAllOrders(Code_F code, BrokerAccount brokerAccount, HedgeFlag hedgeFlag = default)
        {
            await FastTradePublicOperate.ExecuteCancelAllOrders(code, brokerAccount, SpeedTradeTypeEnum.旋风下单.ToString(), _window, hedgeFlag).ConfigureAwait(false);
        }
    }
}

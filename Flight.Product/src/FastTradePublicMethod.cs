/*
 * Carries out three one-click position actions for a single contract and account: reverse
 * (backhand), lock, and flatten the net position. Each action nets the long and short positions,
 * picks the side with the surplus, and prices the order from the configured order type: over-price
 * via TradeHelper.GetOverPrice, or a quote from QuoteManager. Orders are sent through
 * BackHandOperate, StopLossOpenOperate or ITradeCallerService respectively. Every refusal or send
 * error goes through SetErrorTips, whose type argument decides whether keyboard or mouse tip
 * settings can suppress the message.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Quote;
using Flight.Sdk;
using Flight.Sdk.Business;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Sdk;
using System;
using System.Collections.Generic;
using Jalsavan.Sdk;
using System.Threading.Tasks;
using System.Windows;

namespace Flight.Product
{
    /// <summary>
    /// 快捷交易共用方法
    /// </summary>
    public class FastTradePublicMethod
    {
        #region 快捷操作租
        /// <summary>
        /// 键盘下单类型
        /// </summary>
        public const string KeyBoardTrade = "键盘下单";
        /// <summary>
        /// 旋风下单类型
        /// </summary>
        public const string MouseTrade = "旋风下单";

        #region 反手
        /// <summary>
        /// 执行反手
        /// </summary>
        /// <param name="code">合约</param>
        /// <param name="brokerAccount">账户</param>
        /// <param name="positionInfos">持仓列表</param>
        /// <param name="type">是键盘还是旋风</param>
        /// <param name="window">窗体</param>
        public static async Task BackHand(Code_F code, BrokerAccount brokerAccount, List<PositionInfo> positionInfos, string type, Window window)
        {
            //获取买持仓，以及买持仓中可用数量
            int buyAvailCloseVol = 0, sellAvailCloseVol = 0;
            // Only the first entry for each side is used, so the caller is expected to pass
            // positions of one contract.
            var buyPos = positionInfos?.Find(o => o.PosSide == PosSide.Buy);
            var sellPos = positionInfos?.Find(o => o.PosSide == PosSide.Sell);
            // Available volume is position minus frozen. With a null or empty list both stay 0 and
            // the action is refused below.
            if (positionInfos != null && positionInfos.Count > 0)
            {
                if (buyPos != null)
                {
                    // Example: long 5 with 1 frozen gives 4 available to close.
                    buyAvailCloseVol = buyPos.Position - buyPos.Frozen;
                }
                if (sellPos != null)
                {
                    sellAvailCloseVol = sellPos.Position - sellPos.Frozen;
                }
            }
           
            //如果当前空手，则反手无意义
            var corss = sellAvailCloseVol - buyAvailCloseVol;
            // The net is computed from available volumes, so lots frozen by pending orders do not
            // count. Example: short 6 available and long 4 available gives 2, meaning reverse the
            // short side by 2 lots.
            if (corss ==  0)
            {
                SetErrorTips(type, "反手无效", "当前合约可用净持仓数量为0", brokerAccount);
                return;
            }
            //获取反手手数
            var backHandNum = Math.Abs(corss);
            //根据配置的报单类型 分别调用对应下单方式

            OrderType orderType = SettingHelpers.GetPriceOrderType(ConfigureKeys.BackhandOrderType, code.ProductClass);

           

            // NaN is passed as the price when the configured type is not OVER, leaving pricing to
            // BackHandOperate.
            double price = double.NaN;
            ResultInfo resultInfo = null;
            // A positive net means the available short exceeds the available long, so the short
            // position is the one reversed.
            if (corss > 0)
            {
                // OVER is turned into a limit order at the over-price for the position's side, so
                // the sender never receives OVER itself.
                if (orderType == OrderType.OVER)
                {
                    if (sellPos == null)
                        return;
                    price = TradeHelper.GetOverPrice(code, sellPos.PosSide);
                        resultInfo = await BackHandOperate.SendBackHandOrder(brokerAccount, sellPos, backHandNum, OrderType.LMT, price);

                }
                else
                {
                    resultInfo = await BackHandOperate.SendBackHandOrder(brokerAccount, sellPos, backHandNum, orderType, double.NaN);
                }
            }
            else
            {
                // A negative net means the long side dominates and is reversed, by the same steps
                // as the short side.
                if (orderType == OrderType.OVER)
                {
                    if (buyPos == null)
                        return;
                     price = TradeHelper.GetOverPrice(code, buyPos.PosSide);
                       resultInfo = await BackHandOperate.SendBackHandOrder(brokerAccount, buyPos, backHandNum, OrderType.LMT, price);

                }
                else
                {
                     resultInfo = await BackHandOperate.SendBackHandOrder(brokerAccount, buyPos, backHandNum, orderType, double.NaN);
                }
            }
            // resultInfo stays null when no order was sent, and only an error result produces a
            // tip.
            if (resultInfo != null && resultInfo.IsError)
            {
                SetErrorTips(type, "反手无效", resultInfo.ErrorMsg, brokerAccount);
            }
        }
        #endregion

        #region 锁仓
        /// <summary>
        /// 锁仓
        /// </summary>
        public static async Task ExecuteKeyLock(Code_F code, BrokerAccount brokerAccount, List<PositionInfo> positionInfos, string type, Window window)
        {
            // Unlike BackHand, lock uses full position sizes and ignores frozen lots.
            var buyPos = positionInfos?.Find(o => o.PosSide == PosSide.Buy);
            var sellPos = positionInfos?.Find(o => o.PosSide == PosSide.Sell);
            //获取买持仓，以及买持仓中可用数量
            var buyAvailCloseVol = (buyPos == null ? 0 : buyPos.Position);
            //获取卖持仓，以及卖持仓中可用数量
            var sellAvailCloseVol = (sellPos == null ? 0 : sellPos.Position);
            //得到剩余持仓
            var crossPos = buyAvailCloseVol - sellAvailCloseVol;
            OrderType tradeType = OrderType.LMT;
            // Stock options take the lock order type from their own settings, while other products
            // read it per product class.
            if (code.IsStockOption())
            {
                //期权读取配置中。
                tradeType = StockOptionSettingManager.GetPriceOrderType(StockOptionSettingManager.StockOptionConfig.StockOptionBasicSetting.LockOrderType);
            }
            else
            {
                tradeType = SettingHelpers.GetPriceOrderType(ConfigureKeys.LockOrderType, code.ProductClass);
            }
            var lockPositionArgs = new List<SendOrderArg>();
            // The order itself is always sent as a limit order. The configured type only decides
            // how the price is found.
            var lockPosition = new SendOrderArg()
            {
                Exchange = code.Exchange,
                Symbol = code.InstrumentId,
                OrderType = OrderType.LMT
            };
            // This price is overwritten in whichever branch sends an order.
            double price = 0;
            //计算剩余持仓方向
            if (crossPos == 0)
            {
                // Equal long and short sizes mean the position is already locked.
                SetErrorTips(type, "锁仓无效", "当前合约净持仓数量为0", brokerAccount);
                return;
            }
            else if (crossPos < 0)
            {
                // A negative net means more short than long, so a buy open of the same size evens
                // both sides. Example: short 7, long 4 gives a buy open of 3.
                if (tradeType == OrderType.OVER)
                {
                    // Over-price is asked for the buy side because the lock order buys.
                    price = TradeHelper.GetOverPrice(code, PosSide.Buy);
                }
                else
                {
                    // If no quote can be found the lock is dropped with no tip.
                    if (!QuoteManager.Instance.GetOrderQuote(code.InstrumentId, tradeType, OrderSide.Buy, out price)) return;
                }
                lockPosition.Offset = Offset.Open;
                // Negating the negative net gives a positive quantity. Example: net -3 gives a
                // quantity of 3.
                lockPosition.Quantity = -crossPos;//如果余仓是负数，则下面买开仓
                lockPosition.Price = price;
                lockPosition.OrderSide = OrderSide.Buy;
                lockPositionArgs.Add(lockPosition);
            }
            else
            {
                // A positive net means more long than short, so a sell open of the same size evens
                // both sides.
                if (tradeType == OrderType.OVER)
                {
                    price = TradeHelper.GetOverPrice(code, PosSide.Sell);
                }
                else
                {
                    // As on the buy side, a missing quote ends the lock silently.
                    if (!QuoteManager.Instance.GetOrderQuote(code.InstrumentId, tradeType, OrderSide.Sell, out price)) return;
                }
                lockPosition.Offset = Offset.Open;
                lockPosition.Quantity = crossPos;//如果余仓是正数，则下面卖开仓
                lockPosition.Price = price;
                lockPosition.OrderSide = OrderSide.Sell;
                lockPositionArgs.Add(lockPosition);
            }
            // The list holds a single order, and every failed send is reported with its broker
            // message.
            foreach (var item in lockPositionArgs)
            {
                ResultInfo<string> resultInfo = await StopLossOpenOperate.SendOrderAutoStop(brokerAccount, item);
               
                if (resultInfo.IsError)
                {
                    SetErrorTips(type, "锁仓无效", resultInfo.ErrorMsg, brokerAccount);
                }
            }
        }
        #endregion

        #region 平净持仓
        /// <summary>
        /// A price of NaN means the price is looked up here. A price the caller supplies is used as
        /// given, whatever the order type.
        /// </summary>
        public static async Task ExecuteFlatNetPosition(Code_F code, BrokerAccount brokerAccount, string type, Window window, double price = double.NaN)
        {
            // Positions are fetched for the whole account and then narrowed to this contract, so
            // the caller passes no list.
            var listPositionInfo = AppService.TradeDataCenter.GetPositionInfos(brokerAccount).FindAll(o => o.Symbol == code.InstrumentId);
            var buyPos = listPositionInfo?.Find(o => o.PosSide == PosSide.Buy);
            var sellPos = listPositionInfo?.Find(o => o.PosSide == PosSide.Sell);
            //获取买持仓，以及买持仓中可用数量
            var buyAvailCloseVol = (buyPos == null ? 0 : buyPos.Position);
            //获取卖持仓，以及卖持仓中可用数量
            var sellAvailCloseVol = (sellPos == null ? 0 : sellPos.Position);
            //得到剩余持仓
            var crossPos = sellAvailCloseVol - buyAvailCloseVol;

            //获取报单类型
            OrderType orderType = OrderType.LMT;
            // Stock options read the close order type from their own settings, while other
            // products read it per product class.
            if (code.IsStockOption())
            {
                //期权读取配置中。
                orderType = StockOptionSettingManager.GetPriceOrderType(StockOptionSettingManager.StockOptionConfig.StockOptionBasicSetting.RatioPingCang);
            }
            else
            {
                orderType = SettingHelpers.GetPriceOrderType(ConfigureKeys.RatioPingCang, code.ProductClass);
            }
            //计算剩余持仓方向
            PositionInfo positionInfo = null;
            if (crossPos > 0)
            {
                if (double.IsNaN(price))
                {
                    if (sellPos != null)
                    {

                        if (orderType == OrderType.OVER)
                        {
                            price = TradeHelper.GetOverPrice(code, PosSide.Sell);
                        }
                        else
                        {
                            // A failed quote lookup ends the action without a tip.
                            if (!QuoteManager.Instance.GetOrderQuote(sellPos.Symbol, orderType, OrderSide.Sell, out price)) return;
                        };
                    }
                }
                positionInfo = sellPos;
                //crossPos 大于0 ，平仓对应sell，反之亦然。
            }
            else if (crossPos < 0)
            {
                if (double.IsNaN(price))
                {
                    if (buyPos != null)
                    {
                        if (orderType == OrderType.OVER)
                        {
                            price = TradeHelper.GetOverPrice(code, PosSide.Buy);
                        }
                        else
                        {
                            if (!QuoteManager.Instance.GetOrderQuote(buyPos.Symbol, orderType, OrderSide.Buy, out price)) return;
                        }
                       
                    }
                }
                positionInfo = buyPos;
            }
            else
            {
                SetErrorTips(type, "平净持仓无效", "当前合约净持仓为0", brokerAccount);
                return;
            }
            //开始做某个方向强平
            if (null != positionInfo)
            {
                // The check uses the closing side's unfrozen volume. Example: short 5 with 2
                // frozen and long 1 gives net 4 against 3 available, so the action is refused.
                crossPos = Math.Abs(crossPos);
                var availPos = positionInfo.Position - positionInfo.Frozen;
                if (crossPos > availPos)
                {
                    //如果可开手数不足
                    SetErrorTips(type, "平净持仓无效", "净持仓可用手数不足", brokerAccount);
                    return;
                }
                // The close may be split into several order args, and each one is sent separately.
                var closeOrderArgs = TradeHelper.CloseOrderArgs(positionInfo, crossPos, price);
                foreach (var item in closeOrderArgs)
                {
                    // The broker account is taken from the position rather than from the
                    // brokerAccount argument.
                    item.BrokerAccount = positionInfo.BrokerAccount;
                    var resultInfo = await AppService.GetService<ITradeCallerService>().SendOrder(item);
                    // A failed send is reported, and the loop still sends the remaining orders.
                    if (resultInfo.IsError)
                    {
                        SetErrorTips(type, "平净持仓无效", resultInfo.ErrorMsg, brokerAccount);
                    }
                }
            }
        }
        #endregion


        #region 公共提醒框
        /// <summary>
        /// Keyboard and mouse actions show tips only when their own setting allows it. Any other
        /// type always shows the tip.
        /// </summary>
        private static void SetErrorTips(string type, string action, string tips, BrokerAccount brokerAccount)
        {
            if (type == FastTradePublicMethod.KeyBoardTrade)
            {
                if (KeyBoardTradeManager.KeyBoardOrderKeys.IsShowKeyboardTips)
                {
                    // A null action title is shown as an empty string.
                    MessageTip.SetError(action ?? "", tips, brokerAccount);
                }
            }
            else if (type == FastTradePublicMethod.MouseTrade)
            {
                // The mouse-order switch is read from configuration on every call, so changes take
                // effect without a restart.
                if (AppService.ConfigAccessor.GetProperty<MouseOrderConfigModel, bool>((s) => s.MouseOrderIsShowTips))
                {
                    MessageTip.SetError(action ?? "", tips, brokerAccount);
                }
            }
            else
            {
                MessageTip.SetError(action ?? "", tips, brokerAccount);
            }
        }


        #endregion

        #endregion
    }
}

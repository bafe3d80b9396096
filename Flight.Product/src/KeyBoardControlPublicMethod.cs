/*
 * Static helpers behind keyboard ordering: they fill and adjust the order-quantity text box,
 * report positions and floating profit, estimate how many lots the funds allow, and pass shortcut
 * actions on to a KeyBoardOrderOperate instance. Quantity shortcuts read the hand count from the
 * TextBox, change its text, select all of it, and send a CbasCenter record. Order shortcuts send
 * their record first, check the text, then await the operate object. Settings come from
 * SettingManager, StockOptionSettingManager and AppService.ConfigAccessor, and account data comes
 * from AppService.TradeDataCenter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Flight.Sdk;
using Jalsavan.Sdk;
using Privotec.Api.Quotes;
using Flight.Base;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using Flight.Quote;

namespace Flight.Product
{
    public class KeyBoardControlPublicMethod
    {
        /// <summary>
        /// Returns the default order quantity as text. When the all-available-positions option is
        /// on, it uses the free hands of the position, Position minus Frozen, and a result of zero
        /// or less becomes "1". For example, 10 held with 4 frozen gives "6", and 3 held with 3
        /// frozen gives "1". In every other case it awaits TradeHelper.GetDefaultVolume.
        /// </summary>
        public static async Task<string> GetVolumeBoxByPosition(Code_F code_F, BrokerAccount account, PositionInfo info = null)
        {
            var IsPointPositionListNum = false;
            // The stock-option config decides only when a PositionInfo is passed and its account
            // is a stock or stock-option account. Otherwise the per-product-class string setting
            // for code_F decides, and this includes every call with info null.
            if (info != null && CompanyCollection.IsStockOptionOrStockAccount(info.BrokerAccount))
            {
                IsPointPositionListNum = StockOptionSettingManager.StockOptionConfig.StockOptionBasicSetting.PointPositionListNum == 1;
            }
            else
            {
                // The option counts as on only when the stored string matches this exact text. Any
                // other value, an empty one included, leaves it off.
                IsPointPositionListNum = SettingManager.Instance.GetValue(ConfigureKeys.PointPositionListNum, code_F.ProductClass) == "该合约全部可用持仓";
            }

            if (IsPointPositionListNum)
            {
                if (info != null)
                {
                    // Frozen hands are taken away because they are already committed and cannot be
                    // ordered again.
                    var hand = info.Position - info.Frozen;
                    return hand <= 0 ? "1" : hand.ToString();
                }

                // With no PositionInfo passed in, the account's positions are filtered by
                // code_F's instrument id. The all-position default applies only when
                // exactly one row matches; with none, or with both a long and a short row, it
                // falls through to the configured default volume.
                var positionInfoList=AppService.TradeDataCenter.GetPositionInfos(account).Where(x=>x.Symbol.Equals(code_F.InstrumentId))?.ToList();
                if (positionInfoList!=null&&positionInfoList.Count==1)
                {
                    var hand = positionInfoList.First().Position - positionInfoList.First().Frozen;
                    return hand <= 0 ? "1" : hand.ToString();
                }
            }

            // This is reached when the option is off, or when no single matching position row was
            // found.
            var defaultHand = await TradeHelper.GetDefaultVolume(code_F, account);
            return defaultHand.ToString();
        }

        /// <summary>
        /// 判断是否是一个错误代码
        /// </summary>
        /// <returns></returns>
        public static bool IsTextBadCode(FlightSecuritySearch _searchBox, out Code_F code)
        {
            // The code is built from the trimmed search text, so leading and trailing spaces do
            // not make a code bad.
            var text = _searchBox.Text.Trim();
            code = new Code_F(text);
            // The method returns true when the code parses as good and false when Code_F.IsBad is
            // set. The out code is assigned in both cases.
            if (code.IsBad) //如果为错误代码则退出
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 判断当前是否是输入框
        /// </summary>
        /// <returns></returns>
        public static bool IsInputControl()
        {
            // Returns true when keyboard focus is on a TextBox, RichTextBox, PasswordBox or
            // AvalonEdit TextArea, and false when nothing has focus or focus is anywhere else.
            if (Keyboard.FocusedElement != null && Keyboard.FocusedElement is TextBox ||
                Keyboard.FocusedElement != null && Keyboard.FocusedElement is RichTextBox ||
                Keyboard.FocusedElement != null && Keyboard.FocusedElement is PasswordBox ||
                Keyboard.FocusedElement != null && Keyboard.FocusedElement is ICSharpCode.AvalonEdit.Editing.TextArea)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 获取展示文字
        /// </summary>
        /// <returns></returns>
        public static string GetShowText(PositionInfo longPositionInfo, PositionInfo shortPositionInfo)
        {
            // A missing side counts as zero. The checks then run in order, so the first match
            // wins.
            int longPositions = 0;
            int shortPositions = 0;
            if (longPositionInfo != null)
            {
                longPositions = longPositionInfo.Position;
            }

            if (shortPositionInfo != null)
            {
                shortPositions = shortPositionInfo.Position;
            }

            // Only one side is held. For example, long 5 and short 0 gives the long-only text with
            // 5.
            if (longPositions > 0 && shortPositions == 0)
            {
                return $"多仓={longPositions},";
            }

            if (longPositions == 0 && shortPositions > 0)
            {
                return $"空仓={shortPositions},";
            }

            // Neither side is held, so the text shows a total position of zero.
            if (longPositions == 0 && shortPositions == 0)
            {
                return "持仓=0,";
            }

            // Both sides are held, so the net is shown. For example, long 5 and short 2 gives net
            // long 3, and long 2 and short 5 gives net short 3 in the next branch.
            if (longPositions >= 0 && shortPositions > 0 && longPositions - shortPositions > 0)
            {
                return $"净多仓={longPositions - shortPositions},";
            }

            if (longPositions >= 0 && shortPositions > 0 && longPositions - shortPositions < 0)
            {
                return $"净空仓={shortPositions - longPositions},";
            }

            // This is reached when both sides are held in equal amounts, for example long 3 and
            // short 3, so the net is zero.
            return $"净仓=0,";
        }

        /// <summary>
        /// 刷新浮动盈亏
        /// </summary>
        public static void RefreshPositionProfit(TextBlock tbProfitAndLoss, List<PositionInfo> positionInfos)
        {
            // A null or empty list shows 0 in the unchanged brush.
            if (positionInfos != null && positionInfos.Count > 0)
            {
                // Only speculation positions are summed, so hedge and other flags add nothing to
                // the figure shown.
                var dropIncomeFloat = positionInfos.Where(o => o.HedgeFlag == HedgeFlag.Speculation).Sum(x => x.DropIncomeFloat);
                // The colour follows the sign of the sum: rise for positive, fall for negative,
                // unchanged for zero.
                if (dropIncomeFloat > 0)
                {
                    tbProfitAndLoss.SetForegroundKey(BrushKeys.DataRise);
                }
                else if (dropIncomeFloat < 0)
                {
                    tbProfitAndLoss.SetForegroundKey(BrushKeys.DataFall);
                }
                else
                {
                    tbProfitAndLoss.SetForegroundKey(BrushKeys.DataUnchanged);
                }

                // The sum is rounded to three decimals with Math.Round's default to-even midpoint
                // rule. For example, -12.34567 is shown as -12.346.
                tbProfitAndLoss.Text = Math.Round(dropIncomeFloat, 3).ToString();
            }
            else
            {
                tbProfitAndLoss.SetForegroundKey(BrushKeys.DataUnchanged);
                tbProfitAndLoss.Text = 0.ToString();
            }
        }

        /// <summary>
        /// 锁仓 解锁 状态变化
        /// </summary>
        public static void ChangeLockState(bool isLock, BrokerAccount brokerAccount)
        {
            // Lock sends code 289 and unlock sends 290. When CompanyCollection.IsMoNi is true the
            // text names simulated trading, and otherwise it names live trading.
            if (isLock)
            {
                if (CompanyCollection.IsMoNi(brokerAccount))
                {
                    CbasCenter.SendCbas(289, FKeyInput.KeyBoardFunction,
                        FMouseInput.OtherFunction, "模拟交易锁定合约", "点击合约锁定按钮");
                }
                else
                {
                    CbasCenter.SendCbas(289, FKeyInput.KeyBoardFunction,
                        FMouseInput.OtherFunction, "实盘交易锁定合约", "点击合约锁定按钮");
                }
            }
            else
            {
                if (CompanyCollection.IsMoNi(brokerAccount))
                {
                    CbasCenter.SendCbas(290, FKeyInput.KeyBoardFunction,
                        FMouseInput.OtherFunction, "模拟交易解锁合约", "点击合约解锁按钮");
                }
                else
                {
                    CbasCenter.SendCbas(290, FKeyInput.KeyBoardFunction,
                        FMouseInput.OtherFunction, "实盘交易解锁合约", "点击合约解锁按钮");
                }
            }
        }

        /// <summary>
        /// 增减手数获取这么多手的最大手
        /// </summary>
        /// <returns></returns>
        public static async Task<int> GetMaxLotsHand(Code_F code, decimal lastPrice, BrokerAccount brokerAccount)
        {
            // Estimates how many lots the chosen funds figure covers by dividing it by the long
            // margin for one lot at lastPrice. A null code returns 0 at once. A null account or
            // missing asset info throws inside the try, so it is logged and 0 is returned; any
            // failure from the margin call is handled the same way.
            try
            {
                if (code == null)
                {
                    return 0;
                }

                if (brokerAccount == null)
                {
                    throw new Exception("GetMaxLotHand ：brokerAccount is null");
                }

                var assetInfo = AppService.TradeDataCenter.GetAssetInfo(brokerAccount);

                if (assetInfo == null)
                {
                    throw new Exception("GetMaxLotHand ：assetInfo is null");
                }

                var contractCode = code.InstrumentId;
                // The margin is asked for one lot at the last price, so MarginLong is the cost per
                // lot used as the divisor.
                var result = await TradeCallerExtension.GetMargin(brokerAccount, contractCode, Convert.ToDouble(lastPrice), 1);
                var defaultLotsType = "0";
                var surplus = 0d;
                // The lots type comes from the stock-option config for stock options, and
                // otherwise from the product-class setting.
                if (code.IsStockOption())
                {
                    defaultLotsType =
                        StockOptionSettingManager.StockOptionConfig.StockOptionDefaultLotsSettingConfig.LotsType
                            .ToString();
                }
                else
                {
                    // A bad code has no usable product class, so the futures setting is read in
                    // its place.
                    var productClass = code.IsBad ? ProductClass.Futures : code.ProductClass;
                    var key = ConfigureKeys.GetDefaultLots(productClass);
                    defaultLotsType = SettingManager.Instance.GetValue(key, productClass);
                }

                // Type "0" sizes from available funds. Any other value sizes from market value or
                // current balance, floored to whole units.
                if (defaultLotsType == "0")
                {
                    surplus = assetInfo.Available;
                }
                else
                {
                    bool isMarketValue = false;
                    // Stock options never use market value, whatever the shared MarketEquity
                    // setting says.
                    if (code.IsStockOption())
                    {
                        isMarketValue = false;
                    }
                    else
                    {
                        isMarketValue = AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.MarketEquity);
                    }

                    if (isMarketValue)
                    {
                        surplus = Math.Floor(assetInfo.MarketValue);
                    }
                    else
                    {
                        surplus = Math.Floor(assetInfo.CurrentBalance);
                    }
                }

                // A negative surplus gives 0. Otherwise the quotient is truncated toward zero. For
                // example, 100000 divided by a margin of 12000 is 8.33, which gives 8 lots.
                return surplus < 0 ? 0 : (int)Convert.ToDouble(surplus).Divide(result.MarginLong);
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "GetMaxLotHand.KeyBoardControlPublicMethod", "");
                return 0;
            }
        }

        /// <summary>
        /// 增减手数获取这么多手的最大手
        /// </summary>
        /// <returns></returns>
        public static async Task<int> GetMaxHand(Code_F code, decimal lastPrice, BrokerAccount brokerAccount, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            // Same guards and error handling as GetMaxLotsHand, but it always sizes from available
            // funds, and the hedge flag is passed to the margin query. For example, 50000
            // available with a per-lot margin of 7000 gives 7.
            try
            {
                if (code == null)
                {
                    return 0;
                }

                if (brokerAccount == null)
                {
                    throw new Exception("GetMaxHand ：brokerAccount is null");
                }

                var assetInfo = AppService.TradeDataCenter.GetAssetInfo(brokerAccount);

                if (assetInfo == null)
                {
                    throw new Exception("GetMaxHand ：assetInfo is null");
                }

                var contractCode = code.InstrumentId;
                var result = await TradeCallerExtension.GetMargin(brokerAccount, contractCode, Convert.ToDouble(lastPrice), 1, hedgeFlag);
                return assetInfo.Available < 0 ? 0 : (int)Convert.ToDouble(assetInfo.Available).Divide(result.MarginLong);
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "GetMaxHand.KeyBoardControlPublicMethod", "");
                return 0;
            }
        }

        /// <summary>
        /// 增减手数 快捷键执行
        /// </summary>
        /// <param name="tbHand"></param>
        /// <param name="handPlusOrReduce"></param>
        /// <param name="brokerAccount"></param>
        public static void ExecuteHandPlusOrReduce(TextBox tbHand, HandPlusOrReduce handPlusOrReduce, BrokerAccount brokerAccount)
        {
            // The tip is shown before the text is checked, so it still appears when the quantity
            // is invalid. The Cbas record at the end is sent only for valid input.
            if (KeyBoardTradeManager.KeyBoardOrderKeys.IsShowKeyboardTips)
            {
                MessageTip.SetSuccess("增减手数 - 键盘下单", CompanyCollection.GetBrokerAccountName(brokerAccount));
            }

            // Text that is not a positive integer, such as "", "abc" or "0", leaves the box
            // unchanged.
            if (!int.TryParse(tbHand.Text, out int hand) || hand <= 0)
            {
                return;
            }

            if (handPlusOrReduce.HandPlusOrReduceEnum == HandPlusOrReduceType.Plus)
            {
                tbHand.Text = (hand + handPlusOrReduce.Hands).ToString();
            }
            else
            {
                // Reducing never goes below 1. For example, 3 minus 5 gives "1". Adding has no
                // upper limit: 3 plus 2 gives "5".
                tbHand.Text = hand - handPlusOrReduce.Hands <= 1
                    ? "1"
                    : (hand - handPlusOrReduce.Hands).ToString();
            }

            // Selecting all the text lets the next typed digits replace the quantity.
            tbHand.SelectAll();
            CbasCenter.SendCbas(291, FKeyInput.KeyBoardFunction, FMouseInput.LeftClick, "键盘下单", "增减手数");
        }

        /// <summary>
        /// 指定手数 快捷键执行
        /// </summary>
        /// <param name="tbHand"></param>
        /// <param name="specifiedQuantity"></param>
        /// <param name="brokerAccount"></param>
        public static void ExecuteSpecifiedQuantity(TextBox tbHand, SpecifiedQuantity specifiedQuantity, BrokerAccount brokerAccount)
        {
            if (KeyBoardTradeManager.KeyBoardOrderKeys.IsShowKeyboardTips)
            {
                MessageTip.SetSuccess("指定手数 - 键盘下单", CompanyCollection.GetBrokerAccountName(brokerAccount));
            }

            // A configured quantity of zero or less leaves the current text as it is, but the text
            // is still selected and the record is still sent.
            if (specifiedQuantity.Hands > 0)
            {
                tbHand.Text = specifiedQuantity.Hands.ToString();
            }

            tbHand.SelectAll();
            CbasCenter.SendCbas(292, FKeyInput.KeyBoardFunction, FMouseInput.LeftClick, "键盘下单", "指定手数");
        }

        /// <summary>
        /// 增减倍数 快捷键执行
        /// </summary>
        /// <param name="tbHand"></param>
        /// <param name="plusOrReduceMultiple"></param>
        /// <param name="brokerAccount"></param>
        public static void ExecutePlusOrReduceMultiple(TextBox tbHand, PlusOrReduceMultiple plusOrReduceMultiple, BrokerAccount brokerAccount)
        {
            if (KeyBoardTradeManager.KeyBoardOrderKeys.IsShowKeyboardTips)
            {
                MessageTip.SetSuccess("增减倍数 - 键盘下单", CompanyCollection.GetBrokerAccountName(brokerAccount));
            }

            // Invalid or non-positive text returns early. A multiple of zero or less leaves the
            // text unchanged but still selects it and sends the record.
            if (!int.TryParse(tbHand.Text, out int hand) || hand <= 0)
            {
                return;
            }

            if (plusOrReduceMultiple.Multiple > 0)
            {
                // The product is formatted with no decimal places. For example, 4 times 2 gives
                // "8".
                tbHand.Text = (hand * plusOrReduceMultiple.Multiple).ToString("0");
            }

            tbHand.SelectAll();
            CbasCenter.SendCbas(293, FKeyInput.KeyBoardFunction, FMouseInput.LeftClick, "键盘下单", "增减倍数");
        }

        /// <summary>
        /// 限价买入快捷键执行
        /// </summary>
        /// <param name="tbHand"></param>
        /// <param name="keyBoardOrderExecute"></param>
        /// <param name="purchaselimit"></param>
        /// <param name="code"></param>
        /// <param name="brokerAccount"></param>
        public static async Task ExecutePurchaselimit(TextBox tbHand, KeyBoardOrderOperate keyBoardOrderExecute, Purchaselimit purchaselimit, Code_F code, BrokerAccount brokerAccount)
        {
            // The Cbas record is sent before any check, so it is logged even when the quantity or
            // the variety is rejected.
            CbasCenter.SendCbas(310, FKeyInput.KeyBoardFunction, FMouseInput.LeftClick, "键盘下单", "限价买入");
            if (!int.TryParse(tbHand.Text, out int hand) || hand <= 0)
            {
                return;
            }

            // Code is dereferenced here, so it must be non-null. A variety code missing from
            // VarietyManager.VarietyInfos shows a warning, and no order is placed.
            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var varietyInfo))
            {
                MessageTipWindowShow.GlobalTipShow("请输入支持的品种！", "GeometryGroup.Warning");
                return;
            }

            // The order itself is placed by the KeyBoardOrderOperate instance, using the quantity
            // parsed from the box.
            await keyBoardOrderExecute.ExecutePurchaselimit(purchaselimit, hand, code, brokerAccount);
        }

        /// <summary>
        /// 限价卖出，快捷键执行
        /// </summary>
        /// <param name="tbHand"></param>
        /// <param name="keyBoardOrderExecute"></param>
        /// <param name="sellLimit"></param>
        /// <param name="code"></param>
        /// <param name="brokerAccount"></param>
        public static async Task ExecuteSellLimit(TextBox tbHand, KeyBoardOrderOperate keyBoardOrderExecute, SellLimit sellLimit, Code_F code, BrokerAccount brokerAccount)
        {
            // Same order of steps as the limit buy: the record is sent first, then the quantity
            // and variety are checked, then the operate object is awaited.
            CbasCenter.SendCbas(311, FKeyInput.KeyBoardFunction, FMouseInput.LeftClick, "键盘下单", "限价卖出");
            if (!int.TryParse(tbHand.Text, out int hand) || hand <= 0)
            {
                return;
            }

            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var varietyInfo))
            {
                MessageTipWindowShow.GlobalTipShow("请输入支持的品种！", "GeometryGroup.Warning");
                return;
            }

            await keyBoardOrderExecute.ExecutesellLimit(sellLimit, hand, code, brokerAccount);
        }

        /// <summary>
        /// 其他功能键下单快捷键
        /// 一键平仓，一键反手，一键平仓与撤单，一键锁仓，平净持仓，全部撤单，撤买入，撤卖出，撤最近一笔，撤最早一笔
        /// </summary>
        /// <param name="keyBoardOrderExecute"></param>
        /// <param name="otherTradeBoardKey"></param>
        /// <param name="code"></param>
        /// <param name="brokerAccount"></param>
        public static async Task ExecuteOtherTradeBoardKey(KeyBoardOrderOperate keyBoardOrderExecute,
            OtherTradeBoardKey otherTradeBoardKey, Code_F code, BrokerAccount brokerAccount)
        {
            // The tip is shown before the switch. Every listed case sends its own numeric record
            // and then awaits the matching KeyBoardOrderOperate method. An enum value with no case
            // gets only the tip.
            var keyBoardOrderEnum = otherTradeBoardKey.KeyBoardOrderEnum;
            KeyBoardControlPublicMethod.ShowTradeAction(keyBoardOrderEnum, brokerAccount);
            switch (keyBoardOrderEnum)
            {
                case KeyBoardOrder.OneKeyClosePosition:
                    CbasCenter.SendCbas(294, FKeyInput.KeyBoardFunction,
                        FMouseInput.LeftClick, "键盘下单", "一键平仓");
                    await keyBoardOrderExecute.ExecuteOneKeyClosePosition(code,brokerAccount);
                    break;
                case KeyBoardOrder.OneKeyBackhand:
                    CbasCenter.SendCbas(295, FKeyInput.KeyBoardFunction,
                        FMouseInput.LeftClick, "键盘下单", "一键反手");
                    await keyBoardOrderExecute.ExecuteOneKeyBackhand(code,brokerAccount);
                    break;
                case KeyBoardOrder.OneKeyCloseAndCancel:
                    CbasCenter.SendCbas(296, FKeyInput.KeyBoardFunction,
                        FMouseInput.LeftClick, "键盘下单", "一键平仓与撤单");
                    await keyBoardOrderExecute.ExecuteOneKeyCloseAndCancel(code,brokerAccount);
                    break;
                case KeyBoardOrder.OneKeyLock:
                    CbasCenter.SendCbas(297, FKeyInput.KeyBoardFunction,
                        FMouseInput.LeftClick, "键盘下单", "一键锁仓");
                    await keyBoardOrderExecute.ExecuteOneKeyLock(code,brokerAccount);
                    break;
                case KeyBoardOrder.FlatNetPosition:
                    CbasCenter.SendCbas(304, FKeyInput.KeyBoardFunction,
                        FMouseInput.LeftClick, "键盘下单", "平净持仓");
                    await keyBoardOrderExecute.ExecuteFlatNetPosition(code,brokerAccount);
                    break;
                case KeyBoardOrder.CancelAllOrders:
                    CbasCenter.SendCbas(305, FKeyInput.KeyBoardFunction,
                        FMouseInput.LeftClick, "键盘下单", "全部撤单");
                    await keyBoardOrderExecute.ExecuteCancelAllOrders(code,brokerAccount);
                    break;
                case KeyBoardOrder.CancelBuyOrders:
                    CbasCenter.SendCbas(306, FKeyInput.KeyBoardFunction,
                        FMouseInput.LeftClick, "键盘下单", "撤买入");
                    await keyBoardOrderExecute.ExecuteCancelBuyOrders(code,brokerAccount);
                    break;
                case KeyBoardOrder.CancelSellOrders:
                    CbasCenter.SendCbas(307, FKeyInput.KeyBoardFunction,
                        FMouseInput.LeftClick, "键盘下单", "撤卖出");
                    await keyBoardOrderExecute.ExecuteCancelSellOrders(code,brokerAccount);
                    break;
                case KeyBoardOrder.CancelFirstOrders:
                    CbasCenter.SendCbas(308, FKeyInput.KeyBoardFunction,
                        FMouseInput.LeftClick, "键盘下单", "撤最近一笔");
                    await keyBoardOrderExecute.ExecuteCancelFirstOrders(code,brokerAccount);
                    break;
                case KeyBoardOrder.CancelLastOrders:
                    CbasCenter.SendCbas(309, FKeyInput.KeyBoardFunction,
                        FMouseInput.LeftClick, "键盘下单", "撤最早一笔");
                    await keyBoardOrderExecute.ExecuteCancelLastOrders(code,brokerAccount);
                    break;
            }

        }


        /// <summary>
        /// 展示交易显示提示
        /// </summary>
        /// <param name="keyBoardOrder"></param>
        /// <param name="brokerAccount"></param>
        public static void ShowTradeAction(KeyBoardOrder keyBoardOrder, BrokerAccount brokerAccount)
        {
            // Nothing is shown when keyboard tips are turned off. The tip text is the enum's
            // description plus a fixed suffix, titled with the account's display name.
            if (!KeyBoardTradeManager.KeyBoardOrderKeys.IsShowKeyboardTips)
            {
                return;
            }
            MessageTip.SetSuccess(keyBoardOrder.GetDescription() + " - 键盘下单", CompanyCollection.GetBrokerAccountName(brokerAccount));
        }
    }
}

/*
 * Passes condition orders between this client and an external chart API as pipe-delimited strings.
 * Outbound, ConditionOrderChanged caches the latest order list in a static field and filters it to
 * symbols in the main trend code list. SendConditionOrderMessage then serializes the unverified
 * price conditions with ToPrivotecString, or sends "CLEAR" when none qualify. Inbound,
 * OperateConditionOrder parses an 11-field line through GetOperateType and ToCondiOrderInfo,
 * checks contract support on the UI dispatcher, and routes to create, update or delete. Update
 * depends on the cached list having been filled by ConditionOrderChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;

using Jalsavan.Sdk;

using Privotec.Interface.Rpc;
using Flight.Base;
using Flight.BusinessModule;
using Privotec.Sdk;
using Privotec.CompositeControl;
using Privotec.Interface;

using Privotec.UI;

using Flight.API;
using Flight.Sdk;
using Privotec.Util;

namespace Flight.Product
{
    public class ConditionInteractHelper : IConditionInteractHelperService
    {
        /// <summary>
        /// Static, so it is shared by every instance; it serializes the filtering and building of
        /// outbound messages.
        /// </summary>
        private static readonly object conditionOrderSendLock = new object();
        /// <summary>
        /// Replaced, not merged, on each ConditionOrderChanged call. UpdateConditionOrder searches
        /// it by ConditionID, so an order missing from the last list cannot be modified.
        /// </summary>
        private static List<CondiOrderInfo> ValidOrderInfos = new List<CondiOrderInfo>();

        /// <summary>
        /// Acts as a toggle: if a SetCondOrderWindow is already open it is closed rather than a
        /// second one being opened. Passing multiAccount skips the per-account support check.
        /// </summary>
        public void ShowConditionWindow(string symbol, BrokerAccount account, TradeGroup group = null, bool multiAccount = false)
        {
            Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                if (!multiAccount && !AppService.GetService<IConditionSwitchService>().SupportCondiOrder(account))
                    return;
                ResultInfo result = await StopOrderSign.Process((int)StopOrderSign.SignType.CondSetting, account);
                if (result.IsError)
                {
                    // An error with ErrorNo -10 ends the flow without showing a tip; any other
                    // error is shown for 3 seconds.
                    if (result.ErrorNo != -10)
                        MessageTipWindowShow.GlobalTipShow(result.ErrorMsg, TipIconKeys.Fail, null, 3);
                    return;
                }

                SetCondOrderWindow existWin = AppManager.GetInstance().GetOpenedWin<SetCondOrderWindow>();
                if (existWin == null)
                {
                    SetCondOrderWindow condOrderWindow = new SetCondOrderWindow(symbol, account, group, multiAccount);
                    condOrderWindow.Show();
                }
                else
                {
                    existWin.Close();
                }
            });
        }

        /// <summary>
        /// Always uses the main broker account. The window opens for the given code, or for the
        /// current instrument when the code is null or empty, and closes instead if it is already
        /// open.
        /// </summary>
        public void OpenConditionLineSetWin(string code)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                BrokerAccount account = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
                if (!AppService.GetService<IConditionSwitchService>().SupportCondiOrder(account))
                {
                    MessageTipWindowShow.GlobalTipShow("当前期货公司不支持云条件单!", TipIconKeys.Fail, null, 3);
                    return;
                }

                Code_F code_f = new Code_F(string.IsNullOrEmpty(code) ? UserManager.Current.PrivotecCurrentCode.InstrumentId : code);
                // A code that Code_F marks as bad ends the call without any message.
                if (code_f.IsBad)
                    return;

                ConditionLineSetWindow existWin = AppManager.GetInstance().GetOpenedWin<ConditionLineSetWindow>();
                if (existWin == null)
                {
                    existWin = new ConditionLineSetWindow(code_f, account);
                    existWin.Show();
                }
                else
                {
                    existWin.Close();
                }
            });
        }

        public void ConditionOrderChanged(List<CondiOrderInfo> orderInfos)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // The cache is updated before the empty-trend-list check, so updates can still
                // find orders even when nothing is sent.
                ValidOrderInfos = orderInfos;
                // With no trend codes nothing is sent at all, not even "CLEAR".
                if (UserManager.Current.MainTrendCodeList.Count == 0)
                    return;         
                List<CondiOrderInfo> condiOrderInfos = orderInfos;
                // SendConditionOrderMessage locks the same object again on the same thread; C#
                // locks are re-entrant, so this does not deadlock.
                lock (conditionOrderSendLock)
                {
                    List<CondiOrderInfo> sendCondiOrderInfos = new List<CondiOrderInfo>();
                    // A null list leaves sendCondiOrderInfos empty, which makes the sender emit
                    // "CLEAR".
                    if (condiOrderInfos != null)
                    {
                        List<string> instrumentIdList = UserManager.Current.MainTrendCodeList.Select(dr => dr.InstrumentId).ToList();
                        sendCondiOrderInfos = condiOrderInfos.Where(x => instrumentIdList.Contains(x.Symbol)).ToList();
                    }
                    SendConditionOrderMessage(sendCondiOrderInfos);
                }
            });
        }

        private static void SendConditionOrderMessage(List<CondiOrderInfo> condiOrderInfos)
        {
            // Nothing is sent while the API reports an invalid product type.
            if (ApiController.Instance.ProductType == ProductType.Invalid)
                return;
            string sendMsg = string.Empty;
            lock (conditionOrderSendLock)
            {
                foreach (CondiOrderInfo condiOrderInfo in condiOrderInfos)
                {
                    // Only price conditions that are still Unverified are sent; other types or
                    // statuses are dropped from the message.
                    if (condiOrderInfo.ConditionType == ConditionType.PriceCondition && condiOrderInfo.CondiOrderStatus == ConditionStatus.Unverified)
                    {
                        string infoString = ToPrivotecString(condiOrderInfo);
                        sendMsg += $"{infoString},";
                    }
                }
            }
            // Each entry was appended with a trailing comma, so the last one is trimmed: two
            // orders build "A,B," and send "A,B".
            if (!string.IsNullOrWhiteSpace(sendMsg))
            {
                sendMsg = sendMsg.Substring(0, sendMsg.Length - 1);
            }
            else
            {
                // An empty selection still sends a message, so the receiver is told explicitly
                // that there are no orders.
                sendMsg = "CLEAR";
            }
            ApiController.Instance.SendAsync(MsgType.CONDITIONORDER, sendMsg);
        }

        /// <summary>
        /// Parsing runs on the caller's thread, and the checks and dispatch run synchronously on
        /// the UI dispatcher. Each rejection below re-queries condition info from the parent.
        /// </summary>
        public void OperateConditionOrder(string conditionLineInfo)
        {
            OperateType operateType = GetOperateType(conditionLineInfo, out CondiOrderInfo orderInfo);
            // Stops when the operation code is Defualt or when the line failed to parse into an
            // order.
            if (operateType == OperateType.Defualt || orderInfo == null)
                return;
            BrokerAccount account = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            Application.Current.Dispatcher.Invoke(() =>
            {
                Code_F codeF = new Code_F(orderInfo.Symbol);
                if (!VarietyManager.VarietyInfos.TryGetValue(codeF.GetVarietyCode(), out VarietyInfo varietyInfo))
                {
                    MessageTipWindowShow.GlobalTipShow("当前合约不支持条件单", TipIconKeys.Fail, null, 3);
                    AppService.ConsoleEvent.InvokeQryConditionInfoToParent();
                    return;
                }
                if (codeF.IsTAS())
                {
                    MessageTipWindowShow.GlobalTipShow("TAS合约不支持条件单", TipIconKeys.Fail, null, 3);
                    AppService.ConsoleEvent.InvokeQryConditionInfoToParent();
                    return;
                }
                // Operation codes other than Add, Update and Delete fall through with no action.
                if (operateType == OperateType.Add)
                {
                    CreateConditionOrder(account, orderInfo);
                }
                else if (operateType == OperateType.Update)
                {
                    UpdateConditionOrder(account, orderInfo);
                }
                else if (operateType == OperateType.Delete)
                {
                    DeleteConditionOrder(account, orderInfo);
                }
            });
        }

        /// <summary>
        /// async void, so exceptions cannot be observed by OperateConditionOrder, which returns
        /// before the service call completes.
        /// </summary>
        private static async void CreateConditionOrder(BrokerAccount account, CondiOrderInfo info)
        {
            // A failed risk-rate check re-queries the parent and stops before any setting is read.
            if (!await TradeHelper.CheckRiskRate(info, account, LayoutWindowManager.GetWindowWithInCursor()))
            {
                AppService.ConsoleEvent.InvokeQryConditionInfoToParent();
                return;
            }

            Code_F code_F = new Code_F(info.Symbol);
            // Expiry and the price-limit unit are read per product class; PriceLimitUnit is left
            // untouched when the limit is disabled.
            string validDay = AppService.GetService<IConfigAccessor>().GetTradeSettingProperty<string>(s => s.CondiExpire, code_F.ProductClass);
            var condiPriceLimitEnable = AppService.GetService<IConfigAccessor>().GetTradeSettingProperty<bool>(s => s.CondiPriceLimitEnabled, code_F.ProductClass);
            if (condiPriceLimitEnable)
            {
                int condiPriceLimitUnit = AppService.GetService<IConfigAccessor>().GetTradeSettingProperty<int>(s => s.CondiPriceLimitUnit, code_F.ProductClass);
                info.PriceLimitUnit = condiPriceLimitUnit;
            }
            info.ValidDays = CondiOrderData.GetValidDay(validDay);
            List<StopOrderInfo> attachs = null;
            // Attached stop orders are fetched only for Close offsets. The reverse path below
            // never passes them.
            if (info.Offset == Offset.Close)
            {
                attachs = StopLossOpenOperate.GetAttachStopOrders(account, info.Symbol, info.OrderSide);
            }

            ResultInfo result = null;

            if (info.IsReverse)
            {
                result = await AppService.GetService<ICondiOrderOpService>().CreateReversingTrade(account, info);
            }
            else
            {
                result = await AppService.GetService<ICondiOrderOpService>().CreatePlus(account, info, attachs);
            }

            // On error the parent is re-queried and the analytics event is skipped; on success
            // OnCondiOrderCreated fires first.
            if (result.IsError)
            {
                MessageTipWindowShow.GlobalTipShow("云条件单创建失败：" + result.ErrorMsg, TipIconKeys.Fail, null, 3);
                AppService.ConsoleEvent.InvokeQryConditionInfoToParent();
                return;
            }
            else
            {
                AppService.ConsoleEvent.InvokeOnCondiOrderCreated();
            }

            // Builds the analytics label. Close offsets get a plain side label; other offsets get
            // a label chosen by IsReverse and OrderSide; the suffix is appended in every case.
            string desc = string.Empty;
            if (info.Offset == Offset.Close)
            {
                desc = info.OrderSide == OrderSide.Buy ? "买" : "卖";
            }
            else
            {
                if (info.IsReverse)
                    desc = info.OrderSide == OrderSide.Buy ? "反多" : "反空";
                else
                    desc = info.OrderSide == OrderSide.Buy ? "平空" : "平多";
            }
            desc += "条件单";
            CbasCenter.SendCbas((ushort)CbasApiType.DEFAULTPOSITION, FKeyInput.Code_Enter, FMouseInput.Default, info.ProductClass.GetEnumDescription(), "画线下单", desc, "创建");
        }

        /// <summary>
        /// Returns silently, without re-querying, when the ConditionID is not in the cached list.
        /// </summary>
        private static async void UpdateConditionOrder(BrokerAccount account, CondiOrderInfo info)
        {
            CondiOrderInfo exist = ValidOrderInfos?.Find(x => x.ConditionID.Equals(info.ConditionID));
            if (exist == null)
                return;
            // Works on a deep copy so the cached order is not altered before the server accepts
            // the change; only Condition is taken from the incoming line.
            CondiOrderInfo copy = exist.DeepCopy();
            copy.Condition = info.Condition;
            ResultInfo result = null;
            if (copy.StopOrders != null && copy.StopOrders.Count > 0)
            {
                foreach (var item in copy.StopOrders)
                {

                    // Only stop orders with a price trigger are validated; others pass through
                    // unchanged.
                    if (item.StopTriggerPriceType == TriggerPriceType.Price)
                    {
                        double orderPrice = 0;
                        if (copy.OrderType == OrderType.LMT)
                        {
                            orderPrice = copy.OrderPrice;
                        }
                        else
                        {
                            // For non-limit orders the reference price comes from the condition
                            // text with operators and spaces stripped, so ">= 3500" gives 3500. If
                            // parsing fails, orderPrice becomes 0.
                            Double.TryParse(copy.Condition.Replace(">", "").Replace("<", "").Replace("=", "").Replace(" ", ""), out orderPrice);
                        }

                        // For a buy, a stop loss must lie below the reference price. With a
                        // reference of 3500, a trigger of 3510 (or 3500) rejects the whole update.
                        if (item.StopType == StopType.StopLoss)
                        {
                            if ((copy.OrderSide == OrderSide.Buy && item.TriggerPx >= orderPrice)
                                || (copy.OrderSide == OrderSide.Sell && item.TriggerPx <= orderPrice))
                            {
                                MessageTipWindowShow.GlobalTipShow("修改失败！止损价格设置不合理", TipIconKeys.Fail, null, 3);
                                AppService.ConsoleEvent.InvokeQryConditionInfoToParent();
                                return;
                            }
                        }
                        else if (item.StopType == StopType.StopProfit)
                        {
                            // Stop profit is the mirror case: for a buy it must lie above the
                            // reference price, and for a sell below it.
                            if ((copy.OrderSide == OrderSide.Buy && item.TriggerPx <= orderPrice)
                                || (copy.OrderSide == OrderSide.Sell && item.TriggerPx >= orderPrice))
                            {
                                MessageTipWindowShow.GlobalTipShow("修改失败！止盈价格设置不合理", TipIconKeys.Fail, null, 3);
                                AppService.ConsoleEvent.InvokeQryConditionInfoToParent();
                                return;
                            }
                        }

                    }
                }
                // ModifyPlus resends the copy's stop orders with the new condition; without stop
                // orders the plain Modify path is used.
                result = await AppService.GetService<ICondiOrderOpService>().ModifyPlus(account, copy, copy.StopOrders);
            }
            else
            {
                result = await AppService.GetService<ICondiOrderOpService>().Modify(account, copy);
            }

            if (result.IsError)
            {
                MessageTipWindowShow.GlobalTipShow($"修改条件单失败!", TipIconKeys.Fail, null,
                    3);
                AppService.ConsoleEvent.InvokeQryConditionInfoToParent();
            }
        }

        private static async void DeleteConditionOrder(BrokerAccount account, CondiOrderInfo info)
        {
            ResultInfo result = await AppService.GetService<ICondiOrderOpService>().Cancel(account, info.ConditionID);
            // The analytics event is sent whether or not the cancel succeeded.
            CbasCenter.SendCbas((ushort)CbasApiType.DEFAULTPOSITION, FKeyInput.Code_Enter, FMouseInput.Default, info.ProductClass.GetEnumDescription(), "条件单", "取消");
            if (result.IsError)
            {
                MessageTipWindowShow.GlobalTipShow($"删除条件单失败!", TipIconKeys.Fail, null, 3);
                AppService.ConsoleEvent.InvokeQryConditionInfoToParent();
            }
        }

        /// <summary>
        /// Produces 12 pipe-separated fields: ID, chart code, market, condition, side as an int,
        /// offset (1 for Close, 2 otherwise), volume, order type as an int, price, reverse flag,
        /// the IsMoNi result for the account, and the stop-type digits.
        /// </summary>
        public static string ToPrivotecString(CondiOrderInfo info)
        {
            Code_F code = new Code_F(info.Symbol);
            string stopTypeDesc = "";
            if (info.HasStopOrder && info.StopOrders != null)
            {
                foreach (var item in info.StopOrders)
                {
                    // Stop types are concatenated with no separator, one int per stop order, and
                    // stay empty unless HasStopOrder is set and the list is non-null.
                    stopTypeDesc += ((int)item.StopType).ToString();
                }
            }
            return $"{info.ConditionID}|{code.GetJALSAVANCode()}|{code.GetJALSAVANMarket()}|{info.Condition}|{(int)info.OrderSide}|" +
            $"{(info.Offset == Offset.Close ? 1 : 2)}|{info.Volume}|{(int)info.OrderType}|{info.OrderPrice}|{info.IsReverse}|{CompanyCollection.IsMoNi(info.BrokerAccount)}|{stopTypeDesc}";
        }

        /// <summary>
        /// Expects exactly 11 fields: 0 operation (unused here), 1 ID, 2 code, 4 condition, 5 side,
        /// 6 offset, 7 volume, 8 order type, 9 price, 10 reverse flag; field 3 is ignored.
        /// Non-numeric numeric fields make Convert throw rather than return null.
        /// </summary>
        public static CondiOrderInfo ToCondiOrderInfo(string conditionLineInfo)
        {
            if (string.IsNullOrWhiteSpace(conditionLineInfo))
                return null;
            string[] properties = conditionLineInfo.Split(Separator.VERTICAL);
            if (properties.Length != 11)
                return null;
            Code_F code = new Code_F(properties[2]);
            string condition = properties[4];
            OrderSide orderSide = (OrderSide)Convert.ToInt32(properties[5]);
            if (!string.IsNullOrWhiteSpace(condition))
            {
                // The condition is split after its first '=', keeping the operator prefix. Without
                // an '=', the index is -1, so the prefix is empty and the whole string is parsed
                // as the price.
                int index = condition.IndexOf('=');
                string front = condition.Substring(0, index + 1);
                Double.TryParse(condition.Substring(index + 1), out double conditionPrice);
                // An unknown variety makes the whole line unparseable, even if the other fields
                // are valid.
                if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out VarietyInfo varietyInfo))
                    return null; // 合约不支持，不做处理
                // Snaps the price to the variety's price step, with OrderSide passed to
                // GetNearestPrice. An unparseable price is snapped from 0.
                decimal nearestPrice = TradeHelper.GetNearestPrice(conditionPrice, varietyInfo.PriceStep, orderSide);
                condition = $"{front}{nearestPrice}";
            }

            CondiOrderInfo info = new CondiOrderInfo
            {
                ConditionID = properties[1],
                Symbol = code.InstrumentId,
                ProductClass = code.ProductClass,
                Exchange = code.Exchange,
                Condition = condition,
                OrderSide = orderSide,
                Offset = (Offset)Convert.ToInt32(properties[6]),
                Volume = Convert.ToInt32(properties[7]),
                OrderType = (OrderType)Convert.ToInt32(properties[8]),
                OrderPrice = Convert.ToDouble(properties[9]),
                IsReverse = Convert.ToBoolean(properties[10]),
                SlidePriceType = SlidePriceType.Ticks,
            };

            // Market orders take their slide value in ticks from the over-price setting; the
            // orderType output is discarded.
            if (info.OrderType == OrderType.MKT)
            {
                info.SlidePriceType = SlidePriceType.Ticks;
                SettingHelpers.GetOverPricePoint(info.Symbol, info.Exchange, info.OrderSide, out OrderType orderType, out int pickup);
                info.SlideValue = pickup;
            }

            return info;
        }

        /// <summary>
        /// Returns the operation code even when the order fails to parse, which is why the caller
        /// checks both results. The int-to-enum cast is not range-checked.
        /// </summary>
        private static OperateType GetOperateType(string conditionLineInfo, out CondiOrderInfo condiOrderInfo)
        {
            condiOrderInfo = null;
            if (string.IsNullOrWhiteSpace(conditionLineInfo))
                return OperateType.Defualt;
            string[] properties = conditionLineInfo.Split(Separator.VERTICAL);
            if (properties.Length != 11)
                return OperateType.Defualt;
            int operateType = Convert.ToInt32(properties[0]);
            condiOrderInfo = ToCondiOrderInfo(conditionLineInfo);

            return (OperateType)operateType;
        }
    }
}

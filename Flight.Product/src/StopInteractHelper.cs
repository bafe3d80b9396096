/*
 * Turns a pipe-delimited stop-line string into a StopOrderInfo and, on the UI thread, creates,
 * modifies or removes the matching server-side stop order through IStopOrderOpService.
 * OperateStopOrder and MotifyStopOrder both parse the string with GetOperateType. OperateStop then
 * applies the product's trade settings, may show a confirmation dialog, and calls one of the async
 * create, update or delete helpers. Cancelled or failed paths call InvokeQryStopInfoToParent so
 * the parent re-queries stop info. Successful ones call InvokeOnStopOrderCreated, and create and
 * modify results pass through UpdateStopOrderStatus, which also sends a tracking event.
 */
using Flight.Base;
using Flight.Quote;
using Flight.Sdk;
using Flight.Sdk.Business;
using Flight.TradeCenter;
using Privotec.CompositeControl;
using Privotec.Interface.Rpc;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Flight.TradeCenter;

namespace Flight.Product
{
    public class StopInteractHelper:Privotec.Interface.Rpc.IStopInteractHelpersService
    {
        /// <summary>
        /// Reads the main broker account on the calling thread, then parses the string. It returns
        /// without action when the type is Defualt or no order info came back. Otherwise it runs
        /// OperateStop synchronously on the UI thread through Dispatcher.Invoke, because that
        /// method may open modal windows.
        /// </summary>
        public  void OperateStopOrder(string stopLineInfo)
        {
            StopOrderInfo orderInfo;
            var account= Jalsavan.Sdk.AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount();
            var operateType=GetOperateType(stopLineInfo, out orderInfo);

            if (operateType == OperateType.Defualt || orderInfo == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                OperateStop(operateType, orderInfo, account);
            });
        }

        private void OperateStop(OperateType operateType, StopOrderInfo orderInfo, BrokerAccount account)
        {
            try
            {
                // The ProductClass taken from the symbol selects the per-product trade settings
                // for every configuration read below.
                var productClass =new Jalsavan.Sdk.Code_F(orderInfo.Symbol).ProductClass;
                if (operateType == OperateType.Add)
                {
                    // Stop orders use the StopOrderPriceType setting, and a StopProfit order
                    // overrides it with StopProfitPriceType; the chosen string is then mapped to
                    // an OrderType.
                    string orderPriceType = Jalsavan.Sdk.AppService.ConfigAccessor.GetTradeSettingProperty<string>(s => s.StopOrderPriceType, productClass);
                    if (orderInfo.StopType == StopType.StopProfit)
                    {
                        orderPriceType = Jalsavan.Sdk.AppService.ConfigAccessor.GetTradeSettingProperty<string>(s => s.StopProfitPriceType, productClass);
                    }

                    var orderType=CondiOrderData.GetOrderType(orderPriceType);
                    orderInfo.OrderType = orderType;
                    // For the OVER price type the slide comes from the over-price point setting
                    // for this symbol, exchange and side. The price type that call returns is
                    // discarded, and only the point count becomes SlideValue.
                    if (orderInfo.OrderType == OrderType.OVER)
                    {
                        OrderType tmpPriceType = default;
                        int pointNumber = 0;
                        orderInfo.SlidePriceType = SlidePriceType.Order;
                        SettingHelpers.GetOverPricePoint(orderInfo.Symbol, orderInfo.Exchange, orderInfo.OrderSide,out tmpPriceType, out pointNumber);
                        orderInfo.SlideValue = pointNumber;
                    }
                    bool isNext = true;
                    bool isShow = Jalsavan.Sdk.AppService.ConfigAccessor.GetTradeSettingProperty<bool>(s => s.ShowCreateStopWin, productClass);
                    if (isShow)
                    {
                        // A buy stop closes a short position and a sell stop closes a long one, so
                        // the position is looked up on the opposite side. Find yields null when no
                        // such position exists, and that null is passed to the window.
                        PosSide posOrderSide = orderInfo.OrderSide == OrderSide.Buy ? PosSide.Sell : PosSide.Buy;
                        var posInfo = Jalsavan.Sdk.AppService.TradeDataCenter.GetPositionInfos(account).Find(x => x.Symbol == orderInfo.Symbol && x.PosSide == posOrderSide);
                        //打开下单提示窗
                        var ret = new ConfirmAddStopWin(orderInfo,account, posInfo).ShowDialog();
                        // Only a false dialog result cancels; isNext stays true when the
                        // confirmation setting is off.
                        if (ret == false)
                        {
                            isNext = false;
                        }
                    }

                    

                    if (isNext)
                    {
                        CreateStopOrder(account, orderInfo);
                    }
                    else
                    {
                        // On cancel the parent re-queries stop info, so the drawn line goes back
                        // to the server's state.
                        Jalsavan.Sdk.AppService.ConsoleEvent.InvokeQryStopInfoToParent();
                    }
                }
                else if (operateType == OperateType.Update)
                {
                    bool isNext = true;
                    //云损盈com服务端检查修改前的云损盈单是否存在在创建中状态，若不存在则修改失败
                    var dicCreatedStops = Jalsavan.Sdk.AppService.GetService<IStopOrderOpService>().GetValidOrder(account);
                    var oldStop = dicCreatedStops.Find(x => x.StopID == orderInfo.StopID);
                    if(oldStop == null)
                    {
                        MessageTipWindowShow.GlobalTipShow("云损盈单正在创建中，请稍后操作", "GeometryGroup.Warning"
                            , null, 3);
                        Jalsavan.Sdk.AppService.ConsoleEvent.InvokeQryStopInfoToParent();
                        return;
                    }
                    // Edits go to a deep copy, so the cached order is left unchanged if the user
                    // cancels or the server rejects the change. Only the type, trigger price, side
                    // and volume come from the parsed line.
                    var tempStopInfo =oldStop.DeepCopy();
                    tempStopInfo.StopType = orderInfo.StopType;
                    tempStopInfo.TriggerPx = orderInfo.TriggerPx;
                    tempStopInfo.OrderSide = orderInfo.OrderSide;
                    tempStopInfo.Volume = orderInfo.Volume;
                    bool isShow = Jalsavan.Sdk.AppService.ConfigAccessor.GetTradeSettingProperty<bool>(s => s.ShowMotifyStopWin, productClass);
                    if (isShow)
                    {
                        PosSide posOrderSide = tempStopInfo.OrderSide == OrderSide.Buy ? PosSide.Sell : PosSide.Buy;
                        var posInfo = Jalsavan.Sdk.AppService.TradeDataCenter.GetPositionInfos(account).Find(x => x.Symbol == tempStopInfo.Symbol && x.PosSide == posOrderSide);
                        //打开下单提示窗
                        var ret = new ConfirmEditStopWin(tempStopInfo, oldStop.StopType != tempStopInfo.StopType,account, posInfo).ShowDialog();
                        if (ret == false)
                        {
                            isNext = false;
                        }
                    }

                    

                    if (isNext)
                    {
                        UpdateStopOrder(account, tempStopInfo);
                    }
                    else
                    {
                        Jalsavan.Sdk.AppService.ConsoleEvent.InvokeQryStopInfoToParent();
                    }
                }
                else if (operateType == OperateType.Delete)
                {
                    // Delete goes straight to the server with no confirmation dialog.
                    DeleteStopOrder(account, orderInfo);
                }

            }
            catch (Exception ex)
            {
                // Exceptions from settings, lookups or dialogs refresh the parent and are logged.
                // The helpers are async void, so exceptions thrown after their first await never
                // reach this catch.
                Jalsavan.Sdk.AppService.ConsoleEvent.InvokeQryStopInfoToParent();
                APMLogger.AddTradeExceptionAndLocal(ex, "StopInteractHelper.OperateStop", "");
            }
        }
        #region 接口实现

        /// <summary>
        /// Opens MotifyStopOrderWin for an existing order, whatever operate type the string
        /// carries; only the parsed order info is used. It does the same lookup, copy and
        /// opposite-side position search as the update branch of OperateStop, but the window is
        /// always shown and no modify call is made here.
        /// </summary>
        public void MotifyStopOrder(string stopLineInfo)
        {
            StopOrderInfo orderInfo;
            GetOperateType(stopLineInfo, out orderInfo);

            if (orderInfo == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                var account = Jalsavan.Sdk.AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount();
                var dicCreatedStops = Jalsavan.Sdk.AppService.GetService<IStopOrderOpService>().GetValidOrder(account);
                var oldStop = dicCreatedStops.Find(x => x.StopID == orderInfo.StopID);
                if (oldStop == null)
                {
                    MessageTipWindowShow.GlobalTipShow("云损盈单正在创建中或已经触发，请稍后操作", TipIconKeys.Fail
                        , null, 3);
                    return;
                }
                var tempStopInfo = oldStop.DeepCopy();
                tempStopInfo.StopType = orderInfo.StopType;
                tempStopInfo.TriggerPx = orderInfo.TriggerPx;
                tempStopInfo.OrderSide = orderInfo.OrderSide;
                tempStopInfo.Volume = orderInfo.Volume;

                PosSide posOrderSide = tempStopInfo.OrderSide == OrderSide.Buy ? PosSide.Sell : PosSide.Buy;
                var posInfo = Jalsavan.Sdk.AppService.TradeDataCenter.GetPositionInfos(account).Find(x => x.Symbol == tempStopInfo.Symbol && x.PosSide == posOrderSide);
                //打开下单提示窗
                var ret = new MotifyStopOrderWin(tempStopInfo, account, posInfo).ShowDialog();
            });
        }
        #endregion

        /// <summary>
        /// Parses seven '|' fields: operate type, StopID, symbol code, StopType, OrderSide, price
        /// and volume. Empty input, a different field count (e.g. "1|A|B" gives 3) or an unknown
        /// variety returns Defualt with stopOrderInfo left null. Convert throws on non-numeric
        /// type, side or volume fields, while a bad price field leaves priceStep at 0 through
        /// TryParse.
        /// </summary>
        private OperateType GetOperateType(string stopLineInfo, out StopOrderInfo stopOrderInfo)
        {
            stopOrderInfo = null;
            if (string.IsNullOrWhiteSpace(stopLineInfo))
            {
                return OperateType.Defualt;
            }
            var param = stopLineInfo.Split('|');
            if (param.Length != 7)
            {
                return OperateType.Defualt;
            }
            Jalsavan.Sdk.Code_F code = new Jalsavan.Sdk.Code_F(param[2]);
            double.TryParse(param[5], out double priceStep);
            if (!Jalsavan.Sdk.VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var variety))
            {
                return OperateType.Defualt;
            }
            // The raw price goes through GetNearestPrice with the variety's PriceStep and the
            // order side, and the result becomes TriggerPx.
            var triggerPx =(double)Flight.BusinessModule.TradeHelper.GetNearestPrice(priceStep, variety.PriceStep, (OrderSide)Convert.ToInt32(param[4])) ;

            stopOrderInfo = new StopOrderInfo() 
            {
                StopID = param[1], 
                Symbol = code.InstrumentId,
                ProductClass = code.ProductClass,
                Exchange = code.Exchange,
                StopType = (StopType)Convert.ToInt32(param[3]),  
                OrderSide = (OrderSide)Convert.ToInt32(param[4]),  
                TriggerPx = Convert.ToDouble(triggerPx), 
                Volume = Convert.ToInt32(param[6]) 
            };

            // The operate type is decoded last, so callers may receive filled order info together
            // with any type value; OperateStopOrder checks both the type and the order info.
            return (OperateType)Convert.ToInt32(param[0]);
        }

        #region 云损盈单在界面直接操作服务端对象

        /// <summary>
        /// Sets the exchange from the symbol, ValidDays from the StopValidCount setting and
        /// DynamicTrackUnit to zero, then awaits Create. Being async void, it returns to
        /// OperateStop at the first await, without waiting for the server result.
        /// </summary>
        private async void CreateStopOrder(BrokerAccount account, StopOrderInfo stopOrderInfo)
        {
            Jalsavan.Sdk.Code_F code = new Jalsavan.Sdk.Code_F(stopOrderInfo.Symbol);
            stopOrderInfo.Exchange = code.Exchange;
            var validCount = Jalsavan.Sdk.AppService.ConfigAccessor.GetTradeSettingProperty<string>(s => s.StopValidCount, code.ProductClass);
            stopOrderInfo.ValidDays = CondiOrderData.GetValidDay(validCount);
            stopOrderInfo.DynamicTrackUnit = 0;
            ResultInfo result = await Jalsavan.Sdk.AppService.GetService<IStopOrderOpService>().Create(account, stopOrderInfo, null);
            UpdateStopOrderStatus(account, result, "创建", "创建", code.ProductClass);

        }

        /// <summary>
        /// Prepares the order like CreateStopOrder but leaves ValidDays alone, so the modified
        /// order keeps the value carried by the copy.
        /// </summary>
        private async void UpdateStopOrder(BrokerAccount account, StopOrderInfo stopOrderInfo)
        {
            Jalsavan.Sdk.Code_F code = new Jalsavan.Sdk.Code_F(stopOrderInfo.Symbol);
            stopOrderInfo.Exchange = code.Exchange;
            stopOrderInfo.DynamicTrackUnit = 0;

            ResultInfo result = await Jalsavan.Sdk.AppService.GetService<IStopOrderOpService>().Modify(account, stopOrderInfo, null);
            UpdateStopOrderStatus(account, result, "修改", "改价", code.ProductClass);
        }

        /// <summary>
        /// tipName is used in the failure tip and cbasName in the success tracking event. On error
        /// the parent re-queries stop info to restore the line's previous price. On success
        /// InvokeOnStopOrderCreated is raised for both create and modify.
        /// </summary>
        private void UpdateStopOrderStatus(BrokerAccount account, ResultInfo result, string tipName, string cbasName, ProductClass productClass)
        {
            
            if (result.IsError)
            {
                MessageTipWindowShow.GlobalTipShow("云损盈单"+tipName+"失败：" + result.ErrorMsg, TipIconKeys.Fail
                    , null, 3);
                //界面返回失败恢复原价 parent onqueryStopInfo        
                Jalsavan.Sdk.AppService.ConsoleEvent.InvokeQryStopInfoToParent();
            }
            else
            {
                Jalsavan.Sdk.AppService.ConsoleEvent.InvokeOnStopOrderCreated();
                //埋点
                CbasCenter.SendCbas(4096, FKeyInput.Order, FMouseInput.LeftDown, productClass.GetEnumDescription(), "条件单", "画线止盈止损", cbasName);
            }
        }


        /// <summary>
        /// 删除云损盈单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="stopOrderInfo"></param>
        private async void DeleteStopOrder(BrokerAccount account, StopOrderInfo stopOrderInfo)
        {
            //删除成功恢复设置 parent要执行
            ResultInfo result = await Jalsavan.Sdk.AppService.GetService<IStopOrderOpService>().Remove(account, stopOrderInfo.StopID, null);
            // The tracking event is sent before the result is checked, so it fires even when
            // removal fails.
            CbasCenter.SendCbas(4096, FKeyInput.Order, FMouseInput.LeftDown, "损盈单", "删除");
            if (result.IsError)
            {
                MessageTipWindowShow.GlobalTipShow("云损盈单删除失败：" + result.ErrorMsg, TipIconKeys.Fail
                    , null, 3);
                Jalsavan.Sdk.AppService.ConsoleEvent.InvokeQryStopInfoToParent();
            }
            else
            {
                // A successful removal raises the same event that create and modify raise on
                // success.
                Jalsavan.Sdk.AppService.ConsoleEvent.InvokeOnStopOrderCreated();
            }
        }
        #endregion
    }

}

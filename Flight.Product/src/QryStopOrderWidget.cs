/*
 * Lists one broker account's stop orders in a QryStopOrderControl and sends that account's valid
 * orders to the chart as one text message. The message is rebuilt from IStopOrderOpService's
 * valid-order list when an order of the tracked account changes or the chart asks through
 * QryStopInfoToParent. When the main trader changes, the chart's lines are cleared first and the
 * control is switched to the new account. Product class changes from the console are passed on to
 * the control.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Flight.Sdk;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalsavan.Sdk;

namespace Flight.Product
{
    /// <summary>
    /// Lists one broker account's stop-loss/take-profit orders and pushes that account's valid
    /// orders to the chart when they change or the chart asks for them.
    /// </summary>
    public class QryStopOrderWidget : Widget, IDisposable
    {
        /// <summary>
        /// Static, so every widget shares one lock around reading the chart's contract list and
        /// building the message; the send happens outside it.
        /// </summary>
        private static readonly object stopOrderSendLock = new object();
        private QryStopOrderControl _qryControl;
        /// <summary>
        /// Replaced when the main trader changes; used to ignore change notifications from other
        /// accounts.
        /// </summary>
        private BrokerAccount _account;

        public event Action<ConditionStatus, int> SetSelectText;

        public QryStopOrderWidget(BrokerAccount brokerAccount)
        {
            _account = brokerAccount;

            _qryControl = new QryStopOrderControl(QueryConfigsManager.QueryWidgetName.StopOrderWidget.ToString(), null, brokerAccount,
                MultiDataGroupType.Collection);

            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged += TradeCallerManager_MainTraderChanged;
            Content = _qryControl;
            _qryControl.SetSelectText += _qryControl_SetSelectText;
            AppService.GetService<IStopOrderOpService>().StopOrderChanged += StopOrderOp_StopOrderChanged;

            AppService.ConsoleEvent.QryStopInfoToParent += Instance_QryStopInfoToParent;
            AppService.ConsoleEvent.ProductClassChanged += Instance_ProductClassChanged;
            var productClass = TradeHelper.GetDefaultProductClass(brokerAccount.GetCounterType());
            // Only a default class other than Futures is pushed to the control at construction.
            if (productClass != ProductClass.Futures)
            {
                Instance_ProductClassChanged(productClass);
            }
        }

        /// <summary>
        /// Sends the orders on the chart's shown contracts to the chart as stop lines, one
        /// "StopID|Code|StopType|OrderSide|TriggerPx|Volume|OrderType|IsMoNi|Market|DynamicTrackUnit|StopTriggerPriceType"
        /// record each, joined by commas; an empty message clears the chart's lines.
        /// </summary>
        public static void AllStopOrderChanged(List<StopOrderInfo> orderInfos)
        {
            // Nothing is sent when the product type is Invalid or the chart shows no contract, so
            // the clearing message is skipped in those cases too.
            if (ApiController.Instance.ProductType == ProductType.Invalid || UserManager.Current.MainTrendCodeList.Count == 0)
                return;
            string sendMsg;
            lock (stopOrderSendLock)
            {
                List<string> instrumentIdList = UserManager.Current.MainTrendCodeList.Select(x => x.InstrumentId).ToList();
                // A null list yields an empty message; orders are kept only when their Symbol
                // equals one of the chart contracts' InstrumentId values.
                sendMsg = string.Join(",", (orderInfos ?? new List<StopOrderInfo>())
                    .Where(x => instrumentIdList.Contains(x.Symbol)).Select(ToPrivotecString));
            }
            ApiController.Instance.SendAsync(MsgType.StopLineSend, sendMsg);
        }

        private static string ToPrivotecString(StopOrderInfo info)
        {
            Code_F code = new Code_F(info.Symbol);
            // The enum fields are sent as their integer values, and the code and market are
            // converted with Code_F.
            return $"{info.StopID}|{code.GetJALSAVANCode()}|{(int)info.StopType}|{(int)info.OrderSide}|{info.TriggerPx}|{info.Volume}|" +
                $"{(int)info.OrderType}|{CompanyCollection.IsMoNi(info.BrokerAccount)}|{code.GetJALSAVANMarket()}|{info.DynamicTrackUnit}|{(int)info.StopTriggerPriceType}";
        }

        private void _qryControl_SetSelectText(ConditionStatus conditionStatus, int count)
        {
            SetSelectText?.Invoke(conditionStatus, count);
        }

        private void TradeCallerManager_MainTraderChanged(BrokerAccount brokerAccount)
        {
            // The old account's lines leave the chart; the new account's come with its query.
            AllStopOrderChanged(null);
            _account = brokerAccount;
            _qryControl?.ChangeAccount(null, brokerAccount);
        }

        private void Instance_QryStopInfoToParent()
        {
            // Answers the chart's request with every valid order of the current account.
            AllStopOrderChanged(AppService.GetService<IStopOrderOpService>().GetValidOrder(_account));
        }

        private void Instance_ProductClassChanged(ProductClass productClass)
        {
            _qryControl.UpdateProductClass(productClass);
        }

        private void StopOrderOp_StopOrderChanged(BrokerAccount account, StopOrderInfo stopOrder)
        {
            if (account != _account)
            {
                return;
            }
            // Sends the account's whole valid-order list again rather than only the changed order.
            AllStopOrderChanged(AppService.GetService<IStopOrderOpService>().GetValidOrder(account));
        }

        public void Dispose()
        {
            _qryControl.Dispose();
            AppService.GetService<IStopOrderOpService>().StopOrderChanged -= StopOrderOp_StopOrderChanged;
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged -= TradeCallerManager_MainTraderChanged;
            AppService.ConsoleEvent.QryStopInfoToParent -= Instance_QryStopInfoToParent;
            AppService.ConsoleEvent.ProductClassChanged -= Instance_ProductClassChanged;
        }

        /// <summary>
        /// 设置过滤条件
        /// </summary>
        public void SetFilter(ConditionStatus currentStatus)
        {
            _qryControl.SetFilter(currentStatus);
        }
    }
}

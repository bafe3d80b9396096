/*
 * Wraps a condition-order query control as a widget bound to one broker account. The constructor
 * subscribes to trade-caller, condition-order and console events, and Dispose unsubscribes each of
 * them. When the main trader changes, the helper service's order list is cleared, the control
 * re-queries with the new account, and the stored account is replaced. The first Loaded event runs
 * one delayed query, and later changes for the stored account push its valid orders back to the
 * helper service.
 */
using Flight.BusinessModule;
using Flight.Base;
using Flight.Product.Controls;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Flight.Sdk;
using System.Windows.Controls.Primitives;
using Jalsavan.Sdk;
using Privotec.Sdk;

namespace Flight.Product
{
    public class QryCondOrderWidget: Widget,IDisposable
    {
        private QryCondOrderControl _qryControl;
        /// <summary>
        /// Makes the Loaded handler run its query only once, since Loaded can be raised again when
        /// the element re-enters the visual tree.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// This is the account whose changes the widget reacts to. The main-trader handler replaces
        /// it, and the order-change handler compares against it.
        /// </summary>
        private BrokerAccount _account;

        /// <summary>
        /// Re-raised unchanged from the inner control's event of the same name.
        /// </summary>
        public event Action<ConditionStatus, int> SetSelectText;

        public QryCondOrderWidget(BrokerAccount brokerAccount)
        {
            _account = brokerAccount;

            _qryControl = new QryCondOrderControl(QueryConfigsManager.QueryWidgetName.CondOrderWidget.ToString(),null, brokerAccount, 
                MultiDataGroupType.Collection);

            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged += TradeCallerManager_MainTraderChanged;
            Content =_qryControl;
            _qryControl.SetSelectText += _qryControl_SetSelectText;
            this.Loaded += QryCondOrderWidget_Loaded;
            AppService.GetService<ICondiOrderOpService>().CondiOrderChanged += CondiOrderOp_CondiOrderChanged;

            AppService.ConsoleEvent.QryConditionInfoToParent += Instance_QryConditionInfoToParent;
            AppService.ConsoleEvent.ProductClassChanged += Instance_ProductClassChanged;
            // A default product class other than Futures is pushed to the control at once. A
            // Futures default is not forwarded.
            var productClass = TradeHelper.GetDefaultProductClass(brokerAccount.GetCounterType());
            if (productClass != ProductClass.Futures)
            {
                Instance_ProductClassChanged(productClass);
            }
        }

        private void _qryControl_SetSelectText(ConditionStatus conditionStatus, int count)
        {
            SetSelectText?.Invoke(conditionStatus, count);
        }

        private void TradeCallerManager_MainTraderChanged(BrokerAccount brokerAccount)
        {
            // Passing null clears the helper's orders before the new account's query runs.
            AppService.GetService<IConditionInteractHelperService>().ConditionOrderChanged(null);
            // This call is not awaited, so _account and ChangeAccount are updated while the query
            // may still be running.
            _qryControl.QryCondiOrder(ConditionStatus.全部, brokerAccount).ConfigureAwait(false);
            _account = brokerAccount;
            _qryControl?.ChangeAccount(null,brokerAccount);
        }

        private void Instance_QryConditionInfoToParent()
        {
            List<CondiOrderInfo> condiOrderInfos = AppService.GetService<ICondiOrderOpService>().GetValidOrder(_account);
            AppService.GetService<IConditionInteractHelperService>().ConditionOrderChanged(condiOrderInfos);
        }

        private void Instance_ProductClassChanged(ProductClass productClass)
        {
            _qryControl.UpdateProductClass(productClass);
        }

        private async void QryCondOrderWidget_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded == false)
            {
                _isLoaded = true;
                // The first query waits a fixed 5.5 seconds after the first load.
                await System.Threading.Tasks.Task.Delay(5500);

                await _qryControl.QryCondiOrder(ConditionStatus.全部, _account).ConfigureAwait(false);
            }
        }

        private void CondiOrderOp_CondiOrderChanged(BrokerAccount account, CondiOrderInfo condiOrder)
        {
            // Changes reported for any other account leave the helper's list untouched.
            if (account != _account)
            {
                return;
            }

            AppService.GetService<IConditionInteractHelperService>().ConditionOrderChanged(AppService.GetService<ICondiOrderOpService>().GetValidOrder(account));
        }

        public void Dispose()
        {
            _qryControl.Dispose();
            // The services hold these handlers, so skipping Dispose keeps the widget reachable and
            // still reacting.
            AppService.GetService<ICondiOrderOpService>().CondiOrderChanged -= CondiOrderOp_CondiOrderChanged;
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged -= TradeCallerManager_MainTraderChanged;
            AppService.ConsoleEvent.QryConditionInfoToParent -= Instance_QryConditionInfoToParent;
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

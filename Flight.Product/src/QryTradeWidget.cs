/*
 * Hosts a trade query control inside a widget for one broker account and keeps it in step with two
 * app-wide events: product-class changes and main-trader changes. The constructor builds the
 * control, subscribes to both events and may push an initial product class; Dispose must run to
 * undo those subscriptions.
 */
using Flight.Product.Controls;
using System;
using System.Windows.Controls;
using Jalsavan.Sdk;
using static Flight.BusinessModule.QueryConfigsManager;
using Flight.BusinessModule;
using Flight.Base;
using Privotec.Interface;

namespace Flight.Product
{
    internal class QryTradeWidget : Controls.Widget,IDisposable
    {
        QryTradeControl _qryControl;
        private BrokerAccount _account;

        public QryTradeWidget(BrokerAccount brokerAccount)
        {
            _account = brokerAccount;
            _qryControl = new QryTradeControl(QueryWidgetName.TradeWidget.ToString(), null, _account, MultiDataGroupType.Detail);
            this.Content = _qryControl;
            AppService.ConsoleEvent.ProductClassChanged += Instance_ProductClassChanged;
            Jalsavan.Sdk.AppService.GetService<ITradeCallerManagerService>().MainTraderChanged += TradeCallerManager_MainTraderChanged;
            var pClass = Flight.BusinessModule.TradeHelper.GetDefaultProductClass(brokerAccount.GetCounterType());
            // A non-Futures default is pushed to the control here, while for Futures no update
            // call is made at construction.
            if (pClass != Flight.Base.ProductClass.Futures)
            {
                Instance_ProductClassChanged(pClass);
            }
        }


        private void TradeCallerManager_MainTraderChanged(BrokerAccount brokerAccount)
        {
            // The account switch is queued on the widget's dispatcher, so the control is changed
            // on its own thread whichever thread raised the event.
            this.Dispatcher.InvokeAsync(() =>
            {
                _account = brokerAccount;
                _qryControl.ChangeAccount(null, brokerAccount);
            });
        }

        private void Instance_ProductClassChanged(ProductClass pClass)
        {
            _qryControl.UpdateProductClass(pClass);
        }

        public void Dispose()
        {
            // Unsubscribing before disposing the control stops the shared services from calling
            // into this widget once its control is gone.
            AppService.ConsoleEvent.ProductClassChanged -= Instance_ProductClassChanged;
            Jalsavan.Sdk.AppService.GetService<ITradeCallerManagerService>().MainTraderChanged -= TradeCallerManager_MainTraderChanged;
            _qryControl.Dispose();
        }

        public void SetShowType(ShowType showType)
        {
            _qryControl.SetShowType(showType);
        }
    }

}

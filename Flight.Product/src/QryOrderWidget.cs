/*
 * Hosts a QryOrderControl that lists orders for one broker account and keeps it in step with
 * application events. The constructor subscribes to main-trader and product-class changes and
 * relays the control's filter-count event through SetSelectText. Dispose removes both service
 * subscriptions and disposes the control.
 */
using System;
using Jalsavan.Sdk;
using Privotec.Interface;
using Privotec.Util;
using System.Windows;
using Privotec.CompositeControl;
using System.Windows.Controls;
using Flight.Product.Controls;
using System.Windows.Markup;
using Flight.BusinessModule;
using Flight.Base;
using Privotec.Interface.Rpc;

namespace Flight.Product
{
    class QryOrderWidget : Widget, IDisposable
    {
        public event Action<FilterType, int> SetSelectText;
        private Flight.Base.BrokerAccount _account;
        /// <summary>
        /// The control starts on the given account in collection mode. A default product class
        /// other than Futures is applied at once, while a Futures default triggers no initial
        /// update.
        /// </summary>
        public QryOrderWidget(Flight.Base.BrokerAccount brokerAccount)
        {
            this._account = brokerAccount;
            this._qryControl = new QryOrderControl(QueryConfigsManager.QueryWidgetName.OrderWidget.ToString(), null,this._account,MultiDataGroupType.Collection);

            var tradeCallerManage = AppService.GetService<ITradeCallerManagerService>();
            tradeCallerManage.MainTraderChanged += this.TradeCallerManager_MainTraderChanged;
            this.Content = this._qryControl;
            this._qryControl.SetSelectText += this._qryControl_SetSelectText;
            AppService.GetService<IConsoleEventService>().ProductClassChanged += this.Instance_ProductClassChanged;
            var doubleproductClass= TradeHelper.GetDefaultProductClass(brokerAccount.GetCounterType());
            if (doubleproductClass!=ProductClass.Futures)
            {
                Instance_ProductClassChanged(doubleproductClass);
            }
            

        }

        private void TradeCallerManager_MainTraderChanged(BrokerAccount brokerAccount)
        {
            // The update is queued on the widget's Dispatcher, so the account field and the
            // control change both run on the UI thread, whichever thread raises the event.
            this.Dispatcher.InvokeAsync(() =>
            {
                this._account = brokerAccount;
                this._qryControl.ChangeAccount(null,brokerAccount);
            });
        }

        /// <summary>
        /// Dispose unhooks the same two service events the constructor subscribed, so the services
        /// stop calling into a disposed control.
        /// </summary>
        public void Dispose()
        {
            AppService.GetService<IConsoleEventService>().ProductClassChanged -= this.Instance_ProductClassChanged;
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged -= this.TradeCallerManager_MainTraderChanged;
            this._qryControl.Dispose();
        }

        private void _qryControl_SetSelectText(FilterType filterType, int count)
        {
            // Forwards the filter type and count unchanged; with no subscribers, the
            // null-conditional call does nothing.
            this.SetSelectText?.Invoke(filterType,count);
        }

        private void Instance_ProductClassChanged(ProductClass productClass)
        {
            this._qryControl.UpdateProductClass(productClass);
        }

        private QryOrderControl _qryControl;
        public void SetFilter(FilterType filterType)
        {
            this._qryControl.SetFilter(filterType);
        }
    }
}

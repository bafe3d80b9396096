/*
 * Hosts a stock option order query control as the widget's content, created for the main broker
 * account. Two service events drive it: a change of main trader switches the control's account on
 * the UI dispatcher, and a product class change passes Stock or StockOption through to the
 * control. Filter requests go down to the control, and selection counts come back up through
 * SetSelectText. Dispose unsubscribes both events before disposing the control.
 */
using Flight.Base;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using System;
using System.Windows.Controls;

namespace Flight.Product
{
    internal class StockOptionQryOrderWidget : Controls.Widget, IDisposable
    {
        private StockOptionQryOrderControl _qryControl;
        public event Action<FilterType, int> SetSelectText;
        public StockOptionQryOrderWidget()
        {
            _qryControl = new StockOptionQryOrderControl(Flight.BusinessModule.QueryConfigsManager.QueryWidgetName.StockOptionOrderWidget.ToString(), null, Jalsavan.Sdk.AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount(), MultiDataGroupType.Collection, null);
            Jalsavan.Sdk.AppService.GetService<IStockOptionTradeCallerManagerService>().StockOptionMainTraderChanged += StockOptionTradeCallerManager_MainTraderChanged;

            this.Content = _qryControl;

            _qryControl.SetSelectText += _qryControl_SetSelectText;

            Jalsavan.Sdk.AppService.GetService<IConsoleEventService>().StockOptionProductClassChanged += Instance_StockOptionProductClassChanged;
        }

        private void StockOptionTradeCallerManager_MainTraderChanged(BrokerAccount brokerAccount)
        {
            // The event can report any account, so only the one the service currently returns as
            // main is applied.
            if (brokerAccount != Jalsavan.Sdk.AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount())
                return;

            // The account switch is queued on the widget's dispatcher, so the control is updated
            // on its UI thread whichever thread raised the event.
            this.Dispatcher.InvokeAsync(() =>
            {
                _qryControl.ChangeAccount(null, brokerAccount);
            });
        }
        private void _qryControl_SetSelectText(FilterType filterType, int count)
        {
            SetSelectText?.Invoke(filterType, count);
        }

        private void Instance_StockOptionProductClassChanged(ProductClass productClass)
        {
            // Other product classes are ignored and leave the control's current class unchanged.
            if (productClass != ProductClass.StockOption && productClass != ProductClass.Stock)
                return;

            _qryControl.UpdateProductClass(productClass);
        }

        public void Dispose()
        {
            // The service events hold references to these handlers, which would keep this widget
            // alive until they are removed.
            Jalsavan.Sdk.AppService.GetService<IConsoleEventService>().StockOptionProductClassChanged -= Instance_StockOptionProductClassChanged;
            Jalsavan.Sdk.AppService.GetService<IStockOptionTradeCallerManagerService>().StockOptionMainTraderChanged -= StockOptionTradeCallerManager_MainTraderChanged;
            _qryControl.Dispose();
        }

        public void SetFilter(FilterType filterType)
        {
            _qryControl.SetFilter(filterType);
        }
    }
}

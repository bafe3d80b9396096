/*
 * Hosts a StockOptionQryTradeControl that uses the built-in StockOptionTradeWidget config key and
 * starts on the main stock-option broker account. It forwards console product-class changes and
 * main-trader changes to that control. Product classes other than Options and Futures are ignored.
 * Trader changes are applied on the dispatcher only when the account is still the current main
 * account. Dispose unhooks both service events and disposes the control.
 */
using Flight.API;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using System;
using System.Windows;
using Jalsavan.Sdk;

namespace Flight.Product
{
    class StockOptionQryTradeWidget : Widget, IDisposable
    {
        private StockOptionQryTradeControl _qryControl = null;
        public StockOptionQryTradeWidget()
        {
            _qryControl = new StockOptionQryTradeControl(Flight.BusinessModule.QueryConfigsManager.QueryWidgetName.StockOptionTradeWidget.ToString(),
                null,
                AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount(),
                MultiDataGroupType.Detail,
                null);
            this.Content = _qryControl;
            var consoleEventService = AppService.GetService<IConsoleEventService>();
            consoleEventService.StockOptionProductClassChanged += Instance_ProductClassChanged;
            var stockOptionTradeCallerManagerService = AppService.GetService<IStockOptionTradeCallerManagerService>();
            stockOptionTradeCallerManagerService.StockOptionMainTraderChanged += StockOptionTradeCallerManager_StockOptionMainTraderChanged;
        }
        /// <summary>
        /// Compares the account with a fresh GetMainBrokerAccount result so that changes for any
        /// other account are dropped, and passes a null group to ChangeAccount.
        /// </summary>
        void StockOptionTradeCallerManager_StockOptionMainTraderChanged(Flight.Base.BrokerAccount brokerAccount)
        {
            var stockOptionTradeCallerManagerService = AppService.GetService<IStockOptionTradeCallerManagerService>();
            if (brokerAccount != stockOptionTradeCallerManagerService.GetMainBrokerAccount())
                return;
            Dispatcher.InvokeAsync(() =>
            {
                _qryControl.ChangeAccount(null, brokerAccount);
            });
        }
        private void Instance_ProductClassChanged(Flight.Base.ProductClass productClass)
        {
            if (productClass != Flight.Base.ProductClass.Options
                && productClass != Flight.Base.ProductClass.Futures)
                return;
            _qryControl.UpdateProductClass(productClass);
        }
        /// <summary>
        /// Unhooks the same two handlers the constructor attached, then disposes the control.
        /// </summary>
        public void Dispose()
        {
            var consoleEventService = AppService.GetService<IConsoleEventService>();
            consoleEventService.StockOptionProductClassChanged -= Instance_ProductClassChanged;
            var stockOptionTradeCallerManagerService = AppService.GetService<IStockOptionTradeCallerManagerService>();
            stockOptionTradeCallerManagerService.StockOptionMainTraderChanged -= StockOptionTradeCallerManager_StockOptionMainTraderChanged;
            _qryControl.Dispose();
        }
        public void SetShowType(Flight.Product.ShowType showType)
        {
            _qryControl.SetShowType(showType);
        }
    }
}

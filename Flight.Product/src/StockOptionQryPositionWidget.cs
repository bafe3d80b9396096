/*
 * Shows a stock-option position query control above an open-order widget in a three-row grid, with
 * a 2-pixel splitter between them, and keeps the lower row's height in StockOptionUserManager. The
 * constructor subscribes to account, product-class and position events from application services.
 * The handlers drop events that are not for the main broker account and pass the rest to a
 * PrivotecClientPosSender or to the query control. Dispose removes those service subscriptions and
 * disposes the query control, so the services stop holding handlers on this widget.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using Flight.Sdk;
using Flight.Product.Controls;
using Flight.Base;
using Privotec.UI.Controls;
using Privotec.UI;
using Jalsavan.Sdk;
using Privotec.Util;
using static Flight.BusinessModule.QueryConfigsManager;
using Privotec.Interface;
using Privotec.Interface.Rpc;
namespace Flight.Product
{
    class StockOptionQryPositionWidget : Widget, IDisposable
    {
        private StockOptionQryPositionControl _qryControl;
        private StockOptionQryOpenOrderWidget orderWidget;
        private PrivotecClientPosSender _posSender;
        private ProductClass _productClass;
        private Grid _mainGrid;
        public StockOptionQryPositionWidget()
        {
            orderWidget = new StockOptionQryOpenOrderWidget(QueryWidgetName.StockOptionOpenOrderWidget.ToString());
            orderWidget.VerticalAlignment = VerticalAlignment.Stretch;
            _productClass = ProductClass.Options;
            _mainGrid = new Grid();
            AppService.GetService<IStockOptionTradeCallerManagerService>().StockOptionMainTraderChanged += StockOptionTradeCallerManager_MainTraderChanged;
            _qryControl = new StockOptionQryPositionControl(QueryWidgetName.StockOptionPositionWidget.ToString(), null, AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount(), MultiDataGroupType.Detail);
            _mainGrid.SetBackgroundKey(BrushKeys.F1);
            // Star rows split the space left after the 2-pixel splitter in a 3 : 2.5 ratio; for
            // example, a 552-pixel grid gives 300 pixels to the query control and 250 to the order
            // widget.
            _mainGrid.AddRows(new GridLength(3, GridUnitType.Star), new GridLength(2, GridUnitType.Pixel), new GridLength(2.5, GridUnitType.Star));
            GridSplitter gridSplitter = new GridSplitter()
            {
                Height = 2,
                HorizontalAlignment = HorizontalAlignment.Stretch,
            };
            gridSplitter.SetResourceReference(GridSplitter.BackgroundProperty, BrushKeys.L1);
            _mainGrid.AddChildFLight(_qryControl, 0, 0);
            _mainGrid.AddChildFLight(gridSplitter, 0, 1);
            _mainGrid.AddChildFLight(orderWidget, 0, 2);
            // This must come after AddRows, because it indexes RowDefinitions[2]; a saved value
            // replaces the star height with a fixed pixel height.
            LoadRowHeight();
            orderWidget.ClickTitle += OrderWidget_ClickTitle;
            orderWidget.SizeChanged += OrderWidget_SizeChanged;
            this.Content = _mainGrid;
            _qryControl.LinkMainCode();

            // Removing the handler before adding it leaves this instance attached at most once.
            AppService.GetService<IConsoleEventService>().StockOptionProductClassChanged -= Instance_StockOptionProductClassChanged;
            AppService.GetService<IConsoleEventService>().StockOptionProductClassChanged += Instance_StockOptionProductClassChanged;
            _posSender = new PrivotecClientPosSender();

            this.IsVisibleChanged += QryPositionWidget_IsVisibleChanged;
            // The sender's own methods are attached directly, so these events reach it without
            // going through this widget.
            AppService.GetService<IConsoleEventService>().QryPositionInfoToParent += _posSender.AllPositionChanged; ;
            AppService.GetService<IConsoleEventService>().PositionToSmallWindow += _posSender.SendPositionToSmallWindow;
            AppService.GetService<ITradeDataCenterService>().PositionUpdatedNotify += Instance_PositionUpdatedNotify;
            AppService.GetService<ITradeDataCenterService>().PositionProfitUpdated += Instance_PositionProfitUpdated;
        }

        private void OrderWidget_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Every size change of the order widget is saved, including splitter drags and
            // title-click toggles.
            SaveRowHeight();
        }

        private void SaveRowHeight()
        {
            StockOptionUserManager.OrderWidgetHeight = _mainGrid.RowDefinitions[2].ActualHeight;
        }
        private void LoadRowHeight()
        {
            // NaN means no height has been saved, so the row keeps its star default.
            if(!double.IsNaN(StockOptionUserManager.OrderWidgetHeight))
            { 
                _mainGrid.RowDefinitions[2].Height = new GridLength(StockOptionUserManager.OrderWidgetHeight);
            }
        }

        private void StockOptionTradeCallerManager_MainTraderChanged(BrokerAccount brokerAccount)
        {
            // Trader changes for any account other than the current main account are ignored.
            if (brokerAccount != AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount())
            {
                return;
            }
            // The query control is updated on this widget's dispatcher thread.
            Dispatcher.InvokeAsync(() =>
            {
                _qryControl?.ChangeAccount(null, brokerAccount);
                return;
            });
        }

        private void Instance_PositionUpdatedNotify(BrokerAccount account, List<PositionInfo> positions)
        {
            if (account != AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount())
            {
                return;
            }
            _posSender.AllPositionChanged();
        }
        private void Instance_PositionProfitUpdated(string symbol, List<PositionInfo> positions)
        {
            // This continues only when at least one position belongs to the main account, and then
            // forwards the whole list, including positions for other accounts.
            if (positions.FindAll(x => { return x.BrokerAccount == AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount(); }).Count == 0)
            {
                return;
            }
            _posSender.SinglePositionChanged(symbol, positions, true);
        }
        private void OrderWidget_ClickTitle()
        {
            // This toggles the order area. A row taller than 20 collapses to a 20-pixel strip, and
            // anything else expands to the grid's full height. A never-resized star row has Value
            // 2.5, so its first click expands it.
            if (_mainGrid.RowDefinitions[2].Height.Value > 20)
            {
                _mainGrid.RowDefinitions[2].Height = new GridLength(20);
            }
            else
            {
                _mainGrid.RowDefinitions[2].Height = new GridLength(_mainGrid.ActualHeight);
            }
        }
        private void Instance_StockOptionProductClassChanged(ProductClass productClass)
        {
            // Only Stock and Options are taken; other classes leave the current class and the
            // control unchanged.
            if (productClass != ProductClass.Stock && productClass != ProductClass.Options)
            {
                return;
            }
            _productClass = productClass;
            _qryControl.UpdateProductClass(productClass);
        }

        private void QryPositionWidget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // On becoming visible, positions are pushed again, but only when the current account
            // has any.
            if ((bool)e.NewValue && AppService.GetService<ITradeDataCenterService>().GetPositionInfos(GetCurrentBrokerAccount()).Count > 0)
            {
                _posSender.AllPositionChanged();
            }
        }

        private BrokerAccount GetCurrentBrokerAccount()
        {
            // Stock mode uses the stock account paired with the main account; every other class
            // uses the main account itself.
            if (_productClass == ProductClass.Stock)
            {
                return AppService.GetService<IStockOptionTradeCallerManagerService>().GetStockBrokerAccount(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount());
            }
            else
            {
                return AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount();
            }
        }

        public void Dispose()
        {
            // These are the constructor's service subscriptions, removed in turn.
            AppService.GetService<IConsoleEventService>().QryPositionInfoToParent -= _posSender.AllPositionChanged;
            AppService.GetService<IConsoleEventService>().PositionToSmallWindow -= _posSender.SendPositionToSmallWindow;
            AppService.GetService<ITradeDataCenterService>().PositionProfitUpdated -= Instance_PositionProfitUpdated;
            AppService.GetService<ITradeDataCenterService>().PositionUpdatedNotify -= Instance_PositionUpdatedNotify;
            AppService.GetService<IConsoleEventService>().StockOptionProductClassChanged -= Instance_StockOptionProductClassChanged;
            AppService.GetService<IStockOptionTradeCallerManagerService>().StockOptionMainTraderChanged -= StockOptionTradeCallerManager_MainTraderChanged;
            _qryControl.Dispose();
        }

        public void SetShowType(ShowType showType)
        {
            // This passes straight through to the query control.
            _qryControl.SetShowType(showType);
        }
    }
}

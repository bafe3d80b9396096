/*
 * Stacks a position query control above an open-order widget in a three-row grid with a splitter
 * between them, and keeps the position control's account and product-class filter in step with
 * application events. The constructor subscribes to trader, console, trade-data and view-mode
 * events. Position changes for the widget's own account are forwarded to a
 * PrivotecClientPosSender. Variety information flows both ways: TradeViewContext maps positions to
 * varieties through GetVarietyCode, and the control's variety-source event is relayed outward.
 * Dispose detaches the subscribed handlers and disposes the position control.
 */
using System.Collections.Generic;
using Flight.BusinessModule;
using Flight.Product.Controls;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Privotec.UI;
using Privotec.UI.Controls;
using Flight.Base;
using static Flight.BusinessModule.QueryConfigsManager;
using Jalsavan.Sdk;
using Privotec.Interface;
using Flight.Sdk;
using Privotec.Interface.Rpc;
using Privotec.BusinessModule;

namespace Flight.Product
{
    /// <summary>
    /// 持仓组件
    /// </summary>
    class QryPositionWidget : Widget,IDisposable
    {
        /// <summary>
        /// Created at field initialization and placed in the bottom grid row; its title click
        /// toggles that row's height.
        /// </summary>
        QryOpenOrderWidget orderWidget = new QryOpenOrderWidget(QueryWidgetName.OpenOrderWidget.ToString()) {VerticalAlignment = VerticalAlignment.Stretch};
        Grid _mainGrid = new Grid();
        private QryPositionControl _qryControl;
        private PrivotecClientPosSender _posSender;
        private BrokerAccount _account;
        private System.Windows.Controls.GridSplitter _gridSplitter;

        public QryPositionWidget(BrokerAccount brokerAccount)
        {
            _account = brokerAccount;
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged += TradeCallerManager_MainTraderChanged;
            _qryControl = new QryPositionControl(QueryWidgetName.PositionWidget.ToString(), null, _account, MultiDataGroupType.Detail, null);
            // The shared TradeViewContext uses this widget's GetVarietyCode to map a position to
            // its variety code.
            TradeViewContext.Current.SetVarietySelector(GetVarietyCode);
            _qryControl.VarietySourceChanged += OnVarietySourceChanged;
            // 应用当前交易模式的商品类别过滤器
            _qryControl.SetPositionFilter(TradeViewContext.Current.ProductClassFilter);

            _mainGrid.SetBackgroundKey(BrushKeys.F1);
            // Positions get 3 star parts, the splitter a fixed 2 pixels and orders 2.5 star parts;
            // with 552 pixels of height, 550 are shared as 5.5 parts of 100, giving 300 and 250.
            _mainGrid.AddRows(new GridLength(3, GridUnitType.Star),
                new GridLength(2, GridUnitType.Pixel), new GridLength(2.5, GridUnitType.Star));
            _gridSplitter = new GridSplitter { Height = 2, HorizontalAlignment = HorizontalAlignment.Stretch };
            _gridSplitter.SetResourceReference(GridSplitter.BackgroundProperty, BrushKeys.L1);
            _mainGrid.AddChildFLight(_qryControl, 0, 0, 1, 1);
            _mainGrid.AddChildFLight(_gridSplitter, 0, 1, 1, 1);
            _mainGrid.AddChildFLight(orderWidget, 0, 2, 1, 1);
            orderWidget.ClickTitle += OrderWidget_ClickTitle;


            this.Content = _mainGrid;
            //执行关联主合约操作
            _qryControl.LinkMainCode();

            // Removing before adding keeps this handler from being attached twice for the same
            // instance.
            AppService.ConsoleEvent.ProductClassChanged -= Instance_ProductClassChanged;
            AppService.ConsoleEvent.ProductClassChanged += Instance_ProductClassChanged;
            _posSender = new PrivotecClientPosSender();
            Loaded += QryPositionWidget_Loaded;
            // 当持仓组件重新显示时，重新发送持仓信息，确保新组件能收到数据（必须订阅！）
            IsVisibleChanged += QryPositionWidget_IsVisibleChanged;


            // These subscriptions route console requests and data-center position and profit
            // updates to the sender.
            AppService.ConsoleEvent.QryPositionInfoToParent += _posSender.AllPositionChanged;
            AppService.ConsoleEvent.PositionToSmallWindow += _posSender.SendPositionToSmallWindow;
            AppService.TradeDataCenter.PositionUpdatedNotify += Instance_PositionUpdatedNotify;
            AppService.TradeDataCenter.PositionProfitUpdated += Instance_PositionProfitUpdated;
            // 监听交易视图模式变更事件
            TradeViewContext.Current.ViewModeChanged += OnViewModeChanged;
        }

        /// <summary>
        /// 视图模式变更时刷新持仓显示
        /// </summary>
        private void OnViewModeChanged(TradeViewMode mode)
        {
            Dispatcher.InvokeAsync(() =>
            {
                _qryControl.SetPositionFilter(TradeViewContext.Current.ProductClassFilter);
                _qryControl.RefreshData();
            });
        }

        private void QryPositionWidget_Loaded(object sender, RoutedEventArgs e)
        {
            //修改初始化商品类型未置灰的问题
            //统一为TradeHelper封装的GetDefaultProductClass，不再直接调用AccountConfiguration导致构造与更新时机不一致产生问题
            var pc = TradeHelper.GetDefaultProductClass(_account.GetCounterType(), (Code_F)null);
            // When the default is All, nothing changes; any other class is applied as if a
            // product-class change event had arrived.
            if (pc != ProductClass.All)
                Instance_ProductClassChanged(pc);
        }

        private void TradeCallerManager_MainTraderChanged(BrokerAccount brokerAccount)
        {
            // The account swap and the control update run on the widget's dispatcher.
            Dispatcher.InvokeAsync(new Action(() =>
            {
                _account = brokerAccount;
                _qryControl?.ChangeAccount(null, brokerAccount);
            }));
        }

        private void OrderWidget_ClickTitle()
        {
            // The initial 2.5-star row has a Value of 2.5, which is not above 20, so the first
            // click sets the row to the grid's full actual height, for example 600 pixels. The
            // next click sees 600 > 20 and collapses the row to 20 pixels.
            if (_mainGrid.RowDefinitions[2].Height.Value > 20)
            {
                _mainGrid.RowDefinitions[2].Height = new GridLength(20);
            }
            else
            {
                _mainGrid.RowDefinitions[2].Height = new GridLength(_mainGrid.ActualHeight);
            }
        }

        private void Instance_ProductClassChanged(ProductClass productClass)
        {
            // Both branches reapply the current filter; only unmerged mode also switches the
            // control's product class.
            if (TradeViewContext.Current.IsMergedMode)
            {
                // 合并视图模式下不切换合约视图区域，持仓显示由 ViewModeChanged 事件统一管理
                _qryControl.SetPositionFilter(TradeViewContext.Current.ProductClassFilter);
            }
            else
            {
                _qryControl.UpdateProductClass(productClass);
                _qryControl.SetPositionFilter(TradeViewContext.Current.ProductClassFilter);
            }
        }

        /// <summary>
        /// 当组件重新显示时，重新发送持仓信息到父窗口
        /// </summary>
        private void QryPositionWidget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // 组件变为可见时
            if ((bool)e.NewValue)
            {
                // The positions are resent only when this account has at least one position.
                var positionList = AppService.TradeDataCenter.GetPositionInfos(_account);
                if (positionList.Count > 0)
                {
                    _posSender.AllPositionChanged();
                }
            }
        }

        private void Instance_PositionProfitUpdated(string symbol, List<PositionInfo> positions)
        {
            // The update is skipped unless at least one position belongs to this widget's account.
            // When it is not skipped, the full list is passed on unfiltered.
            if (positions.FindAll(x => x.BrokerAccount == this._account).Count == 0) return;

            _posSender.SinglePositionChanged(symbol, positions, true);
        }

        private void Instance_PositionUpdatedNotify(BrokerAccount account, List<PositionInfo> positions)
        {
            // Updates for other accounts are ignored.
            if (account != this._account)
                return;

            _posSender.AllPositionChanged();
        }

        private void OnVarietySourceChanged(List<PositionInfo> positions)
        {
            // Relays the position control's event to this widget's own subscribers.
            VarietySourceChanged?.Invoke(positions);
        }

        public event Action<List<PositionInfo>> VarietySourceChanged;

        private string GetVarietyCode(PositionInfo pos)
        {
            // A null position or a blank symbol yields an empty string rather than being parsed as
            // a code.
            if (pos == null || string.IsNullOrWhiteSpace(pos.Symbol))
                return string.Empty;

            var code = new Code_F(pos.Symbol);
            return code.GetVarietyCode();
        }

        public void ApplyVarietyFilter(HashSet<string> varieties, bool selectAll)
        {
            // The shared selection is updated first so the refresh sees the new varieties.
            TradeViewContext.Current.UpdateVarietySelection(varieties, selectAll);
            _qryControl.RefreshData();
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Unsubscribes the handlers attached in the constructor through the service
            // interfaces, then disposes the control.
            AppService.GetService<IConsoleEventService>().QryPositionInfoToParent -= _posSender.AllPositionChanged;
            AppService.GetService<IConsoleEventService>().PositionToSmallWindow -= _posSender.SendPositionToSmallWindow;
            AppService.GetService<ITradeDataCenterService>().PositionProfitUpdated -= Instance_PositionProfitUpdated;
            AppService.GetService<ITradeDataCenterService>().PositionUpdatedNotify -= Instance_PositionUpdatedNotify;
            AppService.GetService<IConsoleEventService>().ProductClassChanged -= Instance_ProductClassChanged;
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged -= TradeCallerManager_MainTraderChanged;
            TradeViewContext.Current.ViewModeChanged -= OnViewModeChanged;
            _qryControl.VarietySourceChanged -= OnVarietySourceChanged;

            _qryControl.Dispose();
        }

        /// <summary>
        /// 设置显示方式
        /// </summary>
        /// <param name="showType"></param>
        public void SetShowType(ShowType showType)
        {
            _qryControl.SetShowType(showType);
        }

        public void UpdateProductClass(ProductClass productClass)
        {
            // Unlike the event handler, this does not reapply the view context's filter.
            _qryControl.UpdateProductClass(productClass);
        }

        /// <summary>
        /// 设置持仓过滤器（用于按商品类别过滤显示）
        /// </summary>
        public void SetPositionFilter(IPositionFilter filter)
        {
            _qryControl.SetPositionFilter(filter);
        }
    }
}

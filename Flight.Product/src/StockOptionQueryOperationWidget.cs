/*
 * Hosts the stock-option query tabs (positions, exercise, orders, trades, funds and contracts) in
 * one WidgetContainer. It puts a matching filter menu in the container's right header for the
 * position, order and trade tabs. Product-class change events from the console service show or
 * hide tabs and send the view back to the first tab. Main-account changes re-run that same logic.
 * The right menus are created lazily and reused, and they switch between radio and combo-box
 * layout depending on the header width. Dispose must be called to detach the two service
 * subscriptions made in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flight.BusinessModule;
using Flight.Product.Controls;
using System.Windows.Controls;
using Jalsavan.Sdk;
using Flight.Sdk;
using System.Windows;
using System.Windows.Media;
using Flight.Base;
using Privotec.UI;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;

namespace Flight.Product
{
  public  class StockOptionQueryOperationWidget: Flight.Product.Controls.Widget, IDisposable
    {
        /// <summary>
        /// Each query widget is created once with the host and stays in its tab for the host's
        /// lifetime.
        /// </summary>
        private StockOptionQryOrderWidget orderWidget = new StockOptionQryOrderWidget() { HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch };
        private StockOptionQryPositionWidget positionWidget = new  StockOptionQryPositionWidget() { HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch };
        private StockOptionQryExecOrderWidget StockOptionQryExecOrderWidget = new StockOptionQryExecOrderWidget(QueryConfigsManager.QueryWidgetName.StockOptionExecOrderWidget.ToString()) { HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch };
        private StockOptionQryTradeWidget tradeWidget = new StockOptionQryTradeWidget() { HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch };
        private StockOptionQryAssetWidget assetWidget = new StockOptionQryAssetWidget() { HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch };
        private StockOptionQryContractWidget contractWidget = new StockOptionQryContractWidget(QueryConfigsManager.QueryWidgetName.StockOptionContractWidget.ToString()) { HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch };

        /// <summary>
        /// Kept as fields so Instance_ProductClassChanged can toggle their visibility directly.
        /// </summary>
        private TabItemAnimation tabAsset;
        private TabItemAnimation tabContract;

        private WidgetContainer mainContainer = new WidgetContainer();
        /// <summary>
        /// Holder placed in the container's right header; its Child is swapped to the menu of the
        /// selected tab, or cleared.
        /// </summary>
        private   Border borderSelect = new Border();

        /// <summary>
        /// Created on first use by the matching Create method; null until that tab has been
        /// selected once.
        /// </summary>
        private QuerySelectControl qscPosition;
        private QuerySelectControl qscOrder;
        private QuerySelectControl qscTrade;

        /// <summary>
        /// Header of the tab last reported to CBAS; it starts empty, so the first selection is
        /// always reported.
        /// </summary>
        private string selectedTabItem= "";

        /// <summary>
        /// 当前的品种类型
        /// </summary>
        private ProductClass _currentProductClass = Base.ProductClass.StockOption;
        public StockOptionQueryOperationWidget()
        {

            // The order of these Add calls is relied on: Instance_ProductClassChanged finds the
            // exercise tab as Items[1], so inserting a tab before it would toggle the wrong one.
            TabItemAnimation tabPostion = new TabItemAnimation("持仓", positionWidget, this.mainContainer);
            this.mainContainer.Items.Add(tabPostion);

            TabItemAnimation tabExec = new TabItemAnimation("行权", StockOptionQryExecOrderWidget, this.mainContainer);
            this.mainContainer.Items.Add(tabExec);
            TabItemAnimation tabOrder = new TabItemAnimation("委托", orderWidget, this.mainContainer);
            this.mainContainer.Items.Add(tabOrder);
            TabItemAnimation tabTrade = new TabItemAnimation("成交", tradeWidget, this.mainContainer);
            this.mainContainer.Items.Add(tabTrade);

            this.tabAsset = new TabItemAnimation("资金", assetWidget, this.mainContainer);
            this.mainContainer.Items.Add(tabAsset);

            this.tabContract = new TabItemAnimation("合约", contractWidget, this.mainContainer);
            this.mainContainer.Items.Add(tabContract);


            this.Content = mainContainer;

            // Subscribed before the first product-class call below, so the tab reset inside that
            // call goes through the selection handler.
            this.mainContainer.SelectionChanged += MainContainer_SelectionChanged;

            //订阅产品类型改变事件
            AppService.GetService<IConsoleEventService>().StockOptionProductClassChanged += Instance_ProductClassChanged;

            //主动调用一次
            Instance_ProductClassChanged(ProductClass.StockOption);

            mainContainer.RightSettingContent = borderSelect;


            //右侧尺寸变化事件
            this.mainContainer.RightHeaderWidthChanged += MainContainer_RightHeaderWidthChanged;

            AppService.GetService<IStockOptionTradeCallerManagerService>().StockOptionMainTraderChanged += StockOptionTradeCallerManager_MainTraderChanged;

        }


        /// <summary>
        /// 股票期权账户改变事件
        /// </summary>
        /// <param name="brokerAccount"></param>
        private void StockOptionTradeCallerManager_MainTraderChanged(Flight.Base.BrokerAccount brokerAccount)
        {

            // Events for any account other than the current main account are ignored.
            if (brokerAccount != AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount())
            {
                return ;
            }
            RefreshUI();
        }



        /// <summary>
        /// 刷新界面
        /// </summary>
        private void RefreshUI()
        {
            // Re-applying the stored product class redoes the tab visibility and moves the view
            // back to the first tab.
            Instance_ProductClassChanged(_currentProductClass);
        }

      
        #region 右侧菜单尺寸变化改变事件

        private void MainContainer_RightHeaderWidthChanged(double oriWidth, double newWidth)
        {
            // Only the new width is used; the old one is ignored.
            this.SetControlType(newWidth);
        }


        private void SetControlType(double rightWidth)
        {
            // Only the menu currently shown is resized. When no menu is shown and qscPosition has
            // not been created yet, null equals null and the first branch matches; the ?. makes
            // that a no-op before returning.
            if (borderSelect.Child == qscPosition)
            {
                // Radio buttons when the header is wider than the menu's RadioDockPanelWidth, a
                // combo box otherwise. For example, a width of 300 against a RadioDockPanelWidth
                // of 250 gives radio; 200 gives the combo box.
                qscPosition?.SetShowType(rightWidth>qscPosition.RadioDockPanelWidth? SelectType.DockPanelRadio:SelectType.ComBox);
                return;
            }

            if (borderSelect.Child == qscOrder)
            {
                qscOrder?.SetShowType(rightWidth   >qscOrder.RadioDockPanelWidth? SelectType.DockPanelRadio: SelectType.ComBox);
                return;
            }

            if (borderSelect.Child == qscTrade)
            {
                qscTrade?.SetShowType(rightWidth > qscTrade.RadioDockPanelWidth ? SelectType.DockPanelRadio : SelectType.ComBox);
                return;
            }

        }

        #endregion
        /// <summary>
        /// 创建右侧持仓菜单
        /// </summary>
        private void CreatePositionSelectControl()
        {

            if (qscPosition == null)
            {

                // Defaults to the summary view; the widget's own initial view is not set here.
                qscPosition = new QuerySelectControl(new List<SelectModel>() {
                    new SelectModel(){ Text="汇总",Tag=ShowType.Sumary, IsCheck=true },
                    new SelectModel(){ Text="明细",Tag=ShowType.Detail}});
                qscPosition.IsAutoSize = false;
                qscPosition.SelectChanged += QscPosition_SelectChanged;
                // Visibility is set here on first creation and updated on each later product-class
                // change.
                if (this._currentProductClass==ProductClass.Combination)
                {
                    qscPosition.Visibility = Visibility.Hidden;
                }
                else
                {
                    qscPosition.Visibility = Visibility.Visible;
                }

            }



            borderSelect.Child = qscPosition;
        }

        private void QscPosition_SelectChanged(object obj)
        {
            this.positionWidget.SetShowType((ShowType)obj);
        }


        /// <summary>
        /// 创建右侧查询菜单
        /// </summary>
        private void CreateOrderSelectControl()
        {
            if (qscOrder == null)
            {
                // Defaults to the cancellable filter; the trade menu, by contrast, defaults to
                // detail.
                qscOrder = new QuerySelectControl(new List<SelectModel>(){
                    new SelectModel(){ Text="全部",Tag=FilterType.All },
                    new SelectModel(){ Text="可撤",Tag=FilterType.IsOpen,IsCheck=true },
                    new SelectModel(){ Text="已撤",Tag=FilterType.Canceled },
                    new SelectModel(){ Text="成交",Tag=FilterType.Filled }});
                qscOrder.IsAutoSize = false;
                qscOrder.SelectChanged += QscOrder_SelectChanged;

                // Subscribed inside the null check so the count handler is attached only once,
                // however often the tab is re-entered.
                orderWidget.SetSelectText += OrderWidget_SetSelectText;
            }
            borderSelect.Child = qscOrder;
        }
        /// <summary>
        /// 设置委托个数
        /// </summary>
        /// <param name="status"></param>
        /// <param name="count"></param>
        private void OrderWidget_SetSelectText(FilterType status, int count)
        {
            // The list holds only the entry whose count changed. A status outside the four handled
            // values sends an empty list to SetText.
            List<SelectModel> list = new List<SelectModel>();

            if (status == FilterType.All)
            {
                list.Add(new SelectModel() { Text = $"全部({count})", Tag = FilterType.All });

            }
            else if (status == FilterType.IsOpen)
            {
                list.Add(new SelectModel() { Text = $"可撤({count})", Tag = FilterType.IsOpen });
            }
            else if (status == FilterType.Canceled)
            {
                list.Add(new SelectModel() { Text = $"已撤({count})", Tag = FilterType.Canceled });
            }
            else if (status == FilterType.Filled)
            {


                list.Add(new SelectModel() { Text = $"成交({count})", Tag = FilterType.Filled });
            }
            this.qscOrder.SetText(list);
        }

        private void QscOrder_SelectChanged(object obj)
        {
            // The menu Tag is passed straight through as the widget's FilterType.
            this.orderWidget.SetFilter((FilterType)obj);
        }
        /// <summary>
        /// 创建右侧查询菜单
        /// </summary>
        private void CreateTradeSelectControl()
        {
            if (qscTrade == null)
            {
                qscTrade = new QuerySelectControl(new List<SelectModel>() {
                    new SelectModel(){ Text="汇总",Tag=ShowType.Sumary},
                    new SelectModel(){ Text="明细",Tag=ShowType.Detail, IsCheck=true}});
                qscTrade.IsAutoSize = false;
                qscTrade.SelectChanged += QscTrade_SelectChanged;
            }
            borderSelect.Child = qscTrade;
        }

        private void QscTrade_SelectChanged(object obj)
        {
            this.tradeWidget.SetShowType((ShowType)obj);
        }


        /// <summary>
        /// 产品类型改变事件
        /// </summary>
        /// <param name="productClass"></param>
        private void Instance_ProductClassChanged(ProductClass productClass)
        {
            this._currentProductClass = productClass;
            // Relies on the exercise tab being the second item added in the constructor. It is
            // collapsed, taking no space, for every class other than StockOption.
            TabItemAnimation exec = this.mainContainer.Items[1] as TabItemAnimation;
            exec.Visibility = productClass == ProductClass.StockOption ? Visibility.Visible : Visibility.Collapsed;


            if (_currentProductClass == ProductClass.Combination)
            {
                // Funds and contracts use Hidden, so they keep their layout space while invisible
                // for combinations.
                tabAsset.Visibility = Visibility.Hidden;
                tabContract.Visibility = Visibility.Hidden;
            }
            else
            {
                tabAsset.Visibility = Visibility.Visible;
                tabContract.Visibility = Visibility.Visible;
            }

            // A position menu that has not been created yet gets this same rule when it is
            // created.
            if (qscPosition != null)
            {
                qscPosition.Visibility = _currentProductClass == ProductClass.Combination ? Visibility.Hidden : Visibility.Visible;
            }
         

            // Every product-class or main-account change returns to the position tab. Setting the
            // index only when it differs avoids a selection event when that tab is already active.
            if (this.mainContainer.SelectedIndex != 0)
            {
                this.mainContainer.SelectedIndex = 0;
            }

        }

        private void MainContainer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.mainContainer.SelectedItem == null)
            {
                return;
            }
            TabItemAnimation tab = this.mainContainer.SelectedItem as TabItemAnimation;
            // The type of the selected tab's content decides which right menu is shown; any other
            // tab clears the menu.
            if (tab.Content is QryPositionWidget)
            {
                this.CreatePositionSelectControl();
            }
            else if (tab.Content is StockOptionQryOrderWidget)
            {
                this.CreateOrderSelectControl();
            }
            else if (tab.Content is QryTradeWidget)
            {
                this.CreateTradeSelectControl();
            }
            else
            {
                this.borderSelect.Child = null;
            }

            // Runs one second later on the UI dispatcher and reads the container's RightLeftSize
            // at that moment, rather than a width captured now.
            Application.Current.Dispatcher.InvokeAsync(async () => {
                await Task.Delay(1000);
                SetControlType(this.mainContainer.RightLeftSize);


            });
            // CBAS统计埋点 切换栏目维度上报
            if (selectedTabItem != tab.GetHeaderName())
            {
                // Reselecting the tab already reported, for example the reset to the first tab
                // when it was already last reported, sends nothing.
                selectedTabItem = tab.GetHeaderName();
                Sdk.CbasCenter.SendCbas(18, FKeyInput.右键盘, FMouseInput.无, new string[] { "股票期权交易", this._currentProductClass.GetEnumDescription(), (this.mainContainer.SelectedItem as TabItemAnimation).GetHeaderName(), "列表" });

            }
        }

        #region 事件

        /// <summary>
        /// Detaches only the two service events; the other handlers sit on controls this widget
        /// owns. Without this call, the services' delegates keep the widget reachable.
        /// </summary>
        public void Dispose()
        {
            //取消订阅
            AppService.GetService<IConsoleEventService>().StockOptionProductClassChanged -= Instance_ProductClassChanged;
            AppService.GetService<IStockOptionTradeCallerManagerService>().StockOptionMainTraderChanged -= StockOptionTradeCallerManager_MainTraderChanged;
        }
        #endregion
    }
}

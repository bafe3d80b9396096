using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Flight.Quote;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Jalsavan.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Separator = System.Windows.Controls.Separator;

namespace Flight.Product
{
    /// <summary>
    /// 股票期权挂单组件
    /// </summary>
    internal class StockOptionQryOpenOrderWidget : Product.Controls.Widget, IDisposable, IExecuteOprate, IModifyPrice, IModifyVolumn
    {
        /// <summary>
        /// 挂单数据表
        /// </summary>
        private DataGrid dataGrid = new DataGrid
        {
            Name = "QryOpenOrderWidget"
        };

        /// <summary>
        /// 委托信息表
        /// </summary>
        private DataTable dataTable = new DataTable();

        /// <summary>
        /// 持仓标签栏
        /// </summary>
        private PrivotecTabControl _privotecTabControl = new PrivotecTabControl();

        /// <summary>
        /// 委托单界面右区域
        /// </summary>
        private System.Windows.Controls.Border _borderRight = new System.Windows.Controls.Border();

        /// <summary>
        /// 委托单数据请求交互类
        /// </summary>
        private PrivotecClientOrderSender _privotecClient;

        /// <summary>
        /// 排序通道ID
        /// </summary>
        private string sortedColumnID;

        /// <summary>
        /// 排序通道方向
        /// </summary>
        private bool sortDirectionAscending = true;
        /// <summary>
        /// 产品类型
        /// </summary>
        private ProductClass _productClass = ProductClass.StockOption;

        /// <summary>
        /// 挂单用的widgetConfigKey
        /// </summary>
        private readonly string widgetConfigKey;

        /// <summary>
        /// 指定可以给股票出现的委托操作
        /// </summary>
        private List<OprateButtonType> _stockOprateTypes = new List<OprateButtonType>() { OprateButtonType.CancelOrder, OprateButtonType.ModifyPrice, OprateButtonType.KeepFollow, OprateButtonType.LineFollow, OprateButtonType.CptFollow };

        /// <summary>
        /// 指定可以给期权出现的委托操作
        /// </summary>
        private List<OprateButtonType> _stockOptionOprateTypes = new List<OprateButtonType>() { OprateButtonType.CancelOrder, OprateButtonType.ModifyPrice, OprateButtonType.MarketFollow, OprateButtonType.CptFollow };

        /// <summary>
        /// 锁对象
        /// </summary>
        private object _objLock = new object();

        /// <summary>
        /// 挂单委托详情列表
        /// </summary>
        private List<OrderInfo> _currentOrders = new List<OrderInfo>();

        /// <summary>
        /// 是否已首次加载
        /// </summary>
        private bool _isLoaded = false;

        /// <summary>
        /// 委托单修改处理操作类
        /// </summary>
        private QryOpenOrderOperate _orderOperate = new QryOpenOrderOperate();

        /// <summary>
        /// 点击标题栏
        /// </summary>
        public event Action ClickTitle;

        /// <summary>
        /// 委托列表构造函数
        /// </summary>
        public StockOptionQryOpenOrderWidget(string configKey)
        {
            // widgetConfigKey keys the column-config call below and the grid generation in
            // InitDataGrid, so it is assigned before either runs.
            widgetConfigKey = configKey;

            this._privotecTabControl.SetBackgroundKey(BrushKeys.F1);
            // sortedColumnID and sortDirectionAscending go in by ref, so this call can replace
            // their defaults (no column, ascending); it runs before InitDataGrid so the grid is
            // generated after anything it applies to the shared columnConfigs.
            QueryConfigsManager.Instance.UpdateDataGridColumnConfigs(QueryConfigsManager.QueryWidgetName.StockOptionOpenOrderWidget, widgetConfigKey, columnConfigs, ref this.sortedColumnID, ref this.sortDirectionAscending);
            DockPanel dpTitle = new DockPanel()
            {
                Height = 22,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                LastChildFill = false,
                Focusable = true,
            };
            dpTitle.SetBackgroundKey(BrushKeys.F1);
            dpTitle.MouseLeftButtonDown += DpTitle_MouseLeftButtonDown;
            System.Windows.Controls.Label title = new System.Windows.Controls.Label
            {
                Content = "挂单委托",
                Margin = new Thickness(5, 0, 0, 3),
                VerticalContentAlignment = VerticalAlignment.Center
            };
            title.SetFontSizeKey(FontKeys.Small);
            dpTitle.AddChildFLight(title, Dock.Left);

            // PreviewMouseDoubleClick tunnels from the tab control downward, so the handler sees
            // double clicks anywhere in the tab, including on grid rows, and then filters for the
            // header itself.
            this._privotecTabControl.PreviewMouseDoubleClick += _privotecTabControl_MouseDoubleClick;
            // A main-trader switch rebuilds the context menu and reloads the rows; Dispose removes
            // this handler again.
            AppService.GetService<IStockOptionTradeCallerManagerService>().StockOptionMainTraderChanged += StockOptionTradeCallerManager_MainTraderChanged;
            
            var tabOrder = new TabItem();
            tabOrder.Header = "挂单委托";
            // The tab shows the same dataGrid instance that InitDataGrid configures just below.
            tabOrder.Content = dataGrid;
            tabOrder.SetBackgroundKey(BrushKeys.F1);
            this._privotecTabControl.AddItem(tabOrder);
            this._privotecTabControl.RightSettingContent = this._borderRight;

            // InitDataGrid has to come first: it generates the grid columns, the RowValue table
            // columns and the default stock-option menu, and ChangeColumn only toggles the
            // visibility of columns that already exist.
            InitDataGrid();
            // _productClass still holds its StockOption default here, so the option column set is
            // shown until a product-class event switches it.
            ChangeColumn(this._productClass);
            Content = this._privotecTabControl;

            // A mouse down anywhere in the widget moves focus to the grid through SetFocus.
            MouseDown += QryOpenOrderWidget_MouseDown;
            _privotecClient = new PrivotecClientOrderSender();
            this.Loaded += QryOpenOrderWidget_Loaded;
            // Visibility changes drive the first load and the refresh each time the panel is shown
            // again.
            IsVisibleChanged += QryOpenOrderWidget_IsVisibleChanged;
            AppService.GetService<IConsoleEventService>().StockOptionProductClassChanged += Instance_StockOptionProductClassChanged;
            // Order changes for the current account always update _privotecClient, but they redraw
            // the table only while the panel is visible.
            AppService.GetService<ITradeDataCenterService>().OrderDataChanged += OrderDataCenter_OrderDataChanged;
            // The handler belongs to _privotecClient, not to this widget, so Dispose must detach the
            // same instance. _privotecClient has to be assigned before this line.
            AppService.GetService<IConsoleEventService>().QryOpenInfoToParent += _privotecClient.AllRestingOrderChanged;
            // This is a static event, so it keeps a reference to the widget until Dispose removes
            // the handler.
            StopLossOpenOperate.OrderRelativeConditionsChanged += OnOrderRelativeConditionsChanged;
        }

        /// <summary>
        /// Ignores changes for any account other than the current main broker account. For that
        /// account it queues the menu rebuild and the row reload on the widget's Dispatcher. The
        /// menu is picked by StockOptionUserManager.Current.ProductClass rather than by
        /// _productClass.
        /// </summary>
        private void StockOptionTradeCallerManager_MainTraderChanged(BrokerAccount brokerAccount)
        {
            if (brokerAccount != AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount())
            {
                return;
            }

            Dispatcher.InvokeAsync(() =>
            {
                LoadRightButton(StockOptionUserManager.Current.ProductClass);
                UpdateOrders();
            });
        }

        private void QryOpenOrderWidget_Loaded(object sender, RoutedEventArgs e)
        {
            // When HeaderBorder is null, the header is left without the F1 background and nothing
            // else happens.
            if (this._privotecTabControl.HeaderBorder == null)
            {
                return;
            }
            this._privotecTabControl.HeaderBorder.SetBackgroundKey(BrushKeys.F1);
        }
        /// <summary>
        /// 双击标签栏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _privotecTabControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a double click whose original source is the header border raises ClickTitle;
            // the event is not marked handled, so double clicks on rows still reach
            // DataGrid_MouseDoubleClick.
            if (e.OriginalSource == this._privotecTabControl.HeaderBorder)
            {
                ClickTitle?.Invoke();
            }
        }

        /// <summary>
        /// 设置焦点
        /// </summary>
        private void QryOpenOrderWidget_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetFocus();
        }

        /// <summary>
        /// 标题拉大再点击出现后面的界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DpTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                ClickTitle?.Invoke();
            }
        }
        /// <summary>
        /// 界面可见性改变
        /// </summary>
        private void QryOpenOrderWidget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // While the app is embedded, showing the panel loads nothing. The table then changes
            // only through the product-class, main-trader and stop-loss events, because
            // OrderDataChanged redraws only while visible.
            if (AppManager.GetInstance().IsEmbeding)
            {
                return;
            }
            if ((bool)e.NewValue)
            {
                // The first time the panel becomes visible and the data center already holds this
                // account's orders, _privotecClient is rebuilt from them locally. Every later
                // showing, and a first showing without data, requests the orders again with a tag
                // naming the caller.
                if (!_isLoaded && AppService.GetService<ITradeDataCenterService>().AccountOrderDataCenterInited(GetCurrentBrokerAccount()))
                {
                    _privotecClient.AllRestingOrderChanged();
                }
                else
                {
                    AppService.GetService<ITradeDataCenterService>().RequestOrderInfo(this.GetCurrentBrokerAccount(), "QryOpenOrderWidget OnVisible");
                }
                // The table is redrawn at once from what the data center holds now; orders from a
                // pending request show up on a later redraw.
                UpdateOrders();
                _isLoaded = true;
            }
        }
        /// <summary>
        /// 用户下单后刷新
        /// </summary>
        /// <param name="orderInfo"></param>
        private void OrderDataCenter_OrderDataChanged(BrokerAccount account, OrderInfo orderInfo)
        {
            // Events for other accounts, or events that arrive while there is no current account,
            // are ignored.
            if (GetCurrentBrokerAccount() == null || account != GetCurrentBrokerAccount())
            {
                return;
            }
            // A null orderInfo counts as a change to the whole list and rebuilds all of
            // _privotecClient's resting orders; a non-null one updates only that order.
            if (orderInfo == null)
            {
                _privotecClient.AllRestingOrderChanged();
            }
            else
            {
                _privotecClient.SingleRestingOrderChanged(orderInfo);
            }
            // _privotecClient is updated even while hidden. Only the table redraw waits until the
            // panel is visible again.
            if (!IsVisible)
            {
                return;
            }
            // The redraw re-reads every order for the account, not only the one that changed.
            UpdateOrders();
        }

        /// <summary>
        /// 处理产品类型切换
        /// </summary>
        private void Instance_StockOptionProductClassChanged(ProductClass productClass)
        {
            // Only StockOption and Stock are accepted, so _productClass never holds any other
            // class.
            if (productClass != ProductClass.StockOption && productClass != ProductClass.Stock)
            {
                return;
            }
            // _productClass is set first because GetCurrentBrokerAccount, which UpdateOrders
            // calls, reads it.
            _productClass = productClass;
            ChangeColumn(productClass);
            LoadRightButton(productClass);
            UpdateOrders();
        }

        /// <summary>
        /// 获取当前账户
        /// </summary>
        private BrokerAccount GetCurrentBrokerAccount()
        {
            // For Stock, the stock account paired with the main broker account is used; for any
            // other class, the main account itself is used.
            if (_productClass == ProductClass.Stock)
            {
                return AppService.GetService<IStockOptionTradeCallerManagerService>().GetStockBrokerAccount(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount());
            }
            return AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount();
        }

        /// <summary>
        /// 修改显示的列
        /// </summary>
        /// <param name="productClass">产品类型</param>
        private void ChangeColumn(ProductClass productClass)
        {
            // Names in both lists must match columnConfigs names exactly. A class other than Stock
            // or StockOption leaves the list empty, and then every column is collapsed.
            List<string> normalColumnNames = new List<string>();
            if (productClass == ProductClass.Stock)
            {
                normalColumnNames.AddRange(new List<string>() { "委托时间", "证券代码", "证券名称", "状态", "买卖", "委托价", "委托量", "成交量", "撤单数量", "单号", });
            }
            else if (productClass == ProductClass.StockOption)
            {
                normalColumnNames.AddRange(new List<string>() { "操作", "品种", "时间", "合约", "名称", "状态", "买卖", "开平", "委托价", "委托量", "可撤", "成交", "已撤单", "主场号", "投保" });
            }

            // The loop runs over columnConfigs, not over the lists. Each configured column is
            // shown if its name is in the list and collapsed otherwise, so 编号 and 品种代码 stay hidden
            // for both classes.
            foreach (var name in columnConfigs.Select(r => r.Name).ToList())
            {
                if (normalColumnNames.Contains(name))
                {
                    //修改显示的列
                    QueryStyle.ChangeColumnVisiable(dataGrid, columnConfigs, name, Visibility.Visible);
                }
                else
                {
                    //修改显示的列
                    QueryStyle.ChangeColumnVisiable(dataGrid, columnConfigs, name, Visibility.Collapsed);
                }
            }
        }

        /// <summary>
        /// 初始化数据表样式
        /// </summary>
        public void InitDataGrid()
        {
            QueryStyle.GenerateDataGrid(this.widgetConfigKey, columnConfigs, ref dataGrid, false, null, false, true);
            dataGrid.MouseDoubleClick += DataGrid_MouseDoubleClick;
            dataGrid.PreviewMouseDown += DataGrid_PreviewMouseDown;
            // Adds one DataTable column of type RowValue per configured column, named exactly as
            // in columnConfigs. BuildRow writes cells by these names, so a rename must be made in
            // both places. The method must run only once per instance, because re-adding an
            // existing column name makes DataTable throw DuplicateNameException.
            foreach (var column in columnConfigs)
            {
                dataTable.Columns.Add(new DataColumn(column.Name, typeof(RowValue)));
            }
            // The grid reads the table through DefaultView, so row changes in dataTable appear in
            // the grid.
            dataGrid.ItemsSource = dataTable.DefaultView;
            this.dataGrid.AutoGeneratedColumns += DataGrid_AutoGeneratedColumns;
            // Without an argument, LoadRightButton builds the stock-option menu.
            this.LoadRightButton();
        }

        /// <summary>
        /// 数据表自动生成列事件
        /// </summary>
        private void DataGrid_AutoGeneratedColumns(object sender, EventArgs e)
        {
            //加载列配置
            QueryConfigsManager.Instance.AddDataGridInDictionary(this.widgetConfigKey, dataGrid.Columns);
        }

        /// <summary>
        /// 标记选中行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Hit-tests the point under the mouse; only a TextBlock hit, meaning a cell's text, is
            // considered.
            var position = e.GetPosition(dataGrid);
            var element = dataGrid.InputHitTest(position);
            if (element != null && element is DependencyObject)
            {
                TextBlock c = element as TextBlock;
                if (c == null)
                {
                    return;
                }
                var symbol = c.Text; //取单元格内容，即鼠标指向单元格的代码
                if (string.IsNullOrWhiteSpace(symbol))
                {
                    return;
                }
                //刷新代码
                if (_currentOrders.Select(x => x.Symbol).Contains(symbol))
                {
                    MainCodeArgs mainCodeArgs = new MainCodeArgs
                    {
                        newCode = new Code_F(symbol),
                        ForceSkip = true
                    };
                    StockOptionUserManager.Current.SetApplicationCode(mainCodeArgs);
                }
            }
        }

        /// <summary>
        /// 得到委托单详情
        /// </summary>
        /// <returns>如果没获取到则返回NULL</returns>
        private OrderInfo GetSelectedOrder()
        {
            // Only the DataRowView items produced by dataTable.DefaultView are understood; no
            // selection, or an item of another type, gives null.
            DataRowView dataRowView = dataGrid.SelectedItem as DataRowView;
            if (dataRowView == null)
            {
                return null;
            }
            // 编号 holds the OrderID that BuildRow wrote. The lookup succeeds only if the cell's
            // string form equals an OrderID still present in _currentOrders, so a row left over
            // from an earlier redraw can yield null.
            string orderID = dataRowView["编号"].ToString();
            if (string.IsNullOrEmpty(orderID))
            {
                return null;
            }
            return _currentOrders.Find(x => x.OrderID == orderID);
        }

        /// <summary>
        /// 加载右键菜单
        /// </summary>
        /// <param name="productClass">产品类型</param>
        private void LoadRightButton(ProductClass productClass = ProductClass.StockOption)
        {
            // Each call replaces the whole ContextMenu, so the items built for the previous class
            // are dropped; a class other than StockOption or Stock gets an empty menu.
            dataGrid.ContextMenu = new ContextMenu();
            if (productClass == ProductClass.StockOption)
            {
                AddRightButton("撤单", OpenOrderRightType.CancelOrder);
                AddRightButton("改价", OpenOrderRightType.ModifyPrice);
                AddRightButton("对价跟进", OpenOrderRightType.CptFollow);
                AddRightButton("超价跟进", OpenOrderRightType.SuperFollow);
                AddRightButton("市价跟进", OpenOrderRightType.MarketFollow);
                AddRightButton("撤销所有挂单", OpenOrderRightType.CancelAllOrder);
                AddRightButton("刷新", OpenOrderRightType.Refresh);
            }
            else if (productClass == ProductClass.Stock)
            {
                AddRightButton("撤单", OpenOrderRightType.CancelOrder);
                AddRightButton("全撤", OpenOrderRightType.CancelAllOrder);
                AddRightButton("撤卖", OpenOrderRightType.CancelSell);
                AddRightButton("撤买", OpenOrderRightType.CancelBuy);
                // Only the stock menu has a separator, placed between the cancel items and 刷新.
                Separator separator = new Separator
                {
                    Height = 1,
                    Margin = new Thickness(0, 4, 4, 3),
                };
                separator.SetBackgroundKey(BrushKeys.L2);
                separator.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                dataGrid.ContextMenu.Items.Add(separator);
                AddRightButton("刷新", OpenOrderRightType.Refresh);
            }
        }

        /// <summary>
        /// 添加右键菜单
        /// </summary>
        /// <param name="text"></param>
        /// <param name="rightType"></param>
        private void AddRightButton(string text, OpenOrderRightType rightType)
        {
            MenuItem item = new MenuItem();
            item.Header = text;
            // The Tag carries the OpenOrderRightType that Item_Click casts back, so tagging an
            // item with a value of any other type would make that cast throw.
            item.Tag = rightType;
            item.Click += Item_Click;
            dataGrid.ContextMenu.Items.Add(item);
        }

        /// <summary>
        /// 列表右键操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Item_Click(object sender, RoutedEventArgs e)
        {
            var item = (MenuItem)sender;
            OpenOrderRightType rightType = (OpenOrderRightType)item.Tag;
            // OpenOrderHandle uses ConfigureAwait(false) inside, but it is awaited here without
            // it, so the Cbas record on the next line resumes on the UI context that raised the
            // click.
            await OpenOrderHandle(rightType);
            CbasCenter.SendCbas(52, FKeyInput.F4, 0, "股票期权交易", "期权持仓右键", rightType.GetDescription());
        }
        /// <summary>
        /// 右键事件处理
        /// </summary>
        /// <param name="rightType"></param>
        private async Task OpenOrderHandle(OpenOrderRightType rightType)
        {
            List<OrderInfo> orders = new List<OrderInfo>();
            // The selection is read once at the start, so the Cbas record and the per-order branch
            // at the end both use the same order.
            OrderInfo orderInfo = GetSelectedOrder();
            // Repricing a selected order adds auto-stop details for its code to the Cbas record,
            // and every other case sends a shorter record. Both records take the class from
            // StockOptionUserManager.Current.ProductClass.
            if (rightType == OpenOrderRightType.ModifyPrice && orderInfo != null)
            {
                Code_F code = new Code_F(orderInfo.Symbol);
                CbasCenter.SendCbas(17, FKeyInput.F4, FMouseInput.Left, StockOptionUserManager.Current.ProductClass.GetEnumDescription(), rightType.GetEnumDescription(), "右键菜单", StopLossOpenOperate.GetAutoStopCbasContent(this.GetCurrentBrokerAccount(), code), "挂单委托");
            }
            else
            {
                CbasCenter.SendCbas(17, FKeyInput.F4, FMouseInput.Left, StockOptionUserManager.Current.ProductClass.GetEnumDescription(), "右键菜单", rightType.GetEnumDescription(), "挂单委托");
            }
            if (rightType == OpenOrderRightType.Refresh)
            {
                // Refresh empties the table at once and then requests fresh orders, so the table
                // stays empty until the next redraw, for example one triggered by OrderDataChanged
                // while the panel is visible.
                if (this.dataTable.Rows != null && this.dataTable.Rows.Count > 0)
                {
                    this.dataTable.Rows.Clear();
                }

                AppService.GetService<ITradeDataCenterService>().RequestOrderInfo(this.GetCurrentBrokerAccount(), "QryOpenOrderWidget Refresh");
                return;
            }
            else if (rightType == OpenOrderRightType.CancelAllOrder)
            {
                // Passes the whole _currentOrders list, which holds every open order of the
                // current class shown in the table, and needs no selection.
                await this._orderOperate.CanceAlllHandle(this._currentOrders).ConfigureAwait(false);
                return;
            }
            else if (rightType == OpenOrderRightType.CancelBuy)
            {
                // Cancel-buy and cancel-sell choose orders from _currentOrders by OrderSide and
                // make no call when none match; for example, two buys and one sell give a
                // two-order cancel for 撤买.
                orders = this._currentOrders.FindAll((OrderInfo o) => o.OrderSide == OrderSide.Buy);
                if (orders.Count > 0)
                {
                    await this._orderOperate.CanceAlllHandle(orders).ConfigureAwait(false);
                }
                return;
            }
            else if (rightType == OpenOrderRightType.CancelSell)
            {
                orders = this._currentOrders.FindAll((OrderInfo o) => o.OrderSide == OrderSide.Sell);
                if (orders.Count > 0)
                {
                    await this._orderOperate.CanceAlllHandle(orders).ConfigureAwait(false);
                }
                return;
            }

            // Every remaining type, such as single cancel, reprice or the follow variants, needs a
            // selected row that still maps to an order; otherwise nothing is sent.
            if (dataGrid.SelectedIndex < 0)
            {
                return;
            }

            if (orderInfo == null)
            {
                return;
            }
            // Code added after any of these ConfigureAwait(false) awaits may run off the UI
            // thread, so it would need the Dispatcher to touch controls.
            await this._orderOperate.OpenOrderHandle(orderInfo, rightType).ConfigureAwait(false);
        }
        /// <summary>
        /// 双击事件
        /// </summary>
        private async void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (KeyBoardControlPublicMethod.IsInputControl())
            {
                return;
            }
            //数字代表具体选了哪个合约
            if (dataGrid.SelectedIndex < 0)
            {
                return;
            }
            // A double click cancels the selected order only after the user confirms in a dialog.
            OrderInfo orderInfo = GetSelectedOrder();
            if (orderInfo == null)
            {
                return;
            }
            // This first Cbas record marks the gesture; a second one with 取消 or 确认 records the
            // outcome of the dialog.
            CbasCenter.SendCbas(769, FKeyInput.F4, FMouseInput.Double, "挂单列表", "双击撤单");

            //弹出二次确认界面
            List<string> content = new List<string>()
            {
                orderInfo.Symbol,
                "初始价格",
                orderInfo.Price.ToString(),
                orderInfo.Quantity.ToString() + orderInfo.Symbol.GetUintName(),
            };
            // The dialog lists the symbol, the 初始价格 label, the price and the quantity followed by
            // the symbol's unit name. When QuestionAction returns false, no cancel is sent.
            var flag = DialogWindowShow.QuestionAction(orderInfo.ProductClass, "撤单", content, null, TradeType.撤单);
            if (!flag)
            {
                CbasCenter.SendCbas(769, FKeyInput.F4, FMouseInput.Confirm, "挂单列表", "双击撤单", "取消");
                return;
            }

            CbasCenter.SendCbas(769, FKeyInput.F4, FMouseInput.Confirm, "挂单列表", "双击撤单", "确认");
            // CancelHandle receives only this one order, whereas the menu's 撤单 goes through
            // OpenOrderHandle.
            await this._orderOperate.CancelHandle(orderInfo).ConfigureAwait(false);
        }

        /// <summary>
        /// 四个按钮狠狠加在股票上
        /// </summary>
        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
            {
                return;
            }
            CbasCenter.SendCbas(21, FKeyInput.F4, FMouseInput.Left, button.Content.ToString(), "列表");

            if (dataGrid.SelectedIndex == -1)
            {
                MessageTipWindowShow.GlobalTipShow("请选择具体合约", "GeometryGroup.Warning");
                return;
            }

            OrderInfo orderInfo = GetSelectedOrder();
            if (orderInfo == null)
            {
                return;
            }
            int optype = (int)button.Tag;
            await this._orderOperate.OpenOrderHandle(orderInfo, optype).ConfigureAwait(false);
        }

        /// <summary>
        /// 更新委托记录
        /// </summary>
        private void UpdateOrders()
        {
            // Fetches every order the data center holds for the current account; filtering happens
            // in UpdateDataTable.
            var orders = AppService.GetService<ITradeDataCenterService>().GetOrderInfos(this.GetCurrentBrokerAccount());
            UpdateDataTable(orders);
        }

        /// <summary>
        /// 更新数据表
        /// </summary>
        /// <param name="orders">当前所有委托单假如为空则更新为0单</param>
        private void UpdateDataTable(List<OrderInfo> orders)
        {
            // A null or empty list clears the rows synchronously and returns before the Dispatcher
            // step.
            if (orders == null || orders.Count == 0)
            {
                dataTable.Rows.Clear();
                return;
            }
            // The non-empty path is queued on the Dispatcher, so the table and _currentOrders
            // change on the UI thread after this call returns, and callers still see the old rows
            // until then.
            Dispatcher.InvokeAsync(() =>
            {
                // Keeps orders whose IsOpen() is true and whose ProductClass matches
                // StockOptionUserManager.Current.ProductClass, not the widget's _productClass. For
                // example, when the current class is StockOption, a stock order in the list is
                // dropped.
                var singleOrders = orders.FindAll(x => x.IsOpen() && x.ProductClass == StockOptionUserManager.Current.ProductClass);
                singleOrders = singleOrders.OrderByTime();
                // BeginLoadData and EndLoadData suspend notifications, index upkeep and
                // constraints while QueryStyle.UpdateDataTable applies the whole list through
                // BuildRow.
                dataTable.BeginLoadData();
                QueryStyle.UpdateDataTable<OrderInfo>(dataTable, singleOrders, BuildRow);
                dataTable.EndLoadData();
                dataGrid.ItemsSource = dataTable.DefaultView;
                // _currentOrders is replaced only after the rows are written. The table and the
                // list then describe the same filtered, time-ordered orders that GetSelectedOrder
                // and the cancel paths read.
                this._currentOrders = singleOrders;
            });
        }

        /// <summary>
        /// 填充委托记录数据表
        /// </summary>
        /// <param name="row">数据表行数据</param>
        /// <param name="item">数据体</param>
        private void BuildRow(DataRow row, OrderInfo item)
        {
            // Each order fills both the option and the stock column names because the table
            // carries both sets, and ChangeColumn decides which are visible. A new column
            // therefore needs a config entry and a write here.
            Code_F code_F = new Code_F(item.Symbol);
            string brushKey = BrushKeys.C1;
            row["品种代码"] = new RowValue(new Code_F(item.Symbol).GetVarietyCode(), brushKey);
            row["品种"] = new RowValue(new Code_F(item.Symbol).GetVarietyChineseName(), brushKey);
            // 编号 and 单号 both hold OrderID. 编号 stays hidden and is the key GetSelectedOrder reads
            // back, while 单号 is the order number shown in the stock view.
            row["编号"] = new RowValue(item.OrderID, brushKey);
            row["单号"] = new RowValue(item.OrderID, brushKey);
            // Times show in 24-hour HH:mm:ss with no date, for example 14:05:09.
            row["时间"] = new RowValue(item.OrderTime.ToString("HH:mm:ss"), brushKey);
            row["委托时间"] = new RowValue(item.OrderTime.ToString("HH:mm:ss"), brushKey);
            row["合约"] = new RowValue(item.Symbol, brushKey);
            row["名称"] = new RowValue(code_F.GetChineseName(), brushKey);
            row["证券代码"] = new RowValue(item.Symbol, brushKey);
            row["名称"] = new RowValue(code_F.CodeModel?.Name, brushKey);
            row["证券名称"] = new RowValue(code_F.CodeModel?.Name, brushKey);
            row["状态"] = new RowValue(item.Status.GetEnumDescription(), brushKey);
            // Only 买卖 takes its brush from the order side; every other cell uses C1.
            row["买卖"] = new RowValue(item.OrderSide.GetEnumDescription(), QueryStyle.GetBrushKey(item.OrderSide));
            row["开平"] = new RowValue(item.Offset.GetEnumDescription(), brushKey);
            // The price is rounded to four decimals for display, so 3.14159265 shows as 3.1416.
            row["委托价"] = new RowValue(Math.Round(item.Price, 4).ToString(), brushKey);
            row["委托量"] = new RowValue(item.Quantity.ToString(), brushKey);
            // 可撤 and 撤单数量 both show the unfilled rest, Quantity minus Filled; 10 ordered and 3
            // filled give 7.
            row["可撤"] = new RowValue((item.Quantity - item.Filled).ToString(), brushKey);
            row["撤单数量"] = new RowValue((item.Quantity - item.Filled).ToString(), brushKey);
            row["已成交"] = new RowValue(item.Filled.ToString(), brushKey);
            row["成交量"] = new RowValue(item.Filled.ToString(), brushKey);
            row["投保"] = new RowValue(item.HedgeFlag.GetEnumDescription(), brushKey);
        }

        /// <summary>
        /// 接受到止盈止损开通关闭消息
        /// </summary>
        private void OnOrderRelativeConditionsChanged(BrokerAccount account)
        {
            // Stop-loss switches for other accounts are ignored.
            if (GetCurrentBrokerAccount() != account)
            {
                return;
            }
            var orders = AppService.GetService<ITradeDataCenterService>().GetOrderInfos(this.GetCurrentBrokerAccount());
            // Unlike OrderDataChanged, this redraws even while the panel is hidden.
            UpdateDataTable(orders);
        }


        #region IDisposable Support

        /// <summary>
        /// 销毁
        /// </summary>
        public void Dispose()
        {
            // Every subscription made in the constructor is removed here, including the one on
            // _privotecClient.
            dataTable.Dispose();
            // Each removal uses the same method, on the same target, as the constructor's
            // subscription, so the delegates compare equal and are actually detached.
            AppService.GetService<IStockOptionTradeCallerManagerService>().StockOptionMainTraderChanged -= StockOptionTradeCallerManager_MainTraderChanged;
            AppService.GetService<ITradeDataCenterService>().OrderDataChanged -= OrderDataCenter_OrderDataChanged;
            AppService.GetService<IConsoleEventService>().StockOptionProductClassChanged -= Instance_StockOptionProductClassChanged;
            AppService.GetService<IConsoleEventService>().QryOpenInfoToParent -= _privotecClient.AllRestingOrderChanged;
            StopLossOpenOperate.OrderRelativeConditionsChanged -= OnOrderRelativeConditionsChanged;
        }
        #endregion

        /// <summary>
        /// 回车执行委托操作
        /// </summary>
        public void ExecuteOprate(string symbol, OprateButtonType oprateButtonType)
        {
            // BeginInvoke at Background priority queues the operation behind pending input and
            // rendering, and ExecuteOprate returns before it runs. The async lambda becomes an
            // async void Action, so callers cannot await its outcome.
            Dispatcher.BeginInvoke(DispatcherPriority.Background,new Action(async () =>  await ExecuteOprateCellClick(symbol, oprateButtonType)));
        }

        /// <summary>
        /// 合约列表按钮回车时，执行其操作
        /// </summary>
        private async Task ExecuteOprateCellClick(string symbol, OprateButtonType oprateButtonType)
        {
            CbasCenter.SendCbas(21, FKeyInput.F4, FMouseInput.Left, oprateButtonType.GetEnumDescription(), "列表");

            // Requires a selected row whose order Symbol equals the symbol passed in; a selection
            // on another contract does nothing.
            if (this.dataGrid.SelectedIndex == -1)
            {
                MessageTipWindowShow.GlobalTipShow("请选择具体合约", "GeometryGroup.Warning");
                return;
            }

            var order = GetSelectedOrder();
            if (order == null || order.Symbol != symbol)
            {
                return;
            }

            switch (oprateButtonType)
            {
                // The numeric operation codes go unchanged to QryOpenOrderOperate.OpenOrderHandle;
                // this switch only maps each button type to one of them.
                case OprateButtonType.CancelOrder:
                    await this._orderOperate.OpenOrderHandle(order, 1).ConfigureAwait(false);
                    break;
                //改价
                case OprateButtonType.ModifyPrice:
                    // Repricing goes through this widget's OpenOrderHandle, which re-reads the
                    // selection and sends its own menu Cbas record before QryOpenOrderOperate
                    // handles the order.
                    await this.OpenOrderHandle(OpenOrderRightType.ModifyPrice);
                    break;
                case OprateButtonType.KeepFollow:
                    await this._orderOperate.OpenOrderHandle(order, 4).ConfigureAwait(false);
                    break;
                case OprateButtonType.LineFollow:
                    await this._orderOperate.OpenOrderHandle(order, 3).ConfigureAwait(false);
                    break;
                case OprateButtonType.CptFollow:
                    await this._orderOperate.OpenOrderHandle(order, 2).ConfigureAwait(false);
                    break;
                case OprateButtonType.MarketFollow:
                    //市场价
                    await this._orderOperate.OpenOrderHandle(order, 6).ConfigureAwait(false);
                    break;
            }
            // This record is sent for every button type, including types the switch does not
            // handle. After the ConfigureAwait(false) awaits it may run off the UI thread.
            CbasCenter.SendCbas(52, FKeyInput.F4, FMouseInput.Left, "股票期权交易", _productClass == ProductClass.Stock ? "证券挂单操作" : "期权挂单操作", oprateButtonType.GetDescription());
        }

        /// <summary>
        /// 获取单元格能够选点的按钮
        /// </summary>
        public List<OprateButtonType> GetRowOprateButtonType(string symbol)
        {
            // Chooses by the symbol's own ProductClass, not the widget's: StockOption symbols get
            // the option list, and every other class gets the stock list. The lists are returned
            // by reference, so a caller that edits one changes it for every later call.
            Code_F code_F = new Code_F(symbol);
            if (code_F.ProductClass == ProductClass.StockOption)
            {
                return _stockOptionOprateTypes;
            }
            else
            {
                return _stockOprateTypes;
            }
        }

        /// <summary>
        /// Reprices the selected order to price as a limit order after checking the price against
        /// the quote's limit band and getting the user's confirmation; with no selection it returns
        /// silently after the first Cbas record.
        /// </summary>
        public async Task FastModifyPrice(double price)
        {
            CbasCenter.SendCbas(772, FKeyInput.F4, FMouseInput.Confirm, "挂单", "改价");
            var order = GetSelectedOrder();
            if (order == null)
            {
                return;
            }
            if (!QuoteManager.Instance.GetQuoteInfo(order.Symbol, out QuoteInfo quoteInfo))
            {
                DialogWindowShow.OnlyLeftButtonShow("获取行情失败：" + order.Symbol, null);
                return;
            }
            // Both bounds are inclusive: with LowerLimitPx 0.10 and UpperLimitPx 0.50, a price of
            // 0.50 passes and 0.51 is rejected.
            if (price < quoteInfo.LowerLimitPx || price > quoteInfo.UpperLimitPx)
            {
                MessageTipWindowShow.GlobalTipShow("价格超出范围：" + order.Symbol, Privotec.UI.TipIconKeys.Fail);
                return;
            }
            // Any offset other than Open shows as 平仓.
            string offsetText = (order.Offset == Flight.Base.Offset.Open) ? "开仓" : "平仓";
            List<string> cbasSubmitInfo;
            // When IsStockOptionSubject is false, the confirmation lists symbol, price, side, 开仓
            // or 平仓 and the quantity in 手; otherwise it leaves out the offset and uses 份.
            if (!new Code_F(order.Symbol).IsStockOptionSubject())
            {
                cbasSubmitInfo = new List<string>();
                cbasSubmitInfo.Add(order.Symbol);
                cbasSubmitInfo.Add(price.ToString());
                cbasSubmitInfo.Add((order.OrderSide == Flight.Base.OrderSide.Buy) ? "买入" : "卖出");
                cbasSubmitInfo.Add(offsetText);
                cbasSubmitInfo.Add(order.Quantity.ToString() + "手");
            }
            else
            {
                cbasSubmitInfo = new List<string>();
                cbasSubmitInfo.Add(order.Symbol);
                cbasSubmitInfo.Add(price.ToString());
                cbasSubmitInfo.Add((order.OrderSide == Flight.Base.OrderSide.Buy) ? "买入" : "卖出");
                cbasSubmitInfo.Add(order.Quantity.ToString() + "份");
            }
            if (!DialogWindowShow.QuestionAction(order.ProductClass, "改价后的委托", cbasSubmitInfo, null, TradeType.改价))
            {
                return;
            }
            // OrderFollowHandle receives the new price as OrderType.LMT with no volume argument.
            // The closing Cbas record tells stock from option by _productClass.
            await this._orderOperate.OrderFollowHandle(order, OrderType.LMT,  "限价", price).ConfigureAwait(false);

            CbasCenter.SendCbas(52, FKeyInput.F4, FMouseInput.Left, "股票期权交易", _productClass == ProductClass.Stock ?"证券挂单快捷改价":"期权挂单快捷改价");

        }

        /// <summary>
        /// Changes the selected order's quantity to volumn at its current price. Opening orders
        /// skip the position check, while closing orders must fit within the matching position's
        /// free quantity plus the order's own Quantity.
        /// </summary>
        public async Task FastModifyVolumn(int volumn)
        {
            CbasCenter.SendCbas(772, FKeyInput.F4, FMouseInput.Confirm, "挂单", "改手数");
            var order = this.GetSelectedOrder();
            if (order == null)
            {
                MessageTipWindowShow.GlobalTipShow("未选择合约委托", Privotec.UI.TipIconKeys.Fail);
                return;
            }
            if (order.Offset != Flight.Base.Offset.Open)
            {
                // Matches the position on the same symbol whose PosSide, cast to int, is 2 for a
                // buy order and 1 for a sell order; a null position list or no match stops here.
                PositionInfo position = AppService.GetService<ITradeDataCenterService>().GetPositionInfos(order.BrokerAccount)?.Find(o => o.Symbol == order.Symbol && (int)o.PosSide == (order.OrderSide == Flight.Base.OrderSide.Buy ? 2 : 1));
                if (null == position)
                {
                    MessageTipWindowShow.GlobalTipShow("该合约没有持仓：" + order.Symbol, Privotec.UI.TipIconKeys.Fail);
                    return;
                }
                int volume = 0;
                // SHFE and INE check 平仓 against yesterday's free quantity and 平今 against today's;
                // any other offset on those exchanges passes with no check.
                if (order.Exchange == Exchange_F.SHFE || order.Exchange == Exchange_F.INE)
                {
                    //上期所考虑平仓优先(平昨>平今>平仓)，所以昨仓和今仓数量只能是[总反手数 = 当前面板委托手数 + 原委托反手手数]
                    // 有冻结时计算方式 = 总反手手数- 昨仓冻结数量，提示今仓可用数量。无冻结时计算 = 总反手数-昨仓冻结手数
                    volume = (position.Position - position.Frozen - position.TodayEnablePosition) + order.Quantity;
                    // Example for Close: Position 10, Frozen 3, TodayEnablePosition 4 and the
                    // order's Quantity 2 give 10 - 3 - 4 + 2 = 5, so a volumn of 6 is rejected and
                    // 5 is accepted.
                    if (order.Offset == Flight.Base.Offset.Close)
                    {
                        if (volumn > volume)
                        {
                            MessageTipWindowShow.GlobalTipShow("委托数量大于昨仓可用数量:" + volume + " 合约号:" + order.Symbol.ToString(), Privotec.UI.TipIconKeys.Fail);
                            return;
                        }
                    }
                    else if (order.Offset == Flight.Base.Offset.CloseToday)
                    {
                        // For CloseToday the limit is today's available quantity plus the order's
                        // Quantity, so TodayEnablePosition 4 with Quantity 2 allows up to 6.
                        volume = position.TodayEnablePosition + order.Quantity;
                        if (volumn > volume)
                        {
                            MessageTipWindowShow.GlobalTipShow("委托数量大于今仓可用数量:" + volume + " 合约号:" + order.Symbol.ToString(), Privotec.UI.TipIconKeys.Fail);
                            return;
                        }
                    }
                }
                else
                {
                    // Other exchanges use one limit, Position minus Frozen plus the order's
                    // Quantity; 10 - 3 + 2 allows up to 9.
                    volume = (position.Position - position.Frozen) + order.Quantity;
                    if (volumn > volume)
                    {
                        MessageTipWindowShow.GlobalTipShow("可用平仓手数不足", Privotec.UI.TipIconKeys.Fail);
                        return;
                    }
                }
            }

            // The order is resent as a limit order at its existing Price with the new volumn.
            await this._orderOperate.OrderFollowHandle(order, OrderType.LMT,  "限价", order.Price, volumn).ConfigureAwait(false);


        }
        public void SetFocus()
        {
            dataGrid.Focus();
        }

        #region 配置文件

        /// <summary>
        /// 默认列配置
        /// </summary>
        private static readonly ColumnConfig[] columnConfigs =
        {
            new ColumnConfig
              {
                // The array is static, so every widget instance shares it, and any edit to it
                // affects all of them. IDs run from 0 to 20. Each Name serves at once as a grid
                // column, a DataTable column and a key used by BuildRow, ChangeColumn and
                // GetSelectedOrder. ChangeColumn overrides the Visibility set here for every
                // configured name, and 编号 and 品种代码 are in neither of its lists, so they stay
                // collapsed.
                ID = 0,
                Name = "编号",
                Width = 180,
                ColumnType = ColumnType.String,
                Visibility = Visibility.Collapsed
            },
            new ColumnConfig
              {
                ID = 1,
                Name = "时间",
                Width = 60,
                ColumnType = ColumnType.String,
                Horizontal = System.Windows.HorizontalAlignment.Left
              },
            new ColumnConfig
              {
                ID = 2,
                Name = "委托时间",
                Width = 60,
                ColumnType = ColumnType.String,
                Horizontal = System.Windows.HorizontalAlignment.Left
              },
            new ColumnConfig
              {
                ID = 3,
                Name = "名称",
                Width = 100,
                ColumnType = ColumnType.String,
                Horizontal = System.Windows.HorizontalAlignment.Left
              },
            new ColumnConfig
              {
                ID = 4,
                Name = "合约",
                Width = 100,
                ColumnType = ColumnType.String,
                Horizontal = System.Windows.HorizontalAlignment.Left,
                ColumnStyle = ColumnStyleType.Underline
              },
            new ColumnConfig
              {
                ID = 5,
                Name = "证券代码",
                Width = 100,
                ColumnType = ColumnType.String,
                Horizontal = System.Windows.HorizontalAlignment.Left,
                ColumnStyle = ColumnStyleType.Underline
              },
            new ColumnConfig
              {
                ID = 6,
                Name = "证券名称",
                Width = 120,
                ColumnType = ColumnType.String,
                Horizontal = System.Windows.HorizontalAlignment.Left
              },
            new ColumnConfig
              {
                ID = 7,
                Name = "品种代码",
                Width = 100,
                ColumnType = ColumnType.String,
                Horizontal = System.Windows.HorizontalAlignment.Left,
                Visibility = Visibility.Collapsed
              },
            new ColumnConfig
              {
                ID = 8,
                Name = "品种",
                Width = 100,
                ColumnType = ColumnType.String,
                Horizontal = System.Windows.HorizontalAlignment.Left
              },
            new ColumnConfig
              {
                ID = 9,
                Name = "状态",
                Width = 50,
                ColumnType = ColumnType.String
              },
            new ColumnConfig
              {
                ID = 10,
                Name = "买卖",
                Width = 40,
                ColumnType = ColumnType.String
              },
            new ColumnConfig
              {
                ID = 11,
                Name = "开平",
                Width = 45,
                ColumnType = ColumnType.String
              },
              new ColumnConfig
              {
                ID = 12,
                Name = "委托价",
                Width = 65,
                ColumnType = ColumnType.Number,
                CanEdit = true,
              },
            new ColumnConfig
              {
                ID = 13,
                Name = "委托量",
                Width = 50,
                ColumnType = ColumnType.NumberWithoutZeroDecimal,
                CanEdit = false,
              },
            new ColumnConfig
              {
                ID = 14,
                Name = "可撤",
                Width = 40,
                ColumnType = ColumnType.NumberWithoutZeroDecimal
              },
            new ColumnConfig
              {
                ID = 15,
                Name = "已成交",
                Width = 50,
                ColumnType = ColumnType.NumberWithoutZeroDecimal
              },
            new ColumnConfig
              {
                ID = 16,
                Name = "成交量",
                Width = 50,
                ColumnType = ColumnType.NumberWithoutZeroDecimal,
              },
            new ColumnConfig
              {
                ID = 17,
                Name = "撤单数量",
                Width = 80,
                ColumnType = ColumnType.NumberWithoutZeroDecimal
              },
              new ColumnConfig
              {
                ID = 18,
                Name = "单号",
                Width = 180,
                ColumnType = ColumnType.String,
                Horizontal = System.Windows.HorizontalAlignment.Left,
                Visibility = Visibility.Collapsed
              },
            new ColumnConfig
              {
                ID = 19,
                Name = "投保",
                Width = 45,
                ColumnType = ColumnType.String,
                Horizontal = System.Windows.HorizontalAlignment.Left
              },
            new ColumnConfig
              {
                ID = 20,
                Name = "操作",
                Width = 90,
                ColumnType = ColumnType.String,
                Horizontal = System.Windows.HorizontalAlignment.Left,
                SequenceNumber = 0
              },
        };

        #endregion

    }
}

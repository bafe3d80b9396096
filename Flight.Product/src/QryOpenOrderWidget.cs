/*
 * Shows the main broker account's resting orders in a grid on one tab of a two-tab control, with
 * the second tab holding strategy management, and sends user actions on those orders to
 * QryOpenOrderOperate. Order data comes from ITradeDataCenterService: order changes, visibility
 * changes, view-mode changes and product-class changes all end in UpdateOrders or UpdateDataTable.
 * Those two filter and sort the orders, rebuild the DataTable on the dispatcher, and replace
 * _currentOrders. Context-menu items, double clicks, row operation buttons and the fast price and
 * volume edits all find their target through GetSelectedOrder, so a row must be selected first.
 * Dispose must be called to detach the service, static and view-context subscriptions made in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Flight.Quote;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Jalsavan.Sdk;

namespace Flight.Product
{
    /// <summary>
    /// Implements IExecuteOprate for per-row operation buttons, and IModifyPrice and IModifyVolumn
    /// for quick edits. Each of these acts on the order in the currently selected grid row.
    /// </summary>
    internal class QryOpenOrderWidget : Widget, IDisposable, IExecuteOprate, IModifyPrice, IModifyVolumn
    {
        /// <summary>
        /// Column layout used both to generate the grid and to build the DataTable. Each Name
        /// becomes a DataTable column and is the key BuildRow writes to, so renaming an entry also
        /// means changing BuildRow and GetSelectedOrder. 编号 is collapsed but carries the order ID
        /// that GetSelectedOrder reads back, and 品种代码 is collapsed as well. 委托价 and 委托量 are the
        /// only entries marked CanEdit.
        /// </summary>
        private readonly static ColumnConfig[] columnConfigs = new ColumnConfig[]
        {
            new ColumnConfig(){ID=0,Name="编号",Width=60,ColumnType=ColumnType.Text,Visibility=Visibility.Collapsed },
            new ColumnConfig(){ID=1,Name="时间",Width=60,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left},
            new ColumnConfig(){ID=2,Name="合约",Width=100,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left,ColumnStyle=ColumnStyleType.link},
            new ColumnConfig(){ID=2,Name="品种代码",Width=100,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left, Visibility = Visibility.Collapsed},
            new ColumnConfig(){ID=2,Name="品种",Width=100,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left},
            new ColumnConfig(){ID=3,Name="状态",Width=50,ColumnType=ColumnType.Text},
            new ColumnConfig(){ID=4,Name="买卖",Width=40,ColumnType=ColumnType.Text},
            new ColumnConfig(){ID=5,Name="开平",Width=45,ColumnType=ColumnType.Text},
            new ColumnConfig(){ID=6,Name="委托价",Width=65,ColumnType=ColumnType.Price,CanEdit=true,},
            new ColumnConfig(){ID=7,Name="委托量",Width=50,ColumnType=ColumnType.number,CanEdit=true},
            new ColumnConfig(){ID=8,Name="可撤",Width=40,ColumnType=ColumnType.number},
            new ColumnConfig(){ID=9,Name="已成交",Width=50,ColumnType=ColumnType.number},
            new ColumnConfig(){ID=10,Name="投保",Width=45,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left},
            new ColumnConfig(){ID=11,Name="损盈",Width=180,ColumnType=ColumnType.Text},
            new ColumnConfig(){ID=12,Name="操作",Width=90,ColumnType=ColumnType.Text,Horizontal=HorizontalAlignment.Left,SequenceNumber=0},
        };

        /// <summary>
        /// Not readonly because QueryStyle.GenerateDataGrid takes it by ref and can replace it. For
        /// that reason InitDataGrid attaches handlers and the ItemsSource only after that call.
        /// </summary>
        private DataGrid dataGrid = new DataGrid() { Name = "QryOpenOrderWidget" };
        /// <summary>
        /// Holds one RowValue-typed column per columnConfigs entry. The grid binds to its
        /// DefaultView, and UpdateDataTable reloads its rows.
        /// </summary>
        private readonly DataTable dataTable = new DataTable();
        private PrivotecTabControl _privotecTabControl = new PrivotecTabControl();
        /// <summary>
        /// Shown in the tab control's right setting area. It holds the symbol selector while the
        /// strategy tab is selected and is emptied when any other tab is selected.
        /// </summary>
        private Border _borderRight = new Border();

        /// <summary>
        /// Notified of whole-list changes by the visibility handler,
        /// OrderDataCenter_OrderDataChanged and the QryOpenInfoToParent event, and of single-order
        /// changes by OrderDataCenter_OrderDataChanged.
        /// </summary>
        private PrivotecClientOrderSender _privotecClient;

        public event Action ClickTitle;
        /// <summary>
        /// Filled by reference from saved column settings in the constructor, together with
        /// sortDirectionAscending.
        /// </summary>
        private string sortedColumnID;
        private bool sortDirectionAscending = true;
        private readonly string widgetConfigKey;

        /// <summary>
        /// Button sets returned by GetRowOprateButtonType: plain futures, futures when the main
        /// account IsMoNi (the same set without KeepFollow), options (MarketFollow in place of
        /// KeepFollow and LineFollow) and combination symbols.
        /// </summary>
        private List<OprateButtonType> _futuresButtonTypes = new List<OprateButtonType>
        {
            OprateButtonType.CancelOrder,
            OprateButtonType.ModifyPrice,
            OprateButtonType.KeepFollow,
            OprateButtonType.LineFollow,
            OprateButtonType.CptFollow
        };
        private List<OprateButtonType> _futuresMoniButtonTypes = new List<OprateButtonType>
        {
            OprateButtonType.CancelOrder,
            OprateButtonType.ModifyPrice,
            OprateButtonType.LineFollow,
            OprateButtonType.CptFollow
        };
        private List<OprateButtonType> _optionButtonTypes = new List<OprateButtonType>
        {
           OprateButtonType.CancelOrder,
            OprateButtonType.ModifyPrice,
            OprateButtonType.MarketFollow,
            OprateButtonType.CptFollow,
        };
        private List<OprateButtonType> _arbitrageButtonTypes = new List<OprateButtonType>
        {
            OprateButtonType.CancelOrder,
            OprateButtonType.ModifyPrice,
            OprateButtonType.LineFollow,
            OprateButtonType.CptFollow,
        };

        private object _objLock = new object();
        /// <summary>
        /// The filtered, time-sorted orders currently shown in the grid. UpdateDataTable replaces
        /// this list as a whole on the dispatcher. It is used to resolve the selected row's ID, to
        /// match clicked symbol text, and as the input to cancel-all.
        /// </summary>
        private List<OrderInfo> _currentOrders = new List<OrderInfo>();
        /// <summary>
        /// Set the first time the widget becomes visible, so only that first showing may skip the
        /// order request when the data center is already initialised.
        /// </summary>
        private bool _isLoaded;
        private SymbolSelectControl _symbolSelectControl;
        private SmartTradeStrategyManageControl _strategyManageControl;

        private QryOpenOrderOperate _orderOperate = new QryOpenOrderOperate();


        public QryOpenOrderWidget(string configKey)
        {
            widgetConfigKey = configKey;

            _privotecTabControl.SetBackgroundKey(BrushKeys.F1);

            // Loads saved column settings and sort state into columnConfigs before InitDataGrid
            // builds the grid from them.
            QueryConfigsManager.Instance.UpdateDataGridColumnConfigs(QueryConfigsManager.QueryWidgetName.OpenOrderWidget, widgetConfigKey, columnConfigs, ref sortedColumnID, ref sortDirectionAscending);
            var dpTitle = new DockPanel()
            {
                LastChildFill = false,
                Height = 22,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Focusable = true,
            };
            dpTitle.SetBackgroundKey(BrushKeys.F1);
            dpTitle.MouseLeftButtonDown += new MouseButtonEventHandler(DpTitle_MouseLeftButtonDown);
            var lb = new Label()
            {
                Content = "挂单委托",
                Margin = new Thickness(5, 0, 0, 3),
                VerticalContentAlignment = VerticalAlignment.Center,
            };
            lb.SetFontSizeKey(FontKeys.Small);
            dpTitle.AddChildFLight(lb, Dock.Left);
            // The tunnelling double-click event reaches this handler even when a child control
            // handles the bubbling one. The handler then keeps only the clicks that land on the
            // header border.
            _privotecTabControl.PreviewMouseDoubleClick += new MouseButtonEventHandler(_privotecTabControl_MouseDoubleClick);

            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged += TradeCallerManager_MainTraderChanged;

            var tabItemOpenOrder = new TabItem()
            {
                Header = "挂单委托",
                Content = dataGrid,
            };
            // The strategy control starts on the current main account, and
            // TradeCallerManager_MainTraderChanged switches it whenever the main account changes.
            _strategyManageControl = new SmartTradeStrategyManageControl();
            _strategyManageControl.ChangeAccount(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
            _symbolSelectControl = new SymbolSelectControl();
            _strategyManageControl.SetSymbolSelectControl(_symbolSelectControl);
            var tabItemStrategy = new TabItem()
            {
                Header = "算法拆单",
                Content = _strategyManageControl,
            };
            _borderRight.Child = _symbolSelectControl;
           
            tabItemOpenOrder.SetBackgroundKey(BrushKeys.F1);
            tabItemStrategy.SetBackgroundKey(BrushKeys.F1);

            _privotecTabControl.AddItem(tabItemOpenOrder);
            _privotecTabControl.AddItem(tabItemStrategy);
            _privotecTabControl.RightSettingContent = _borderRight;
            _privotecTabControl.SelectionChanged += _privotecTabControl_SelectionChanged;
            // InitDataGrid must run before the product-class check further down, because
            // ResetOperationStatus looks up items in the context menu that InitDataGrid creates.
            InitDataGrid();
            Content = _privotecTabControl;

            // Any mouse press inside the widget moves keyboard focus to the grid through SetFocus.
            this.MouseDown += new MouseButtonEventHandler(QryOpenOrderWidget_MouseDown);

            _privotecClient = new PrivotecClientOrderSender();

            Loaded += QryOpenOrderWidget_Loaded;
            
            this.IsVisibleChanged += QryOpenOrderWidget_IsVisibleChanged;

            AppService.GetService<IConsoleEventService>().ProductClassChanged += Instance_ProductClassChanged;

            AppService.GetService<ITradeDataCenterService>().OrderDataChanged += OrderDataCenter_OrderDataChanged;

            var brokerAccount = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            if (brokerAccount != null)
            {
                // The menu is built with every follow item visible. When the account's default
                // product class is not Futures, that class is applied straight away so LineFollow
                // and KeepFollow match it.
                var cp = TradeHelper.GetDefaultProductClass(brokerAccount.GetCounterType(), null);
                if (cp != ProductClass.Futures)
                {
                    Instance_ProductClassChanged(cp);
                }
            }

            AppService.GetService<IConsoleEventService>().QryOpenInfoToParent += _privotecClient.AllRestingOrderChanged;
            StopLossOpenOperate.OrderRelativeConditionsChanged += OnOrderRelativeConditionsChanged;

            // Both view-context events trigger a reload, because merged mode changes which product
            // classes IsVisibleProductClass accepts.
            var viewContext = TradeViewContext.Current;
            viewContext.ViewModeChanged += OnViewModeChanged;
            viewContext.ActiveProductClassChanged += OnActiveProductClassChanged;
        }

        private void OnViewModeChanged(TradeViewMode mode)
        {
            // InvokeAsync queues the reload on the widget's dispatcher, which owns the grid and
            // the DataTable, whatever thread raised the event.
            this.Dispatcher.InvokeAsync(() =>
            {
                UpdateOrders();
            });
        }

        private void OnActiveProductClassChanged(ActiveProductClassChangedEventArgs args)
        {
            this.Dispatcher.InvokeAsync(() =>
            {
                UpdateOrders();
            });
        }

        private void _privotecTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The symbol selector appears in the right area only while the strategy tab is
            // showing.
            if ((_privotecTabControl.SelectedItem as TabItem).Content is SmartTradeStrategyManageControl)
            {
                _borderRight.Child = _symbolSelectControl;
            }
            else {
                _borderRight.Child = null;
            }
        }

        private void TradeCallerManager_MainTraderChanged(BrokerAccount brokerAccount)
        {
            this.Dispatcher.InvokeAsync(() =>
            {
                // Menu visibility is recomputed first, since KeepFollow depends on whether the new
                // main account IsMoNi. Orders are then reloaded for the new account.
                ResetOperationStatus(UserManager.Current.ProductClass);
                UpdateOrders();
                _strategyManageControl?.ChangeAccount(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
            });
        }

        private void QryOpenOrderWidget_Loaded(object sender, RoutedEventArgs e)
        {
            var headerBorder = _privotecTabControl.HeaderBorder;
            if (headerBorder == null)
            {
                // HeaderBorder can be null here, in which case its background is left as it is.
                return;
            }
            headerBorder.SetBackgroundKey(BrushKeys.F1);
        }

        private void _privotecTabControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a double click whose original source is the header border itself raises
            // ClickTitle. Double clicks on tab contents are ignored.
            if (e.OriginalSource == _privotecTabControl.HeaderBorder)
            {
                ClickTitle?.Invoke();
            }
        }

        private void QryOpenOrderWidget_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.SetFocus();
        }

        private void DpTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double click on the title panel raises ClickTitle.
            if (e.ClickCount == 2)
            {
                ClickTitle?.Invoke();
            }
        }

        /// <summary>
        /// 界面或板块页显示隐藏
        /// </summary>
        private void QryOpenOrderWidget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
                // On the first showing, if the main account's order data is already initialised,
                // the client rebuilds its resting-order list from that data. Every later showing,
                // and a first showing before initialisation, asks the data center for fresh order
                // info instead. The grid is refreshed from the cache in both cases.
                if (!_isLoaded && AppService.GetService<ITradeDataCenterService>().AccountOrderDataCenterInited(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()))
                {
                    _privotecClient.AllRestingOrderChanged();
                }
                else
                {
                    AppService.GetService<ITradeDataCenterService>().RequestOrderInfo(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(), "QryOpenOrderWidget OnVisible");
                }
                UpdateOrders();
                _isLoaded = true;
            }
        }

        /// <summary>
        /// 状态确认，经纪公司变更，等数据
        /// </summary>
        private void OrderDataCenter_OrderDataChanged(BrokerAccount account, OrderInfo orderInfo)
        {
            // Events for accounts other than the main one are ignored. A null orderInfo means the
            // whole list changed; otherwise only that one order is passed on. The client is
            // updated even while the widget is hidden, but the grid is rebuilt only when it is
            // visible, and IsVisibleChanged catches up on the next showing.
            if (account != AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
            {
                return;
            }
            if (orderInfo == null)
            {
                _privotecClient.AllRestingOrderChanged();
            }
            else
            {
                _privotecClient.SingleRestingOrderChanged(orderInfo);
            }

            if (!this.IsVisible)
            {
                return;
            }

            UpdateOrders();
        }

        private void Instance_ProductClassChanged(ProductClass productClass)
        {
            // In merged mode IsVisibleProductClass fixes the shown classes, so a product-class
            // change neither alters the menu nor reloads the grid.
            if (TradeViewContext.Current.IsMergedMode)
            {
                return;
            }
            //更新操作按钮是否可见
            ResetOperationStatus(productClass);
            UpdateOrders();
        }

        /// <summary>
        /// 初始化DataGrid
        /// </summary>
        public void InitDataGrid()
        {
            // Handlers are attached only after this call, because GenerateDataGrid may replace
            // dataGrid.
            QueryStyle.GenerateDataGrid(widgetConfigKey, columnConfigs, ref dataGrid);

            dataGrid.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(DataGrid_MouseDoubleClick);
            dataGrid.PreviewMouseDown += DataGrid_PreviewMouseDown;

            foreach (var config in columnConfigs)
            {
                // Columns are created in columnConfigs order and named by Name. This is why the
                // collapsed 编号 and 品种代码 columns exist for BuildRow and GetSelectedOrder to use.
                dataTable.Columns.Add(new DataColumn(config.Name, typeof(Jalsavan.Sdk.RowValue)));
            }

            dataGrid.ItemsSource = dataTable.DefaultView;
            dataGrid.AutoGeneratedColumns += DataGrid_AutoGeneratedColumns;

            // Each menu item carries its OpenOrderRightType in Tag, and both Item_Click and
            // SetOperationButtonVisiable rely on it.
            dataGrid.ContextMenu = new ContextMenu();
            AddRightButton("撤单", OpenOrderRightType.CancelOrder);
            AddRightButton("改价", OpenOrderRightType.ModifyPrice);
            AddRightButton("对价跟进", OpenOrderRightType.CptFollow);
            AddRightButton("排队跟进", OpenOrderRightType.LineFollow);
            AddRightButton("连续跟进", OpenOrderRightType.KeepFollow);
            AddRightButton("超价跟进", OpenOrderRightType.SuperFollow);
            AddRightButton("市价跟进", OpenOrderRightType.MarketFollow);
            AddRightButton("撤销所有挂单", OpenOrderRightType.CancelAllOrder);
            AddRightButton("刷新", OpenOrderRightType.Refresh);
        }

        private void DataGrid_AutoGeneratedColumns(object sender, EventArgs e)
        {
            // Registers the generated columns under widgetConfigKey with QueryConfigsManager.
            QueryConfigsManager.Instance.AddDataGridInDictionary(widgetConfigKey, dataGrid.Columns);
        }

        private void DataGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A right click first selects the row under the pointer, so the context menu acts on
            // that row. It then adapts the follow items to that order's product class.
            if (e.ChangedButton == MouseButton.Right)
            {
                SelectRowUnderMouse(e);
                var order = GetSelectedOrder();
                if (order != null)
                {
                    this.ResetOperationStatus(order.ProductClass);
                }
            }

            // Hit-tests the pressed point. If it is a TextBlock whose text equals the symbol of a
            // shown order, as in the 合约 link cell, that symbol becomes the application code with
            // ForceSkip set. Any other text does nothing here.
            System.Windows.Point p = e.GetPosition(dataGrid);
            IInputElement eleTarget = dataGrid.InputHitTest(p);
            if (eleTarget != null)
            {
                if (eleTarget is DependencyObject)
                {
                    TextBlock tb = eleTarget as TextBlock;
                    if (tb != null)
                    {
                        string code = tb.Text;

                        if (!string.IsNullOrWhiteSpace(code))
                        {
                            if (_currentOrders.Select(x => x.Symbol).Contains(code))
                            {
                                var args = new MainCodeArgs
                                {
                                    newCode = new Jalsavan.Sdk.Code_F(code),
                                    ForceSkip = true,
                                };
                                UserManager.Current.SetApplicationCode(args);
                            }
                        }
                    }
                }
            }
        }

        private void SelectRowUnderMouse(MouseButtonEventArgs e)
        {
            // Walks up the visual tree from the clicked element to its DataGridRow. Clicks outside
            // any row leave the selection unchanged.
            DependencyObject dep = e.OriginalSource as DependencyObject;
            if (dep == null)
                return;

            DataGridRow row = Helpers.FindVisualParent<DataGridRow>(dep as UIElement);
            if (row != null)
            {
                row.IsSelected = true;
                dataGrid.SelectedItem = row.Item;
            }
        }

        /// <summary>
        /// 获取选中 OrderInfo
        /// </summary>
        private OrderInfo GetSelectedOrder()
        {
            // Reads the 编号 cell of the selected row and finds the order with that ID in
            // _currentOrders. It returns null when nothing is selected, when the ID is empty, or
            // when the ID is no longer in the list after a reload.
            if (dataGrid.SelectedItem is not DataRowView row)
            {
                return null;
            }
            string ordId = row["编号"].ToString();
            if (string.IsNullOrEmpty(ordId))
            {
                return null;
            }
            return _currentOrders.Find(x => x.OrderID == ordId);
        }

        /// <summary>
        /// 重置操作状态
        /// </summary>
        private void ResetOperationStatus(ProductClass productClass)
        {
            // All is treated like Futures. LineFollow is shown for Futures and Combination, and
            // KeepFollow only for Futures when the main account is not IsMoNi. Other items keep
            // their visibility. For example, Options hides both items, and Combination shows
            // LineFollow but hides KeepFollow.
            if (productClass == ProductClass.All)
            {
                productClass = ProductClass.Futures;
            }
            SetOperationButtonVisiable(OpenOrderRightType.LineFollow, productClass == ProductClass.Futures || productClass == ProductClass.Combination);

            SetOperationButtonVisiable(OpenOrderRightType.KeepFollow, productClass == ProductClass.Futures && !AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount().IsMoNi());
        }

        /// <summary>
        /// 设置操作按钮状态
        /// </summary>
        private void SetOperationButtonVisiable(OpenOrderRightType btnType, bool isVisible)
        {
            // Changes only the first item whose Tag equals btnType; InitDataGrid adds each type
            // once.
            foreach (var item in dataGrid.ContextMenu.Items)
            {
                var btn = item as MenuItem;
                if (btn != null && btn.Tag.Equals(btnType))
                {
                    btn.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
                    return;
                }
            }
        }

        /// <summary>
        /// 添加右键菜单
        /// </summary>
        private void AddRightButton(string text, OpenOrderRightType rightType)
        {
            var btn = new MenuItem();
            btn.Header = text;
            btn.Tag = rightType;
            btn.Click += Item_Click;

            dataGrid.ContextMenu.Items.Add(btn);
        }

        /// <summary>
        /// 菜单事件处理
        /// </summary>
        private async void Item_Click(object sender, RoutedEventArgs e)
        {
            // The clicked item's Tag says which action to run.
            var rightType = (OpenOrderRightType)(sender as MenuItem).Tag;
            await OpenOrderHandle(rightType);
        }

        /// <summary>
        /// 挂单委托操作响应
        /// </summary>
        private async Task OpenOrderHandle(OpenOrderRightType rightType)
        {
            // The order is looked up before the action is reported, so a ModifyPrice report can
            // include the auto-stop content for the order's symbol. Without a selected order, the
            // generic report is sent.
            var order = GetSelectedOrder();
            if (rightType == OpenOrderRightType.ModifyPrice && order != null)
            {
                var code = new Code_F(order.Symbol);
                CbasCenter.SendCbas(17, FKeyInput.F6Key, FMouseInput.None, new[]
                {
                    UserManager.Current.ProductClass.GetEnumDescription(),
                    rightType.GetEnumDescription(),
                    "右键菜单",
                    StopLossOpenOperate.GetAutoStopCbasContent(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(),code),
                    "挂单委托"
                });
            }
            else
            {
                CbasCenter.SendCbas(17, FKeyInput.F6Key, FMouseInput.None, new[]
                {
                    UserManager.Current.ProductClass.GetEnumDescription(),
                    "右键菜单",
                    rightType.GetEnumDescription(),
                    "挂单委托"
                });
            }

            // Refresh empties the grid at once and requests order info; the rows come back through
            // OrderDataChanged. CancelAllOrder passes _currentOrders, which holds only the orders
            // that passed the current product-class filter. Every other action needs a selected
            // row that still maps to an order.
            if (rightType == OpenOrderRightType.Refresh)
            {
                if (dataTable.Rows != null && dataTable.Rows.Count > 0)
                {
                    dataTable.Rows.Clear();
                }
                AppService.GetService<ITradeDataCenterService>().RequestOrderInfo(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(), "QryOpenOrderWidget Refresh");
            }
            else if (rightType == OpenOrderRightType.CancelAllOrder)
            {
                //取消全部
                await _orderOperate.CanceAlllHandle(_currentOrders).ConfigureAwait(false);
            }
            else
            {
                //右键菜单操作
                if (dataGrid.SelectedIndex < 0)
                {
                    return;
                }

                if (order == null)
                {
                    return;
                }

                await _orderOperate.OpenOrderHandle(order, rightType).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// 双击
        /// </summary>
        private async void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Nothing happens while KeyBoardControlPublicMethod reports an input control, when no
            // row is selected, or when the selected row no longer maps to an order.
            if (KeyBoardControlPublicMethod.IsInputControl())
            {
                return;
            }

            if (dataGrid.SelectedIndex < 0)
            {
                return;
            }

            var order = GetSelectedOrder();
            if (order == null)
            {
                return;
            }

            CbasCenter.SendCbas(769, FKeyInput.F6Key, FMouseInput.LeftDoubleButton, new string[]
            {
                "挂单列表","双击撤单"
            });

            // Lines for the confirmation dialog. An order of 3 lots at 3521 shows its price as
            // "3521" and its quantity as "3手".
            var orderInfo = new List<string>
            {
                order.Symbol, "初始价格", order.Price.ToString(), order.Quantity.ToString() + "手"
            };

            CbasCenter.SendCbas(24, FKeyInput.F6Key, FMouseInput.None, new string[]
            {
                "挂单列表","双击撤单"
            });

            // The order is cancelled only if the dialog returns true. Both outcomes are reported,
            // before returning or before cancelling.
            var dialogShow = DialogWindowShow.QuestionAction(order.ProductClass, "撤单", orderInfo, null, TradeType.CancelOrder, null);

            if (!dialogShow)
            {
                CbasCenter.SendCbas(769, FKeyInput.F6Key, FMouseInput.F4Key, new string[]
                {
                   "挂单列表","双击撤单","取消"
                });
                return;
            }
            CbasCenter.SendCbas(769, FKeyInput.F6Key, FMouseInput.F4Key, new string[]
            {
                "挂单列表","双击撤单","确认"
            });
            await _orderOperate.CancelHandle(order).ConfigureAwait(false);
        }

        /// <summary>
        /// 更新挂单委托信息
        /// </summary>
        private void UpdateOrders()
        {
            // Takes the cached order list for the main account; UpdateDataTable does the
            // filtering.
            var cachOrderInfos = AppService.GetService<ITradeDataCenterService>().GetOrderInfos(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
            UpdateDataTable(cachOrderInfos);
        }

        private bool IsVisibleProductClass(ProductClass productClass)
        {
            // Merged mode shows Futures, Options and Combination together. Otherwise only orders
            // matching the user's current product class are shown.
            if (TradeViewContext.Current.IsMergedMode)
            {
                return productClass == ProductClass.Futures || productClass == ProductClass.Options || productClass == ProductClass.Combination;
            }

            return UserManager.Current.ProductClass == productClass;
        }

        private void UpdateDataTable(List<OrderInfo> orders)
        {
            // A null or empty list clears the rows immediately. Otherwise the work is queued on
            // the dispatcher: keep orders that IsOpen with a visible product class, sort them by
            // time, and reload the table through BuildRow between BeginLoadData and EndLoadData.
            // The grid is then rebound, and only after that is _currentOrders replaced, so ID
            // lookups match the rows on screen.
            if (orders == null || orders.Count == 0)
            {
                dataTable.Rows.Clear();
                return;
            }
            this.Dispatcher.InvokeAsync(() =>
            {
                var cachOrderInfos = orders.FindAll(x => x.IsOpen() && IsVisibleProductClass(x.ProductClass));
                cachOrderInfos = cachOrderInfos.OrderByTime();

                dataTable.BeginLoadData();
                QueryStyle.UpdateDataTable(dataTable, cachOrderInfos, BuildRow);
                dataTable.EndLoadData();
                dataGrid.ItemsSource = dataTable.DefaultView;
                _currentOrders = cachOrderInfos;
        });
        }
        private void BuildRow(DataRow row, OrderInfo item)
        {
            // Every cell uses BrushKeys.C1 except 买卖, which QueryStyle.GetBrushKey colours by
            // order side. 委托价 is rounded to three decimals, so 3521.12345 shows as 3521.123. 可撤 is
            // Quantity minus Filled, so 5 ordered with 2 filled shows 3.
            var key = BrushKeys.C1;
            row["品种代码"] = new RowValue(new Code_F(item.Symbol).GetVarietyCode(), key);
            row["品种"] = new RowValue(new Code_F(item.Symbol).GetVarietyChineseName(), key);
            row["编号"] = new RowValue(item.OrderID, key);
            row["时间"] = new RowValue(item.OrderTime.ToString("HH:mm:ss"), key);
            row["合约"] = new RowValue(item.Symbol, key);
            row["状态"] = new RowValue(item.Status.GetEnumDescription(), key);
            row["买卖"] = new RowValue(item.OrderSide.GetEnumDescription(), QueryStyle.GetBrushKey(item.OrderSide));
            row["开平"] = new RowValue(item.Offset.GetEnumDescription(), key);
            row["委托价"] = new RowValue(Math.Round(item.Price, 3).ToString(), key);
            row["委托量"] = new RowValue(item.Quantity.ToString(), key);
            row["可撤"] = new RowValue((item.Quantity - item.Filled).ToString(), key);
            row["已成交"] = new RowValue(item.Filled.ToString(), key);
            row["投保"] = new RowValue(item.HedgeFlag.GetEnumDescription(), key);
            row["损盈"] = new RowValue(GetStopRowValue(item), key);
        }

        /// <summary>
        /// 获取损盈字符信息
        /// </summary>
        private string GetStopRowValue(OrderInfo order)
        {
            // Appends two spaces after each description, so ["A","B"] becomes "A  B  ", and an
            // empty list gives an empty cell.
            var desList = StopLossOpenOperate.GetOpenOrderStopInfo(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(), order);
            StringBuilder sb = new StringBuilder();
            foreach (var item in desList)
            {
                sb.Append(item);
                sb.Append("  ");
            }
            return sb.ToString();
        }

        private void OnOrderRelativeConditionsChanged(BrokerAccount account)
        {
            // Stop conditions feed the 损盈 column, so the table is rebuilt when they change, but
            // only for the main account. Unlike OrderDataCenter_OrderDataChanged, this path does
            // not check visibility.
            if (AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount() != account)
            {
                return;
            }
            var orders= AppService.GetService<ITradeDataCenterService>().GetOrderInfos(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
            UpdateDataTable(orders);
        }

        #region IDispose

        public void Dispose()
        {
            // Detaches each external subscription made in the constructor, so the services, the
            // static StopLossOpenOperate event and the view context stop referencing this widget.
            // The widget's own Loaded, visibility and mouse handlers stay attached.
            dataTable.Dispose();
            _strategyManageControl?.Dispose();
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged -= TradeCallerManager_MainTraderChanged;
            AppService.GetService<ITradeDataCenterService>().OrderDataChanged -= OrderDataCenter_OrderDataChanged;
            AppService.GetService<IConsoleEventService>().ProductClassChanged -= Instance_ProductClassChanged;
            AppService.GetService<IConsoleEventService>().QryOpenInfoToParent -= _privotecClient.AllRestingOrderChanged;
            StopLossOpenOperate.OrderRelativeConditionsChanged -= OnOrderRelativeConditionsChanged;
            TradeViewContext.Current.ViewModeChanged -= OnViewModeChanged;
            TradeViewContext.Current.ActiveProductClassChanged -= OnActiveProductClassChanged;
        }

        #endregion

        #region IExecuteOprate

        /// <summary>
        /// 执行指定合约操作
        /// </summary>
        public void  ExecuteOprate(string symbol, OprateButtonType oprateButtonType)
        {
            // Queued at Background priority, so this returns before the operation runs and the
            // caller cannot await it.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(async () =>
               await ExecuteOprateCellClick(symbol, oprateButtonType)));
        }
        private async Task ExecuteOprateCellClick(string symbol, OprateButtonType oprateButtonType)
        {
            CbasCenter.SendCbas(21, FKeyInput.F6Key, FMouseInput.None, new[]
            {
                oprateButtonType.GetEnumDescription(),
                "列表"
            });
            // Only a missing selection shows a tip. If the selected order's symbol differs from
            // the requested symbol, the method returns silently.
            if (dataGrid.SelectedIndex == -1)
            {
                MessageTipWindowShow.GlobalTipShow("请选择具体合约", "GeometryGroup.Warning");
                return;
            }
            var order = GetSelectedOrder();
            if (order == null || order.Symbol != symbol)
            {
                return;
            }
            // ModifyPrice goes through OpenOrderHandle, so it gets the same reporting and handling
            // as the context-menu item. The other button types each pass their own integer code to
            // QryOpenOrderOperate.OpenOrderHandle, and any unlisted type does nothing.
            switch (oprateButtonType)
            {
                case OprateButtonType.CancelOrder:
                    await _orderOperate.OpenOrderHandle(order, 1, null, null).ConfigureAwait(false);
                    break;

                case OprateButtonType.ModifyPrice:
                    await OpenOrderHandle(OpenOrderRightType.ModifyPrice);
                    break;

                case OprateButtonType.KeepFollow:
                    await _orderOperate.OpenOrderHandle(order, 4, null, null).ConfigureAwait(false);
                    break;

                case OprateButtonType.LineFollow:
                    await _orderOperate.OpenOrderHandle(order, 3, null, null).ConfigureAwait(false);
                    break;

                case OprateButtonType.CptFollow:
                    await _orderOperate.OpenOrderHandle(order, 2, null, null).ConfigureAwait(false);
                    break;

                case OprateButtonType.MarketFollow:
                    await _orderOperate.OpenOrderHandle(order, 6, null, null).ConfigureAwait(false);
                    break;

                default:
                    break;
            }
        }

        public List<OprateButtonType> GetRowOprateButtonType(string symbol)
        {
            // Picks the button set from the symbol's product class. Anything that is not Options
            // or Combination is treated as futures and narrowed further when the main account
            // IsMoNi. The shared list instances are returned, so callers should not change them.
            var code = new Code_F(symbol);
            if (code.ProductClass == ProductClass.Options)
            {
                return _optionButtonTypes;
            }
            else if (code.ProductClass == ProductClass.Combination)
            {
                return _arbitrageButtonTypes;
            }
            else
            {
                return AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount().IsMoNi() ? _futuresMoniButtonTypes : _futuresButtonTypes;
            }
        }

        #endregion

        #region IModifyPrice, IModifyVolumn

        public async Task FastModifyPrice(double price)
        {
            CbasCenter.SendCbas(772, FKeyInput.F6Key, FMouseInput.F4Key, new string[]
            {
               "挂单","改价"
            });

            var order = GetSelectedOrder();
            if (order == null)
            {
                return;
            }

            // A quote is needed to get the limit band, and the price must lie within LowerLimitPx
            // and UpperLimitPx inclusive. With limits of 3000 and 3300, a price of 3350 is refused
            // while 3300 passes.
            if (!QuoteManager.Instance.GetQuoteInfo(order.Symbol, out QuoteInfo quote))
            {
                DialogWindowShow.OnlyLeftButtonShow("获取行情失败：" + order.Symbol, null);
                return;
            }

            if (price < quote.LowerLimitPx || price > quote.UpperLimitPx)
            {
                MessageTipWindowShow.GlobalTipShow("价格超出范围：" + order.Symbol, TipIconKeys.Fail);
                return;
            }

            // Only Open counts as 开仓; every close offset shows 平仓.
            var closeOpen = (order.Offset == Offset.Open ? "开仓" : "平仓");

            List<string> orderInfo;

            // Stock-option subjects show the quantity in 份 and leave out the open/close text. All
            // other symbols show open/close and use 手.
            if (!new Code_F(order.Symbol).IsStockOptionSubject())
            {
                orderInfo = new List<string>
                {
                    order.Symbol,
                    price.ToString(),
                    order.OrderSide == OrderSide.Buy ? "买入" : "卖出",
                    closeOpen,
                    order.Quantity.ToString() + "手",
                };
            }
            else
            {
                orderInfo = new List<string>
                {
                    order.Symbol,
                    price.ToString(),
                    order.OrderSide == OrderSide.Buy ? "买入" : "卖出",
                    order.Quantity.ToString() + "份",
                };
            }
               

            var dialogShow = DialogWindowShow.QuestionAction(order.ProductClass, "改价后的委托", orderInfo, null, TradeType.ModifyPrice, null);
            if (!dialogShow)
            {
                return;
            }

            // After confirmation the order goes to OrderFollowHandle as a limit order at the new
            // price with volume 0. FastModifyVolumn instead passes the old price with the new
            // volume.
            await _orderOperate.OrderFollowHandle(order, OrderType.LMT, "限价", price, 0).ConfigureAwait(false);
        }

        public async Task FastModifyVolumn(int volumn)
        {
            CbasCenter.SendCbas(772, FKeyInput.F6Key, FMouseInput.F4Key, new string[]
            {
               "挂单","改手数"
            });

            var order = GetSelectedOrder();
            if (order == null)
            {
                MessageTipWindowShow.GlobalTipShow("未选择合约委托", TipIconKeys.Fail);
                return;
            }

            // Opening orders skip the position check. A closing order needs a position on the
            // opposite side: a buy order looks for a Short position and a sell order for a Long
            // one.
            if (order.Offset != Offset.Open)
            {
                var pos = AppService.TradeDataCenter.GetPositionInfos(order.BrokerAccount).Find(o => o.Symbol == order.Symbol && o.PosSide == (order.OrderSide == OrderSide.Buy ? PosSide.Short : PosSide.Long));
                if (pos == null)
                {
                    MessageTipWindowShow.GlobalTipShow("该合约没有持仓：" + order.Symbol, TipIconKeys.Fail);
                    return;
                }

                int canVolumn = 0;

                // SHFE and INE handle yesterday and today positions separately. With Position 10,
                // Frozen 3, TodayEnablePosition 4 and an order of 2, CloseYesterday allows
                // 10-3-4+2 = 5 and CloseToday allows 4+2 = 6. The resized order's own quantity is
                // added back in both limits.
                if (order.Exchange == Exchange_F.SHFE || order.Exchange == Exchange_F.INE)
                {
                    var codeF = new Code_F(pos.Symbol);
                    var beferCloseChange = pos.Position - pos.Frozen - pos.TodayEnablePosition + order.Quantity;
                    // 平昨仓
                    if (order.Offset == Offset.CloseYesterday)
                    {
                        // 因委托中所以有昨仓的交易单子 + 持仓昨仓可用的数量 < 要平的手数
                        if (volumn > beferCloseChange)
                        {
                            MessageTipWindowShow.GlobalTipShow("委托数量大于昨仓可用数量:" + beferCloseChange.ToString() + " 合约号:" + order.Symbol.ToString(), TipIconKeys.Fail);
                            return;
                        }
                    }
                    // 平今仓
                    else if (order.Offset == Offset.CloseToday)
                    {
                        canVolumn = (pos.TodayEnablePosition) + order.Quantity;
                        if (volumn > canVolumn)
                        {
                            MessageTipWindowShow.GlobalTipShow("委托数量大于今仓可用数量:" + canVolumn.ToString() + " 合约号:" + order.Symbol.ToString(), TipIconKeys.Fail);
                            return;
                        }
                    }
                }
                else
                {
                    // On other exchanges the limit is Position - Frozen + order quantity. For
                    // example 10 - 3 + 2 = 9, so a request for 10 lots is refused.
                    canVolumn = pos.Position - pos.Frozen + order.Quantity;
                    if (volumn > canVolumn)
                    {
                        MessageTipWindowShow.GlobalTipShow("可用平仓手数不足", TipIconKeys.Fail);
                        return;
                    }
                }
            }

            // Keeps the order's existing price and sends the new volume as a limit order.
            await _orderOperate.OrderFollowHandle(order, OrderType.LMT, "限价", order.Price, volumn).ConfigureAwait(false);
        }

        #endregion

        public void SetFocus()
        {
            // Keyboard focus goes to the grid so that selection-based shortcuts act on it.
            dataGrid.Focus();
        }
    }
}

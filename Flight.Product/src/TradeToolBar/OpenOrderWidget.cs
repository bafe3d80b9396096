/*
 * Shows the main account's open orders for the main instrument in a read-only DataGrid, and lets
 * the user cancel, follow or reprice them from a bottom button bar, a context menu or a double
 * click. FillOpenOrder stores the orders in ListOrderMsg, turns each one into a name-keyed
 * dictionary with BuildOpenOrder, and writes RowValue cells through BuildDataRow into a DataTable
 * whose DefaultView feeds the grid. ListOrderMsg and the table rows share indices, so a grid
 * SelectedIndex picks the matching OrderInfo, and UpdateOpenOrder rewrites one row in place by
 * OrderID. Every action ends in an OrderOperation call, and a failed result is shown as a global
 * tip.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Flight.BusinessModule;
using Flight.Sdk;
using Flight.Base;
using Flight.Quote;
using Privotec.CompositeControl;
using Privotec.UI;
using Privotec.Util;
using Jalsavan.Sdk;
using Privotec.UI.Controls;
using Privotec.Interface;

namespace Flight.Product.TradeToolBar
{
    /// <summary>
    /// 普通合约
    /// </summary>
    public class OpenOrderWidget : UserControl
    {
        /// <summary>
        /// Each Name is used in three places that must agree: as a DataTable column name, as the
        /// property name matched in AutoGeneratingColumn, and as a dictionary key from
        /// BuildOpenOrder. The array order also sets each cell's position in BuildDataRow. The
        /// collapsed "编号" column holds the OrderID that ToOpenOrder uses to map a row back to its
        /// order.
        /// </summary>
        private static readonly ColumnConfig[] _columnConfigsOpenOrder = new[]
        {
            new ColumnConfig {Name = "时间",Width = 65,ColumnType = ColumnType.Text,Horizontal = HorizontalAlignment.Left},
            new ColumnConfig {Name = "合约",Width = 65,ColumnType = ColumnType.Text,Horizontal = HorizontalAlignment.Left},
            new ColumnConfig {Name = "状态",Width = 60,ColumnType = ColumnType.Text,Horizontal = HorizontalAlignment.Left},
            new ColumnConfig {Name = "买卖",Width = 60,ColumnType = ColumnType.Text,Horizontal = HorizontalAlignment.Left},
            new ColumnConfig {Name = "开平",Width = 60,ColumnType = ColumnType.Text,Horizontal = HorizontalAlignment.Left},
            new ColumnConfig {Name = "委托价",Width = 60,ColumnType = ColumnType.Number,Horizontal = HorizontalAlignment.Right},
            new ColumnConfig {Name = "委托量",Width = 60,ColumnType = ColumnType.Dynamic,Horizontal = HorizontalAlignment.Right},
            new ColumnConfig {Name = "编号",ColumnType = ColumnType.Text,Visibility = Visibility.Collapsed},
        };

        /// <summary>
        /// Set from GetSelectedOrder on selection changes and button clicks, and exposed through
        /// CurrentOrderInfo.
        /// </summary>
        private OrderInfo _currentOrderInfo;
        private DockPanel dpOpenOrder;
        private DockPanel dpanelButton;
        private readonly DataGrid gridDataOpenOrder;
        /// <summary>
        /// Raised with true after the label switches to "展开持仓" and with false after it switches to
        /// "收起持仓".
        /// </summary>
        public event Action<bool> IsExpandIconChanged;

        /// <summary>
        /// Every column is typed RowValue, and the rows stay in the same order as ListOrderMsg.
        /// </summary>
        private readonly DataTable tableDataOpenOrder;
        private Label lblExpand;
        private PrivotecIcon upArrow;
        private PrivotecIcon downArrow;
        private Label lblIcon;
        /// <summary>
        /// Both price-dialog fields are recreated on each ModifyPriceOrder call.
        /// </summary>
        private TradeWindow windowPriceSet;
        private TwoBtnPriceSetWidget windowClosePrice;

        /// <summary>
        /// The labels, icons and grid are created before Init runs, because Init and
        /// InitDataGridOpenOrder place and configure them.
        /// </summary>
        public OpenOrderWidget()
        {
            dpOpenOrder = new DockPanel { LastChildFill = true, VerticalAlignment = VerticalAlignment.Stretch };
            gridDataOpenOrder = new DataGrid { MinHeight = 110, Margin = new Thickness(0, 9, 0, 0) };

            this.tableDataOpenOrder = new DataTable();
            lblExpand = new Label { Content = "展开持仓", VerticalContentAlignment = VerticalAlignment.Center };
            upArrow = new PrivotecIcon("GeometryGroup.UpDoubleArrow") { Width = 16 };
            downArrow = new PrivotecIcon("GeometryGroup.DownDoubleArrow") { Width = 16 };
            lblIcon = new Label() { HorizontalContentAlignment = HorizontalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };

            // Init places the expand toggle, the button bar and the grid into dpOpenOrder, and
            // InitDataGridOpenOrder then sets up the grid's columns, events and context menu.
            this.Init();
            this.InitDataGridOpenOrder();
            Content = this.dpOpenOrder;
        }
        private void Init()
        {
            // LastChildFill is false so that no button stretches to fill the bar.
            dpanelButton = new DockPanel()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                LastChildFill = false,
                Height = 30
            };
            StackPanel stackExpand = new StackPanel() { Orientation = Orientation.Horizontal };
            // Starts in the collapsed state (down arrow with "展开持仓"), which StackExpand_MouseDown
            // toggles.
            lblIcon.Content = downArrow;
            stackExpand.Children.Add(lblExpand);
            stackExpand.Children.Add(lblIcon);
            stackExpand.MouseDown += this.StackExpand_MouseDown;
            dpanelButton.AddChildFLight(stackExpand, Dock.Left);

            // The market-follow button starts collapsed. ChangeUIByProduct later toggles the
            // buttons whose Tag is 3 or 6, depending on the product class.
            AddOperateButton(dpanelButton, "市价跟", OpenOrderBtnType.MarketFollow, Visibility.Collapsed);
            AddOperateButton(dpanelButton, "排队跟", OpenOrderBtnType.LineFollow);
            AddOperateButton(dpanelButton, "对价跟", OpenOrderBtnType.CptFollow);
            AddOperateButton(dpanelButton, "全撤", OpenOrderBtnType.CancelAll);
            AddOperateButton(dpanelButton, "撤单", OpenOrderBtnType.CancelOrder);

            // The bar is added before the grid, so the grid is dpOpenOrder's last child and, with
            // LastChildFill true, takes the remaining space.
            dpOpenOrder.AddChildFLight(dpanelButton, Dock.Bottom);
            dpOpenOrder.Children.Add(gridDataOpenOrder);
        }

        /// <summary>
        /// 行情切换
        /// </summary>
        /// <param name="product"></param>
        private void ChangeUIByProduct(ProductClass product)
        {
            // Runs on every FillOpenOrder. A button with Tag 3 is hidden for options and shown
            // otherwise, a button with Tag 6 is shown only for options, and all other buttons keep
            // their visibility.
            foreach (var item in dpanelButton.Children)
            {
                if (item is Button btn)
                {
                    // Tag holds the int form of OpenOrderBtnType set in AddOperateButton, so
                    // Convert.ToInt32 reads it back.
                    if (Convert.ToInt32(btn.Tag) == 3)
                    {
                        btn.Visibility = product == ProductClass.Options ? Visibility.Collapsed : Visibility.Visible;
                    }

                    if (Convert.ToInt32(btn.Tag) == 6)
                    {
                        btn.Visibility = product == ProductClass.Options ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Creates one bottom-bar button. Its Tag stores the enum cast to int, which Button_Click
        /// casts back with (int)btn.Tag.
        /// </summary>
        private void AddOperateButton(DockPanel bar, string content, OpenOrderBtnType btnType, Visibility visibility = Visibility.Visible)
        {
            var btn = new Button();
            btn.Content = content;
            // Keeps clicks from moving keyboard focus off the grid, whose LostFocus handler clears
            // the selection that Button_Click reads.
            btn.Focusable = false;
            btn.Tag = (int)btnType;
            btn.Margin = new Thickness(6, 0, 6, 0);
            btn.Padding = new Thickness(10, 0, 10, 0);
            btn.BorderThickness = new Thickness(1);
            btn.SetBorderBrushKey(BrushKeys.F3);
            btn.Height = 24;
            btn.VerticalAlignment = VerticalAlignment.Center;
            btn.Visibility = visibility;
            bar.AddChildFLight(btn, Dock.Right);
            btn.Click += Button_Click;
        }

        /// <summary>
        /// Handles every bottom-bar button. It does nothing when there are no orders, cancels
        /// everything for the main instrument on CancelAll, and otherwise asks for confirmation on
        /// the selected order before acting.
        /// </summary>
        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(sender is Button btn)) return;
                int btnType = (int)btn.Tag;
                // Returns silently when the list is empty, including for CancelAll.
                if (ListOrderMsg == null || !ListOrderMsg.Any()) return;
                // The selection is captured before branching, so it reflects the grid at the
                // moment of the click.
                _currentOrderInfo = GetSelectedOrder();

                /*****全撤并且不用明细处理******/
                if (btnType == (int)OpenOrderBtnType.CancelAll)
                {
                    // Reads the open orders fresh from the data center for the main broker
                    // account, filtered to the main instrument symbol, with no confirmation
                    // dialog. Unlike RefreshOpenOrder, no HedgeFlag filter is applied, so this
                    // list can include orders the grid does not show.
                    var rs = await OrderOperation.CancelAll(AppService.GetService<ITradeDataCenterService>().GetOpenOrderInfos(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
                        .Where(r => r.Symbol == UserManager.Current.MainCode.InstrumentId).ToList());
                    if (rs.IsError)
                    {
                        MessageTipWindowShow.GlobalTipShow(rs.ErrorMsg, TipIconKeys.Fail);
                    }

                    return;
                }

                if (_currentOrderInfo == null)
                {
                    MessageTipWindowShow.GlobalTipShow("请选择具体合约！", "GeometryGroup.Warning");
                    return;
                }
                var order = _currentOrderInfo;
                var type = (OpenOrderBtnType)btnType;
                // Dialog lines: symbol, a label, the price and the quantity with a "手" suffix; for
                // example, Quantity 3 gives "3手".
                var contents = new List<string>
                {
                    order.Symbol,
                    "初始价格",
                    order.Price.ToString(),
                    order.Quantity + "手",
                };
                //止盈显示、撤单与全撤不需要
                if (type != OpenOrderBtnType.CancelOrder && type != OpenOrderBtnType.CancelAll)
                {
                    // Follow actions also list the automatic stop tips for the order's broker
                    // account.
                    var stop = StopLossOpenOperate.GetAutoStopTip(order.BrokerAccount, order);
                    contents.AddRange(stop);
                }

                // The enum description serves as the action text; only a true answer lets the
                // action proceed.
                var res = DialogWindowShow.QuestionAction(order.ProductClass, type.GetEnumDescription(), contents, btn);
                if (!res) return;
                this.OpenOrderBtnHandle(order, type);
            }
            catch (Exception ex)
            {
                // Any exception from the handler is logged under this location string instead of
                // escaping the async void method.
                APMLogger.AddTradeExceptionAndLocal(ex, "TradeToolBar.OpenOrderWidget.Button_Click");
            }
        }

        /// <summary>
        /// 打开配置
        /// </summary>
        private void InitDataGridOpenOrder()
        {
            gridDataOpenOrder.RowHeight = 26;
            gridDataOpenOrder.IsReadOnly = true;
            gridDataOpenOrder.ClipboardCopyMode = DataGridClipboardCopyMode.None;
            // Columns are generated from the DefaultView's DataColumns, and the
            // AutoGeneratingColumn handler below replaces each one.
            gridDataOpenOrder.AutoGenerateColumns = true;
            gridDataOpenOrder.SelectionMode = DataGridSelectionMode.Single;
            gridDataOpenOrder.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            gridDataOpenOrder.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            gridDataOpenOrder.CanUserSortColumns = false;
            //跟进双击撤销
            gridDataOpenOrder.MouseDoubleClick += this.OnDoubleClickCloseOpenOrder;
            // Looks up the ColumnConfig whose Name equals the generated property name and builds a
            // text column from its alignment, width and visibility.
            gridDataOpenOrder.AutoGeneratingColumn += (sender, e) =>
            {
                var configs = _columnConfigsOpenOrder.Where(item => item.Name == e.PropertyName).ToArray();

                var column = new DataGridTextColumn();
                var cellStyle = Theme.MakeCellStyleCopy();
                var txtStyle = new Style(typeof(TextBlock));
                txtStyle.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));
                column.Binding = new Binding(e.PropertyName);
                var bind = new Binding(e.PropertyName);
                column.Binding = bind;
                var ch = new DataGridColumnHeader();
                ch.SetValue(Control.HorizontalContentAlignmentProperty, configs[0].Horizontal);
                ch.SetValue(Control.BorderThicknessProperty, new Thickness(1));
                ch.Content = e.PropertyName;
                column.Header = ch;
                // Cell text alignment follows the config. For example, "合约" (Left) is left-aligned
                // and "委托价" (Right) is right-aligned; any value other than Left is treated as
                // right.
                if (configs[0].Horizontal == HorizontalAlignment.Left)
                {
                    txtStyle.Setters.Add(new Setter(System.Windows.Controls.TextBlock.TextAlignmentProperty, TextAlignment.Left));
                }
                else
                {
                    txtStyle.Setters.Add(new Setter(System.Windows.Controls.TextBlock.TextAlignmentProperty, TextAlignment.Right));
                }
                txtStyle.Setters.Add(new Setter(System.Windows.Controls.TextBlock.PaddingProperty, new Thickness(6, 0, 6, 0)));
                // Foreground binds to the same cell value through TableValueConvert; each RowValue
                // written by BuildDataRow carries a brush key along with its value.
                Binding foreBinding = new Binding(e.PropertyName);
                TableValueConvert convert = new TableValueConvert { long_id = 1 };
                foreBinding.Converter = convert;
                cellStyle.Setters.Add(new Setter(System.Windows.Controls.Control.ForegroundProperty, foreBinding));
                column.Width = configs[0].Width;
                column.Visibility = configs[0].Visibility;
                column.CellStyle = cellStyle;
                column.ElementStyle = txtStyle;
                e.Column = column;
            };
            // The grid shows the table through DefaultView, so rows added to or changed in the
            // table appear in the grid.
            gridDataOpenOrder.ItemsSource = this.tableDataOpenOrder.DefaultView;
            gridDataOpenOrder.SelectionChanged += this.GridDataOpenOrder_SelectionChanged;
            // Clearing the selection here makes GetSelectedOrder return null until a row is picked
            // again.
            gridDataOpenOrder.LostFocus += (sender, e) =>
             {
                 if ((gridDataOpenOrder.Items.Count > 0) && ((gridDataOpenOrder.SelectedIndex >= 0)))
                 {
                     gridDataOpenOrder.SelectedIndex = -1;
                 }
             };
            foreach (var item in _columnConfigsOpenOrder)
            {
                // Columns are created in config order; BuildDataRow writes cells by this same
                // position.
                this.tableDataOpenOrder.Columns.Add(new DataColumn(item.Name, typeof(RowValue)));
            }

            gridDataOpenOrder.ContextMenu = new ContextMenu();

            // Each menu item carries its OpenOrderRightType in Tag, which OpenOrderItem_Click
            // casts back.
            AddRightButton("撤单", OpenOrderRightType.CancelOrder);
            AddRightButton("改价", OpenOrderRightType.ModifyPrice);
            AddRightButton("对价跟进", OpenOrderRightType.CptFollow);
            AddRightButton("排队跟进", OpenOrderRightType.LineFollow);
            AddRightButton("连续跟进", OpenOrderRightType.KeepFollow);
            AddRightButton("超价跟进", OpenOrderRightType.SuperFollow);
            AddRightButton("市价跟进", OpenOrderRightType.MarketFollow);
            AddRightButton("撤销所有挂单", OpenOrderRightType.CancelAllOrder);
            AddRightButton("刷新", OpenOrderRightType.Refresh);
            // Re-evaluated each time the menu loads, matching items by header text, so these
            // strings must equal the AddRightButton texts. "连续跟进" is hidden for an IsMoNi main
            // account or options, and "排队跟进" is hidden for options.
            gridDataOpenOrder.ContextMenu.Loaded += (sender, e) =>
             {
                 foreach (var item in gridDataOpenOrder.ContextMenu.Items)
                 {
                     if (item is MenuItem menuItem && menuItem.Header.ToString() == "连续跟进")
                     {
                         if (CompanyCollection.IsMoNi(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()) || UserManager.Current.MainCode.ProductClass == ProductClass.Options)
                         {
                             menuItem.Visibility = Visibility.Collapsed;
                         }
                         else
                         {
                             menuItem.Visibility = Visibility.Visible;
                         }
                     }
                     else if (item is MenuItem menu && menu.Header.ToString() == "排队跟进")
                     {
                         if (UserManager.Current.MainCode.ProductClass == ProductClass.Options)
                         {
                             menu.Visibility = Visibility.Collapsed;
                         }
                         else
                         {
                             menu.Visibility = Visibility.Visible;
                         }
                     }
                 }
             };

        }

        private void StackExpand_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles by reading the current label text. The first click turns "展开持仓" into "收起持仓",
            // shows the up arrow and raises false.
            if (lblExpand.Content.ToString() == "收起持仓")
            {
                lblExpand.Content = "展开持仓";
                lblIcon.Content = downArrow;
                IsExpandIconChanged?.Invoke(true);

            }
            else
            {
                lblExpand.Content = "收起持仓";
                lblIcon.Content = upArrow;
                IsExpandIconChanged?.Invoke(false);
            }
        }


        private void AddRightButton(string text, OpenOrderRightType rightType)
        {
            // Unlike the bottom buttons, Tag holds the enum value itself, not an int.
            MenuItem item = new MenuItem();
            item.Header = text;
            item.Tag = rightType;

            item.Click += OpenOrderItem_Click;
            gridDataOpenOrder.ContextMenu.Items.Add(item);
        }


        /// <summary>
        /// Refresh and CancelAllOrder work without a selection. Every other item needs a selected
        /// row and acts on it without a confirmation dialog.
        /// </summary>
        private async void OpenOrderItem_Click(object sender, RoutedEventArgs e)
        {
            OpenOrderRightType type = (OpenOrderRightType)((MenuItem)sender).Tag;

            if (type == OpenOrderRightType.Refresh)
            {
                // Empties the table and the cached list before reloading from the data center;
                // Clear empties the list object that was last passed to FillOpenOrder.
                tableDataOpenOrder.Rows.Clear();
                this.ListOrderMsg?.Clear();
                RefreshOpenOrder();
                return;
            }
            if (type == OpenOrderRightType.CancelAllOrder)
            {
                var rs = await OrderOperation.CancelAll(AppService.GetService<ITradeDataCenterService>().GetOpenOrderInfos(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
                    .Where(r => r.Symbol == UserManager.Current.MainCode.InstrumentId).ToList());
                if (rs.IsError)
                {
                    MessageTipWindowShow.GlobalTipShow(rs.ErrorMsg, TipIconKeys.Fail);
                }
                return;
            }
            // Nothing happens when the selection was cleared, for example by the grid's LostFocus
            // handler.
            if (gridDataOpenOrder.SelectedIndex < 0)
            {
                return;
            }
            // Relies on ListOrderMsg and the table rows sharing indices.
            var orderInfo = ListOrderMsg[gridDataOpenOrder.SelectedIndex];
            switch (type)
            {
                case OpenOrderRightType.CancelOrder:
                case OpenOrderRightType.CptFollow:
                case OpenOrderRightType.LineFollow:
                case OpenOrderRightType.KeepFollow:
                case OpenOrderRightType.SuperFollow:
                case OpenOrderRightType.MarketFollow:
                    OpenOrderRightHandle(orderInfo, type);
                    break;
                case OpenOrderRightType.ModifyPrice:
                    ModifyPriceOrder(orderInfo);
                    break;
            }
        }

        /// <summary>
        /// 改价
        /// </summary>
        /// <param name="order"></param>
        private void ModifyPriceOrder(OrderInfo order)
        {
            // The quote supplies the lower and upper limit prices for the dialog; if it is
            // missing, a tip naming the symbol is shown.
            if (!QuoteManager.Instance.GetQuoteInfo(order.Symbol, out var quote))
            {
                MessageTipWindowShow.GlobalTipShow("获取行情失败：" + order.Symbol, TipIconKeys.Fail);
                return;
            }
            // Example summary: symbol, side description, offset description and "2手" for a
            // quantity of 2.
            var infoT = $"{order.Symbol} {order.OrderSide.GetEnumDescription()} {order.Offset.GetEnumDescription()} {order.Quantity}手";
            var stopRecord = StopLossOpenOperate.GetAutoStopTip(order.BrokerAccount, order);
            // The widget starts at the order's current price, is bounded by the quote's limit
            // prices, and lists the stop tips.
            windowClosePrice = new TwoBtnPriceSetWidget(infoT, order.Price, quote.LowerLimitPx, quote.UpperLimitPx, order.Symbol, stopRecord);
            windowPriceSet = new TradeWindow(false) { Width = 304, MinHeight = 194, Content = windowClosePrice, SizeToContent = SizeToContent.Height };
            windowPriceSet.ResizeMode = ResizeMode.NoResize;
            // WindowLoaded sets the title once and then unsubscribes itself.
            windowPriceSet.Loaded += WindowLoaded;
            windowPriceSet.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Modal; only a DialogResult of true continues, while false or null abandons the
            // change.
            bool? enroll = windowPriceSet.ShowDialog();
            if (!(enroll == true)) return;
            // The chosen price is read after the dialog closes and sent as a limit-price follow.
            var price = windowClosePrice.SettedPrice;
            this.OpenOrderRightHandle(order, OpenOrderRightType.ModifyPrice, price);
        }

        private void RefreshOpenOrder()
        {
            // Keeps the main account's orders for the main instrument, then only speculation
            // orders, sorts them with OrderByTime, and refills the grid.
            var list = AppService.GetService<ITradeDataCenterService>().GetOpenOrderInfos(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()).Where(r => r.Symbol == UserManager.Current.MainCode.InstrumentId).ToList();
            list = list.Where(r => r.HedgeFlag == HedgeFlag.Speculation).ToList();
            list = list.OrderByTime();
            FillOpenOrder(list);
        }
        /// <summary>
        /// 双击撤销
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDoubleClickCloseOpenOrder(object sender, MouseButtonEventArgs e)
        {
            // Hit-tests at the pointer and walks up to the enclosing DataGridRow, so double clicks
            // on headers or empty space do nothing.
            var hitPoint = e.GetPosition(this.gridDataOpenOrder);
            var inputElement = gridDataOpenOrder.InputHitTest(hitPoint);
            if (inputElement != null && inputElement is DependencyObject)
            {
                var row = ((inputElement as FrameworkElement)!).get_nearest_parent_with_type<DataGridRow>();
                if (row == null)
                {
                    return;
                }
                // row.Item is a DataRowView because the grid's ItemsSource is the table's
                // DefaultView.
                var revRow = (row.Item as DataRowView)!.Row;
                if (revRow == null)
                {
                    return;
                }
                // Finds the order through the hidden "编号" OrderID rather than the row index.
                var order = this.ToOpenOrder(revRow);
                var contents = new List<string>
                {
                    order.Symbol,
                    "初始价格",
                    order.Price.ToString(),
                    order.Quantity + "手",
                };
                // Asks for confirmation before cancelling the double-clicked order.
                var res = DialogWindowShow.QuestionAction(order.ProductClass, "撤单", contents, null, TradeType.CancelOrder);
                if (!res) return;
                OpenOrderBtnHandle(order, OpenOrderBtnType.CancelOrder);
            }
        }
        private OrderInfo ToOpenOrder(DataRow row)
        {
            // Returns null for a null row, for an OrderID with no match, or if reading the cell
            // throws. If OrderIDs repeat, the first match wins.
            if (row == null) return null;
            OrderInfo time = new OrderInfo();
            try
            {
                var OrderId = row["编号"].ToString();
                time = this.ListOrderMsg?.Where(r => r.OrderID == OrderId).FirstOrDefault();
            }
            catch (Exception)
            {
                time = null;
            }
            return time;
        }
        public void FillOpenOrder(List<OrderInfo> listOrderMsg)
        {
            // Button visibility is refreshed for the current product class before any rows are
            // built.
            this.ChangeUIByProduct(UserManager.Current.MainCode.ProductClass);
            // Stores the caller's list itself; later Refresh and UpdateOpenOrder act on that same
            // list object.
            this.ListOrderMsg = listOrderMsg;
            // Removes the rows but keeps the RowValue columns created in InitDataGridOpenOrder.
            this.tableDataOpenOrder.Clear();
            // A null list leaves the grid empty.
            if (this.ListOrderMsg == null) return;

            List<Dictionary<string, object>> _openOrderRows = new List<Dictionary<string, object>>();
            foreach (var item in this.ListOrderMsg)
            {
                var order = this.BuildOpenOrder(item);
                _openOrderRows.Add(order);
            }

            foreach (var item in _openOrderRows)
            {
                // Rows are appended in list order, which keeps table and list indices aligned.
                var row = this.tableDataOpenOrder.Rows.Add();
                this.BuildDataRow(row, item, _columnConfigsOpenOrder);
            }

            // Selects the first row, so a button press right after a refill has an order to act
            // on.
            this.gridDataOpenOrder.SelectedIndex = 0;
        }
        public void UpdateOpenOrder(OrderInfo order)
        {
            try
            {
                // Updates an existing entry by OrderID; an order not already listed is ignored,
                // not added.
                var orderInfo = this.ListOrderMsg?.Where(r => r.OrderID == order.OrderID).FirstOrDefault();
                if (orderInfo != null)
                {
                    var index = this.ListOrderMsg.IndexOf(orderInfo);
                    // The list entry and the table row at the same index are both replaced, which
                    // keeps the alignment GetSelectedOrder relies on.
                    this.ListOrderMsg[index] = order;
                    var row = this.tableDataOpenOrder.Rows[index];
                    var po = this.BuildOpenOrder(order);
                    BuildDataRow(row, po, _columnConfigsOpenOrder);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Runs the context-menu actions. ModifyPrice sends a limit-price follow at curPrice.
        /// </summary>
        private async Task OpenOrderRightHandle(OrderInfo order, OpenOrderRightType btnType, double curPrice = double.NaN)
        {
            ResultInfo result = new ResultInfo();
            switch (btnType)
            {
                case OpenOrderRightType.CancelOrder:
                    result = await OrderOperation.CancelOrder(order);
                    break;
                case OpenOrderRightType.CptFollow:
                    result = await OrderOperation.OrderFollow(order, OrderType.CPT, "对价跟");
                    break;
                case OpenOrderRightType.LineFollow:
                    result = await OrderOperation.OrderFollow(order, OrderType.LINE, "排队跟");
                    break;
                case OpenOrderRightType.MarketFollow:
                    result = await OrderOperation.OrderFollow(order, OrderType.MKT, "市价跟");
                    break;
                case OpenOrderRightType.ModifyPrice:
                    result = await OrderOperation.OrderFollow(order, OrderType.LMT, "限价", curPrice);
                    break;
                case OpenOrderRightType.KeepFollow:
                    // Continuous follow is refused for orders in None, Inserted or Rejected
                    // status.
                    if (order.Status == OrderStatus.None || order.Status == OrderStatus.Inserted || order.Status == OrderStatus.Rejected)
                    {
                        MessageTipWindowShow.GlobalTipShow("当前委托状态不支持连续追", "GeometryGroup.Warning");
                        return;
                    }
                    // If the product's FollowingPrice trade setting is "市价", continuous follow
                    // becomes a market-price follow; otherwise KeepFollow runs.
                    if (AppService.ConfigAccessor.GetTradeSettingProperty<string>(s => s.FollowingPrice, order.ProductClass) == "市价")
                    {
                        result = await OrderOperation.OrderFollow(order, OrderType.MKT, "市价跟");
                    }
                    else
                    {
                        result = await OrderOperation.KeepFollow(order);
                    }
                    break;
                case OpenOrderRightType.SuperFollow:
                    result = await OrderOperation.SuperFollowHandle(order);
                    break;
            }
            // Any nonzero ErrorNo shows the error message. ErrorNo 100 also reloads the list
            // through RefreshOpenOrder.
            if (result.ErrorNo != 0)
            {
                MessageTipWindowShow.GlobalTipShow(result.ErrorMsg, TipIconKeys.Fail);
            }
            if (result.ErrorNo == 100)
            {
                RefreshOpenOrder();
            }
        }
        /// <summary>
        /// 下方显示处理
        /// </summary>
        /// <param name="order"></param>
        /// <param name="btnType"></param>
        private async void OpenOrderBtnHandle(OrderInfo order, OpenOrderBtnType btnType)
        {
            // Handles the bottom buttons and double-click cancels, which have already been
            // confirmed. CancelAll never reaches here because Button_Click handles it first.
            ResultInfo result = new ResultInfo();
            switch (btnType)
            {
                case OpenOrderBtnType.CancelOrder:
                    result = await OrderOperation.CancelOrder(order);
                    break;
                case OpenOrderBtnType.CptFollow:
                    result = await OrderOperation.OrderFollow(order, OrderType.CPT, "对价跟");
                    break;
                case OpenOrderBtnType.LineFollow:
                    result = await OrderOperation.OrderFollow(order, OrderType.LINE, "排队跟");
                    break;
                case OpenOrderBtnType.KeepFollow:
                    // Unlike the context-menu path, KeepFollow here runs without the status check
                    // or the FollowingPrice setting.
                    result = await OrderOperation.KeepFollow(order);
                    break;
                case OpenOrderBtnType.MarketFollow:
                    result = await OrderOperation.OrderFollow(order, OrderType.MKT, "市价跟");
                    break;
            }
            if (result.ErrorNo != 0)
            {
                MessageTipWindowShow.GlobalTipShow(result.ErrorMsg, TipIconKeys.Fail);
            }
        }

        private void GridDataOpenOrder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps _currentOrderInfo in step with the grid selection.
            _currentOrderInfo = this.GetSelectedOrder();
        }

        private OrderInfo GetSelectedOrder()
        {
            if (this.ListOrderMsg == null) return null;
            int index = this.gridDataOpenOrder.SelectedIndex;
            // Out-of-range indices give null. For example, with 3 orders, index 3 or index -1
            // (after the selection is cleared) both return null.
            if (index < 0 || index > ListOrderMsg.Count - 1) return null;

            return this.ListOrderMsg[index];
        }

        /// <summary>
        /// Keys match the column config names. The time is formatted as 24-hour HH:mm:ss
        /// (09:30:05), enums use their descriptions, and price and quantity stay numeric.
        /// </summary>
        private Dictionary<string, object> BuildOpenOrder(OrderInfo orderMsg)
        {
            if (orderMsg == null) return null;

            return new Dictionary<string, object>
            {
                ["时间"] = orderMsg.OrderTime.ToString("HH:mm:ss"),
                ["合约"] = orderMsg.Symbol,
                ["状态"] = orderMsg.Status.GetEnumDescription(),
                ["买卖"] = orderMsg.OrderSide.GetEnumDescription(),
                ["开平"] = orderMsg.Offset.GetEnumDescription(),
                ["委托价"] = orderMsg.Price,
                ["委托量"] = orderMsg.Quantity,
                ["编号"] = orderMsg.OrderID
            };
        }

        /// <summary>
        /// Fills one row from the dictionary. The position counter advances for every config even
        /// when a key is missing, so each cell lands in its own column, and a missing key leaves
        /// that cell unchanged.
        /// </summary>
        private void BuildDataRow(DataRow row, Dictionary<string, object> dic, ColumnConfig[] _columnConfigs)
        {
            int index = 0;
            foreach (var config in _columnConfigs)
            {
                //默认列字体颜色
                string brushKey = BrushKeys.C1;
                if (dic.TryGetValue(config.Name, out var value))
                {
                    if (config.ColumnType == ColumnType.Text)
                    {
                        // Text cells hold a string, and the brush comes from GetBrushKeyForStr
                        // based on the column name and value.
                        row[index] = new RowValue(value.ToString(), GetBrushKeyForStr(config.Name, value.ToString()!));
                    }
                    else if (config.ColumnType == ColumnType.Dynamic)
                    {
                        // Dynamic cells hold the value as a string with the default C1 brush.
                        row[index] = new RowValue(value.ToString(), brushKey);
                    }
                    else if (config.ColumnType == ColumnType.Number)
                    {
                        var val = Convert.ToDouble(value);
                        if (config.ColorType == ColumnColorType.Fluctuate)
                        {
                            if (val > 0)
                                brushKey = BrushKeys.DataRise;
                            else if (val < 0)
                                brushKey = BrushKeys.DataFall;
                        }
                        // Numbers are rounded to 3 decimals; for example, 3521.12345 is stored as
                        // 3521.123. Only Fluctuate columns change color, rising for positive and
                        // falling for negative values.
                        row[index] = new RowValue(Math.Round(val, 3), brushKey);
                    }
                }
                index++;
            }
        }


        private string GetBrushKeyForStr(string key, string value)
        {
            // Only "多空" and "买卖" change color; for example, "买" gives DataRise, "卖" gives
            // DataFall, and anything else stays C1.
            string res = BrushKeys.C1;
            if (key == "多空")
            {
                if (value == "多") res = BrushKeys.DataRise;
                else if (value == "空") res = BrushKeys.DataFall;
            }
            else if (key == "买卖")
            {
                if (value == "买") res = BrushKeys.DataRise;
                else if (value == "卖") res = BrushKeys.DataFall;
            }
            return res;
        }
        /// <summary>
        /// Index-aligned with the table rows. FillOpenOrder replaces it, UpdateOpenOrder changes it
        /// in place, and Refresh clears it.
        /// </summary>
        private List<OrderInfo> ListOrderMsg { get; set; }

        /// <summary>
        /// The setter's value lasts only until the next selection change or button click overwrites
        /// it.
        /// </summary>
        public OrderInfo CurrentOrderInfo
        {
            get => _currentOrderInfo;
            set => _currentOrderInfo = value;
        }

        private void WindowLoaded(object obj, EventArgs e)
        {
            TradeWindow win = obj as TradeWindow;
            // The title is set and the maximize and minimize buttons are hidden only when the
            // window has content. The handler always removes itself so it runs once per window.
            if (win.Content != null)
            {
                win.SetTitleContent("操作确认");
                win.Title = "操作确认";
                win.MaximizeButton.Visibility = Visibility.Collapsed;
                win.MinimizeButton.Visibility = Visibility.Collapsed;
            }
            win.Loaded -= WindowLoaded;
        }
    }
}

/*
 * Shows a list of positions in a read-only grid and turns grid gestures into close, reverse and
 * clear-out orders. Callers push position lists through FillPosition, which either rewrites
 * matching rows in place or rebuilds the DataTable. Each row is built by BuildPosition into a
 * dictionary keyed by column name and written by BuildDataRow as RowValue cells, in the same order
 * as ListPositionInfo, so a grid index also indexes that list. Grid columns are generated from the
 * table's columns and styled from the static column config array; the contract column is drawn as
 * a template carrying badges fed by the hidden flag columns. Context-menu items and double-clicks
 * map a row back to a PositionInfo and send it to PositionRightHandle or a direct close call,
 * showing a tip when the call reports an error.
 */
namespace Flight.Product.TradeToolBar {
    using System;
    using Privotec.UI;
    using Jalsavan.Sdk;
    using System.Linq;
    using Flight.Sdk;
    using Privotec.Sdk;
    using System.Data;
    using System.Windows;
    using System.Windows.Input;
    using Flight.Base;
    using Flight.Quote;
    using Privotec.Util;
    using Privotec.UI.Controls;
    using Privotec.UI.StandardWindows;
    using Privotec.CompositeControl;
    using Flight.BusinessModule;
    using System.Windows.Data;
    using System.Windows.Media;
    using Privotec.Interface.Rpc;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using Privotec.Interface;
    using ColumnConfig = Flight.BusinessModule.ColumnConfig;
    using ColumnType = Flight.BusinessModule.ColumnType;
    using ColumnColorType = Flight.BusinessModule.ColumnColorType;
    using Separator = System.Windows.Controls.Separator;

    public class PositionWidget : UserControl {
        #region Private fields

        /// <summary>
        /// Single source for both the DataTable columns and the grid column styling:
        /// InitDataGridPosition adds one table column per entry in this order, and BuildDataRow
        /// writes cells by the same index, so reordering entries reorders both together. The
        /// entries with IDs are collapsed in the grid; they hold 0/1 flags or expiry text that the
        /// contract column's template reads to show its badges.
        /// </summary>
        private static readonly ColumnConfig[] _columnConfigsPosition = new[] {
            new ColumnConfig { Name = "合约号", Width = 80, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left},
            new ColumnConfig { Name = "多空", Width = 50, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Center },
            new ColumnConfig { Name = "手数", Width = 60, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Right },
            new ColumnConfig { Name = "可用", Width = 70, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Right },
            new ColumnConfig { Name = "开仓均价", Width = 80, ColumnType = ColumnType.Number, Horizontal = HorizontalAlignment.Right },
            new ColumnConfig { Name = "逐笔浮盈", Width = 90, ColumnType = ColumnType.Number, ColorType = ColumnColorType.PNL, Horizontal = HorizontalAlignment.Right },
            new ColumnConfig { ID = 38, Name = "条件单", Width = 60, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left, Visibility = Visibility.Collapsed},
            new ColumnConfig { ID = 39, Name = "止盈", Width = 60, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left, Visibility = Visibility.Collapsed},
            new ColumnConfig { ID = 40, Name = "止损", Width = 60, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left, Visibility = Visibility.Collapsed},
            new ColumnConfig { ID = 41, Name = "不活跃", Width = 60, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left, Visibility = Visibility.Collapsed},
            new ColumnConfig { ID = 42, Name = "末日", Width = 60, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left, Visibility = Visibility.Collapsed},
            new ColumnConfig { ID = 43, Name = "临期", Width = 60, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left, Visibility = Visibility.Collapsed},
            new ColumnConfig { ID = 44, Name = "合约到期日", Width = 120, ColumnType = ColumnType.String, Horizontal = HorizontalAlignment.Left, Visibility = Visibility.Collapsed,SequenceNumber=4}
        };

        /// <summary>
        /// Read from settings at init and again in OnSetPositionDissection; only consulted while
        /// columns are being generated, so a change needs the grid to regenerate its columns.
        /// </summary>
        private bool isUpdatePositionDissection = true;          //是否更新持仓拆分
        private readonly DataGrid  gridDataPosition;             //持仓按品种聚合列表
        private readonly DataTable tableDataPosition;            //持仓合并表格数据
        private TradeWindow windowPriceSet;                      //超指价设置窗口
        private TwoBtnPriceSetWidget windowClosePrice;                //超指价设置内容窗口

        #endregion

        #region Properties

        /// <summary>
        /// Kept index-aligned with the rows of tableDataPosition: FillPosition adds rows in list
        /// order and UpdatePosition replaces entries at the same index, which lets the context menu
        /// use SelectedIndex directly as a list index.
        /// </summary>
        private List<PositionInfo> ListPositionInfo { get; set; }   //持仓列表数据

        #endregion
        
        #region Constructors

        /// <summary>
        /// 主界面上面持仓列表
        /// </summary>
        public PositionWidget() {
            gridDataPosition = new DataGrid {
                MinHeight = 110,
                Margin = new Thickness(0),
            };
            // The table is created before InitDataGridPosition, because that method binds the grid
            // to its DefaultView and adds its columns.
            this.tableDataPosition = new DataTable();
            // Starts hidden; OnVisibleChanged resizes the host grid row whenever visibility later
            // flips.
            this.Visibility = Visibility.Collapsed;
            this.InitDataGridPosition();
            this.Content = this.gridDataPosition;
            this.IsVisibleChanged += this.OnVisibleChanged;
            // Removing before adding keeps this instance's handler attached at most once to the
            // shared event.
            AppService.ConsoleEvent.OnSetPositionDissection -= this.OnSetPositionDissection;
            AppService.ConsoleEvent.OnSetPositionDissection += this.OnSetPositionDissection;
        }

        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            // Needs the nearest ancestor Grid to have at least three row definitions, since row
            // index 2 is resized here.
            var parent = FlightHelpers.get_nearest_parent_with_type<Grid>(this);
            if (parent != null) {
                if (this.Visibility == Visibility.Visible) {
                    // Visible: the row takes the remaining space as a star row; hidden: it
                    // collapses to Auto so the empty row takes no room.
                    parent.RowDefinitions[2].Height = new GridLength(1, GridUnitType.Star);
                }
                else {
                    parent.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Auto);
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// 初始化持仓跟持仓明细的表格样式
        /// </summary>
        private void InitDataGridPosition() {
            gridDataPosition.RowHeight = 26;
            gridDataPosition.IsReadOnly = true;
            gridDataPosition.ClipboardCopyMode = DataGridClipboardCopyMode.None;
            // Columns are not declared by hand; each DataColumn added to the table below raises
            // AutoGeneratingColumn, where the column is replaced by a styled one.
            gridDataPosition.AutoGenerateColumns = true;
            gridDataPosition.SelectionMode = DataGridSelectionMode.Single;
            gridDataPosition.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            gridDataPosition.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            gridDataPosition.CanUserSortColumns = false;

            gridDataPosition.MouseDoubleClick += this.OnDoubleClickClosePosition;
            // Sets the dissection flag before any column is generated, so the "多空" alignment rule
            // below sees the configured value.
            isUpdatePositionDissection = AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.PositionDissection);

            #region 构建持仓列表列

            // Runs once per table column, and again for every column each time ItemsSource is
            // reset. Every table column name comes from _columnConfigsPosition, so the lookup by
            // name always finds exactly one config.
            gridDataPosition.AutoGeneratingColumn+=(sender, e) => {
                ColumnConfig columnConfigs = _columnConfigsPosition
                    .Where(item => item.Name == e.PropertyName).ToArray()[0];
                var col = new DataGridTextColumn();

                // style
                Style cellStyle = Theme.MakeCellStyleCopy();
                Style textstyle = new Style(typeof(TextBlock));
                textstyle.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));
                Binding binding;

                // binding
                binding = new Binding(e.PropertyName);
                col.Binding = binding;

                // header
                var header = new DataGridColumnHeader();
                header.SetValue(Control.HorizontalContentAlignmentProperty, columnConfigs.Horizontal);
                header.Content = e.PropertyName;
                col.Header = header;
                header.SetValue(Control.BorderThicknessProperty,new Thickness(1));

                // With dissection on, the "多空" column's alignment is bound per cell through
                // TextAlignmentConvert instead of using the fixed alignment from its config.
                if (isUpdatePositionDissection && e.PropertyName.ToString().Equals("多空")) {
                    Binding tablebinding = new Binding(e.PropertyName);
                    tablebinding.Converter = new TextAlignmentConvert();
                    textstyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, tablebinding));
                }
                else {
                    // Header padding goes on the same side as the text alignment, so the header
                    // text lines up with the cells below it.
                    if (columnConfigs.Horizontal == HorizontalAlignment.Left) {
                        textstyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                        header.SetValue(Control.PaddingProperty, new Thickness(6, 0, 0, 0));
                    }
                    else {
                        textstyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                        header.SetValue(Control.PaddingProperty, new Thickness(0, 0, 6, 0));
                    }
                }

                textstyle.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(6, 0, 6, 0)));

                // Each cell value is a RowValue built in BuildDataRow that holds the shown value
                // and a brush key; the foreground is bound through TableValueConvert applied to
                // that value.
                var tablebinding2 = new Binding(e.PropertyName);
                tablebinding2.Converter = new TableValueConvert {
                    long_id = 1
                };
                cellStyle.Setters.Add(new Setter(Control.ForegroundProperty, tablebinding2));

                col.Width = columnConfigs.Width;
                col.Visibility = columnConfigs.Visibility;
                col.CellStyle = cellStyle;
                col.ElementStyle = textstyle;
                
                // The contract column is swapped for a template column so the symbol can be shown
                // together with its badges; sorting still uses the bound property name.
                if (_columnConfigsPosition.Where(item => item.Name == e.PropertyName).ToArray()[0].Name == "合约号") {
                    DataGridTemplateColumn tempCol = new DataGridTemplateColumn();
                    DataTemplate dataTemplete = GetContractDataTemplate(e.PropertyName, textstyle);
                    tempCol.CellTemplate = dataTemplete;
                    tempCol.Header = header;
                    tempCol.CanUserSort = true;
                    tempCol.SortMemberPath = e.PropertyName;
                    e.Column = tempCol;
                }
                else {
                    e.Column = col;
                }
            };
            #endregion

            // Bound before the columns exist; adding the columns below then generates the grid
            // columns through the handler above.
            this.gridDataPosition.ItemsSource = this.tableDataPosition.DefaultView;
            this.gridDataPosition.SelectionChanged += this.GridDataPosition_SelectionChanged;

            // Clears the selection whenever the grid loses focus, so a later context-menu action
            // that needs a row returns early until a row is chosen again.
            this.gridDataPosition.LostFocus += (sender, e) => {
                if (this.gridDataPosition.Items.Count > 0 && this.gridDataPosition.SelectedIndex >= 0) {
                    this.gridDataPosition.SelectedIndex = -1;
                }
            };

            // Every cell is typed as RowValue, matching what BuildDataRow stores.
            foreach (var column in _columnConfigsPosition) {
                tableDataPosition.Columns.Add(new DataColumn(column.Name, typeof(RowValue)));
            }

            // 右键快捷操作
            this.gridDataPosition.ContextMenu = new ContextMenu();
            this.AddRightButton("对价平仓", PositionRightType.CptClose);
            this.AddRightButton("超价平仓", PositionRightType.OverClose);
            this.AddRightButton("市价平仓", PositionRightType.MktClose);
            this.AddRightButton("指定价平仓", PositionRightType.ModifyPrice);
            this.AddRightButton("平上海老仓", PositionRightType.OldShangHaiClose);
            this.gridDataPosition.ContextMenu.Items.Add(new Separator());
            this.AddRightButton("反手", PositionRightType.BackHand);
            this.AddRightButton("超价反手", PositionRightType.OverBackHand);
            this.AddRightButton("市价反手", PositionRightType.MktBackHand);
            this.AddRightButton("撤平仓单+账户清仓", PositionRightType.CloseAll);
            this.AddRightButton("刷新", PositionRightType.Refresh);
        }

        /// <summary>
        /// The template is a DockPanel with the symbol text first and one badge per flag column
        /// after it; each badge shows or hides per row from its own column's value.
        /// </summary>
        private static DataTemplate GetContractDataTemplate(string propertyName, Style tbStyle) {
            var myDataTemplate = new DataTemplate();
            // The text uses the same element style as the other columns, with its own padding and
            // the C1 brush resource for the foreground.
            var textBlockNodeType = new FrameworkElementFactory(typeof(TextBlock));
            var textBingding = new Binding(propertyName);
            textBlockNodeType.SetValue(TextBlock.TextProperty, textBingding);
            textBlockNodeType.SetValue(FrameworkElement.StyleProperty, tbStyle);
            textBlockNodeType.SetValue(TextBlock.PaddingProperty, new Thickness(3,0,6,0));
            textBlockNodeType.SetResourceReference(TextBlock.ForegroundProperty,Privotec.UI.BrushKeys.C1);
            var dockPanelNodeType = new FrameworkElementFactory(typeof(DockPanel));
            dockPanelNodeType.SetValue(DockPanel.LastChildFillProperty, true);
            dockPanelNodeType.AppendChild(textBlockNodeType);

            dockPanelNodeType.AppendChild(GetTipsFrameworkElementFactory("条件单"));
            dockPanelNodeType.AppendChild(GetTipsFrameworkElementFactory("止盈"));
            dockPanelNodeType.AppendChild(GetTipsFrameworkElementFactory("止损"));
            dockPanelNodeType.AppendChild(GetTipsFrameworkElementFactory("不活跃"));
            dockPanelNodeType.AppendChild(GetTipsFrameworkElementFactory("临期"));
            dockPanelNodeType.AppendChild(GetTipsFrameworkElementFactory("末日"));
            myDataTemplate.VisualTree = dockPanelNodeType;
            return myDataTemplate;
        }

        /// <summary>
        /// Builds one coloured badge for a flag column; an unknown column name matches no case and
        /// yields null.
        /// </summary>
        private static FrameworkElementFactory GetTipsFrameworkElementFactory(string type) {
            FrameworkElementFactory tipelement = null;
            // Visibility is bound to the flag column of the same name through EnumsConverter with
            // this parameter; BuildPosition stores 0 or 1 in these columns.
            Binding tipsValue = new Binding(type);
            tipsValue.Converter = new EnumsConverter();
            tipsValue.ConverterParameter = "1:Visible|Collapsed";
            switch (type) {
                case "条件单":
                    // Each badge uses a theme colour at 0.1 opacity as its background and the full
                    // colour for border and text; the longer labels get widths of 28 or 42 instead
                    // of 14.
                    tipelement = Createtips(Theme.SolidColorBrushes.MakeOpacityBrushKey(Privotec.UI.BrushKeys.Blue6,0.1),"条", Privotec.UI.BrushKeys.Blue6,14,14);
                    break;
                case "止盈":
                    tipelement = Createtips(Theme.SolidColorBrushes.MakeOpacityBrushKey(Privotec.UI.BrushKeys.Red6, 0.1), "止", Privotec.UI.BrushKeys.Red6, 14, 14);
                    break;
                case "止损":
                    tipelement = Createtips(Theme.SolidColorBrushes.MakeOpacityBrushKey(Privotec.UI.BrushKeys.Green6, 0.1), "止", Privotec.UI.BrushKeys.Green6, 14, 14);
                    break;
                case "不活跃":
                    tipelement = Createtips(Theme.SolidColorBrushes.MakeOpacityBrushKey(Privotec.UI.BrushKeys.Orange6, 0.1), "不活跃", Privotec.UI.BrushKeys.Orange6, 14, 42);
                    break;
                case "临期":
                    tipelement = Createtips(Theme.SolidColorBrushes.MakeOpacityBrushKey(Privotec.UI.BrushKeys.Purple6, 0.1), "临期", Privotec.UI.BrushKeys.Purple6, 14, 28);
                    break;
                case "末日":
                    tipelement = Createtips(Theme.SolidColorBrushes.MakeOpacityBrushKey(Privotec.UI.BrushKeys.Gold6, 0.1), "末日", Privotec.UI.BrushKeys.Gold6, 14, 28);
                    break;

                default:
                    break;
            }
            tipelement?.SetValue(FrameworkElement.VisibilityProperty, tipsValue);
            return tipelement;
        }
        /// <summary>
        /// Both brushes are set as resource references, so the badges follow theme changes without
        /// the template being rebuilt.
        /// </summary>
        private static FrameworkElementFactory Createtips(string Backgroundkey,string text,string textForegroundKey, double height, double width) {
            FrameworkElementFactory borderElement = new FrameworkElementFactory(typeof(Border));
            FrameworkElementFactory textelement = new FrameworkElementFactory(typeof(TextBlock));
            borderElement.SetValue(Border.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            borderElement.SetValue(Border.HeightProperty, height);
            borderElement.SetValue(Border.WidthProperty, width);
            borderElement.SetValue(Border.MarginProperty, new Thickness(4, 0, 0, 0));
            borderElement.SetValue(Border.BorderThicknessProperty, new Thickness(1, 1, 1, 1));
            borderElement.SetValue(Border.CornerRadiusProperty, new CornerRadius(1.5));
            borderElement.SetResourceReference(Border.BackgroundProperty, Backgroundkey);
            borderElement.SetResourceReference(Border.BorderBrushProperty, textForegroundKey);

            textelement.SetValue(TextBlock.FontSizeProperty, 11.0);
            textelement.SetValue(TextBlock.TextProperty, text);
            textelement.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
            textelement.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            textelement.SetValue(TextBlock.MarginProperty, new Thickness(1, 1,1,1));
            textelement.SetResourceReference(TextBlock.ForegroundProperty, textForegroundKey);
            borderElement.AppendChild(textelement);
            return borderElement;
        }

        /// <summary>
        /// 增加右键按钮
        /// </summary>
        private void AddRightButton(string text, PositionRightType rightType) {
            // The menu item is fully qualified, which keeps it from being resolved to another
            // MenuItem type among the imported namespaces.
            var menuItem = new System.Windows.Controls.MenuItem { Header = text, Tag = rightType };
            menuItem.Click += this.PositionItem_Click;
            this.gridDataPosition.ContextMenu.Items.Add(menuItem);
        }

        /// <summary>
        /// 持仓右键菜单点击事件
        /// </summary>
        private async void PositionItem_Click(object sender, RoutedEventArgs e) {
            // Refresh and CloseAll are handled before the selection check because neither needs a
            // selected row.
            var type = (PositionRightType)((System.Windows.Controls.MenuItem)sender).Tag;
            if (type == PositionRightType.Refresh) {
                // Clearing the table and list first makes RefreshPosition's FillPosition call take
                // the full rebuild path.
                this.tableDataPosition.Rows.Clear();
                this.ListPositionInfo?.Clear();
                this.RefreshPosition();
                return;
            }

            if (type == PositionRightType.CloseAll) {
                // 一键清仓，不需要选择
                await this.PositionRightHandle(type);
                return;
            }
            
            if (this.gridDataPosition.SelectedIndex < 0) {
                return;
            }

            // Relies on table rows and ListPositionInfo sharing the same order, which FillPosition
            // and UpdatePosition keep.
            var selectPosition = this.ListPositionInfo[this.gridDataPosition.SelectedIndex];

            switch (type) {
                case PositionRightType.ModifyPrice:
                    this.ModifyPriceClosePosition(selectPosition);
                    break;
                case PositionRightType.CptClose:
                case PositionRightType.OverClose:
                case PositionRightType.MktClose:
                case PositionRightType.OldShangHaiClose:
                    this.PositionRightHandle(type, selectPosition);
                    break;
                case PositionRightType.BackHand:
                case PositionRightType.OverBackHand:
                case PositionRightType.MktBackHand:
                    if (selectPosition == null) {
                        MessageTipWindowShow.GlobalTipShow("请选择持仓合约！", "GeometryGroup.Warning");
                        return;
                    }
                    else {
                        // The default reverse volume is the free lots, e.g. Position 5 with 2
                        // frozen gives 3.
                        var backVolumn = selectPosition.Position - selectPosition.Frozen;
                        // Only when the per-product-class confirm setting is on does the user see
                        // a dialog that can change the volume; the check that the volume is
                        // positive applies to the dialog's value.
                        if (AppService.ConfigAccessor.GetTradeSettingProperty<bool>(s => s.BackHandConfirm, selectPosition.ProductClass)) {
                            var dialog = new BackHandWindow(selectPosition.BrokerAccount, UserManager.Current.MainCode.DisplayCode, backVolumn, selectPosition.PosSide) {
                                Owner = Application.Current.MainWindow
                            };
                            if (dialog.ShowDialog() != StandardDialogResult.OK) {
                                return;
                            }

                            backVolumn = dialog.Volume;
                            if (backVolumn <= 0) {
                                MessageTipWindowShow.GlobalTipShow("反手数量必须大于0!", Privotec.UI.TipIconKeys.Fail);
                                return;
                            }
                        }

                        // The volume is passed by name because PositionRightHandle's optional
                        // parameters put modifyPrice before backVolumn.
                        this.PositionRightHandle(type, selectPosition, backVolumn: backVolumn);
                    }

                    break;
            }
        }
        
        /// <summary>
        /// 平仓价格设置
        /// </summary>
        /// <param name="position"></param>
        private void ModifyPriceClosePosition(PositionInfo position) {
            try {
               
                // A quote is needed to seed the price dialog with the last price and the lower and
                // upper limit prices; without one the close is abandoned with a message.
                if (!QuoteManager.Instance.GetQuoteInfo(position.Symbol, out var quote)) {
                    DialogWindowShow.OnlyLeftButtonShow("获取行情失败：" + position.Symbol);
                    return;
                }

                var notCloseVolumn = position.Position - position.Frozen;
                // E.g. a long position of 5 lots with 2 frozen builds a message asking to close 3
                // lots.
                var content = $"对{position.Symbol}的{(position.PosSide == PosSide.Buy ? "多" : "空")}头持仓，平掉{notCloseVolumn}手";

                // Both the content widget and its window are kept in fields so the price set by
                // the user can be read from windowClosePrice after the modal dialog closes.
                this.windowClosePrice = new TwoBtnPriceSetWidget(content, quote.LastPrice, quote.LowerLimitPx, quote.UpperLimitPx, position.Symbol);
                this.windowPriceSet = new TradeWindow(false) {
                    Width = 304,
                    Height = 194,
                    Content = this.windowClosePrice
                };
                // WindowLoaded sets the title and hides the maximize and minimize buttons once the
                // window's template exists.
                this.windowPriceSet.Loaded += this.WindowLoaded;
                this.windowPriceSet.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                this.windowPriceSet.ResizeMode = ResizeMode.NoResize;
                // Any result other than true, including closing the window, cancels the close.
                if (this.windowPriceSet.ShowDialog() != true)
                    return;

                this.PositionRightHandle(PositionRightType.ModifyPrice, position,
                    this.windowClosePrice.SettedPrice);

            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 窗口加载后修改标题，去掉最大化、最小化按钮
        /// </summary>
        private void WindowLoaded(object obj, EventArgs e) {
            // Shared as a Loaded handler; any sender other than a TradeWindow is ignored.
            if (!(obj is TradeWindow window))
                return;

            if (window.Content != null) {
                window.SetTitleContent("操作确认");
                window.Title = "操作确认";

                window.MaximizeButton.Visibility = Visibility.Collapsed;
                window.MinimizeButton.Visibility = Visibility.Collapsed;
            }

            // Unsubscribes itself so the title and button changes run only on the first load.
            window.Loaded -= this.WindowLoaded;
        }

        /// <summary>
        /// 双击快捷平仓
        /// </summary>
        private async void OnDoubleClickClosePosition(object sender, MouseButtonEventArgs e) {
            // Hit-tests at the mouse point and walks up to the enclosing row, so double-clicks on
            // headers or empty space find no row and do nothing.
            var position = e.GetPosition(this.gridDataPosition);
            var hit = this.gridDataPosition.InputHitTest(position);
            if (hit == null || !(hit is DependencyObject))
                return;

            var row = FlightHelpers.get_nearest_parent_with_type<DataGridRow>(hit as FrameworkElement);
            if (row == null)
                return;

            if ((row.Item as DataRowView).Row is not DataRow data)
                return;

            // Matches the row's symbol and side text against ListPositionInfo; a row with no
            // matching entry shows a warning.
            var info = this.ToPositionInfo(data);
            if (info == null) {
                MessageTipWindowShow.GlobalTipShow("请选择持仓合约！", "GeometryGroup.Warning");
                return;
            }

            // Fast close by double-click is gated by a per-product-class setting and exits quietly
            // when it is off.
            if (!AppService.ConfigAccessor.GetTradeSettingProperty<bool>(s => s.ThreeKeyDoubleClickFastClose, info.ProductClass)) {
                return;
            }


            // A second setting adds a confirmation dialog; for stock option subjects the
            // long/short wording is left out of the question.
            if (AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.DoubleCllickOp)) {
                Code_F code= new Code_F(info.Symbol);
                var str = string.Empty;
                if(!code.IsStockOptionSubject()){
                    str = $"{info.PosSide.GetEnumDescription().First()}头";
                }
                if (DialogWindowShow.Show($"确认将{info.Symbol}的{str}持仓全部平仓吗？", "平仓确认", "确认平仓") !=
                    StandardDialogResult.OK) {
                    return;
                }

            }
           

            // The order type comes from the configured default close price for the symbol's
            // product class.
            var type = SettingHelpers.GetPriceOrderType(ConfigureKeys.DefaultCloseOrderPrice, new Code_F(info.Symbol).ProductClass);
            var result = await PositionOperation.ClosePositionAsync(info, 1, type);
            if (result.IsError) {
                MessageTipWindowShow.GlobalTipShow(result.ErrorMsg, TipIconKeys.Fail);
            }
        }

        /// <summary>
        /// 执行右键菜单操作
        /// </summary>
        /// <param name="rightType">操作类型</param>
        /// <param name="position">操作合约</param>
        private async Task PositionRightHandle(PositionRightType rightType, PositionInfo position = null, double modifyPrice = double.NaN, int backVolumn = 0) {
            // Only CloseAll may run without a position; the other actions dereference position
            // below.
            if (position == null && rightType != PositionRightType.CloseAll) {
                MessageTipWindowShow.GlobalTipShow("请选择持仓合约！", "GeometryGroup.Warning");
                return;
            }

            // priceType and result keep their defaults for any type not handled by the switch, so
            // such a call shows no error tip.
            var priceType = default(OrderType);
            var result = new ResultInfo();
            Code_F symb = null;
            if (position != null) {
                symb = new Code_F(position.Symbol);
            }
            switch (rightType) {
                case PositionRightType.CptClose:
                    priceType = OrderType.CPT;
                    result = await PositionOperation.ClosePositionAsync(position, 1, priceType);

                    break;
                case PositionRightType.MktClose:
                    priceType = OrderType.MKT;
                    result = await PositionOperation.ClosePositionAsync(position, 1, priceType);

                    break;
                case PositionRightType.OverClose:
                    priceType = OrderType.OVER;

                    // From the context menu modifyPrice is still NaN here, so only the order type
                    // marks this as an over-price close.
                    result = await PositionOperation.ClosePositionAsync(position, 1, priceType, modifyPrice);

                    break;
                case PositionRightType.OldShangHaiClose:
                    priceType = OrderType.CPT;
                    result = await PositionOperation.CloseSHFEPositionAsync(position, priceType);

                    break;
                case PositionRightType.ModifyPrice:
                    priceType = default(OrderType);
                    // A specified-price close sends the default order type and carries the price
                    // chosen in the dialog.
                    result = await PositionOperation.ClosePositionAsync(position, 1, priceType, modifyPrice);

                    break;
                case PositionRightType.BackHand:
                    // The reverse order type is read from settings per product class; only when it
                    // resolves to OVER is an over price computed for the position's side.
                    priceType = SettingHelpers.GetPriceOrderType(ConfigureKeys.BackhandOrderType, symb.ProductClass);
                    if (priceType == OrderType.OVER) {
                        modifyPrice = TradeHelper.GetOverPrice(symb, position.PosSide);
                    }

                    result = await BackHandOperate.SendBackHandOrder(position.BrokerAccount, position, backVolumn:backVolumn, orderType:priceType, price:modifyPrice);

                    break;
                case PositionRightType.OverBackHand:
                    modifyPrice = TradeHelper.GetOverPrice(symb, position.PosSide);
                    // Always sends an over price for the position's side with the default order
                    // type.
                    result = await BackHandOperate.SendBackHandOrder(position.BrokerAccount, position, backVolumn, default(OrderType), modifyPrice);

                    break;
                case PositionRightType.MktBackHand:
                    priceType = OrderType.MKT;
                    result = await BackHandOperate.SendBackHandOrder(position.BrokerAccount, position, backVolumn: backVolumn, orderType: priceType);

                    break;
                case PositionRightType.CloseAll:
                    // Clears the main code's instrument on the main broker account; no selected
                    // position is involved.
                    result = await PositionOperation.CloseBySymbolAsync(UserManager.Current.MainCode.InstrumentId,AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());

                    break;
            }

            if (result.IsError) {
                MessageTipWindowShow.GlobalTipShow(result.ErrorMsg, Privotec.UI.TipIconKeys.Fail);
            }
        }

        /// <summary>
        /// Rebuilds a PositionInfo key from a row: "多空" text equal to the first character of the
        /// Sell description means Sell, any other text means Buy. Returns null when the list is
        /// null or no entry has that symbol and side.
        /// </summary>
        private PositionInfo ToPositionInfo(DataRow row) {
            if (row == null) {
                return null;
            }
            
            var info = new PositionInfo();
            try {
                var symbol = row["合约号"].ToString();
                var posSide = row["多空"].ToString() == PosSide.Sell.GetEnumDescription().First().ToString() ? PosSide.Sell : PosSide.Buy;
                info = this.ListPositionInfo?.Where(r => r.Symbol == symbol && r.PosSide == posSide).FirstOrDefault();
            }
            catch (Exception ex) { throw ex; }

            return info;
        }

        /// <summary>
        /// 填充持仓合并信息
        /// </summary>
        public void FillPosition(List<PositionInfo> listPosition, bool isUpdate = false) {
            LogHelper.Trade.LogInfo($"PositionWidget.FillPosition listPosition={listPosition?.Count} ListPositionInfo={ListPositionInfo?.Count} isUpdate={isUpdate}");
            // An update takes the in-place path only when it has as many items as the current
            // list and every incoming position matches a shown one by symbol and side. Any
            // added or removed position falls through to the full rebuild. A null incoming list
            // also falls through to the full rebuild, which shows an empty table.
            if (listPosition != null && listPosition.Count == ListPositionInfo?.Count && isUpdate) {
                // 按照数量手数更新
                if (listPosition.All(p => ListPositionInfo.Any(r => r.Symbol == p.Symbol && r.PosSide == p.PosSide))) {
                    // Every incoming position has an existing symbol and side match, so
                    // UpdatePosition refreshes each row in place.
                    foreach (var pos in listPosition) {
                        this.UpdatePosition(pos);
                    }
                    return;
                }
            }

            // Full rebuild: the incoming list itself becomes ListPositionInfo, and rows are added
            // in its order to keep row i matching entry i.
            this.tableDataPosition.Clear();
            this.ListPositionInfo = listPosition;

            // A null list leaves an empty table and a null ListPositionInfo.
            if (this.ListPositionInfo == null) {
                LogHelper.Trade.LogWarn("PositionWidget.FillPosition listPosition is null");
                return;
            }

            // All dictionaries are built before any row is added; each BuildPosition call queries
            // the order services, so this is the slow part of a rebuild.
            var lists = new List<Dictionary<string, object>>();
            foreach (var item in this.ListPositionInfo) {
                var dic = this.BuildPosition(item);
                lists.Add(dic);
            }

            LogHelper.Trade.LogInfo($"PositionWidget.FillPosition adding {lists.Count} rows to table");
            foreach (var dic in lists) {
                var row = this.tableDataPosition.Rows.Add();
                this.BuildDataRow(row, dic, _columnConfigsPosition);
            }
            
            // Selects the first row so right-click actions have a target without the user clicking
            // first.
            this.gridDataPosition.SelectedIndex = 0;
        }

        /// <summary>
        /// In-place refresh of one row: finds the existing entry with the same symbol and side,
        /// rewrites the table row at that entry's index, then replaces the entry so later lookups
        /// see the new data. A position with no existing match is ignored.
        /// </summary>
        private void UpdatePosition(PositionInfo position) {
            try {
                if (position == null) {
                    return;
                }

                var info = ListPositionInfo?.Where(r => r.Symbol == position.Symbol && r.PosSide == position.PosSide).FirstOrDefault();
                if (info != null) {
                    var i = ListPositionInfo.IndexOf(info);
                    var row = tableDataPosition.Rows[i];
                    var dic = this.BuildPosition(position);
                    BuildDataRow(row, dic, _columnConfigsPosition);
                    ListPositionInfo[i] = position;
                }
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>设置持仓拆分</summary>
        private void OnSetPositionDissection() {
            isUpdatePositionDissection = AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.PositionDissection);
            gridDataPosition.ItemsSource = null;
            gridDataPosition.ItemsSource = tableDataPosition.DefaultView;
        }

        /// <summary>
        /// 持仓列表选择改变
        /// </summary>
        private void GridDataPosition_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            var index = this.gridDataPosition.SelectedIndex;
            if (index < 0 || index > this.ListPositionInfo.Count - 1) {
                return;
            }
        }

        /// <summary>
        /// 构造持仓数据
        /// </summary>
        private Dictionary<string,object> BuildPosition(PositionInfo position) {
            //构建持仓数据
            if (position == null) {
                // An empty dictionary makes BuildDataRow skip every column, leaving the row's
                // cells as they were.
                return new Dictionary<string, object>();
            }

            ICondiOrderOpService condiOpService = AppService.GetService<ICondiOrderOpService>();
            List<CondiOrderInfo> validConditionalList = condiOpService.GetValidOrder(position.BrokerAccount);
            // Flag is 1 when any valid conditional order on the same broker account has this
            // symbol; order side is not checked here.
            var countCondi = validConditionalList.Find(o => o.Symbol == position.Symbol) == null ? 0 : 1;

            IStopOrderOpService stopOpService = AppService.GetService<IStopOrderOpService>();
            List<StopOrderInfo> validStopOrderList = stopOpService.GetValidOrder(position.BrokerAccount);
            // Both stop flags look only at orders on the closing side, Sell for a long position
            // and Buy for a short one; the "止盈" flag matches stop-profit or stop-loss orders, the
            // "止损" flag matches NaActive orders.
            var countStop = validStopOrderList.Find(o => o.Symbol == position.Symbol && (o.StopType == StopType.StopProfit || o.StopType == StopType.StopLoss) && o.OrderSide == (position.PosSide == PosSide.Buy ? OrderSide.Sell : OrderSide.Buy)) == null ? 0 : 1;
            var countLimit = validStopOrderList.Find(o => o.Symbol == position.Symbol && o.StopType == StopType.NaActive && o.OrderSide == (position.PosSide == PosSide.Buy ? OrderSide.Sell : OrderSide.Buy)) == null ? 0 : 1;

            //报价信息
            int countInactive = QuerySupport.IsInactive(position.Symbol) ? 1 : 0;
            int countNearExpiry = 0;
            int countFinalDay = 0;
            string strEXpirdate = string.Empty;

            Code_F symb = new Code_F(position.Symbol);
            
            // Options: the days left come from the expiry date; e.g. 7 days gives near-expiry 1
            // and final-day 0, 0 days gives final-day 1 and near-expiry 0, and a past date leaves
            // both 0. A MinValue date means none was found and leaves all expiry fields empty.
            if (symb.ProductClass == ProductClass.Options) {
                var date = QuerySupport.GetOptionExpireDayBySymbol(position.Symbol);
                if (date != DateTime.MinValue) {
                    var diff = date.Date.Subtract(System.DateTime.Now.Date).Days;
                    countNearExpiry = (diff > 0 && diff <= 10) ? 1 : 0;
                    countFinalDay = diff == 0 ? 1 : 0;
                    // Expiry text is the date as yyyy-MM-dd followed by the day count in brackets,
                    // shown in the hidden expiry column.
                    strEXpirdate = $"{date.ToString("yyyy-MM-dd")}({diff.ToString()}天)";
                }
            }
            else if (symb.ProductClass == ProductClass.Futures) {
                
                var info = QuerySupport.GetFuturesContractExpiredate(position.Symbol);
                // Futures: LastTradeDay must parse exactly as yyyyMMdd; near-expiry is set for 1
                // to 40 days out, while the final-day flag and expiry text stay at their defaults.
                if (info != null && DateTime.TryParseExact(info.LastTradeDay, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime exipreday)) {
                    var diff = exipreday.Date.Subtract(System.DateTime.Now.Date).Days;
                    countNearExpiry = (diff > 0 && diff <= 40) ? 1 : 0;
                }
            }
            else {
                countNearExpiry = 0;
                countFinalDay = 0;
                strEXpirdate = string.Empty;
            }
            
            // Keys must equal the column config names, since BuildDataRow looks values up by
            // config name; "多空" holds the first character of the side description, which
            // GetBrushKeyForStr and ToPositionInfo compare against.
            return new Dictionary<string, object> {
                { "合约号", position.Symbol },
                { "多空", position.PosSide.GetEnumDescription().First() },
                { "手数", position.Position },
                { "可用", position.Position - position.Frozen },
                { "开仓均价", position.OpenAvgPrice },
                { "逐笔浮盈", position.DropIncomeFloat },
                { "条件单", countCondi },
                { "止盈", countStop },
                { "止损", countLimit },
                { "不活跃", countInactive },
                { "临期", countNearExpiry },
                { "末日", countFinalDay },
                { "合约到期日", strEXpirdate }
            };
        }

        /// <summary>
        /// Writes cells by position: the counter advances for every config, including ones missing
        /// from the dictionary, so cell i always lines up with table column i built from the same
        /// array.
        /// </summary>
        private void BuildDataRow(System.Data.DataRow row, Dictionary<string, object> dic, ColumnConfig[] _columnConfigs) {
            var i = 0;

            foreach (var column in _columnConfigs) {
                var BrushKey = Privotec.UI.BrushKeys.C1;
                if (dic.TryGetValue(column.Name, out object value)) {
                    if (column.ColumnType == ColumnType.String) {
                        row[i] = new RowValue(value.ToString(), GetBrushKeyForStr(column.Name,value.ToString()));
                    }
                    else if (column.ColumnType == ColumnType.Color) {
                        row[i] = new RowValue(value.ToString(), BrushKey);
                    }
                    else if (column.ColumnType == ColumnType.Number) {
                        // Number columns are converted to double; for PNL columns a positive value
                        // gets the rise brush, a negative one the fall brush and zero keeps C1.
                        double num = Convert.ToDouble(value);
                        if (column.ColorType == ColumnColorType.PNL) {
                            if (num > 0) {
                                BrushKey = Privotec.UI.BrushKeys.DataRise;
                            }
                            else if (num < 0) {
                                BrushKey = Privotec.UI.BrushKeys.DataFall;
                            }
                        }
                        // Stored rounded to three decimals, e.g. 12.34567 becomes 12.346.
                        row[i] = new RowValue(Math.Round(num, 3), BrushKey);
                    }
                }
                i++;
            }
        }

        /// <summary>
        /// Picks the rise or fall brush for side text in the "多空" or "买卖" columns; any other column
        /// or value keeps the default C1 brush.
        /// </summary>
        private string GetBrushKeyForStr(string key,string value) {
            string BrushKey = Privotec.UI.BrushKeys.C1;
            if(key == "多空") {
                if (value == "多") {
                    BrushKey = Privotec.UI.BrushKeys.DataRise;
                }
                else if (value == "空") {
                    BrushKey = Privotec.UI.BrushKeys.DataFall;
                }
            }
            else if (key == "买卖") {
                if (value == "买") {
                    BrushKey = Privotec.UI.BrushKeys.DataRise;
                }
                else if (value == "卖") {
                    BrushKey = Privotec.UI.BrushKeys.DataFall;
                }
            }
            return BrushKey;
        }

        /// <summary>刷新持仓数据</summary>
        private void RefreshPosition() {
            var service = AppService.GetService<ITradeDataCenterService>();
            // Loads every position of the main broker account, then keeps only speculation
            // positions in the main code's instrument.
            var position = service.GetPositionInfos(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
            var list = position.Where(r => r.Symbol == UserManager.Current.MainCode.InstrumentId && r.HedgeFlag == HedgeFlag.Speculation).ToList();
            // Passing false forces the full rebuild path in FillPosition.
            this.FillPosition(list, false);
        }
        #endregion

    }
}

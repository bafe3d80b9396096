/*
 * Builds a contract-picking dialog: a tree of markets with their variety names on the left, a
 * three-column contract grid on the right, an info panel below, and OK and Cancel buttons at the
 * bottom. The constructor only builds the layout, and UpdateSourceData must be called to fill it.
 * That call rebuilds the tree for one product class and groups that class's quoted contracts into
 * kindContract under each variety name. Picking a variety refills the grid from its group. Picking
 * a row maps its position back into the same group to fill the info text and SelectedContract,
 * which the OK button turns into the host window's dialog result.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Jalsavan.Sdk;
using Privotec.CompositeControl;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Flight.Product
{
    public class VarietySelectingWidget : Widget
    {
        Grid gridMain = new Grid()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            Margin = new Thickness(16)
        };
        /// <summary>
        /// Left column. When the product class is Options, UpdateControlSize widens it to 194 and
        /// narrows panelRight to 320, so the two keep the same 514 total.
        /// </summary>
        DockPanel panelLeft = new DockPanel() { Width = 134, Height = 270 };
        TextBlock txtMarket = new TextBlock() { VerticalAlignment = System.Windows.VerticalAlignment.Center, FontWeight = FontWeights.Bold };
        Border borderMarket = new Border()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            Height = 30,
            Margin = new Thickness(0, 0, 3, 0)

        };
        TreeView treeMarket = new TreeView() { HorizontalAlignment = HorizontalAlignment.Stretch };
        Border borderTreeMarket = new Border()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            BorderThickness = new Thickness(1),
            Margin = new Thickness(0, 0, 3, 0)
        };
        DockPanel panelRight = new DockPanel() { Width = 380, Height = 270 };
        Border borderContract = new Border()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            Height = 30
        };

        Border borderGridContract = new Border()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            BorderThickness = new Thickness(1)
        };
        TextBlock txtContract = new TextBlock() { VerticalAlignment = System.Windows.VerticalAlignment.Center, FontWeight = FontWeights.Bold };
        /// <summary>
        /// Columns are generated from tableContract, one per _columnConfigs entry. Each cell is
        /// bound to a RowValue object rather than a plain string.
        /// </summary>
        DataGrid gridContract = new DataGrid() { Name = "gridContract" };
        /// <summary>
        /// Holds only the rows of the currently selected variety. Row positions here match
        /// positions in that variety's kindContract group, and ContractGridSelectionChanged depends
        /// on this.
        /// </summary>
        DataTable tableContract = new DataTable();
        DockPanel panleMiddle = new DockPanel() { Height = 96d, Width = 520, Margin = new Thickness(0, 5, 0, 10) };
        Border borderInfoTitle = new Border()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            Height = 30,
            BorderThickness = new Thickness(1.5, 1.5, 1.5, 0)
        };
        TextBlock txtContractInfoTitle = new TextBlock() { VerticalAlignment = System.Windows.VerticalAlignment.Center, FontWeight = FontWeights.Bold };

        Border borderInfo = new Border()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch
        };
        TextBlock txtContractInfo = new TextBlock() { VerticalAlignment = System.Windows.VerticalAlignment.Center };
        DockPanel panleBottom = new DockPanel();
        /// <summary>
        /// Public so a host can reach the buttons. Each click handler on them works on baseWindow.
        /// </summary>
        public OkButton buttonOk = new OkButton() { IsDefault = false, Height = 30, Width = 80, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(15, 0, 20, 0) };
        public Button buttonCancle = new Button() { Height = 30, Width = 80, HorizontalAlignment = HorizontalAlignment.Right };
        #region fields
        ObservableCollection<MarketWithSubKindItem> collectionMarket = new ObservableCollection<MarketWithSubKindItem>();
        ObservableCollection<KindSelectionContractListItem> collectionContract = new ObservableCollection<KindSelectionContractListItem>();
        /// <summary>
        /// Contracts grouped by variety name, which is the same string used as the header of each
        /// leaf in the market tree. A selected tree header is looked up here directly.
        /// </summary>
        Dictionary<string, ObservableCollection<KindSelectionContractListItem>> kindContract = new Dictionary<string, ObservableCollection<KindSelectionContractListItem>>();
        List<KindSelectionContractListItem> listAllContract = new List<KindSelectionContractListItem>();
        ObservableCollection<KindSelectionContractListItem> showlist = new ObservableCollection<KindSelectionContractListItem>();
        Privotec.CompositeControl.TradeWindow baseWindow;
        /// <summary>
        /// Header texts double as DataTable column names and as the lookup key in
        /// AutoGeneratingColumn, so each name must stay unique and identical in all three places.
        /// The array belongs to this instance, so the Options widths set in UpdateControlSize
        /// affect only this widget.
        /// </summary>
        private ColumnConfig[] _columnConfigs =
            new ColumnConfig[]
            {
                new ColumnConfig(){Name="交易代码", Width=126, ColumnType = ColumnType.String,Horizontal=HorizontalAlignment.Stretch},
                new ColumnConfig(){Name="默认下单手数", Width=126, ColumnType = ColumnType.String,Horizontal=HorizontalAlignment.Stretch},
                new ColumnConfig(){Name="主力合约", Width = 126, ColumnType = ColumnType.String, Horizontal=HorizontalAlignment.Stretch}
            };
        #endregion

        /// <summary>
        /// UpdateControlSize runs first because the widths it sets are read when the grid generates
        /// its columns, and that cannot happen before InitGridMain attaches the table.
        /// </summary>
        public VarietySelectingWidget(TradeWindow baseWindow, ProductClass pClass)
        {
            UpdateControlSize(pClass);
            InitGridMain();
            this.Content = gridMain;
            this.baseWindow = baseWindow;
            // baseWindow may be null, and the Loaded handler tolerates that. The OK handler does
            // not check it.
            this.Loaded += VarietySelectingWidget_Loaded;
        }

        private void VarietySelectingWidget_Loaded(object sender, RoutedEventArgs e)
        {
            // A BusinessWindow host (SecuritySelectorCtl) brings its own title and buttons.
            if (baseWindow == null) return;
            // Each time the widget loads, the host's minimize and maximize buttons are hidden and
            // its title is replaced.
            baseWindow.MaximizeButton.Visibility = Visibility.Collapsed;
            baseWindow.MinimizeButton.Visibility = Visibility.Collapsed;
            baseWindow.SetTitleContent("选择合约");
        }
        /// <summary>
        /// DataGrid && DataTable 初始化
        /// </summary>
        private void InitGridMain()
        {
            Style datagridrowbackgroundstyle = (Application.Current.Resources["DataGridRowStyleForVariety"] as Style);
            // Registered under the DataGridRow type with no key, so the style becomes the implicit
            // row style for every DataGrid inside gridMain.
            gridMain.Resources.Add(typeof(DataGridRow), datagridrowbackgroundstyle);

            //Grid 背景色
            this.SetResourceReference(Control.BackgroundProperty, BrushKeys.F1);
            //DataList的初始化
            InitDataTable();
            // Two auto-sized columns and three auto-sized rows. Each area therefore takes the size
            // of its fixed-size panel.
            gridMain.AddColumns(new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Auto));
            gridMain.AddRows(new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Auto));

            //左区域 市场/品种 标题
            txtMarket.Text = " 市场/品种";
            txtMarket.SetForegroundKey(BrushKeys.DataUnchanged);
            borderMarket.Child = txtMarket;
            panelLeft.AddChildFLight(borderMarket, Dock.Top);
            //左区域 市场/品种 列表
            borderTreeMarket.Child = treeMarket;
            //列表的背景色
            treeMarket.SetBorderBrushKey(BrushKeys.L1);
            treeMarket.SetBackgroundKey(BrushKeys.F1);
            treeMarket.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(MarketSelectionChangedHandler);
            panelLeft.AddChildFLight(borderTreeMarket, Dock.Top);
            //右区域 合约
            txtContract.Text = " 合约";
            txtContract.SetForegroundKey(BrushKeys.DataUnchanged);
            borderContract.Child = txtContract;
            panelRight.AddChildFLight(borderContract, Dock.Top);
            //右区域 合约列表
            borderGridContract.SetBorderBrushKey(BrushKeys.L1);
            borderGridContract.Child = gridContract;
            gridContract.SetBackgroundKey(BrushKeys.F1);
            gridContract.SelectionChanged += new SelectionChangedEventHandler(ContractGridSelectionChanged);
            panelRight.AddChildFLight(borderGridContract, Dock.Top);
            //中间区域 合约简介 标题
            txtContractInfoTitle.Text = " 合约简介";
            txtContractInfoTitle.SetForegroundKey(BrushKeys.DataUnchanged);
            borderInfoTitle.Child = txtContractInfoTitle;
            //中间区域 合约简介 合约简介内容
            txtContractInfo.SetForegroundKey(BrushKeys.DataUnchanged);
            borderInfo.Child = txtContractInfo;
            borderInfo.SetBorderBrushKey(BrushKeys.L1);
            borderInfo.SetBackgroundKey(BrushKeys.F1);
            panleMiddle.AddChildFLight(borderInfoTitle, Dock.Top);
            panleMiddle.AddChildFLight(borderInfo, Dock.Top);
            //底部
            buttonOk.Content = "确定";
            buttonCancle.Content = "取消";
            // Both buttons dock right and the first one added sits outermost, so Cancel ends up at
            // the far right with OK to its left.
            panleBottom.AddChildFLight(buttonCancle, Dock.Right);
            panleBottom.AddChildFLight(buttonOk, Dock.Right);
            //添加四个区域
            gridMain.AddChildFLight(panelLeft, 0, 0, 1, 1);
            gridMain.AddChildFLight(panelRight, 1, 0, 1, 1);
            gridMain.AddChildFLight(panleMiddle, 0, 1, 2, 1);
            gridMain.AddChildFLight(panleBottom, 0, 2, 2, 1);
            //底部按钮事件
            buttonOk.Click += new RoutedEventHandler(ButtonOk_Click);
            buttonCancle.Click += new RoutedEventHandler(ButtonCancle_Click);
        }
        /// <summary>
        /// Starts as an empty item whose Symbol is null, so pressing OK before any row has been
        /// picked gives a false dialog result. After that, the last contract shown in the info
        /// panel stays here.
        /// </summary>
        public KindSelectionContractListItem SelectedContract = new KindSelectionContractListItem();
        /// <summary>
        /// 确定按键事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // The dialog result is false when SelectedContract is null or still the empty item it
            // starts as.
            baseWindow.DialogResult = SelectedContract == null || string.IsNullOrEmpty(SelectedContract.Symbol) ? false : true;
            baseWindow.Close();
            return;
        }
        /// <summary>
        /// Closes without setting DialogResult.
        /// </summary>
        private void ButtonCancle_Click(object sender, RoutedEventArgs e)
        {
            baseWindow?.Close();
        }
        /// <summary>
        /// 更新源数据
        /// </summary>
        /// <param name="productClass"></param>
        public void UpdateSourceData(ProductClass productClass)
        {
            // The dictionary is keyed by variety code, and the contract loop below relies on that
            // for its TryGetValue lookup.
            ConcurrentDictionary<string, VarietyInfo> varietyInfos = VarietyManager.VarietyInfos;
            collectionMarket.Clear();
            // With no variety data, the method returns after emptying collectionMarket but before
            // the tree or kindContract are touched.
            if (varietyInfos == null || 0 == varietyInfos.Count)
            {
                return;
            }
            //市场
            var varietyExachanges = varietyInfos.Values.Where(a => a.ProductClass == productClass).Select(a => a.Market).Distinct().Select(a => a.GetEnumDescription()).ToList<string>();
            foreach (var exchange in varietyExachanges)
            {
                //品种列表
                List<string> kind = new List<string>();
                // Scans the whole dictionary once per market, collecting the names of varieties in
                // this product class whose market description matches.
                foreach (var item in varietyInfos)
                {
                    if (item.Value.ProductClass != productClass) continue;
                    if (exchange != item.Value.Market.GetEnumDescription())
                        continue;
                    string sKind = item.Value.Name;
                    kind.Add(sKind);
                }

                var newMarketKind = new MarketWithSubKindItem() { Market = exchange, Kind = kind };
                collectionMarket.Add(newMarketKind);
            }
            if (treeMarket.Items.Count != 0)
            {
                treeMarket.Items.Clear();
            }

            foreach (var item in collectionMarket)
            {
                TreeViewItem tvfather = new TreeViewItem();
                tvfather.Margin = new Thickness(0, 0, 0, 1);
                tvfather.Padding = new Thickness(10, 2, 0, 2);

                tvfather.Header = item.Market;
                // Selected is a bubbling routed event, so selecting a child variety also reaches
                // this handler. The OriginalSource check makes only a click on the market row
                // itself act. That row is then deselected and its expansion toggled, so a market
                // header behaves as a collapsible group rather than a choice.
                tvfather.Selected += (sender, e) =>
                {
                    if (e.OriginalSource != tvfather) return;
                    tvfather.IsSelected = false;
                    tvfather.IsExpanded = !tvfather.IsExpanded;
                    e.Handled = true;
                };
                foreach (var t in item.Kind)
                {
                    TreeViewItem tv = new TreeViewItem();
                    tv.Padding = new Thickness(10, 0, 10, 0);
                    tv.Header = t;
                    tvfather.Items.Add(tv);
                }
                treeMarket.Items.Add(tvfather);
            }

            #region
            // Contracts are ordered by symbol. Each kindContract group, and so each set of grid
            // rows, keeps that order.
            IOrderedEnumerable<ContractInfo> contracts = QuerySupport.ContractInfosFromQuotes.FindAll(x => x.ProductClass == productClass).OrderBy(x => x.Symbol);
            if (contracts == null)
                return;
            collectionContract.Clear();
            kindContract.Clear();
            foreach (ContractInfo item in contracts)
            {
                Code_F contractCode = new Code_F(item.Symbol);
                string varietyCode = contractCode.GetVarietyCode();
                // Contracts whose variety code has no entry in varietyInfos are skipped entirely
                // and never appear in the grid.
                if (varietyInfos.TryGetValue(varietyCode, out VarietyInfo varietyInfo))
                {
                    string proCharacter = varietyInfo.Type;
                    // For options the setting key is the exchange name followed by "Options"
                    // instead of the variety type, so default lots are looked up per exchange for
                    // options.
                    if (contractCode.ProductClass == ProductClass.Options)
                    {
                        proCharacter = contractCode.Exchange.ToString() + ProductClass.Options.ToString();
                    }
                    // A setting that is missing or not an integer falls back to one lot.
                    if (!int.TryParse(Flight.Sdk.SettingManager.Instance.GetLotsByVariety(proCharacter, contractCode.ProductClass), out int lots))
                    {
                        lots = 1;
                    }

                    KindSelectionContractListItem newRow = new KindSelectionContractListItem
                    {
                        Symbol = item.Symbol,
                        Type = varietyInfo.Name,
                        DefaultLots = lots.ToString(),
                        IsMainContract = QuerySupport.IsMainContract(contractCode) ? " 主力" : "",
                        ContractName = item.ContractName,
                        Exchange = item.Exchange.GetEnumDescription(),
                        UnitName = varietyInfo.UnitName,
                        TradeUnit = varietyInfo.TradeUnit.ToString(),
                        PriceUnit = varietyInfo.PriceUnit
                    };
                    // Turns an eight-digit value into a dashed form. For example, 12345678 becomes
                    // 1234-56-78 after the first insert gives 1234-5678. Shorter values get one
                    // dash or none, and ExpireDate keeps its empty default unless both inserts
                    // apply.
                    if (item.ExpireDate.ToString().Length >= 4)
                    {
                        string newExpireDate = item.ExpireDate.ToString().Insert(4, "-");
                        if (newExpireDate.Length >= 7)
                        {
                            newRow.ExpireDate = newExpireDate.Insert(7, "-");
                        }
                    }
                    collectionContract.Add(newRow);
                    //左区分种类，右具体合约列表
                    if (kindContract.ContainsKey(newRow.Type))
                    {
                        // Grouped by variety display name, so contracts of different varieties
                        // that share a name end up in one group.
                        kindContract[newRow.Type].Add(newRow);
                    }
                    else
                    {
                        kindContract.Add(newRow.Type, new ObservableCollection<KindSelectionContractListItem> { newRow });
                    }
                }
            }
            #endregion

        }

        /// <summary>
        /// 更新插件大小
        /// </summary>
        /// <param name="pClass"></param>
        private void UpdateControlSize(ProductClass pClass)
        {
            // Only Options changes the layout. The column widths 150 + 100 + 70 fill the 320-wide
            // right panel, just as the default three widths of 126 nearly fill the 380-wide panel.
            if (pClass == ProductClass.Options)
            {
                panelLeft.Width = 194;
                panelRight.Width = 320;

                _columnConfigs.First(r => r.Name == "交易代码").Width = 150;
                _columnConfigs.First(r => r.Name == "默认下单手数").Width = 100;
                _columnConfigs.First(r => r.Name == "主力合约").Width = 70;
            }

        }
        /// <summary>
        /// 初始化DataTable
        /// </summary>
        private void InitDataTable()
        {
            gridContract.RowHeight = 26;
            gridContract.ColumnWidth = 126;
            gridContract.IsReadOnly = true;
            gridContract.ClipboardCopyMode = DataGridClipboardCopyMode.None;
            // Auto-generation stays on so that the AutoGeneratingColumn handler below can replace
            // each generated column with a configured text column.
            gridContract.AutoGenerateColumns = true;
            gridContract.SelectionMode = DataGridSelectionMode.Single;
            gridContract.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            gridContract.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            // Sorting only reorders the DataView. Row lookup in ContractGridSelectionChanged goes
            // through the underlying table, so a sorted grid still maps to the right contract.
            gridContract.CanUserSortColumns = true;
            gridContract.SelectionChanged += new SelectionChangedEventHandler(ContractGridSelectionChanged);
            //生成自定义列
            gridContract.AutoGeneratingColumn += (sender, e) =>
            {
                // Every table column is created from _columnConfigs, so a matching config is
                // expected for each generated column.
                ColumnConfig config = _columnConfigs.FirstOrDefault(item => item.Name == e.PropertyName);
                DataGridTextColumn column = new DataGridTextColumn();
                column.Binding = new System.Windows.Data.Binding(e.PropertyName);
                var header = new System.Windows.Controls.Primitives.DataGridColumnHeader
                {
                    HorizontalContentAlignment = config.Horizontal,
                    Height = 26,
                    Content = e.PropertyName
                };
                column.Header = header;
                column.Width = config.Width;
                e.Column = column;
            };
            gridContract.ItemsSource = tableContract.DefaultView;
            //生成属性列
            foreach (var item in _columnConfigs)
            {
                tableContract.Columns.Add(new System.Data.DataColumn(item.Name, typeof(RowValue)));
            }
        }
        /// <summary>
        /// Shared by both selection handlers. When the tree has no selected item, the last chosen
        /// header remains in effect.
        /// </summary>
        string kindName;
        private void MarketSelectionChangedHandler(object ob, EventArgs e)
        {
            // Clicking a market header deselects it, so SelectedItem can be null here, and
            // kindName then keeps its previous value.
            if (treeMarket.SelectedItem != null)
            {
                kindName = (treeMarket.SelectedItem as TreeViewItem)?.Header.ToString();
            }
            if (kindName == null) return;
            if (tableContract.Rows != null && tableContract.Rows.Count > 0)
            {
                // Clearing the rows drops the grid selection. The info panel and SelectedContract
                // keep their old values until a new row is selected.
                tableContract.Rows.Clear();
            }
            // Only variety names are keys here, so any other header string leaves the grid empty.
            if (kindContract.ContainsKey(kindName))
            {
                foreach (KindSelectionContractListItem data in kindContract[kindName])
                {
                    var newRow = tableContract.Rows.Add();
                    string brushColor = BrushKeys.C1;
                    // Columns are filled by position in _columnConfigs order: symbol, default
                    // lots, then the main-contract marker.
                    newRow[0] = new RowValue(data.Symbol.ToString(), brushColor);
                    newRow[1] = new RowValue(data.DefaultLots.ToString(), brushColor);
                    newRow[2] = new RowValue(data.IsMainContract.ToString(), brushColor);
                }
            }
            if (gridContract.Items.Count > 0)
            {
                // Selecting the first row raises the grid's selection event, so the info panel
                // follows the newly chosen variety at once.
                gridContract.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// 合约选择变化时更新合约简介
        /// </summary>
        /// <param name="ob"></param>
        /// <param name="e"></param>
        private void ContractGridSelectionChanged(object ob, EventArgs e)
        {
            // The selected DataRowView is mapped to its index in the table rather than in the
            // sorted view. That index equals the position in the kindContract group built in the
            // same order. No selection gives -1, and the method then returns early.
            int selIndex = gridContract.SelectedItem is DataRowView selRow ? tableContract.Rows.IndexOf(selRow.Row) : -1;
            if (treeMarket.SelectedItem != null)
            {
                // Reads the tree again instead of trusting the cached name, so the group used here
                // always belongs to the variety that filled the grid.
                kindName = (treeMarket.SelectedItem as TreeViewItem)?.Header.ToString();
            }
            if (kindName == null) return;
            if (!kindContract.ContainsKey(kindName)) return;
            ObservableCollection<KindSelectionContractListItem> contracts = kindContract[kindName];
            // Guards against an index outside the group, for example while the table is being
            // refilled.
            if (selIndex < 0 || selIndex > contracts.Count - 1) return;
            KindSelectionContractListItem dd = contracts[selIndex];
            if (dd == null) return;
            string tradeUnitContent;
            // CFFEX contracts describe their unit as a point value in yuan. All other exchanges
            // use a per-lot amount with the unit name, such as 每手10吨 for TradeUnit 10 and UnitName
            // 吨.
            if (dd.Exchange == Flight.Base.Exchange_F.CFFEX.GetEnumDescription())
            {
                tradeUnitContent = string.Format("点值{0}元", dd.TradeUnit);
            }
            else
            {
                tradeUnitContent = string.Format("每手{0}{1}", dd.TradeUnit, dd.UnitName);
            }
            string priceUnitContent = dd.PriceUnit != null ? "报价单位：" + dd.PriceUnit + "      " : "";
            // The first line holds the name, unit text and exchange. The second line holds the
            // optional price unit, and the expiry date is appended when present.
            string infoContent = string.Format("  {0}      {1}      {2}\r\n  {3}", dd.ContractName, tradeUnitContent, dd.Exchange, priceUnitContent);
            if (!string.IsNullOrEmpty(dd.ExpireDate))
            {
                infoContent += $"到期日：{dd.ExpireDate}";
            }
            txtContractInfo.Text = infoContent;
            // This is the value the OK button checks and the host reads after the dialog closes.
            this.SelectedContract = dd;
        }
        #region 右侧列表原类

        /// <summary>
        /// 市场品种的组合
        /// </summary>
        private class MarketWithSubKindItem
        {
            private string _market;
            private List<string> _kind;
            public string Market { get { return _market; } set { _market = value; } }
            public List<string> Kind { get { return _kind; } set { _kind = value; } }
        }
        /// <summary>
        /// One contract as shown in the grid and the info panel. All values are preformatted
        /// strings. ExpireDate defaults to an empty string while every other field starts null.
        /// </summary>
        public class KindSelectionContractListItem
        {
            private string _symbol;
            private string _type;
            private string _defaultLots;
            private string _contractName;
            private string _exchange;
            private string _unitName;
            string _expierDate = String.Empty;
            private string _isMainContract;
            private string _tradeUnit;
            private string _priceUnit;

            public string Symbol
            {
                get
                {
                    return _symbol;
                }
                set { _symbol = value; }
            }
            public string Type { get { return _type; } set { _type = value; } }
            public string DefaultLots { get { return _defaultLots; } set { _defaultLots = value; } }
            public string ContractName { get { return _contractName; } set { _contractName = value; } }
            public string Exchange { get { return _exchange; } set { _exchange = value; } }
            public string UnitName { get { return _unitName; } set { _unitName = value; } }
            public string ExpireDate { get { return _expierDate; } set { _expierDate = value; } }

            /// <summary>
            /// Holds either the marker " 主力" or an empty string, not a boolean value.
            /// </summary>
            public string IsMainContract { get => _isMainContract; set => _isMainContract = value; }
            public string TradeUnit { get => _tradeUnit; set => _tradeUnit = value; }
            public string PriceUnit { get => _priceUnit; set => _priceUnit = value; }
        }
        #endregion
    }
}

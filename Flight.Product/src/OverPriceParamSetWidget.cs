/*
 * Builds the over-price settings panel: a market list, a grid of varieties with editable buy and
 * sell tick counts, a variety description, a unified-tick fill row, and save, cancel and
 * restore-default controls. The constructor only builds the layout; UpdateListSource must then be
 * called to load a product class's varieties, build the grid columns, load saved counts through
 * InitPointCache and select the first market. Selecting a market rebuilds the rows, resets them to
 * 1 and then applies per-variety or unified counts through UpdatePoint. Edits live in two
 * dictionaries: unified buy and sell counts, and market to variety type to a "buy|sell" string.
 * OnBtnSaveClick writes both either to the stock option config or to trade settings and
 * SettingManager, then closes the dialog.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Flight.BusinessModule;
using Flight.Product;
using Flight.Product.Controls;
using Flight.Sdk;
using Flight.Sdk.Business;
using System.Collections.Generic;
using System.Linq;
using Flight.Base;
using Privotec.CompositeControl;
using System.Windows.Documents;
using Jalsavan.Sdk;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Input;
using Privotec.UI;
using Privotec.UI.Controls;
using System.Collections.ObjectModel;
using System.Windows.Media.Animation;
using Privotec.Util;
using System.Windows.Shapes;

namespace Flight.Product
{
    /// <summary>
    /// 超价
    /// </summary>
    class OverPriceParamSetWidget : Widget
    {
        #region 字段

        /// <summary>
        /// Root layout grid. InitMainGrid adds its children and the constructor makes it the
        /// widget's Content.
        /// </summary>
        private Grid _gridMainOver = new Grid()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            Margin = new Thickness(15)
        };
        private DockPanel _panelTopLeftOver = new DockPanel()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch
        };
        private TextBlock _txtTopLeftOver = new TextBlock()
        {
            TextAlignment = TextAlignment.Left,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            MinHeight = 20,
            Margin = new Thickness(0, 0, 0, 4),
            FontWeight = FontWeights.Bold
        };
        private TextBlock _txtTopRightOver = new TextBlock()
        {
            TextAlignment = TextAlignment.Left,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            MinHeight = 20,
            Margin = new Thickness(0, 0, 0, 0),
            FontWeight = FontWeights.Bold
        };
        private DockPanel _panelTopRightOver = new DockPanel()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            Margin = new Thickness(15, 0, 0, 0)
        };
        private DockPanel _panelMiddleOver = new DockPanel()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            Margin = new Thickness(0, 15, 0, 0)
        };
        private TextBlock _txtKindDesTitleOver = new TextBlock()
        {
            TextAlignment = TextAlignment.Left,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            MinHeight = 20,
            Margin = new Thickness(0, 0, 0, 4),
            FontWeight = FontWeights.Bold
        };
        private TextBlock _txtKindDesOver = new TextBlock()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Center,
            TextAlignment = TextAlignment.Left
        };
        /// <summary>
        /// Wired to RestoreDefault on mouse down in InitMainGrid. The two constructor numbers are
        /// passed as given.
        /// </summary>
        private RecoveryToDefaultButton _rtdBtn = new RecoveryToDefaultButton(20, 30)
        {
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Left
        };
        /// <summary>
        /// Market descriptions of the loaded varieties, distinct, in first-seen order.
        /// InitPointCache reads per-market counts by these names.
        /// </summary>
        private List<string> listMarket = new List<string>();
        /// <summary>
        /// Name and type pairs for the rows to show. SetDefaultListShowRight turns each pair into
        /// one grid row.
        /// </summary>
        private List<KindTypeConverterItem> listKind = new List<KindTypeConverterItem>();
        private ListBox _listBoxLeftOver = new ListBox()
        {
            VerticalAlignment = VerticalAlignment.Stretch,
            HorizontalAlignment = HorizontalAlignment.Stretch
        };
        /// <summary>
        /// Market names that UpdateListSource copies into the left list box as ListBoxItems.
        /// </summary>
        private ObservableCollection<string> listShowLeft = new ObservableCollection<string>();
        /// <summary>
        /// Rows bound to the right grid. Their BuyOverPrice and SaleOverPrice are edited through
        /// two-way bound cell text boxes.
        /// </summary>
        private ObservableCollection<OverPriceKindListItem> listShowRight = new ObservableCollection<OverPriceKindListItem>();
        private CuteListview _listviewRightOver = new CuteListview()
        {
            VerticalAlignment = VerticalAlignment.Stretch,
            HorizontalAlignment = HorizontalAlignment.Stretch
        };
        private GridView gridViewOfRightList = new GridView()
        {
            AllowsColumnReorder = false
        };
        /// <summary>
        /// Indexes 0, 1 and 2 follow the _unitePointTypeList order: both sides, buy only, sell
        /// only. OnBtnFillClick and OnGlobalPointTypeSelectionChanged branch on this index.
        /// </summary>
        private readonly ComboBox _comboGlobalPointType = new ComboBox() { Height = 24, Width = 100, VerticalContentAlignment = VerticalAlignment.Center };
        private readonly FlightNumberTextBoxSpin _tbGlobalPoint = new FlightNumberTextBoxSpin() { IsShowPopup = false, Width = 120, Height = 24, WaterMark = "请输入跳点数" };
        /// <summary>
        /// Varieties of the current product class, keyed as in VarietyManager.VarietyInfos. A row's
        /// Type and the grid's SelectedValue are looked up here to find description data.
        /// </summary>
        private readonly Dictionary<string, VarietyInfo> varietyList = new Dictionary<string, VarietyInfo>();
        private List<string> _unitePointTypeList = new List<string>()
        {
            GlobalPointSettingType.Both.GetDescription(),
            GlobalPointSettingType.BuyOver.GetDescription(),
            GlobalPointSettingType.SellOver.GetDescription()
        };
        //统一跳点数
        private readonly Dictionary<GlobalPointSettingType, string> _dicGlobalPoint = new Dictionary<GlobalPointSettingType, string>()
        {
            {GlobalPointSettingType.BuyOver, "0" },
            {GlobalPointSettingType.SellOver, "0" },
        };
        //市场-品种点数
        private Dictionary<string, Dictionary<string, string>> _dicMarketVarietyPointOver = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>
        /// Product class last passed to UpdateListSource. It chooses between the stock option
        /// config and trade settings. _product, set by the constructor, is the class handed to the
        /// trade-setting reads and writes in several places.
        /// </summary>
        private ProductClass product = ProductClass.Stock;
        #endregion

        #region 构造函数

        public OverPriceParamSetWidget(ProductClass productClass)
        {
            _product = productClass;
            InitMainGrid();
            // Only the layout is built here. No data appears until UpdateListSource runs.
            this.Content = _gridMainOver;
        }

        #endregion

        #region 方法

        private void InitMainGrid()
        {
            this.SetForegroundKey(BrushKeys.DataUnchanged);
            this.SetBackgroundKey(BrushKeys.F1);
            // Two columns weighted 1:3, and four rows: one sized to content, then star rows
            // weighted 6, 2 and 1, so the lists take most of the height.
            _gridMainOver.AddColumns(new GridLength(1, GridUnitType.Star), new GridLength(3, GridUnitType.Star));
            _gridMainOver.AddRows(new GridLength(1, GridUnitType.Auto), new GridLength(6, GridUnitType.Star), new GridLength(2, GridUnitType.Star), new GridLength(1, GridUnitType.Star));
            UIElement globalSetting = GetOverGlobalSettingControl();
            _gridMainOver.AddChild(globalSetting, 0, 2, 0, 1);
            _txtTopLeftOver.Text = "市场";
            _panelTopLeftOver.AddChildFLight(SetTextBlockBord(_txtTopLeftOver, needTopBord: false), Dock.Top);
            // Subscribed before any items exist. UpdateListSource later sets SelectedIndex, and
            // that change triggers this handler to load the rows.
            _listBoxLeftOver.SelectionChanged += MarketSelectionChanged;
            _listBoxLeftOver.BorderThickness = new Thickness(1);
            _listBoxLeftOver.SetBorderBrushKey(BrushKeys.L1);
            _listBoxLeftOver.SetBackgroundKey(BrushKeys.F1);
            _panelTopLeftOver.AddChildFLight(_listBoxLeftOver, Dock.Top);
            _txtTopRightOver.Text = "品种列表";
            Border spRightHeaderBorder = SetTextBlockBord(_txtTopRightOver, needTopBord: false);
            StackPanel spRightHeaderPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };
            spRightHeaderPanel.Children.Add(spRightHeaderBorder);
            _panelTopRightOver.AddChildFLight(spRightHeaderPanel, Dock.Top);
            Border listviewBorder = new Border()
            {
                BorderThickness = new Thickness(1),
            };
            listviewBorder.SetBorderBrushKey(BrushKeys.L1);
            listviewBorder.Child = _listviewRightOver;
            _listviewRightOver.SetBackgroundKey(BrushKeys.F1);
            _panelTopRightOver.AddChildFLight(listviewBorder, Dock.Top);
            // Selecting a row shows that variety's description in the lower area.
            _listviewRightOver.SelectionChanged += KindSelectionChangedHandler;

            _gridMainOver.AddChild(_panelTopLeftOver, 0, 1);
            _gridMainOver.AddChild(_panelTopRightOver, 1, 1);

            _txtKindDesTitleOver.Text = "品种简介";
            _panelMiddleOver.AddChildFLight(SetTextBlockBord(_txtKindDesTitleOver, needTopBord: false), Dock.Top);
            Border kindDesBorder = SetTextBlockBord(_txtKindDesOver);
            kindDesBorder.SetBorderBrushKey(BrushKeys.L1);
            kindDesBorder.SetBackgroundKey(BrushKeys.F1);
            _panelMiddleOver.AddChildFLight(kindDesBorder, Dock.Top);
            _gridMainOver.AddChild(_panelMiddleOver, 0, 2, 2, 1);

            // LastChildFill false keeps the right-docked buttons at their own widths instead of
            // stretching the last one added.
            DockPanel btnSaveAndCancelPanel = new DockPanel()
            {
                LastChildFill = false
            };
            Button btnCancel = new Button()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right,
                Height = 24,
                Width = 80,
                Content = "取消"
            };
            btnCancel.Click += OnBtnCancelClick;
            OkButton btnSave = new OkButton()
            {
                Content = "保存",
                Width = 50,
                Height = 24,
                Margin = new Thickness(0, 0, 10, 0),
            };
            btnSave.Click += OnBtnSaveClick;
            // Cancel is docked first, so it sits at the far right and save sits to its left.
            btnSaveAndCancelPanel.AddChild(btnCancel, Dock.Right);
            btnSaveAndCancelPanel.AddChild(btnSave, Dock.Right);

            _rtdBtn.MouseDown += RestoreDefault;

            _gridMainOver.AddChild(btnSaveAndCancelPanel, 1, 3);
            _gridMainOver.AddChild(_rtdBtn, 0, 3);
        }

        /// <summary>
        /// 获取超价设置公共部分
        /// </summary>
        /// <returns></returns>
        private UIElement GetOverGlobalSettingControl()
        {
            // Row 0 holds the title. Row 1 holds three equal columns: type picker, count box and
            // fill button.
            Grid sp = new Grid()
            {
                Margin = new Thickness(0, 5, 0, 15)
            };
            sp.AddRows(new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Auto));
            //超价公共设置
            Grid spContent = new Grid();
            spContent.AddColumns(new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star));
            StackPanel pgSp = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
            };
            TextBlock tbTitle = new TextBlock()
            {
                Text = "统一跳点设置",
                Margin = new Thickness(0, 0, 0, 5),
                VerticalAlignment = VerticalAlignment.Center
            };
            TextBlock txtPgType = new TextBlock()
            {
                Text = "填充类型",
                Margin = new Thickness(0, 0, 10, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            txtPgType.SetFontSizeKey(FontKeys.Smaller);
            txtPgType.SetForegroundKey(BrushKeys.C2);
            _comboGlobalPointType.ItemsSource = _unitePointTypeList;
            _comboGlobalPointType.SelectionChanged += OnGlobalPointTypeSelectionChanged;
            pgSp.Children.Add(txtPgType);
            pgSp.Children.Add(_comboGlobalPointType);

            StackPanel pgSp1 = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };
            TextBlock txtPgPoint = new TextBlock()
            {
                Text = "跳点数",
                Margin = new Thickness(0, 0, 10, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            txtPgPoint.SetFontSizeKey(FontKeys.Smaller);
            txtPgPoint.SetForegroundKey(BrushKeys.C2);
            _tbGlobalPoint.SetValidateRule(TextBoxContentValidateHelper.OnNullablePointValidateRule, true);
            _tbGlobalPoint.ValueChanged += OnGlobalPointValueChanged;
            pgSp1.Children.Add(txtPgPoint);
            pgSp1.Children.Add(_tbGlobalPoint);

            OkButton btnPgFill = new OkButton()
            {
                Content = "填充",
                Width = 50,
                Height = 24,
            };
            //填充按钮：输入框为空时不能点击
            var fillBtnBinding = new Binding()
            {
                Path = new PropertyPath(TextBox.TextProperty),
                Source = _tbGlobalPoint,
                Mode = BindingMode.OneWay,
                Converter = new FillBtnEnableConverter(),
            };
            // IsEnabled follows the unified box's Text one way, through FillBtnEnableConverter.
            btnPgFill.SetBinding(IsEnabledProperty, fillBtnBinding);
            btnPgFill.Click += OnBtnFillClick;
            spContent.AddChild(pgSp, 0, 0);
            spContent.AddChild(pgSp1, 1, 0);
            spContent.AddChild(btnPgFill, 2, 0);

            sp.AddChild(tbTitle, 0, 0);
            sp.AddChild(spContent, 0, 1);
            return sp;
        }

        // 选择变动时，更新listviewRight的数据
        public void UpdateListSource(ProductClass product = ProductClass.Stock)
        {
            // Stored for the later branches in InitPointCache, OnGlobalPointTypeSelectionChanged
            // and OnBtnSaveClick.
            this.product = product;
            //每次进入默认统一跳点数设置
            _comboGlobalPointType.SelectedIndex = 0;
            // Rebuilt from scratch, so only varieties of the given product class remain.
            varietyList.Clear();
            foreach (var item in VarietyManager.VarietyInfos)
            {
                if (item.Value.ProductClass != product) { continue; }
                varietyList.Add(item.Key, item.Value);
            }
            // With no varieties the method returns before touching the lists, columns or cache, so
            // the earlier contents stay on screen.
            if (varietyList == null || varietyList.Count == 0) return;

            listShowLeft.Clear();
            // Distinct markets are turned into display descriptions. These strings become the keys
            // for market selection and per-market counts.
            var listOfUniqueAssetType = varietyList.Values.Select(a => a.Market).Distinct();
            listMarket = listOfUniqueAssetType.Select(a => a.GetEnumDescription()).ToList();
            foreach (var item in listMarket)
            {
                listShowLeft.Add(item);
            }

            // Adds every variety of the product to listKind. When the first market is selected
            // below, MarketSelectionChanged clears listKind and refills it for that one market.
            foreach (KeyValuePair<string, VarietyInfo> kp in varietyList)
            {
                KindTypeConverterItem converterItem = new KindTypeConverterItem
                {
                    Kind = kp.Value.Name,
                    Type = kp.Value.Type,
                };
                listKind.Add(converterItem);
            }

            // Clearing the items drops any selection. Setting SelectedIndex to 0 at the end
            // therefore raises MarketSelectionChanged even on a repeated call.
            this._listBoxLeftOver.Items.Clear();
            foreach (string option in listShowLeft)
            {
                this._listBoxLeftOver.Items.Add(CreateListItem(option));
            }
            SetDefaultListShowRight();
            _listviewRightOver.ItemsSource = listShowRight;
            // With SelectedValuePath set to Type, SelectedValue is the row's Type string, which
            // KindSelectionChangedHandler uses as the varietyList key.
            _listviewRightOver.SelectedValuePath = "Type";
            _listviewRightOver.View = gridViewOfRightList;
            // Columns are cleared first so repeated calls don't stack duplicate columns.
            gridViewOfRightList.Columns.Clear();
            gridViewOfRightList.Columns.Add(new GridViewColumn() { Header = "品种", Width = 90, DisplayMemberBinding = new Binding("Kind") });

            // The property name is also stored as each cell box's Tag. The focus and text handlers
            // compare the Tag with "BuyOverPrice" to tell which side is being edited.
            var buyColumn = GetOverPricePointColumn("买超价（最小变动价位）", "BuyOverPrice");
            gridViewOfRightList.Columns.Add(buyColumn);
            var saleColumn = GetOverPricePointColumn("卖超价（最小变动价位）", "SaleOverPrice");
            gridViewOfRightList.Columns.Add(saleColumn);
            // Loaded before the first market is selected, so UpdatePoint in MarketSelectionChanged
            // sees the saved counts.
            InitPointCache();

            this._listBoxLeftOver.SelectedIndex = 0;
        }

        /// <summary>
        /// 获取超价GridViewColumn
        /// </summary>
        /// <param name="header"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        private GridViewColumn GetOverPricePointColumn(string header, string propertyName)
        {
            var gridViewCol = new GridViewColumn() { Header = header, Width = 175 };
            #region DataTemplate
            // The factory gives every cell its own spin box. Each box's DataContext is the row it
            // displays.
            var textData = new FrameworkElementFactory(typeof(FlightNumberTextBoxSpin));
            textData.SetValue(FlightNumberTextBoxSpin.IsShowPopupProperty, false);
            textData.SetValue(WidthProperty, 120d);
            textData.SetValue(HeightProperty, 24d);
            // Validation is off at template level. OnPointTbLoaded then sets a minimum of 1 and
            // disallows empty input once each instance has loaded.
            textData.SetValue(FlightTextBoxWithUpDown.EnableValidateRuleProperty, false);
            //两端绑定，值同时修改
            textData.SetBinding(TextBox.TextProperty, new Binding(propertyName)
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            textData.SetValue(MarginProperty, new Thickness(20, 0, 0, 0));
            textData.SetValue(TagProperty, propertyName);
            // Handlers are registered on the factory, so every generated cell box reports to these
            // same widget methods.
            textData.AddHandler(TextBox.TextChangedEvent, (TextChangedEventHandler)((sender, args) => { OnPointTextChanged(sender, args); }));
            textData.AddHandler(FrameworkElement.LoadedEvent, (RoutedEventHandler)OnPointTbLoaded);
            textData.AddHandler(GotFocusEvent, (RoutedEventHandler)((sender, args) => { OnPointTbGetFocus(sender, args); }));
            textData.AddHandler(LostFocusEvent, (RoutedEventHandler)((sender, args) => { OnPointTbLostFocus(sender, args); }));
            #endregion
            // Used as a cell template, so the visual tree is instantiated once per row.
            gridViewCol.CellTemplate = new DataTemplate() { VisualTree = textData };
            return gridViewCol;
        }

        /// <summary>
        /// 创建市场ListItem内容
        /// </summary>
        /// <param name="option"></param>
        /// <returns></returns>
        private ListBoxItem CreateListItem(string option)
        {
            var item = new ListBoxItem
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Height = 22,
                Content = option,
            };
            return item;
        }

        /// <summary>
        /// listBoxLeftOver的选择改变时的处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void MarketSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            try
            {
                int index = _listBoxLeftOver.SelectedIndex;

                // Guards against -1, which occurs while items are cleared or nothing is selected,
                // and against out-of-range indexes.
                if (index < 0 || index > this._listBoxLeftOver.Items.Count - 1) return;
                var temp = ((ListBoxItem)this._listBoxLeftOver.Items[index]).Content as string;

                // Rows are limited to one market by comparing the selected name with each
                // variety's market description.
                listKind.Clear();
                foreach (KeyValuePair<string, VarietyInfo> kp in varietyList)
                {
                    if (temp == kp.Value.Market.GetEnumDescription())
                    {
                        KindTypeConverterItem converterItem = new KindTypeConverterItem
                        {
                            Kind = kp.Value.Name,
                            Type = kp.Value.Type
                        };
                        listKind.Add(converterItem);
                    }
                }
                //新增套利
                if (temp == Exchange_F.CZCE.GetEnumDescription() || temp == Exchange_F.DCE.GetEnumDescription())
                {
                    // For CZCE and DCE an extra standard-arbitrage row is appended after that
                    // market's varieties.
                    listKind.Add(GetArbitrageItem(temp));
                }
                // Rows are first reset to 1/1, then UpdatePoint overwrites them with stored
                // counts. Reversing the order would leave every row at 1.
                SetDefaultListShowRight();
                //更新跳点数
                UpdatePoint();
                // Shows the first row's variety in the description area, since switching markets
                // doesn't select a row.
                ChangeBottomContentToFirst();
            }
            catch (Exception e)
            {
                // Any exception is logged and swallowed, so a failed rebuild can leave the grid
                // partly updated instead of propagating.
                APMLogger.AddTradeExceptionAndLocal(e, "OverPriceParamSetWidget.MarketSelectionChanged", e.ToString() ?? "");
            }
        }

        /// <summary>
        /// 获取套利条目
        /// </summary>
        /// <param name="marketName"></param>
        /// <returns></returns>
        private KindTypeConverterItem GetArbitrageItem(string marketName)
        {
            // Type stays null when the market is neither CZCE nor DCE. MarketSelectionChanged
            // calls this only for those two.
            var item = new KindTypeConverterItem
            {
                Kind = "标准套利"
            };
            if (marketName == Exchange_F.CZCE.GetEnumDescription())
            {
                // The key joins the enum names, for example Exchange_F.CZCE and
                // ProductClass.Arbitrage give "ZJArbitrage". This key is not in varietyList, so
                // selecting the row leaves the description unchanged.
                item.Type = Exchange_F.CZCE.ToString() + ProductClass.Combination;
            }
            else if (marketName == Exchange_F.DCE.GetEnumDescription())
            {
                // Same pattern for DCE: the enum member name followed by the name of
                // ProductClass.Combination.
                item.Type = Exchange_F.DCE.ToString() + ProductClass.Combination;
            }
            return item;
        }

        /// <summary>
        /// 切换市场将下侧内容改为第一种品种
        /// </summary>
        private void ChangeBottomContentToFirst()
        {
            // A market with no rows leaves the description text as it was.
            if (listShowRight.Count == 0) return;
            var type = listShowRight[0].Type;
            // For a missing key varietyInfo is null, and UpdateVarietyInfo then leaves the text
            // unchanged.
            varietyList.TryGetValue(type, out var varietyInfo);
            UpdateVarietyInfo(varietyInfo);
        }

        /// <summary>
        /// 品种选择变化
        /// </summary>
        /// <param name="ob"></param>
        /// <param name="e"></param>
        private void KindSelectionChangedHandler(object ob, EventArgs e)
        {
            if ((OverPriceKindListItem)_listviewRightOver.SelectedItem == null)
            {
                return;
            }
            // This is the row's Type, because SelectedValuePath is Type.
            var value = _listviewRightOver.SelectedValue as string;
            varietyList.TryGetValue(value, out var varietyInfo);
            UpdateVarietyInfo(varietyInfo);
        }

        /// <summary>
        /// 更新右下角品种信息
        /// </summary>
        /// <param name="varietyInfo"></param>
        private void UpdateVarietyInfo(VarietyInfo varietyInfo)
        {
            if (varietyInfo != null)
            {
                string tradeStr;
                // CFFEX varieties show a point value in yuan. Other markets show the trade unit
                // per lot with the variety's unit name.
                if (varietyInfo.Market == Exchange_F.CFFEX)
                {
                    tradeStr = $"点值{ varietyInfo.TradeUnit}元";
                }
                else
                {
                    tradeStr = $"每手{ varietyInfo.TradeUnit}{ varietyInfo.UnitName}";
                }
                // Two lines: name and type followed by the trade text, then the price step as the
                // tick size.
                string txtKindDes = $"   {varietyInfo.Name}{varietyInfo.Type}   {tradeStr}\n   跳点（最小变动价位）：{varietyInfo.PriceStep}";
                _txtKindDesOver.Text = txtKindDes;
            }
        }

        /// <summary>
        /// 恢复默认值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RestoreDefault(object sender, MouseButtonEventArgs e)
        {
            // Both sides return to 1. This changes memory only; nothing is persisted until Save.
            _dicGlobalPoint[GlobalPointSettingType.BuyOver] = 1.ToString();
            _dicGlobalPoint[GlobalPointSettingType.SellOver] = 1.ToString();
            // With all per-variety entries gone, every row in every market falls back to the
            // unified counts.
            _dicMarketVarietyPointOver.Clear();
            // Refreshes the current market's rows now. Other markets pick up the defaults when
            // they are next selected.
            UpdatePoint();
            var curUserWindow = Window.GetWindow(this);
            MessageTipWindowShow.GlobalTipShow("已恢复默认设置", TipIconKeys.Success);
        }

        /// <summary>
        /// 将listShowRight数据重置为默认值（买超价 = 1 ; 卖超价 = 1)
        /// </summary>
        private void SetDefaultListShowRight()
        {
            // Every row starts at 1/1. Callers overwrite these values through UpdatePoint where
            // counts are known.
            listShowRight.Clear();
            foreach (KindTypeConverterItem item in listKind)
            {
                listShowRight.Add(new OverPriceKindListItem { Kind = item.Kind, Type = item.Type, BuyOverPrice = 1, SaleOverPrice = 1 });
            }
        }

        private Border SetTextBlockBord(TextBlock txtBlock, bool needTopBord = true)
        {
            Border bord = new Border();
            bord.Child = txtBlock;
            // Without the flag the border keeps zero thickness, so setting the brush below draws
            // nothing.
            if (needTopBord) { bord.BorderThickness = new Thickness(1); }
            bord.SetBorderBrushKey(BrushKeys.L1);
            return bord;
        }

        #region 输入框事件
        /// <summary>
        /// 输入框文本变动：更新字典值、更新价差显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPointTextChanged(object sender, TextChangedEventArgs args)
        {
            // Runs for typing and for binding-driven changes. item is null while the box has no
            // row as its DataContext.
            TextBox tb = sender as TextBox;
            var item = tb.DataContext as OverPriceKindListItem;
            if (item == null) return;

            // The pair is stored under the selected market as "buy|sell" from the row's two
            // values, replacing any earlier pair for that Type. For example, buy 3 and sell 2 give
            // "3|2".
            string selectMarket = GetSelectedMarketName();
            //更新字典中的值
            if (_dicMarketVarietyPointOver.TryGetValue(selectMarket, out var varietyPoint))
            {
                varietyPoint[item.Type] = item.BuyOverPrice + "|" + item.SaleOverPrice;
            }
            else
            {
                _dicMarketVarietyPointOver[selectMarket] = new Dictionary<string, string>() { { item.Type, item.BuyOverPrice + "|" + item.SaleOverPrice } };
            }
            //更新价差
            varietyList.TryGetValue(item.Type, out var tempVariety);
            // _tbOverPrice exists only after the popup was first built on focus. The spread is
            // ticks times price step, for example 3 ticks with a step of 0.2 gives 0.6.
            if (tempVariety != null && _tbOverPrice != null)
            {
                bool isBuySetting = tb.Tag.ToString() == "BuyOverPrice";
                _tbOverPrice.Text = ((isBuySetting ? item.BuyOverPrice : item.SaleOverPrice) * tempVariety.PriceStep.ToDecimal()).ToString();
            }
            // Reported only after the widget has loaded and when the cell text differs from the
            // unified box text.
            if (IsLoaded && tb.Text != _tbGlobalPoint.Text)
            {
                CbasCenter.SendCbas(23, FKeyInput.UseNoAction, FMouseInput.UseNoAction, "超价参数", tempVariety?.Name, "跳点数", "选择");
            }
        }

        /// <summary>
        /// 输入框载入：取消校验规则，最小值为1且不可为空
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPointTbLoaded(object sender, RoutedEventArgs e)
        {
            (sender as FlightNumberTextBoxSpin).SetValidateRule(null, true);
            (sender as FlightNumberTextBoxSpin).MinValue = 1;
            (sender as FlightNumberTextBoxSpin).Nullable = false;
        }

        #region 超价价差提示框

        /// <summary>
        /// 输入框获取焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPointTbGetFocus(object sender, RoutedEventArgs args)
        {
            TextBox tb = sender as TextBox;
            var item = tb.DataContext as OverPriceKindListItem;
            if (item == null) return;

            // The popup is created lazily on the first cell focus and then reused for every cell.
            if (_popupOverPrice == null)
            {
                InitPriceTip();
            }
            if (_popupOverPrice != null)
            {
                // Anchors the single popup beneath whichever cell box has focus.
                _popupOverPrice.PlacementTarget = tb;
                _popupOverPrice.Placement = PlacementMode.Bottom;
                _popupOverPrice.IsOpen = true;
            }
            //显示价差
            varietyList.TryGetValue(item.Type, out var tempVariety);
            // Fills the spread right away on focus, so the popup doesn't show a stale value before
            // the first edit.
            if (tempVariety != null && _tbOverPrice != null)
            {
                bool isBuySetting = tb.Tag.ToString() == "BuyOverPrice";
                _tbOverPrice.Text = ((isBuySetting ? item.BuyOverPrice : item.SaleOverPrice) * tempVariety.PriceStep.ToDecimal()).ToString();
            }
        }

        /// <summary>
        /// 输入框失去焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPointTbLostFocus(object sender, RoutedEventArgs args)
        {
            // The popup is built with StaysOpen true, so this handler is what hides it.
            if (_popupOverPrice != null)
            {
                _popupOverPrice.IsOpen = false;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// 按钮：填充
        /// 将输入框的值填充至对应市场的特殊品种上
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBtnFillClick(object sender, RoutedEventArgs e)
        {
            // Raw text, kept unparsed. UpdatePoint converts it to an integer when the rows are
            // refreshed.
            string point = _tbGlobalPoint.Text;
            int settingType = _comboGlobalPointType.SelectedIndex;
            // Any index other than 0 or 1, including -1, falls through to the sell-only branch.
            if (settingType == 0)  //设置买超卖超
            {
                _dicGlobalPoint[GlobalPointSettingType.BuyOver] = point;
                _dicGlobalPoint[GlobalPointSettingType.SellOver] = point;
                // Setting both sides discards every per-variety entry, so every variety in every
                // market follows the new count.
                _dicMarketVarietyPointOver.Clear();
            }
            else if (settingType == 1)  //设置买超
            {
                _dicGlobalPoint[GlobalPointSettingType.BuyOver] = point;
                // Rewrites only the buy side of each stored pair and keeps its sell side. For
                // example, "2|3" with a fill of 5 becomes "5|3".
                UpdateMarketVarietyPointToGlobal(GlobalPointSettingType.BuyOver);
            }
            else   //设置卖超
            {
                _dicGlobalPoint[GlobalPointSettingType.SellOver] = point;
                UpdateMarketVarietyPointToGlobal(GlobalPointSettingType.SellOver);
            }
            //更新到具体品种上
            UpdatePoint();
            CbasCenter.SendCbas(23, FKeyInput.UseNoAction, FMouseInput.UseNoAction, "超价参数", "统一跳点数设置", "填充");
        }

        /// <summary>
        /// 选择变动：改变跳点数输入框的值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGlobalPointTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combox = sender as ComboBox;
            // Index 0 (both) and index 1 (buy) both show the buy default. Only index 2 shows the
            // sell default.
            if (combox.SelectedIndex == 0 || combox.SelectedIndex == 1) //买超卖超/买超
            {
                //跳点默认值
                string buyOver = product == ProductClass.StockOption ? StockOptionSettingManager.StockOptionConfig.StockOptionOverPriceSettingConfig.BuyOver
                           : Jalsavan.Sdk.AppService.ConfigAccessor.GetTradeSettingProperty<int>(s => s.OverPriceGlobalPointBuyOver, _product).ToString();
                // The trade-setting int always converts to non-empty text, so the "1" fallback
                // applies only to the stock option config string.
                _tbGlobalPoint.Text = string.IsNullOrEmpty(buyOver) ? "1" : buyOver;
            }
            else //卖超
            {
                string sellOver = product == ProductClass.StockOption ? StockOptionSettingManager.StockOptionConfig.StockOptionOverPriceSettingConfig.SellOver
                            : Jalsavan.Sdk.AppService.ConfigAccessor.GetTradeSettingProperty<int>(s => s.OverPriceGlobalPointSellOver, _product).ToString();
                // Same rule for the sell side: an empty stock option value shows "1".
                _tbGlobalPoint.Text = string.IsNullOrEmpty(sellOver) ? "1" : sellOver;
            }
            CbasCenter.SendCbas(23, FKeyInput.UseNoAction, FMouseInput.UseNoAction, "超价参数", "统一跳点数设置", "填充类型", combox.SelectedValue?.ToString());
        }

        /// <summary>
        /// 主区域按钮：保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBtnSaveClick(object sender, RoutedEventArgs e)
        {
            //更新统一跳点数
            var globalPointDic = new Dictionary<string, string>();
            globalPointDic.Add(GlobalPointSettingType.BuyOver.ToString(), _dicGlobalPoint[GlobalPointSettingType.BuyOver]);
            globalPointDic.Add(GlobalPointSettingType.SellOver.ToString(), _dicGlobalPoint[GlobalPointSettingType.SellOver]);

            // Stock options keep their counts in the StockOptionConfig object. Other classes use
            // trade settings plus SettingManager.
            if (product == ProductClass.StockOption)
            {
                //更新统一跳点数
                var config = Jalsavan.Sdk.AppService.ConfigAccessor.Get<StockOptionConfig>();
                config.StockOptionOverPriceSettingConfig.BuyOver = _dicGlobalPoint[GlobalPointSettingType.BuyOver];
                config.StockOptionOverPriceSettingConfig.SellOver = _dicGlobalPoint[GlobalPointSettingType.SellOver];

                //更新单个市场品种跳点数
                config.StockOptionOverPriceSettingConfig.OverPriceList.Clear();
                foreach (var marketItems in _dicMarketVarietyPointOver)
                {
                    foreach (var varietyPoint in marketItems.Value)
                    {
                        var point = varietyPoint.Value.Split('|');
                        //品种跳点数=全局跳点数时 就不需要更新
                        if (point.Length == 2 && point[0] == _dicGlobalPoint[GlobalPointSettingType.BuyOver]
                            && point[1] == _dicGlobalPoint[GlobalPointSettingType.SellOver])
                        {
                            // The comparison is on strings. With unified "2" and "3", a stored
                            // "2|3" is skipped, while "2|4" is written.
                            continue;
                        }
                        var dataList = config.StockOptionOverPriceSettingConfig.OverPriceList;
                        // Entries are matched by market description and variety type.
                        int index = dataList.FindIndex(o => o.Market == marketItems.Key && o.Kind == varietyPoint.Key);
                        if (index >= 0)
                        {
                            dataList[index].Value = varietyPoint.Value;
                        }
                        else
                        {
                            dataList.Add(new OverPrice { Market = marketItems.Key, Kind = varietyPoint.Key, Value = varietyPoint.Value });
                        }
                    }
                }
                // Writes the whole modified config back through ConfigAccessor.
                Jalsavan.Sdk.AppService.ConfigAccessor.Set(config);
            }
            else
            {
                // Text that doesn't parse as an integer is saved as 0.
                Jalsavan.Sdk.AppService.ConfigAccessor.SetTradeSettingProperty(s => s.OverPriceGlobalPointBuyOver, int.TryParse(_dicGlobalPoint[GlobalPointSettingType.BuyOver], out int buyOver) ? buyOver : 0, product);
                Jalsavan.Sdk.AppService.ConfigAccessor.SetTradeSettingProperty(s => s.OverPriceGlobalPointSellOver, int.TryParse(_dicGlobalPoint[GlobalPointSettingType.SellOver], out int sellOver) ? sellOver : 0, product);

                SettingManager.Instance.ResetModify(product, "OverPrice-OverPriceSet");
                foreach (var marketItem in _dicMarketVarietyPointOver)
                {
                    foreach (var varietyPoint in marketItem.Value)
                    {
                        var point = varietyPoint.Value.Split('|');
                        //品种跳点数=全局跳点数时 不需要更新到字典
                        if (point.Length == 2 && point[0] == _dicGlobalPoint[GlobalPointSettingType.BuyOver]
                            && point[1] == _dicGlobalPoint[GlobalPointSettingType.SellOver])
                        {
                            continue;
                        }
                        // Each pair is passed as its "buy|sell" string, keyed by market
                        // description and variety type.
                        SettingManager.Instance.UpdateOverPrice(marketItem.Key, varietyPoint.Key, varietyPoint.Value);
                    }
                }
            }
            var curUserWindow = Window.GetWindow(this);
            // Setting DialogResult closes a window opened with ShowDialog. True tells the caller
            // the settings were saved.
            curUserWindow.DialogResult = true;
        }

        /// <summary>
        /// 主区域按钮：取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBtnCancelClick(object sender, RoutedEventArgs e)
        {
            var curUserWindow = Window.GetWindow(this);
            // False closes the dialog without writing any of the in-memory edits.
            curUserWindow.DialogResult = false;
        }

        /// <summary>
        /// 跳点数输入框值变化 
        /// </summary>
        /// <param name="obj"></param>
        private void OnGlobalPointValueChanged(int obj)
        {
            // The IsLoaded check keeps changes made while the widget loads from being reported.
            if (this.IsLoaded)
            {
                CbasCenter.SendCbas(23, FKeyInput.UseNoAction, FMouseInput.UseNoAction, "超价参数", "统一跳点数设置", "跳点数", "设置");
            }
        }

        /// <summary>
        /// 初始化跳点数（参数设置+编辑器设置）
        /// </summary>
        private void InitPointCache()
        {
            // The branch follows product, but the trade-setting reads below pass _product from the
            // constructor.
            if (product != ProductClass.StockOption)
            {
                //统一跳点数
                _dicGlobalPoint[GlobalPointSettingType.BuyOver] = Jalsavan.Sdk.AppService.ConfigAccessor.GetTradeSettingProperty<int>(s => s.OverPriceGlobalPointBuyOver, _product).ToString();
                _dicGlobalPoint[GlobalPointSettingType.SellOver] = Jalsavan.Sdk.AppService.ConfigAccessor.GetTradeSettingProperty<int>(s => s.OverPriceGlobalPointSellOver, _product).ToString();
                //单市场品种跳点数
                foreach (string market in listMarket)
                {
                    // Replaces any earlier entry for that market with the dictionary
                    // SettingManager returns for the market description.
                    var point = SettingManager.Instance.GetOverPriceByMarketName(market);
                    _dicMarketVarietyPointOver[market] = point;
                }
            }
            else
            {
                string buyOver = string.Empty;
                buyOver = StockOptionSettingManager.StockOptionConfig.StockOptionOverPriceSettingConfig.BuyOver;
                // An empty or non-integer config value becomes "1". The sell side below follows
                // the same rule.
                if (!int.TryParse(buyOver, out int result)) buyOver = "1";
                _dicGlobalPoint[GlobalPointSettingType.BuyOver] = buyOver;
                string sellOver = string.Empty;
                sellOver = StockOptionSettingManager.StockOptionConfig.StockOptionOverPriceSettingConfig.SellOver;
                if (!int.TryParse(sellOver, out result)) sellOver = "1";
                _dicGlobalPoint[GlobalPointSettingType.SellOver] = sellOver;

                foreach (string market in listMarket)
                {
                    // Per-market counts for stock options come from StockOptionSettingManager,
                    // keyed by the same descriptions.
                    var point = StockOptionSettingManager.GetOverPriceByMarketName(market);
                    _dicMarketVarietyPointOver[market] = point;
                }
            }
        }

        #region 辅助方法
        /// <summary>
        /// 获取当天选中的市场名称
        /// </summary>
        /// <returns></returns>
        private string GetSelectedMarketName()
        {
            int index = _listBoxLeftOver.SelectedIndex;
            // Returns null when nothing is selected. UpdatePoint then applies only the unified
            // counts.
            if (index < 0 || index > this._listBoxLeftOver.Items.Count - 1) return null;
            return ((ListBoxItem)this._listBoxLeftOver.Items[index]).Content as string;
        }

        /// <summary>
        /// 当修改全局跳点数时，更新单市场品种的跳点数
        /// </summary>
        /// <param name="settingType"></param>
        private void UpdateMarketVarietyPointToGlobal(GlobalPointSettingType settingType)
        {
            // Results go into a fresh dictionary that replaces the field at the end, so the
            // dictionary being enumerated is never modified.
            var temVarietyPoints = new Dictionary<string, Dictionary<string, string>>();
            foreach (var itemMarket in _dicMarketVarietyPointOver)
            {
                foreach (var item in itemMarket.Value.ToList())   //指向新列表，可删除
                {
                    var point = item.Value.Split('|');
                    // Values that don't split into exactly two parts are not copied and drop out,
                    // and a market whose entries all drop out disappears. For example, with
                    // unified buy "4", "2|3" becomes "4|3".
                    if (point.Length == 2)
                    {
                        string varietyPoint = settingType == GlobalPointSettingType.BuyOver
                            ? _dicGlobalPoint[GlobalPointSettingType.BuyOver] + "|" + point[1]
                            : point[0] + "|" + _dicGlobalPoint[GlobalPointSettingType.SellOver];
                        //更新到新市场-品种对象
                        if (!temVarietyPoints.TryGetValue(itemMarket.Key, out var temVariety))
                        {
                            temVarietyPoints[itemMarket.Key] = new Dictionary<string, string>();
                            temVarietyPoints[itemMarket.Key][item.Key] = varietyPoint;
                        }
                        else
                        {
                            temVariety[item.Key] = varietyPoint;
                        }
                    }
                }
            }
            // Markets that had no entries are absent from the new dictionary. Their rows read the
            // unified counts through UpdatePoint.
            _dicMarketVarietyPointOver = temVarietyPoints;
        }

        /// <summary>
        /// 将选中市场的跳点数带入对应超价中
        /// </summary>
        private void UpdatePoint()
        {
            // A null market skips the lookup, so varietyPoint stays null and every row takes the
            // unified counts.
            string selectMarket = GetSelectedMarketName();
            Dictionary<string, string> varietyPoint = null;
            if (selectMarket != null)
            {
                _dicMarketVarietyPointOver.TryGetValue(selectMarket, out varietyPoint);
            }

            foreach (var item in listShowRight)
            {
                // A row uses its own pair when one is stored, otherwise the unified pair. For
                // example, with unified 2/3 and "5|1" stored for one type, that row shows 5 and 1
                // and the rest show 2 and 3.
                if (varietyPoint != null && varietyPoint.TryGetValue(item.Type, out var point))
                {
                    //有具体品种跳点数
                    var splitPoint = point.Split('|');
                    item.BuyOverPrice = Convert.ToInt32(splitPoint[0]);
                    item.SaleOverPrice = Convert.ToInt32(splitPoint[1]);
                }
                else
                {
                    //没有:拿字典公共值
                    if (_dicGlobalPoint.TryGetValue(GlobalPointSettingType.BuyOver, out string buy))
                    {
                        item.BuyOverPrice = Convert.ToInt32(buy);
                    }
                    if (_dicGlobalPoint.TryGetValue(GlobalPointSettingType.SellOver, out string sell))
                    {
                        item.SaleOverPrice = Convert.ToInt32(sell);
                    }
                }
            }
        }

        /// <summary>
        /// Called once from OnPointTbGetFocus. It builds the spread label and _tbOverPrice, which
        /// the focus and text handlers then update.
        /// </summary>
        private void InitPriceTip()
        {
            //价差
            TextBlock tbOver = new TextBlock()
            {
                Text = "价差："
            };
            tbOver.SetForegroundKey(BrushKeys.Gray9);
            tbOver.SetFontSizeKey(FontKeys.Small);
            // Starts as "--" until a focused cell with a known variety writes a spread.
            _tbOverPrice = new TextBlock()
            {
                Text = "--"
            };
            _tbOverPrice.SetForegroundKey(BrushKeys.Gray9);
            _tbOverPrice.SetFontSizeKey(FontKeys.Small);
            //弹出框
            StackPanel stackPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,    //排版 默认竖排，改为水平
                HorizontalAlignment = HorizontalAlignment.Center,  //水平居中
            };
            stackPanel.Children.Add(tbOver);
            stackPanel.Children.Add(_tbOverPrice);
            HornTipContainer hornTip = new HornTipContainer(stackPanel, 110, new Thickness(48, 0, 0, 0));
            // A single popup is shared by all cells. OnPointTbGetFocus repositions it for each
            // box.
            _popupOverPrice = new Popup()
            {
                StaysOpen = true,
                AllowsTransparency = true
            };
            _popupOverPrice.Child = hornTip;
        }
        #endregion
        #endregion

        #region 属性
        /// <summary>
        /// Null until the first cell gets focus. It is closed on lost focus, not discarded.
        /// </summary>
        private Popup _popupOverPrice;
        /// <summary>
        /// Spread text inside the popup. It stays null until InitPriceTip runs, which the handlers
        /// check for.
        /// </summary>
        private TextBlock _tbOverPrice;
        /// <summary>
        /// Product class given to the constructor, passed to the trade-setting reads here and in
        /// OnGlobalPointTypeSelectionChanged.
        /// </summary>
        private ProductClass _product;
        #endregion
    }
}

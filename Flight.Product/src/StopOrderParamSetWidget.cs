/*
 * Builds a WPF panel for setting stop-loss and take-profit distances in price ticks, either as
 * global values or per variety within each market, and saves them. The constructor only creates
 * and lays out controls, so UpdateListSource must be called afterwards to load the varieties of a
 * product class, fill the market list, read saved values into the caches and select the first
 * market. Selecting a market rebuilds the right-hand rows from listKind and fills their points
 * from _dicMarketVarietyPoint, falling back to the global values in _dicGlobalPoint. Cell edits,
 * the Fill button and Restore default change only those two caches. SaveConfig, called from Save
 * and Restore default, is the only place that writes them to ConfigAccessor and SettingManager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Flight.Base;
using Flight.Product.Controls;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Privotec.Util;
using Jalsavan.Sdk;
using static Jalsavan.Sdk.AppService;
using Button = System.Windows.Controls.Button;
using UserControl = System.Windows.Controls.UserControl;

namespace Flight.Product
{
    /// <summary>
    /// 止损止盈价差设置widget
    /// </summary>
    class StopOrderParamSetWidget : Controls.Widget
    {
        #region UI控件

        /// <summary>
        /// Root grid holding the title bar, the global tick row and the content area. It is
        /// Focusable so OnWidgetMouseLeftButtonDown can move keyboard focus onto it.
        /// </summary>
        private Grid gridMain;

        private DockPanel panelTopLeft; //上面板左
        private TextBlock txtTopLeft;

        private TextBlock txtTopRight; // 上面板右
        private DockPanel panelTopRight;

        private DockPanel panelMiddle; // 中部面板
        private TextBlock txtKindDesTitle;
        private TextBlock txtKindDes;

        /// <summary>
        /// Market descriptions from GetEnumDescription, in first-seen order. The same strings are
        /// the list box text, the keys of _dicMarketVarietyPoint and the argument to
        /// SettingManager.GetStopLossProfitPoint.
        /// </summary>
        private List<string> listMarket;
        /// <summary>
        /// Varieties of the currently selected market. MarketSelectionChanged clears and refills
        /// it, and SetDefaultListShowRight turns it into rows.
        /// </summary>
        private List<VarietyInfo> listKind;
        private ListBox listBoxLeft; //市场列表box
        /// <summary>
        /// Staging copy of listMarket. UpdateListSource builds listBoxLeft items from it rather
        /// than binding to it.
        /// </summary>
        private ObservableCollection<string> listShowLeft;

        /// <summary>
        /// Rows shown in listviewRight. They are replaced on every market change, so edits live
        /// only in _dicMarketVarietyPoint, not in these items.
        /// </summary>
        private ObservableCollection<StopOrderKindListItem> listShowRight;
        private CuteListview listviewRight; // 交易品种列表
        private GridView gridViewOfRightList;

        #endregion UI控件
        //统一跳点
        private readonly ComboBox _comboGlobalPointType;
        /// <summary>
        /// Tick count used by the Fill button. Its text also drives the Fill button's enabled state
        /// through a binding in GetGlobalSettingControl.
        /// </summary>
        private FlightNumberTextBoxSpin _tbGlobalPoint;

        /// <summary>
        /// Varieties of the current product class, rebuilt by UpdateListSource. Lookups use a row's
        /// VarietyCode, which SetDefaultListShowRight takes from VarietyInfo.Type.
        /// </summary>
        private Dictionary<string, VarietyInfo> varietyList = new Dictionary<string, VarietyInfo>();
        /// <summary>
        /// Product class passed to UpdateListSource. It filters varieties and is given to
        /// SettingManager.ResetModify, while ConfigAccessor calls use _product instead.
        /// </summary>
        private ProductClass product = ProductClass.Futures;

        //支持统一跳点类型
        private List<string> _unitePointTypeList = new List<string>
        {
            GlobalPointSettingType.UnitePoint.GetDescription(),
            GlobalPointSettingType.LossPoint.GetDescription(),
            GlobalPointSettingType.ProfitPoint.GetDescription(),
        };

        /// <summary>
        ///     key：跳点类型：1.止损/2.止盈
        ///     value：跳点
        /// </summary>
        private readonly Dictionary<GlobalPointSettingType, int> _dicGlobalPoint = new Dictionary<GlobalPointSettingType, int>
        {
            { GlobalPointSettingType.LossPoint, 0 },
            { GlobalPointSettingType.ProfitPoint, 0 },
        };

        /// <summary>
        /// Edit cache: market description, then variety code, then a "loss|profit" string such as
        /// "3|8". A variety without an entry shows the global values from _dicGlobalPoint.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _dicMarketVarietyPoint = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Text inside the shared price popup. It stays null until InitPriceTip runs on the first
        /// cell focus, which is why the text handlers check it.
        /// </summary>
        private TextBlock _tbPrice;

        /// <summary>
        /// One popup shared by every point cell. It is re-anchored to whichever cell gets focus.
        /// </summary>
        private Popup _popupPrice;

        /// <summary>
        /// Product class fixed at construction, used for reading and writing the global tick
        /// settings in ConfigAccessor.
        /// </summary>
        private readonly ProductClass _product;

        /// <summary>
        /// widget构造函数
        /// </summary>
        public StopOrderParamSetWidget(ProductClass productClass)
        {
            // Every control is created here before InitMainGrid runs, because InitMainGrid and
            // GetGlobalSettingControl only arrange and wire these instances.
            gridMain = new Grid
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Focusable = true,
            };
            panelTopLeft = new DockPanel { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
            txtTopLeft = new TextBlock
            {
                TextAlignment = TextAlignment.Left,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                MinHeight = 20,
                Margin = new Thickness(0, 0, 0, 4),
                FontWeight = FontWeights.Bold,
            };
            txtTopRight = new TextBlock
            {
                TextAlignment = TextAlignment.Left,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                MinHeight = 20,
                Margin = new Thickness(0, 0, 0, 0),
                FontWeight = FontWeights.Bold,
            };
            panelTopRight = new DockPanel { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(15, 0, 0, 0) };
            panelMiddle = new DockPanel
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Margin = new Thickness(0, 15, 0, 0),
            };

            //品种简介
            txtKindDesTitle = new TextBlock
            {
                TextAlignment = TextAlignment.Left,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                MinHeight = 20,
                Margin = new Thickness(0, 0, 0, 4),
                FontWeight = FontWeights.Bold,
            };
            txtKindDes = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Top,
                TextAlignment = TextAlignment.Left,
                MinHeight = 40,
            };
            //双层嵌套数据
            listMarket = new List<string>();
            listKind = new List<VarietyInfo>();
            listBoxLeft = new ListBox { VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Stretch };
            listShowLeft = new ObservableCollection<string>();

            //listviewRight内部容器
            listShowRight = new ObservableCollection<StopOrderKindListItem>();
            listviewRight = new CuteListview
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
            };
            gridViewOfRightList = new GridView { AllowsColumnReorder = false };

            //统一跳点设置
            _comboGlobalPointType = new ComboBox { Height = 24, Width = 100, VerticalContentAlignment = VerticalAlignment.Center };

            _tbGlobalPoint = new FlightNumberTextBoxSpin
            {
                IsShowPopup = false,
                Width = 120,
                Height = 24,
                WaterMark = "请输入跳点数",
            };

            // Assigned before InitMainGrid because setting the combo's SelectedIndex there raises
            // OnGlobalPointTypeSelectionChanged, which reads the saved value for _product.
            _product = productClass;
            InitMainGrid();
            // The market and variety lists stay empty until UpdateListSource is called.
            Content = gridMain;
            // Clicks on blank widget area move focus to gridMain; see OnWidgetMouseLeftButtonDown.
            this.MouseLeftButtonDown += OnWidgetMouseLeftButtonDown;
            // Sends a Cbas click record for opening the settings. The other SendCbas calls in this
            // class follow the same pattern with their own labels.
            CbasCenter.SendCbas(23, FKeyInput.Feature, FMouseInput.Click, new[] { "止盈止损价差", "跳点数", "设置" });
        }

        private void InitMainGrid()
        {
            this.SetForegroundKey(BrushKeys.DataUnchanged);
            this.SetBackgroundKey(BrushKeys.F1);

            // Row 0 is the 30-pixel title bar, row 1 the auto-sized global tick area, and row 2
            // takes the remaining height for the market and variety content.
            gridMain.AddRows(new GridLength(30, GridUnitType.Pixel), new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Star));

            var gridContent = new Grid
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Margin = new Thickness(15),
            };
            // Market list and variety list share the width 1:3.
            gridContent.AddColumns(new GridLength(1, GridUnitType.Star), new GridLength(3, GridUnitType.Star));
            // The content grid's rows split 6:2:1 between the lists, the variety description, and
            // the button bar.
            gridContent.AddRows(new GridLength(6, GridUnitType.Star), new GridLength(2, GridUnitType.Star), new GridLength(1, GridUnitType.Star));

            //最顶上的title区域
            var titleBar = new DockPanel
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Center,
                LastChildFill = false,
            };
            titleBar.SetBackgroundKey(BrushKeys.F3);
            var icon = new Image
            {
                Height = 24,
                Width = 24,
                Source = Privotec.UI.Controls.WindowCaptionBar.CreateIconImageSource(),
                Margin = new Thickness(4, 3, 8, 3),
            };
            var title = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Center,
                Text = "止损止盈价差设置",
            };
            var closeBtn = new FlightSystemButton
            {
                ButtonType = FlightSystemButtonType.Close,
            };
            closeBtn.Click += WindowClosed;
            var question = new PrivotecIcon("GeometryGroup.Question")
            {
                Width = 13,
                Height = 13,
                Margin = new Thickness(5, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
            };
            string toolTip = $"价差设置对开仓自动止盈止损、止损开仓、条件单附加止损、止盈止损均生效。\n\n该设置将同步应用于所有交易账户，包含模拟账户。如需不同账号执行不同的\n止损止盈策略，请在切换账号后进行修改。";
            question.ToolTip = toolTip;
            DockPanel.SetDock(icon, Dock.Left);
            DockPanel.SetDock(title, Dock.Left);
            DockPanel.SetDock(closeBtn, Dock.Right);
            DockPanel.SetDock(question, Dock.Left);
            // With LastChildFill off, docking follows the order of addition: icon and title go
            // left, close goes right, and the question icon, added last with Dock.Left, lands just
            // after the title.
            titleBar.Children.Add(icon);
            titleBar.Children.Add(title);
            titleBar.Children.Add(closeBtn);
            titleBar.Children.Add(question);
            gridMain.AddChild(titleBar, 0, 2, 0, 1);

            txtTopLeft.Text = "市场";
            panelTopLeft.AddChildFLight(SetTextBlockBord(txtTopLeft, needTopBord: false), Dock.Top);
            // Every market change, including the one UpdateListSource triggers by selecting index
            // 0, rebuilds the rows through MarketSelectionChanged.
            listBoxLeft.SelectionChanged += MarketSelectionChanged;
            listBoxLeft.BorderThickness = new Thickness(1);
            listBoxLeft.SetBorderBrushKey(BrushKeys.L1);
            listBoxLeft.SetBackgroundKey(BrushKeys.F1);
            panelTopLeft.AddChildFLight(listBoxLeft, Dock.Top);

            txtTopRight.Text = "品种列表";
            var txtTips = new TextBlock
            {
                Text = "（设置为0代表不设置）",
                VerticalAlignment = VerticalAlignment.Bottom,
            };
            // The hint means a tick count of 0 is treated as no stop set.
            txtTips.SetResourceReference(TextBlock.FontSizeProperty, FontKeys.Smaller);

            var topRightTitle = new StackPanel
            {
                Orientation = Orientation.Horizontal,
            };
            topRightTitle.Children.Add(SetTextBlockBord(txtTopRight, needTopBord: false));
            topRightTitle.Children.Add(txtTips);
            panelTopRight.AddChildFLight(topRightTitle, Dock.Top);

            var bordRight = new Border
            {
                BorderThickness = new Thickness(1),
            };
            bordRight.SetBorderBrushKey(BrushKeys.L1);
            bordRight.Child = listviewRight;
            listviewRight.SetBackgroundKey(BrushKeys.F1);
            panelTopRight.AddChildFLight(bordRight, Dock.Top);
            // Selecting a row only changes the description text, not the points.
            listviewRight.SelectionChanged += KindSelectionChangedHandler;
            gridContent.AddChild(panelTopLeft, 0, 0);
            gridContent.AddChild(panelTopRight, 1, 0);

            //中间品种描述控件
            txtKindDesTitle.Text = "品种简介";
            panelMiddle.AddChildFLight(SetTextBlockBord(txtKindDesTitle, needTopBord: false), Dock.Top);
            var bordMiddle = SetTextBlockBord(txtKindDes);
            bordMiddle.SetBorderBrushKey(BrushKeys.L1);
            bordMiddle.SetBackgroundKey(BrushKeys.F1);

            panelMiddle.AddChildFLight(bordMiddle, Dock.Top);
            // panelMiddle is placed with explicit Grid calls so it can span both columns of row 1.
            gridContent.Children.Add(panelMiddle);
            Grid.SetColumn(panelMiddle, 0);
            Grid.SetColumnSpan(panelMiddle, 2);
            Grid.SetRow(panelMiddle, 1);

            //确认取消按钮
            var dockBtn = new DockPanel { LastChildFill = false };
            var btnCancel = new Button
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right,
                Height = 24,
                Width = 80,
                Content = "取消",
            };
            btnCancel.Click += WindowClosed;
            var btnSave = new OkButton { Content = "保存", Width = 50, Height = 24, Margin = new Thickness(0, 0, 10, 0) };
            btnSave.Click += OnBtnSaveClick;
            // Both buttons dock right in turn, so Save sits to the left of Cancel.
            dockBtn.AddChild(btnCancel, Dock.Right);
            dockBtn.AddChild(btnSave, Dock.Right);
            var resetBtn = new RecoveryToDefaultButton(20, 30)
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
            };
            // Restore default is handled on MouseDown and asks for confirmation before anything
            // changes.
            resetBtn.MouseDown += RestoreDefault;
            gridContent.AddChild(dockBtn, 1, 2);
            gridContent.AddChild(resetBtn, 0, 2);
            // 全局设置区域
            var globalSettingControl = GetGlobalSettingControl();
            // The global tick area sits in row 1 above the content, outside the 15-pixel content
            // grid.
            gridMain.AddChild(globalSettingControl, 0, 1);
            gridMain.AddChild(gridContent, 0, 2);
        }

        /// <summary>
        /// 获取统一跳点设置的控件
        /// </summary>
        private UIElement GetGlobalSettingControl()
        {
            var grid = new Grid
            {
                Margin = new Thickness(15),
            };
            grid.AddRows(new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Auto));
            var gridChild = new Grid();

            // Three equal columns hold the fill type, the tick count and the Fill button.
            gridChild.AddColumns(new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star));

            var panel0 = new StackPanel { Orientation = Orientation.Horizontal };
            var title = new TextBlock { Text = "统一跳点设置", Margin = new Thickness(0, 0, 0, 5), VerticalAlignment = VerticalAlignment.Center, };
            var typeTitle = new TextBlock { Text = "填充类型", Margin = new Thickness(0, 0, 10, 0), VerticalAlignment = VerticalAlignment.Center };
            typeTitle.SetFontSizeKey(FontKeys.Smaller);
            typeTitle.SetForegroundKey(BrushKeys.C2);
            // The combo's indices 0, 1 and 2 map to unite, loss and profit in _unitePointTypeList.
            // OnBtnFillClick and OnGlobalPointTypeSelectionChanged rely on that order.
            _comboGlobalPointType.ItemsSource = _unitePointTypeList;
            _comboGlobalPointType.SelectionChanged += OnGlobalPointTypeSelectionChanged;
            // Set after subscribing, so the handler runs at once and pre-fills _tbGlobalPoint with
            // the saved loss value.
            _comboGlobalPointType.SelectedIndex = 0;
            panel0.Children.Add(typeTitle);
            panel0.Children.Add(_comboGlobalPointType);

            var panel1 = new StackPanel { Orientation = Orientation.Horizontal };
            var panelTitle = new TextBlock { Text = "跳点数", Margin = new Thickness(0, 0, 10, 0), VerticalAlignment = VerticalAlignment.Center };
            panelTitle.SetFontSizeKey(FontKeys.Smaller);
            panelTitle.SetForegroundKey(BrushKeys.C2);

            // The global box is validated as the user types, while the cell boxes have validation
            // removed in OnPointTbLoaded.
            _tbGlobalPoint.SetValidateRule(TextBoxContentValidateHelper.OnNullablePointValidateRule, immediately: true);
            _tbGlobalPoint.ValueChanged += OnGlobalPointValueChanged;
            panel1.Children.Add(panelTitle);
            panel1.Children.Add(_tbGlobalPoint);

            var btnFill = new OkButton { Content = "填充", Width = 50, Height = 24 };
            // One-way binding from the global box's text, through FillBtnEnableConverter, to the
            // Fill button's IsEnabled.
            var btnBinding = new Binding
            {
                Path = new PropertyPath(TextBox.TextProperty),
                Source = _tbGlobalPoint,
                Mode = BindingMode.OneWay,
                Converter = new FillBtnEnableConverter()
            };
            btnFill.SetBinding(UIElement.IsEnabledProperty, btnBinding);
            btnFill.Click += OnBtnFillClick;
            gridChild.AddChild(panel0, 0, 0);
            gridChild.AddChild(panel1, 1, 0);
            gridChild.AddChild(btnFill, 2, 0);
            grid.AddChild(title, 0, 0);
            grid.AddChild(gridChild, 0, 1);
            return grid;
        }

        /// <summary>
        ///     当交易品种切换或者更改可切换状态时需要更新数据源
        /// </summary>
        /// <param name="product"></param>
        public void UpdateListSource(ProductClass product = ProductClass.Futures)
        {
            // Must run after construction and again when the product class changes. It reloads
            // caches from saved settings, so unsaved edits are dropped.
            this.product = product;

            //添加作色所有品种
            varietyList.Clear();
            // Keeps only varieties of the requested product class.
            foreach (var vty in VarietyManager.VarietyInfos)
            {
                if (vty.Value.ProductClass == product)
                {
                    varietyList.Add(vty.Key, vty.Value);
                }
            }

            // With no matching variety, the method returns before touching the market list or
            // rows, so whatever was shown before stays.
            if (varietyList == null || varietyList.Count == 0)
            {
                return;
            }

            listShowLeft.Clear();
            // Distinct works on the enum values before they become descriptions, so each market
            // appears once.
            var queryMarket = varietyList.Values.Select(a => a.Market).Distinct();

            listMarket = queryMarket.Select(a => a.GetEnumDescription()).ToList();

            foreach (var m in listMarket)
            {
                listShowLeft.Add(m);
            }

            // These additions are replaced when the selection below fires MarketSelectionChanged,
            // which clears listKind and refills it for one market.
            foreach (var a in varietyList)
            {
                listKind.Add(a.Value);
            }

            // Items are rebuilt as ListBoxItem objects whose Content string GetSelectedMarketName
            // reads back.
            listBoxLeft.Items.Clear();
            foreach (var m in listShowLeft)
            {
                listBoxLeft.Items.Add(CreateListItem(m));
            }

            listviewRight.ItemsSource = listShowRight;
            // SelectedValuePath makes SelectedValue the variety code used in
            // KindSelectionChangedHandler.
            listviewRight.SelectedValuePath = "VarietyCode";
            listviewRight.View = gridViewOfRightList;
            // Columns are cleared first so repeated calls don't stack duplicate columns.
            gridViewOfRightList.Columns.Clear();
            gridViewOfRightList.Columns.Add(new GridViewColumn { Header = "品种", Width = 90, DisplayMemberBinding = new Binding("VarietyName") });
            var gridColumnLoss = GetPointColumn(nameof(StopOrderKindListItem.LossPoints));
            gridViewOfRightList.Columns.Add(gridColumnLoss);
            var gridColumnProfit = GetPointColumn(nameof(StopOrderKindListItem.ProfitPoints));
            gridViewOfRightList.Columns.Add(gridColumnProfit);
            // The caches must be filled before the selection below, because the market handler
            // reads them in UpdatePoint.
            InitPointCache();
            // Changing the selection to index 0 raises MarketSelectionChanged, which builds the
            // rows for the first market and shows its first variety.
            listBoxLeft.SelectedIndex = 0; //刷新品牌，选择框默认第一个
        }

        /// <summary>
        /// Builds a column whose cells are spin boxes bound to LossPoints or ProfitPoints. Any
        /// property name other than LossPoints gets the take-profit header.
        /// </summary>
        private GridViewColumn GetPointColumn(string propertyName)
        {
            var gridColumn = new GridViewColumn
            {
                Header = propertyName == nameof(StopOrderKindListItem.LossPoints) ? "止损跳点数" : "止盈跳点数",
                Width = 175,
            };

            var contentTemplate = new FrameworkElementFactory(typeof(FlightNumberTextBoxSpin));
            contentTemplate.SetValue(FlightNumberTextBoxSpin.IsShowPopupProperty, false);
            contentTemplate.SetValue(WidthProperty, 120.0);
            contentTemplate.SetValue(HeightProperty, 24.0);
            contentTemplate.SetValue(FlightTextBoxWithUpDown.EnableValidateRuleProperty, false);
            // Two-way with the PropertyChanged trigger, so each keystroke reaches the row item
            // that OnPointTextChanged then reads.
            contentTemplate.SetBinding(TextBox.TextProperty, new Binding(propertyName)
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });
            contentTemplate.SetValue(MarginProperty, new Thickness(20, 0, 0, 0));
            // The Tag carries the bound property name, so the shared handlers can tell whether a
            // cell is the loss or the profit column.
            contentTemplate.SetValue(TagProperty, propertyName);
            // Every cell in both columns shares these four handlers; they find their row through
            // the cell's DataContext.
            contentTemplate.AddHandler(TextBox.TextChangedEvent, (TextChangedEventHandler)OnPointTextChanged);
            contentTemplate.AddHandler(LoadedEvent, (RoutedEventHandler)OnPointTbLoaded);
            contentTemplate.AddHandler(GotFocusEvent, (RoutedEventHandler)OnPointTbGetFocus);
            contentTemplate.AddHandler(LostFocusEvent, (RoutedEventHandler)OnPointTbLostFocus);
            // The cell's range is set to 0 through 999999.
            contentTemplate.SetValue(FlightNumberTextBoxSpin.MinValueProperty, 0);
            contentTemplate.SetValue(FlightNumberTextBoxSpin.MaxValueProperty, 999999);
            gridColumn.CellTemplate = new DataTemplate { VisualTree = contentTemplate };
            return gridColumn;
        }

        /// <summary>
        /// 创建品种列表
        /// </summary>
        private ListBoxItem CreateListItem(string option)
        {
            // The Content string is the market description, read back by GetSelectedMarketName as
            // the cache key.
            var item = new ListBoxItem
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Height = 22,
                Content = option
            };
            return item;
        }

        /// <summary>
        /// 切换底部内容到listshow第一个
        /// </summary>
        private void ChangeBottomContentToFirst()
        {
            // With no rows the description keeps its previous text.
            if (listShowRight.Count == 0)
                return;

            //寻找varietyinfo
            var code = listShowRight[0].VarietyCode;
            // A failed lookup leaves varietyInfo null, which UpdateVarietyInfo ignores.
            varietyList.TryGetValue(code, out VarietyInfo varietyInfo);
            UpdateVarietyInfo(varietyInfo);
        }

        /// <summary>
        /// 切换品种信息内容
        /// </summary>
        private void UpdateVarietyInfo(VarietyInfo varietyInfo)
        {
            // A null variety leaves the description unchanged.
            if (varietyInfo == null)
                return;

            //计算每手内容
            string unit;
            // For Exchange_F.CFFEX, TradeUnit is shown as a point value in yuan; every other
            // market shows it as an amount per lot with UnitName.
            if (varietyInfo.Market == Exchange_F.CFFEX)
            {
                unit = $"点值{varietyInfo.TradeUnit}元";
            }
            else
            {
                unit = $"每手{varietyInfo.TradeUnit}{varietyInfo.UnitName}";
            }
            // Two lines: name and code with the unit text, then the price step.
            string txt = $"   {varietyInfo.Name}{varietyInfo.Type}   {unit}\n   跳点（最小变动价位）：{varietyInfo.PriceStep}";
            txtKindDes.Text = txt;
        }

        // 统一跳点，填充
        private void OnBtnFillClick(object sender, RoutedEventArgs e)
        {
            // The text is parsed with Convert.ToInt32, and the combo index picks which global
            // value changes.
            var pointstr = _tbGlobalPoint.Text;
            var typeIndex = _comboGlobalPointType.SelectedIndex;
            // Unite mode sets both globals and clears the cache, so UpdatePoint shows the new
            // value on every row of every market.
            if (typeIndex == 0)
            {
                //统一跳点，双边均设置
                _dicGlobalPoint[GlobalPointSettingType.LossPoint] = Convert.ToInt32(pointstr);
                _dicGlobalPoint[GlobalPointSettingType.ProfitPoint] = Convert.ToInt32(pointstr);
                // Clearing also drops per-variety values for markets not on screen; from then on
                // all of them fall back to the globals.
                _dicMarketVarietyPoint.Clear(); // 重置
            }
            else if (typeIndex == 1)
            {
                //止损跳点
                _dicGlobalPoint[GlobalPointSettingType.LossPoint] = Convert.ToInt32(pointstr);
                // Loss-only mode keeps each cached variety's profit half and overwrites its loss
                // half with the new global.
                UpdateMarketVarietyPointToGlobal(GlobalPointSettingType.LossPoint);
            }
            else
            {
                //止盈跳点
                _dicGlobalPoint[GlobalPointSettingType.ProfitPoint] = Convert.ToInt32(pointstr);
                UpdateMarketVarietyPointToGlobal(GlobalPointSettingType.ProfitPoint);
            }

            // Refreshes only the rows of the selected market. Other markets pick up the change
            // when selected.
            UpdatePoint();
            CbasCenter.SendCbas(23, FKeyInput.Feature, FMouseInput.Click, new[] { "止盈止损价差", "统一跳点数设置", "填充" });
        }

        private void OnGlobalPointTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The type change only pre-fills the box from saved config; the global value in
            // _dicGlobalPoint changes only when Fill is pressed.
            if (!(sender is ComboBox comboBox))
            {
                return;
            }
            // Indices 0 (unite) and 1 (loss) both show the saved loss value; index 2 shows the
            // saved profit value.
            if (comboBox.SelectedIndex == 0 || comboBox.SelectedIndex == 1)
            {
                _tbGlobalPoint.Text = ConfigAccessor.GetTradeSettingProperty<int>(s => s.LossGlobalPoint, _product).ToString();
            }
            else
            {
                _tbGlobalPoint.Text = ConfigAccessor.GetTradeSettingProperty<int>(s => s.ProfitGlobalPoint, _product).ToString();
            }
            CbasCenter.SendCbas(23, FKeyInput.Feature, FMouseInput.Click, new[] { "止盈止损价差", "统一跳点数设置", "填充类型", comboBox.SelectedValue?.ToString() });
        }

        private void OnBtnSaveClick(object sender, RoutedEventArgs e)
        {
            // Saving happens before the window closes, so the settings are written even though the
            // widget goes away.
            SaveConfig();

            //关闭widget
            Window.GetWindow(this)?.Close();
            CbasCenter.SendCbas(23, FKeyInput.Feature, FMouseInput.Click, new[] { "止盈止损价差", "设置", "保存" });
        }
        /// <summary>
        /// Writes both global tick values for _product, then calls SettingManager.ResetModify, then
        /// passes each cached per-variety entry to UpdateStopLossProfitPoint.
        /// </summary>
        private void SaveConfig()
        {
            ConfigAccessor.SetTradeSettingProperty<int>(s => s.LossGlobalPoint, _dicGlobalPoint[GlobalPointSettingType.LossPoint], _product);
            ConfigAccessor.SetTradeSettingProperty<int>(s => s.ProfitGlobalPoint, _dicGlobalPoint[GlobalPointSettingType.ProfitPoint], _product);
            SettingManager.Instance.ResetModify(product, "Stop-LossProfitPointSet");
            // Walks every market in the cache, not only the selected one, so edits made under
            // other markets are saved too.
            foreach (var (key, value) in _dicMarketVarietyPoint.Select(p => (p.Key, p.Value)))
            {
                foreach (var (varietyCode, str) in value.Select(p => (p.Key, p.Value)))
                {
                    var arr = str.Split('|');
                    // An entry equal to both globals as strings is skipped. With globals 5 and 8,
                    // "5|8" is not written but "5|10" is.
                    if (arr.Length == 2)
                    {
                        if (arr[0] == _dicGlobalPoint[GlobalPointSettingType.LossPoint].ToString())
                        {
                            if (arr[1] == _dicGlobalPoint[GlobalPointSettingType.ProfitPoint].ToString())
                            {
                                continue;
                            }
                        }
                    }
                    // Entries that don't split into exactly two parts are also passed on
                    // unchanged.
                    SettingManager.Instance.UpdateStopLossProfitPoint(key, varietyCode, str);
                }
            }
        }

        /// <summary>
        /// 恢复默认
        /// </summary>
        private void RestoreDefault(object sender, MouseButtonEventArgs e)
        {
            // Nothing changes unless the user confirms with the left button.
            var dialogWindowViewModel = new DialogWindowViewModel
            {
                ContentText = "确定恢复并清空所有止损止盈价差设置？",
                Title = "恢复默认",
                LeftButtonText = "确定恢复",
            };
            var dialog = new DialogWindow(DialogWindowType.TitledContent, dialogWindowViewModel)
            {
                Owner = Window.GetWindow(this),
            };
            dialog.ShowDialog();
            // Zeroes both globals and clears the cache, then refreshes the rows, so every variety
            // shows 0.
            if (dialog.DialogResult == StandardDialogResult.LeftClick)
            {
                _dicGlobalPoint[GlobalPointSettingType.LossPoint] = 0;
                _dicGlobalPoint[GlobalPointSettingType.ProfitPoint] = 0;
                _dicMarketVarietyPoint.Clear(); // 清空
                UpdatePoint();
                // Saves at once without closing the widget. With the cache empty, only the zeroed
                // globals and the ResetModify call are written, and no per-variety entry goes to
                // UpdateStopLossProfitPoint.
                SaveConfig();
                CbasCenter.SendCbas(23, FKeyInput.Feature, FMouseInput.Click, new[] { "止盈止损价差", "设置", "保存" });
            }
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        public void WindowClosed(Object ob, EventArgs e)
        {
            // Shared by the title close button and Cancel. It never calls SaveConfig, so edits
            // held only in the caches are discarded.
            Window.GetWindow(this)?.Close();
            CbasCenter.SendCbas(23, FKeyInput.Feature, FMouseInput.Click, new[] { "止盈止损价差", "设置", "取消" });
        }

        /// <summary>
        /// 市场类型选择事件
        /// </summary>
        private void MarketSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            // Exceptions are logged through APMLogger instead of propagating out of the selection
            // event.
            try
            {
                // With no selection the market is null, no variety matches, and the right list
                // ends up empty.
                var market = GetSelectedMarketName();
                listKind.Clear(); //清空
                foreach (var item in varietyList)
                {
                    if (market == item.Value.Market.GetEnumDescription())
                    {
                        listKind.Add(item.Value);
                    }
                }

                //更新listviewright
                SetDefaultListShowRight();
                // Rows are first created with zero points, then filled from the cache or the
                // globals.
                UpdatePoint();
                // Shows the first row's variety in the description even though no row is selected.
                ChangeBottomContentToFirst();
            }
            catch (Exception e)
            {
                APMLogger.AddTradeExceptionAndLocal(e, "StopOrderParamSetWidget.MarketSelectionChanged", e.ToString());
            }
        }

        // 价差面板-输入跳点输入框 较少输入校验规则，保持输入左面板联动更新、校验规则只保持在保存中生效
        private void OnPointTextChanged(object sender, TextChangedEventArgs args)
        {
            // Runs on any change of a cell's text. It records the row's current loss and profit
            // pair under the selected market, replacing any earlier entry for that variety.
            var tb = sender as TextBox;
            var kindListViewItem = tb.DataContext as StopOrderKindListItem;
            if (kindListViewItem == null)
            {
                return;
            }

            // 更新市场各品种
            var market = GetSelectedMarketName();
            // A market missing from the cache gets a new inner dictionary, as happens after the
            // unite Fill clears it.
            if (_dicMarketVarietyPoint.TryGetValue(market, out var dicVarietyPoint))
            {
                dicVarietyPoint[kindListViewItem.VarietyCode] = kindListViewItem.LossPoints + "|" + kindListViewItem.ProfitPoints;
            }
            else
            {
                _dicMarketVarietyPoint[market] = new Dictionary<string, string>
                {
                    { kindListViewItem.VarietyCode, kindListViewItem.LossPoints + "|" + kindListViewItem.ProfitPoints }
                };
            }

            // 显示最小变动价位
            if (varietyList.TryGetValue(kindListViewItem.VarietyCode, out var varietyinfo))
            {
                if (_tbPrice != null)
                {
                    // The popup shows the distance in price: ticks times PriceStep from the
                    // Tag-selected column. For example, 5 ticks with a step of 0.2 shows 1.
                    _tbPrice.Text = ((tb.Tag.ToString() == nameof(StopOrderKindListItem.LossPoints)
                        ? kindListViewItem.LossPoints
                        : kindListViewItem.ProfitPoints) * varietyinfo.PriceStep).ToString();
                }
            }

            // The click record is sent only after the widget is loaded and only when the cell
            // differs from the global box, which leaves out changes the Fill button pushes.
            if (IsLoaded && tb.Text != _tbGlobalPoint.Text)
            {
                CbasCenter.SendCbas(23, FKeyInput.Feature, FMouseInput.Click, new[] { "止盈止损价差", varietyinfo?.Name, "跳点数", "选择" });
            }
        }

        private void OnPointTbLoaded(object sender, RoutedEventArgs e)
        {
            var tb = sender as FlightNumberTextBoxSpin;
            // Removes validation from each cell once loaded, so cell input is not validated while
            // typing.
            tb.SetValidateRule(null, immediately: true);
        }

        private void OnPointTbGetFocus(object sender, RoutedEventArgs e)
        {
            var tb = sender as TextBox;
            var kindListViewItem = tb.DataContext as StopOrderKindListItem;
            if (kindListViewItem == null)
            {
                return;
            }

            // The popup is built lazily on first focus and then reused for every cell.
            if (_popupPrice == null)
                InitPriceTip();
            // Re-anchored below the focused cell each time, since a single popup serves all cells.
            _popupPrice.PlacementTarget = tb;
            _popupPrice.Placement = PlacementMode.Bottom;

            // 显示最小变动价位
            if (varietyList.TryGetValue(kindListViewItem.VarietyCode, out var varietyinfo))
            {
                if (_tbPrice != null)
                {
                    _tbPrice.Text = ((tb.Tag.ToString() == nameof(StopOrderKindListItem.LossPoints)
                        ? kindListViewItem.LossPoints
                        : kindListViewItem.ProfitPoints) * varietyinfo.PriceStep).ToString();
                }
            }
            // StaysOpen is true, so the popup stays up until OnPointTbLostFocus closes it.
            _popupPrice.IsOpen = true; // 显示气泡
        }

        private void OnPointTbLostFocus(object sender, RoutedEventArgs e)
        {
            if (_popupPrice == null)
                return;
            // Any cell losing focus closes the shared popup; the next cell's GotFocus reopens it.
            _popupPrice.IsOpen = false; // 隐藏气泡
        }

        /// <summary>
        /// 右侧列表框内点击item处理，更改下侧内容
        /// </summary>
        private void KindSelectionChangedHandler(object ob, EventArgs e)
        {
            // A null selection, such as while rows are being rebuilt, leaves the description as it
            // is.
            if ((StopOrderKindListItem)listviewRight.SelectedItem == null)
            {
                return;
            }
            // SelectedValue is the row's VarietyCode because of SelectedValuePath set in
            // UpdateListSource.
            string code = listviewRight.SelectedValue as string;
            varietyList.TryGetValue(code, out VarietyInfo varietyInfo);
            UpdateVarietyInfo(varietyInfo);
        }

        // 统一跳点-跳点数字输入框
        private void OnGlobalPointValueChanged(int obj)
        {
            // Only reports user changes after load, not the initial fill from the type combo.
            if (IsLoaded)
            {
                CbasCenter.SendCbas(23, FKeyInput.Feature, FMouseInput.Click, new[] { "止盈止损价差", "统一跳点数设置", "跳点数", "设置" });
            }
        }

        private void OnWidgetMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Taking focus away from a point cell closes the price popup through
            // OnPointTbLostFocus.
            gridMain.Focus();
        }

        /// <summary>
        /// 初始化跳点缓存信息
        /// </summary>
        private void InitPointCache()
        {
            // 记录全局的跳点
            // 统一的跳点
            _dicGlobalPoint[GlobalPointSettingType.LossPoint] = ConfigAccessor.GetTradeSettingProperty<int>(s => s.LossGlobalPoint, _product);
            // Starts the globals from saved config for _product, which drops any global values
            // that were filled in but not yet saved.
            _dicGlobalPoint[GlobalPointSettingType.ProfitPoint] = ConfigAccessor.GetTradeSettingProperty<int>(s => s.ProfitGlobalPoint, _product);
            // 各个市场的品种各自跳点
            foreach (var market in listMarket)
            {
                // Loads each market's saved variety values. The whole cache entry for the market
                // is replaced by what SettingManager returns.
                Dictionary<string, string> dicVarietyPoint = SettingManager.Instance.GetStopLossProfitPoint(market);
                _dicMarketVarietyPoint[market] = dicVarietyPoint;
            }
        }

        /// <summary>
        ///     填充右侧点数
        /// </summary>
        private void UpdatePoint()
        {
            // Gives every row of the selected market its values: the cached "loss|profit" pair if
            // present, otherwise the two globals.
            string market = GetSelectedMarketName();
            Dictionary<string, string> dicVarietyPoint = null;
            // A null market skips the cache lookup, so every row gets the globals.
            if (market != null)
                _dicMarketVarietyPoint.TryGetValue(market, out dicVarietyPoint);
            foreach (var keyInfo in listShowRight)
            {
                if (dicVarietyPoint != null && dicVarietyPoint.TryGetValue(keyInfo.VarietyCode, out string strPoint))
                {
                    // Splits "loss|profit" and parses each half. For example, "3|8" gives loss 3
                    // and profit 8.
                    var arr = strPoint.Split('|');
                    keyInfo.LossPoints = Convert.ToInt32(arr[0]);
                    keyInfo.ProfitPoints = Convert.ToInt32(arr[1]);
                }
                else
                {
                    // _dicGlobalPoint always holds both keys, so both lookups succeed and the rows
                    // take the global values.
                    if (_dicGlobalPoint.TryGetValue(GlobalPointSettingType.LossPoint, out int point))
                    {
                        keyInfo.LossPoints = point;
                    }

                    if (_dicGlobalPoint.TryGetValue(GlobalPointSettingType.ProfitPoint, out point))
                    {
                        keyInfo.ProfitPoints = point;
                    }
                }
            }
        }

        private string GetSelectedMarketName()
        {
            // Returns null for no selection or an index outside the items. Callers treat null as
            // no market.
            var index = listBoxLeft.SelectedIndex;
            if (index < 0 || index > listBoxLeft.Items.Count - 1)
                return null; // 退出
            // Returns the description text placed by CreateListItem, which is the key used in
            // _dicMarketVarietyPoint.
            return (listBoxLeft.Items[index] as ListBoxItem).Content as string;
        }

        /// <summary>
        /// 更新市场各品种跳点到统一跳点
        /// </summary>
        /// <param name="settingType">统一跳点设置类型</param>
        private void UpdateMarketVarietyPointToGlobal(GlobalPointSettingType settingType)
        {
            // Builds a new cache rather than editing in place, then swaps it in at the end.
            var dic = new Dictionary<string, Dictionary<string, string>>();
            foreach (var (marketKey, dicValue) in _dicMarketVarietyPoint.Select(p => (p.Key, p.Value)))
            {
                foreach (var (varietyKey, pointStr) in dicValue.Select(p => (p.Key, p.Value)).ToList())
                {
                    var arr = pointStr.Split('|');
                    // Only two-part entries are copied, so malformed entries, and markets left
                    // with none, are dropped from the new cache.
                    if (arr.Length == 2)
                    {
                        // Replaces one half with the current global. For example, with the loss
                        // global 7, "3|9" becomes "7|9"; with the profit global 7, it becomes
                        // "3|7".
                        var newPoint = settingType == GlobalPointSettingType.LossPoint ? _dicGlobalPoint[GlobalPointSettingType.LossPoint] + "|" + arr[1]
                                                                                    : arr[0] + "|" + _dicGlobalPoint[GlobalPointSettingType.ProfitPoint];
                        if (!dic.TryGetValue(marketKey, out var dicVarietyPoint))
                        {
                            dic[marketKey] = new Dictionary<string, string>();
                            dic[marketKey][varietyKey] = newPoint;

                        }
                        else
                        {
                            dicVarietyPoint[varietyKey] = newPoint;
                        }
                    }
                }
            }

            // The new cache replaces the old one, which UpdatePoint and SaveConfig then read.
            _dicMarketVarietyPoint = dic;
        }

        /// <summary>
        ///     设置默认不设置任何跳数信息
        /// </summary>
        private void SetDefaultListShowRight()
        {
            // Creates a fresh row per variety with zero points; UpdatePoint then fills in the real
            // values.
            listShowRight.Clear();
            foreach (var kind in listKind)
            {
                listShowRight.Add(new StopOrderKindListItem
                {
                    VarietyName = kind.Name,
                    VarietyCode = kind.Type,
                    PriceStep = kind.PriceStep,
                    LossPoints = 0,
                    ProfitPoints = 0,
                });
            }
        }

        /// <summary>
        /// Wraps a TextBlock in a border. Only needTopBord sets a 1-pixel thickness, so header
        /// borders get the brush but no visible line.
        /// </summary>
        private Border SetTextBlockBord(TextBlock txtBlock, bool needTopBord = true)
        {
            var bord = new Border { Child = txtBlock };
            if (needTopBord)
            {
                bord.BorderThickness = new Thickness(1);
            }
            bord.SetBorderBrushKey(BrushKeys.L1);
            return bord;
        }

        /// <summary>
        /// 初始化提示气泡
        /// </summary>
        private void InitPriceTip()
        {
            // Creates the shared price popup once; OnPointTbGetFocus calls it the first time
            // _popupPrice is null.
            var labelTxt = new TextBlock
            {
                Text = "价差：",
            };
            _tbPrice = new TextBlock
            {
                Text = "--",
            };
            labelTxt.SetForegroundKey(BrushKeys.Gray9);
            labelTxt.SetFontSizeKey(FontKeys.Small);
            _tbPrice.SetForegroundKey(BrushKeys.Gray9);
            _tbPrice.SetFontSizeKey(FontKeys.Small);
            var panel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            panel.Children.Add(labelTxt);
            panel.Children.Add(_tbPrice);
            // HornTipContainer wraps the label and value as the popup's content.
            var popupContent = new HornTipContainer(panel, 110, new Thickness(48, 0, 0, 0));
            // AllowsTransparency lets the tip container's shape show without a rectangular
            // backdrop.
            _popupPrice = new Popup
            {
                StaysOpen = true,
                AllowsTransparency = true,
                Child = popupContent,
            };
        }
    }
}

/*
 * Builds the basic trading settings page for one product class: a three-key order panel, six
 * labelled combo boxes and a button, laid out in the left two-thirds of a two-column grid. The
 * constructor sets Product first, then prepares the combo boxes through SettingHelpers, then
 * places them. A selection change only reports the new value through CbasCenter.SendCbas, and the
 * default order price also notifies the trade toolbar. Refresh, from ISettingPage, reloads every
 * checkbox and combo box from ConfigAccessor for the current Product. The button opens a modal
 * dialog hosting HighPriorityTypeSetWidget.
 */
using Flight.BusinessModule;
using Flight.Sdk;
using Flight.Base;
using Privotec.CompositeControl;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Privotec.Api.Quotes;
using static Jalsavan.Sdk.AppService;
using System.Windows.Controls;
using Privotec.Core;
using System.Windows.Input;
using Flight.Product.Controls;

namespace Flight.Product
{
    /// <summary>
    /// 基本设置
    /// </summary>
    public class BasicSettingWidget : Widget, ISettingPage
    {
        #region 属性


        /// <summary>
        /// 布局对象
        /// </summary>
        private Grid gridMain = new Grid() { MinWidth = 400, VerticalAlignment = VerticalAlignment.Stretch };
        /// <summary>
        /// Holds every control of the page in a single column; it is the only child placed in
        /// gridMain.
        /// </summary>
        private Grid gridLeft = new Grid() { MinWidth = 200, VerticalAlignment = VerticalAlignment.Stretch };

        /// <summary>
        /// Created in the constructor with Product, because the panel needs the product class.
        /// RefreshControlsBySettings reads its checkboxes and close-price combo box.
        /// </summary>
        private ThreeKeyToOrderWidget ThreeKeyToOrder;
        /// <summary>
        /// These instances are passed into SettingHelpers.CreateSettingComboBox, and the fields are
        /// then set to whatever that call returns, so code must use the fields only after
        /// InitCombobox has run.
        /// </summary>
        private ComboBox initOrderPriceCombobox = new ComboBox() { HorizontalAlignment = HorizontalAlignment.Right, Height = 24, VerticalContentAlignment = VerticalAlignment.Center };
        private ComboBox numOfHoldCombobox = new ComboBox() { HorizontalAlignment = HorizontalAlignment.Right, Height = 24, VerticalContentAlignment = VerticalAlignment.Center };
        private ComboBox BackHandCombobox = new ComboBox() { HorizontalAlignment = HorizontalAlignment.Right, Height = 24, VerticalContentAlignment = VerticalAlignment.Center };
        private ComboBox RatioPingCangCombobox = new ComboBox() { HorizontalAlignment = HorizontalAlignment.Right, Height = 24, VerticalContentAlignment = VerticalAlignment.Center };
        private ComboBox cleanOrderWayCombobox = new ComboBox() { HorizontalAlignment = HorizontalAlignment.Right, Height = 24, VerticalContentAlignment = VerticalAlignment.Center };
        private ComboBox lockOrderCombobox = new ComboBox() { HorizontalAlignment = HorizontalAlignment.Right, Height = 24, VerticalContentAlignment = VerticalAlignment.Center };
        /// <summary>
        /// 配置期权或期货的参数
        /// </summary>
        public ProductClass Product = ProductClass.Futures;

        /// <summary>
        /// Opens the modal dialog through Click_btnTodayProductSetting, which is wired in the
        /// constructor.
        /// </summary>
        private Button btnTodayProductSetting = new Button() { VerticalContentAlignment = VerticalAlignment.Center, Content = "优先平今品种设置", HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Height = 24 };

        #endregion
        /// <summary>
        /// 构造方法 
        /// </summary>
        public BasicSettingWidget(ProductClass productClass)
        {
            // Must be assigned before anything else, since ThreeKeyToOrder, each
            // CreateSettingComboBox call and every selection handler read Product.
            Product = productClass;
            ThreeKeyToOrder = new ThreeKeyToOrderWidget(Product);
            Resources = Application.Current.Resources;
            this.SetFontSizeKey(FontKeys.Small);
            this.SetForegroundKey(BrushKeys.Gray7);
            // InitCombobox has to run before InitLeftGrid, so that the grid receives the combo box
            // instances that InitCombobox leaves in the fields rather than ones that were
            // replaced.
            InitCombobox();
            InitLeftGrid();
            btnTodayProductSetting.Click += Click_btnTodayProductSetting;
            // Star widths split the space 2:1, so a 600-pixel-wide page gives the left grid 400
            // pixels and leaves 200 for the second column, which receives no child here.
            gridMain.AddColumns(new GridLength(2, GridUnitType.Star), new GridLength(1,GridUnitType.Star));
            gridMain.AddChildFLight(gridLeft, 0, 0);
            this.Content = gridMain;

        }

        /// <summary>
        /// 布局左侧控件
        /// </summary>
        private void InitLeftGrid()
        {
            // Sets the background on the whole widget, not on gridLeft, so the margin area around
            // the grid gets the same brush.
            this.SetBackgroundKey(BrushKeys.F1);
            // Eleven rows: ten auto-sized ones and a final fixed 40-pixel one for the button. Only
            // indices 1 and 4 to 10 receive a child, and auto rows with no child take no height.
            gridLeft.AddRows(new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Auto),
                new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Auto),
                new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Auto), new GridLength(40, GridUnitType.Pixel));
            this.gridLeft.Margin = new Thickness(24, 24, 0, 0);
            this.gridLeft.AddChildFLight(ThreeKeyToOrder, 0, 1);
            // The first combo box row gets a 20-pixel top gap that separates it from the three-key
            // panel above. The rows after it use 8 pixels.
            this.gridLeft.AddChildFLight(CreateComboboxComponet("默认下单价格", initOrderPriceCombobox, new Thickness(0, 20, 0, 0)), 0, 4);
            this.gridLeft.AddChildFLight(CreateComboboxComponet("点持仓列表填单手数", numOfHoldCombobox, new Thickness(0, 8, 0, 0)), 0, 5);
            this.gridLeft.AddChildFLight(CreateComboboxComponet("反手默认下单价格", BackHandCombobox, new Thickness(0, 8, 0, 0)), 0, 6);
            this.gridLeft.AddChildFLight(CreateComboboxComponet("比例平仓下单价格", RatioPingCangCombobox, new Thickness(0, 8, 0, 0)), 0, 7);
            this.gridLeft.AddChildFLight(CreateComboboxComponet("账户清仓下单价格", cleanOrderWayCombobox, new Thickness(0, 8, 0, 0)), 0, 8);
            this.gridLeft.AddChildFLight(CreateComboboxComponet("一键锁仓下单价格", lockOrderCombobox, new Thickness(0, 8, 0, 0)), 0, 9);
            this.gridLeft.AddChildFLight(btnTodayProductSetting, 0, 10);
        }

        /// <summary>
        /// 初始化combobox
        /// </summary>
        private void InitCombobox()
        {

            #region 默认下单价格
            // This one list object is handed to three combo boxes: default order price, reverse
            // position and ratio close.
            var list = new List<string>() { "排队价", "对价", "超价", "市价", "最新价" };
            // The returned box is written back to the field. The setting key, the label text and
            // Product are passed along with the item list.
            initOrderPriceCombobox = SettingHelpers.CreateSettingComboBox(initOrderPriceCombobox, list, SettingPageKeys.DefaultOrderPrice, "基本_默认下单价格", true, Product);
            initOrderPriceCombobox.SetBackgroundKey(BrushKeys.F1);
            initOrderPriceCombobox.SelectionChanged += InitOrderPriceCombobox_SelectionChanged;
            #endregion
            #region 反手默认下单方式
            BackHandCombobox = SettingHelpers.CreateSettingComboBox(BackHandCombobox, list, SettingPageKeys.BackhandOrderType, "基本_反手默认下单方式", true, Product);
            BackHandCombobox.SelectionChanged += BackHandCombobox_SelectionChanged;
            #endregion

            #region 比例平仓下单价格
            RatioPingCangCombobox = SettingHelpers.CreateSettingComboBox(RatioPingCangCombobox, list, SettingPageKeys.RatioPingCang, "基本_比例平仓下单方式", true, Product);
            RatioPingCangCombobox.SelectionChanged += RatioPingCangCombobox_SelectionChanged;
            #endregion

            #region 账户清仓下单方式
            // Assigning a new list leaves the list already given to the three boxes above
            // unchanged. Account clearing offers only three price choices.
            list = new List<string>() { "对价", "市价", "超价" };
            cleanOrderWayCombobox = SettingHelpers.CreateSettingComboBox(cleanOrderWayCombobox, list, SettingPageKeys.AccountClearOrderType, "基本_账户清仓下单方式", true, Product);
            cleanOrderWayCombobox.SelectionChanged += CleanOrderWayCombobox_SelectionChanged;
            #endregion

            #region 点持仓列表填单手数
            // The items are the enum description strings, so the selection and any stored value
            // are compared as that text, not as enum values.
            list = new List<string>() { ClosePositionVolumeType.TotalPosition.GetDescription(), ClosePositionVolumeType.CanClosePosition.GetDescription() };
            numOfHoldCombobox = SettingHelpers.CreateSettingComboBox(numOfHoldCombobox, list, SettingPageKeys.PointPositionListNum, "基本_点持仓列表填单手数", true, Product);
            numOfHoldCombobox.SelectionChanged += NumOfHoldCombobox_SelectionChanged;
            #endregion

            #region 锁仓下单价格
            // A separate list with the same five entries as the first one, so the lock box does
            // not share an item list with the others.
            list = new List<string>() { "排队价", "对价", "超价", "市价", "最新价" };
            lockOrderCombobox = SettingHelpers.CreateSettingComboBox(lockOrderCombobox, list, SettingPageKeys.LockOrderType, "基本_锁仓下单价格", true, Product);
            lockOrderCombobox.SelectionChanged += LockOrderCombobox_SelectionChanged;
            #endregion

        }

        /// <summary>
        /// Each selection handler follows the same pattern: it saves nothing itself and only passes
        /// the product description, a fixed label and the new selection to SendCbas. These handlers
        /// also run when RefreshCombobox changes a selection.
        /// </summary>
        private void LockOrderCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null product description becomes an empty string. With no selection, the value
            // passed is null, because of the null-conditional chain.
            CbasCenter.SendCbas(25, FKeyInput.None, FMouseInput.LeftDown, this.Product.GetEnumDescription() ?? "", "锁仓下单价格", lockOrderCombobox?.SelectedValue?.ToString(), "设置");
        }

        private void NumOfHoldCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CbasCenter.SendCbas(25, FKeyInput.None, FMouseInput.LeftDown, this.Product.GetEnumDescription() ?? "", "点持仓列表填单手数", numOfHoldCombobox?.SelectedValue?.ToString(), "设置");
        }

        private void CleanOrderWayCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CbasCenter.SendCbas(25, FKeyInput.None, FMouseInput.LeftDown, this.Product.GetEnumDescription() ?? "", "账户清仓下单方式", cleanOrderWayCombobox?.SelectedValue?.ToString(), "设置");
        }

        private void RatioPingCangCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CbasCenter.SendCbas(25, FKeyInput.None, FMouseInput.LeftDown, this.Product.GetEnumDescription() ?? "", "比例平仓下单方式", RatioPingCangCombobox?.SelectedValue?.ToString(), "设置");
        }

        private void BackHandCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CbasCenter.SendCbas(25, FKeyInput.None, FMouseInput.LeftDown, this.Product.GetEnumDescription() ?? "", "反手默认下单方式", BackHandCombobox?.SelectedValue?.ToString(), "设置");
        }

        /// <summary>
        /// This is the only handler that goes beyond reporting: it also raises the toolbar update
        /// event, so the trade toolbar refreshes whenever the default price changes, including
        /// during Refresh.
        /// </summary>
        private void InitOrderPriceCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CbasCenter.SendCbas(25, FKeyInput.None, FMouseInput.LeftDown, this.Product.GetEnumDescription() ?? "", "默认下单价格", initOrderPriceCombobox?.SelectedValue?.ToString(), "设置");
            // 更新交易条数据
            ConsoleEvent.InvokeSettingsUpdateToTradetoolBar();
        }

        /// <summary>
        /// Builds a two-column row with a fixed 168-pixel title column and a star column for the
        /// box. Because the grid is left-aligned, it only takes the width of its content. The
        /// passed combo box is changed in place: its minimum width and alignment are set.
        /// </summary>
        private Panel CreateComboboxComponet(string title, ComboBox combox, Thickness thickness)
        {
            Grid grid = new Grid()
            {
                HorizontalAlignment = HorizontalAlignment.Left
            };
            grid.AddColumns(new GridLength(168, GridUnitType.Pixel), new GridLength(1, GridUnitType.Star));

            var textTitle = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Text = title
            };
            textTitle.SetForegroundKey(BrushKeys.Gray7);
            combox.MinWidth = 170;
            combox.HorizontalAlignment = HorizontalAlignment.Left;
            grid.AddChild(textTitle, 0, 0);
            grid.AddChild(combox, 1, 0);

            grid.Margin = thickness;
            return grid;
        }

        #region 优先平今品种设置
        /// <summary>
        /// 优先平今品种设置
        /// </summary>
        /// <param name="ob">按钮对象</param>
        /// <param name="e">点击事件</param>
        private void Click_btnTodayProductSetting(object ob, EventArgs e)
        {
            CbasCenter.SendCbas(32, FKeyInput.None, FMouseInput.LeftDown, "优先平今品种设置", "设置");
            // The dialog is rebuilt on every click, with a new HighPriorityTypeSetWidget for the
            // current Product.
            var window = new TradeWindow(false);
            window.Width = 450;
            window.Height = 290;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Window.GetWindow returns null when the widget is not hosted in a window, and then
            // CenterOwner has no owner to center on.
            window.Owner = Window.GetWindow(this);
            var page = new HighPriorityTypeSetWidget(Product);
            window.Content = page;
            window.Loaded += WindowTodayProductLoaded;
            // The preview handler marks every double-click in the dialog as handled, so the
            // bubbling double-click event does not reach controls inside it.
            window.PreviewMouseDoubleClick += WindowTodayProduct_PreviewMouseDoubleClick;
            // ShowDialog blocks until the dialog closes, so the lines after it run only once the
            // user has dismissed the window.
            window.ShowDialog();
            window.PreviewMouseDoubleClick -= WindowTodayProduct_PreviewMouseDoubleClick;
            window.Close();
        }

        /// <summary>
        /// Handled is set on the tunnelling preview event, which suppresses double-click handling
        /// for the whole dialog tree.
        /// </summary>
        private void WindowTodayProduct_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// 优先平今窗口加载后的回调
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void WindowTodayProductLoaded(object obj, EventArgs e)
        {
            // The sender is the dialog created in Click_btnTodayProductSetting, and its Content
            // was set before ShowDialog, so the branch below runs for that window.
            var window = obj as TradeWindow;
            if (window.Content != null)
            {
                // The visible title depends on the product: Futures gets the futures text, and any
                // other value gets the options text. Title itself stays the same for both.
                window.SetTitleContent(this.Product == ProductClass.Futures ? "期货优先平今品种设置" : "期权优先平今品种设置");
                window.Title = "优先平今品种设置"; //ui自动化检测使用title
                window.MaximizeButton.Visibility = Visibility.Collapsed;
                window.MinimizeButton.Visibility = Visibility.Collapsed;
            }
            // The handler unsubscribes itself, so the setup runs only on the first Loaded event.
            window.Loaded -= WindowTodayProductLoaded;
        }
        #endregion

        /// <summary>
        /// 刷新页面控件
        /// </summary>
        private void RefreshControlsBySettings()
        {
            //三键委托
            RefreshCheckbox(ThreeKeyToOrder.cbThreeKeyComfirm, SettingPageKeys.OrderConfirm);
            RefreshCheckbox(ThreeKeyToOrder.cbDoubleClickFastClose, SettingPageKeys.ThreeKeyDoubleClickFastClose);
            RefreshCheckbox(ThreeKeyToOrder.cbBackHand, SettingPageKeys.BackHandComfirm);
            RefreshCheckbox(ThreeKeyToOrder.cbCloseAvailableConfirm, SettingPageKeys.CloseAvailableConfirm);
            // The mid-price item is added for options and removed otherwise, before
            // RefreshCombobox runs, so a stored mid-price value can be matched when Product is
            // Options. The Contains checks keep repeated refreshes from adding a duplicate.
            if (Product == ProductClass.Options)
            {
                if (!initOrderPriceCombobox.Items.Contains("中间价"))
                {
                    initOrderPriceCombobox.Items.Add("中间价");
                }
            }
            else
            {
                if (initOrderPriceCombobox.Items.Contains("中间价"))
                {
                    initOrderPriceCombobox.Items.Remove("中间价");
                }
            }
            // Each call selects the stored value as the item itself, so the value must equal one
            // of the box's items for anything to be selected.
            RefreshCombobox(ThreeKeyToOrder.CloseOrderPriceCombobox, SettingPageKeys.DefaultCloseOrderPrice);//平仓下单价格
            RefreshCombobox(initOrderPriceCombobox, SettingPageKeys.DefaultOrderPrice);
            RefreshCombobox(BackHandCombobox, SettingPageKeys.BackhandOrderType);
            RefreshCombobox(RatioPingCangCombobox, SettingPageKeys.RatioPingCang);
            RefreshCombobox(cleanOrderWayCombobox, SettingPageKeys.AccountClearOrderType);
            RefreshCombobox(numOfHoldCombobox, SettingPageKeys.PointPositionListNum);
            RefreshCombobox(lockOrderCombobox, SettingPageKeys.LockOrderType);
        }

        /// <summary>
        /// A null checkbox is skipped. Otherwise the Tag is always set, and the checked state is
        /// loaded only for the four keys tested below.
        /// </summary>
        private void RefreshCheckbox(CheckBox checkBox, string ConfigurePath, string nodeName = "")
        {
            if (checkBox == null)
            {
                return;
            }
            // With the default empty nodeName the tag is the key followed by a bare separator, for
            // example "Key|".
            checkBox.Tag = ConfigurePath +"|"+ nodeName;
            // A key that matches none of these branches leaves IsChecked unchanged, with only the
            // Tag updated.
            if (ConfigurePath == SettingPageKeys.OrderConfirm)
            {
                checkBox.IsChecked = ConfigAccessor.GetTradeSettingProperty(s => s.OrderConfirm, Product);
            }
            else if (ConfigurePath == SettingPageKeys.ThreeKeyDoubleClickFastClose)
            {
                checkBox.IsChecked = ConfigAccessor.GetTradeSettingProperty(s => s.ThreeKeyDoubleClickFastClose, Product);
            }
            else if (ConfigurePath == SettingPageKeys.BackHandComfirm)
            {
                checkBox.IsChecked = ConfigAccessor.GetTradeSettingProperty(s => s.BackHandConfirm, Product);
            }
            else if (ConfigurePath == SettingPageKeys.CloseAvailableConfirm)
            {
                checkBox.IsChecked = ConfigAccessor.GetTradeSettingProperty(s => s.CloseAvailableConfirm, Product);
            }

        }
        /// <summary>
        /// Works like RefreshCheckbox, but the Tag is the bare key with no separator. Keys that are
        /// not listed leave the selection unchanged.
        /// </summary>
        private void RefreshCombobox(ComboBox comboBox, string ConfigurePath)
        {
            if (comboBox == null)
            {
                return;
            }
            comboBox.Tag = ConfigurePath;
            if (ConfigurePath == SettingPageKeys.DefaultCloseOrderPrice)
            {
                // Setting SelectedItem to a different value raises SelectionChanged, so the
                // matching reporting handler runs during a refresh.
                comboBox.SelectedItem = ConfigAccessor.GetTradeSettingProperty(s => s.DefaultCloseOrderPrice, Product);
            }
            else if (ConfigurePath == SettingPageKeys.DefaultOrderPrice)
            {
                comboBox.SelectedItem = ConfigAccessor.GetTradeSettingProperty(s => s.DefaultOrderPrice, Product);
            }
            else if (ConfigurePath == SettingPageKeys.BackhandOrderType)
            {
                comboBox.SelectedItem = ConfigAccessor.GetTradeSettingProperty(s => s.BackhandOrderType, Product);
            }
            else if (ConfigurePath == SettingPageKeys.RatioPingCang)
            {
                comboBox.SelectedItem = ConfigAccessor.GetTradeSettingProperty(s => s.RatioPingCang, Product);
            }
            else if (ConfigurePath == SettingPageKeys.AccountClearOrderType)
            {
                comboBox.SelectedItem = ConfigAccessor.GetTradeSettingProperty(s => s.AccountClearOrderType, Product);
            }
            else if (ConfigurePath == SettingPageKeys.PointPositionListNum)
            {
                comboBox.SelectedItem = ConfigAccessor.GetTradeSettingProperty(s => s.PointPositionListNum, Product);
            }
            else if (ConfigurePath == SettingPageKeys.LockOrderType)
            {
                comboBox.SelectedItem = ConfigAccessor.GetTradeSettingProperty(s => s.LockOrderType, Product);
            }
        }

        #region ISettingPage 接口

        /// <summary>
        /// This is the only path to RefreshControlsBySettings; the constructor does not call it.
        /// The host must call Refresh to load the stored settings into the checkboxes and combo
        /// boxes.
        /// </summary>
        public void Refresh()
        {
            //刷新页面控件
            RefreshControlsBySettings();
        }

        #endregion
    }
}

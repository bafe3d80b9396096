/*
 * Builds the over-price settings page for one product class. It has a combo choosing the base
 * price from three options, a button that opens a modal dialog hosting OverPriceParamSetWidget,
 * and a hint text. The base-price choice is loaded from and saved to trade settings for Product,
 * and Refresh reloads it. On load, a dismissible tip pointing at the button is shown while the
 * common OverPriceTip setting is true. Dismissing a built tip, by its close icon or by opening the
 * dialog, collapses it and turns that setting off.
 */
using Flight.Base;
using Flight.BusinessModule;
using Privotec.CompositeControl;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Flight.Sdk;
using System.Text.Json;
using System.Windows.Media.Animation;
using Privotec.Core;
using static Jalsavan.Sdk.AppService;
using static System.Windows.Forms.AxHost;
using Flight.Sdk.Business;

namespace Flight.Product
{
    internal class OverPriceSettingWidget : Controls.Widget, ISettingPage
    {
        private Grid gridMain;
        private DockPanel panelTop;
        private TextBlock txtTop;
        private ComboBox comboTop;
        /// <summary>
        /// Mirrors the text of the selected base-price item; LoadComboBox and the selection handler
        /// keep it in step.
        /// </summary>
        private string basePrice;
        private Button btnLocakContractOverPriceSet;
        private TextBlock txtBottom;
        /// <summary>
        /// Holds the dialog most recently opened by ShowOverPriceSet; a new window is created on
        /// each click.
        /// </summary>
        private TradeWindow windowOverPriceParamSet;
        public ProductClass Product = ProductClass.Stock;
        /// <summary>
        /// Null until InitTip first builds the tip, which also makes CloseOverPriceTip do nothing
        /// before then.
        /// </summary>
        private Grid _gridTip;

        public OverPriceSettingWidget(ProductClass productClass)
        {
            gridMain = 
                new Grid
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    Margin = new Thickness(24, 24, 0, 0)
                };

            panelTop =
                new DockPanel
                {
                    LastChildFill = false,
                    Margin = new Thickness(0, 0, 0, 8),
                };

            txtTop =
                new TextBlock
                {
                    Width = 100,
                    VerticalAlignment = VerticalAlignment.Center
                };

            comboTop = new ComboBox { Height = 24, Width = 160, VerticalContentAlignment = VerticalAlignment.Center };
            basePrice = "";
            btnLocakContractOverPriceSet =
                new Button
                {
                    MinHeight = 24,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Center
                };

            txtBottom =
                new TextBlock
                {
                    Margin = new Thickness(0,20,0,0)
                };

            this.Product = productClass;
            Resources = Application.Current.Resources;


            // InitiComboBox fills the combo and loads its selection before it subscribes
            // SelectionChanged, so the initial selection is not written back to settings or
            // reported.
            InitiComboBox();
            InitGrid();
            Content = gridMain;
            // The tip is created on Loaded rather than here because its position is measured from
            // the laid-out button.
            this.Loaded += OnOverPriceLoaded;
        }

        private void InitGrid()
        {
            this.SetFontSizeKey(FontKeys.Small);
            this.SetBackgroundKey(BrushKeys.F1);
            this.SetForegroundKey(BrushKeys.DataUnchanged);


            // Two auto rows followed by a star row that takes the remaining height.
            gridMain.AddRows(GridLength.Auto,
                GridLength.Auto,
                new GridLength(2,GridUnitType.Star));

            panelTop.AddChildFLight(txtTop);
            panelTop.AddChildFLight(comboTop);
            

            txtTop.Text = "超价的基准价";
            txtTop.SetForegroundKey(BrushKeys.DataUnchanged);
            gridMain.AddChildFLight(panelTop, 0, 0);
            
            btnLocakContractOverPriceSet.Content = "国内合约超价参数设置";
            btnLocakContractOverPriceSet.Click += ShowOverPriceSet;

            gridMain.AddChildFLight(btnLocakContractOverPriceSet,1,1);


            TextBlock txt = new TextBlock { Text = "提示：\r\n1.超价是在基准价的基础上增减N个最小变动价位，N为正整数，即：\r\n1）买超价是在基准价上增加N个最小变动价位；\r\n2）卖超价是在基准价上减少N个最小变动价位；\r\n3）所设置的超价参数需均为正整数。",Margin = new Thickness(0,25,0,0) };

            txt.SetForegroundKey(BrushKeys.C6);
            txt.SetResourceReference(Control.FontSizeProperty, FontKeys.Smaller);

            gridMain.AddChildFLight(txt, 0, 2);
        }
        
        private void InitiComboBox()
        {
            comboTop.Items.Add("对手价");
            comboTop.Items.Add("最新价");
            comboTop.Items.Add("排队价");


            LoadComboBox();
            comboTop.SelectionChanged += new SelectionChangedEventHandler(TopCombo_SelectionChanged);
        }

        private void OnOverPriceLoaded(object sender, RoutedEventArgs e)
        {
            InitTip();
        }
        
        private void LoadComboBox()
        {
            // Selects the item whose text equals the stored base price for this product; with
            // three distinct items, at most one matches. When called from Refresh, the
            // SelectionChanged handler is already attached, so a changed selection is also saved
            // again and reported.
            var setting = ConfigAccessor.GetTradeSettingProperty<string>(s => s.OverPriceBasicPrice, Product);
            
            comboTop.SelectedItem = 0;
            
            foreach (var item in comboTop.Items)
            {
                if (item.ToString() == setting)
                {
                    comboTop.SelectedItem = item;
                }
            }
            
            basePrice = comboTop.SelectedItem.ToString();
        }
        
        /// <summary>
        /// 基准价格下拉框改变事件
        /// </summary>
        private void TopCombo_SelectionChanged(object ob, EventArgs e)
        {
            // Saves the new base price for this product, then reports the change through
            // CbasCenter.SendCbas with the label and the chosen value.
            basePrice = comboTop.SelectedItem.ToString();
            ConfigAccessor.SetTradeSettingProperty(s => s.OverPriceBasicPrice,basePrice, Product);
            CbasCenter.SendCbas(25, (FKeyInput)FKeys.BasicSetting, 0, new string[] { "超价的基准价", basePrice, "设置" });
        }

        private void ShowOverPriceSet(object obj, EventArgs e)
        {
            // Opening the dialog dismisses the tip, which also turns the tip setting off.
            CloseOverPriceTip();
            windowOverPriceParamSet = new TradeWindow(false) { Width=650, Height=600, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            // Owner ties the dialog to the window that contains this page, so it stays above that
            // window.
            windowOverPriceParamSet.Owner = Window.GetWindow(this);

            var widget = new OverPriceParamSetWidget(Product);
            widget.UpdateListSource(Product);
            
            windowOverPriceParamSet.Content = widget;

            windowOverPriceParamSet.Loaded += WindowDefaultSuccessLoaded;
            // Marking double clicks handled in the tunnelling preview phase stops them from
            // reaching any control inside the dialog.
            windowOverPriceParamSet.PreviewMouseDoubleClick += (sender, arg) =>
            {
                arg.Handled = true;
            };

            // ShowDialog blocks until the dialog closes; a true result is reported as save and
            // anything else as cancel, and a second report for the button is sent in both cases.
            if (windowOverPriceParamSet.ShowDialog().Value)
            {
                CbasCenter.SendCbas(23, (FKeyInput)FKeys.BasicSetting, 0, new string[] { "超价参数", "设置", "保存" });
            }
            else
            {
                CbasCenter.SendCbas(23, (FKeyInput)FKeys.BasicSetting, 0, new string[] { "超价参数", "设置", "取消" });
            }

            CbasCenter.SendCbas(34,(FKeyInput)FKeys.BasicSetting, 0, new string[] { "国内合约超价参数设置","设置"});
        }

        private void WindowDefaultSuccessLoaded(object obj, EventArgs e)
        {
            // Runs once the dialog has loaded: when it has content, it gets its title and loses
            // its maximize and minimize buttons.
            TradeWindow window = obj as TradeWindow;
            if (window.Content != null)
            {
                window.SetTitleContent("超价参数设置");
                window.Title = "超价参数设置";
                window.MaximizeButton.Visibility = Visibility.Collapsed;
                window.MinimizeButton.Visibility = Visibility.Collapsed;
            }
        }
        
        public void Refresh()
        {
            LoadComboBox();
        }

        private void InitTip()
        {
            // The tip is shown only while the common OverPriceTip setting is true, and it is built
            // only once, so repeated Loaded events do not add duplicates.
            if (!ConfigAccessor.GetProperty< TradeSettings, bool>(s => s.Common.OverPriceTip))
            {
                return;
            }
            if (_gridTip == null)
            {
                StackPanel stack = new StackPanel() { Orientation = Orientation.Horizontal, };

                TextBlock txt = new TextBlock { Text = "超价设置规则更新，请前往查看" };
                txt.SetForegroundKey(BrushKeys.Gray9);
                txt.SetFontSizeKey(FontKeys.Small);

                PrivotecIcon privotecIcon = new PrivotecIcon("GeometryGroup.CloseBtn") { SizePattern = IconSizePattern.X12, Cursor = Cursors.Hand,Margin=new Thickness(5,0,0,0)};
                privotecIcon.MouseLeftButtonDown += OnLeftButtonDown;

                stack.Children.Add(txt);
                stack.Children.Add(privotecIcon);

                _gridTip = new HornTipContainer(stack, 230, new Thickness(5, 0, 0, 0)) { Visibility = Visibility.Collapsed, };


                // The tip is placed using the current row count as its row index and given the
                // highest z-index so it draws above the rest of the page.
                int columnCount = gridMain.RowDefinitions.Count;
                int rowIndex = gridMain.RowDefinitions.Count;
                gridMain.AddChild(_gridTip, 0, rowIndex, 0, columnCount);
                Panel.SetZIndex(_gridTip, int.MaxValue);

                // Positioning waits for ApplicationIdle so that layout has finished. The button's
                // top-left corner is then translated into gridMain coordinates and the tip is
                // placed 30 units below it; for example, a button at (0, 40) gives the tip a top
                // margin of 70.
                Dispatcher.BeginInvoke(() =>
                {
                    var pos = btnLocakContractOverPriceSet.TranslatePoint(new Point(0, 0), gridMain);
                    _gridTip.Visibility = Visibility.Visible;
                    _gridTip.Margin = new Thickness(pos.X, pos.Y + 30, 0, 0);
                }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }
        }

        private void OnLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CloseOverPriceTip();
        }

        /// <summary>
        /// Collapses the tip and stores false in the OverPriceTip setting, so InitTip skips it on
        /// later loads; does nothing if the tip was never built.
        /// </summary>
        private void CloseOverPriceTip()
        {
            if (_gridTip == null)
            {
                return;
            }
            _gridTip.Visibility = Visibility.Collapsed;

            ConfigAccessor.SetProperty<TradeSettings, bool>(s => s.Common.OverPriceTip, false);
        }
    }
}

/*
 * Builds the stock option over-price settings page. It has a combo choosing the base price that
 * the over-price is added to, a button opening a modal dialog for per-contract over-price
 * parameters, and a tip text. The combo is filled and matched against StockOptionConfig before its
 * SelectionChanged handler is attached. After that, each change is saved through
 * ConfigAccessor.SetProperty and reported through CbasCenter.SendCbas. Refresh repeats the
 * matching, and a new dialog is built on every button click.
 */
using Flight.Base;
using Flight.Sdk;
using Flight.Sdk.Business;
using Flight.Product.Controls;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static Jalsavan.Sdk.AppService;
using Privotec.CompositeControl;

namespace Flight.Product
{
    internal class StockOptionOverPriceSettingWidget : Widget, ISettingPage
    {
        private Grid gridMain = new Grid()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            Margin = new Thickness(24, 24, 0, 0),
        };

        private DockPanel panelTop = new DockPanel()
        {
            LastChildFill = false,
            Margin = new Thickness(0, 0, 0, 8)
        };
        private TextBlock txtTop = new TextBlock()
        {
            Width = 100,
            VerticalAlignment = VerticalAlignment.Center,
        };
        private ComboBox comboTop = new ComboBox()
        {
            Height = 24,
            Width = 160,
            VerticalContentAlignment= VerticalAlignment.Center,
        };
        /// <summary>
        /// Text of the current base-price selection, updated by LoadComboBox and by the selection
        /// handler.
        /// </summary>
        private string basePrice = "";
        // 新的本地合约的参数

        private Button btnLocakContractOverPriceSet = new Button()
        {
            MinHeight= 24,
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Center,
        };
        private TextBlock txtBottom = new TextBlock()
        {
            Margin = new Thickness(0, 20, 0, 0),
        };
        /// <summary>
        /// Replaced with a new window on each button click.
        /// </summary>
        private TradeWindow windowOverPriceParamSet;
        /// <summary>
        /// Set to StockOption in the constructor and passed to the parameter dialog, both to its
        /// constructor and to UpdateListSource.
        /// </summary>
        public ProductClass Product;
        private Grid _gridTip;
        public StockOptionOverPriceSettingWidget()
        {
            Product = ProductClass.StockOption;
            this.Resources = Application.Current.Resources;
            // Fills the combo and selects the stored value before InitGrid places it. The handler
            // is attached inside, only after that first selection.
            InitiComboBox();
            InitGrid();
            this.Content = gridMain;
            this.Loaded += OnOverPriceLoaded;
        }


        #region 布局和数据源
        //布局
        private void InitGrid()
        {
            this.SetFontSizeKey(FontKeys.Small);
            this.SetBackgroundKey(BrushKeys.F1);
            this.SetForegroundKey(BrushKeys.DataUnchanged);

            // Two auto rows for the combo line and the button, then a star row that takes the
            // remaining height for the tip.
            gridMain.AddRows(
                GridLength.Auto,
                GridLength.Auto,
                new GridLength( 2,GridUnitType.Star)
                )
                ;

            panelTop.AddChildFLight(txtTop);
            panelTop.AddChildFLight(comboTop);
            txtTop.Text = "超价的基准价";
            txtTop.SetForegroundKey(BrushKeys.DataUnchanged);

            gridMain.AddChildFLight(panelTop, 0, 0, 1, 1);

            btnLocakContractOverPriceSet.Content = "国内合约超价参数设置";
            btnLocakContractOverPriceSet.Click += ShowOverPriceSet;

            gridMain.AddChildFLight(btnLocakContractOverPriceSet, 1, 1, 1, 1);

            TextBlock txt = new TextBlock()
            {
                Text = "提示：\r\n1.超价是在基准价的基础上增减N个最小变动价位，N为正整数，即：\r\n1）买超价是在基准价上增加N个最小变动价位；\r\n2）卖超价是在基准价上减少N个最小变动价位；\r\n3）所设置的超价参数需均为正整数。",
                Margin = new Thickness(0, 25, 0, 0),
            };
            txt.SetForegroundKey(BrushKeys.C6);
            txt.SetResourceReference(FontSizeProperty, FontKeys.Smaller);
            gridMain.AddChildFLight(txt, 0, 2, 1, 1);
        }
        private void InitiComboBox()
        {
            comboTop.Items.Add("对手价");
            comboTop.Items.Add("最新价");
            comboTop.Items.Add("排队价");
            LoadComboBox();
            comboTop.SelectionChanged += TopCombo_SelectionChanged;
        }

        private void OnOverPriceLoaded(object sender,RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Falls back to the first item, then selects whichever item's text equals the stored
        /// value. For example, a stored second item selects index 1, and an unmatched value leaves
        /// index 0.
        /// </summary>
        private void LoadComboBox()
        {
            
            // The stored value is read before SelectedIndex changes, because during Refresh the
            // attached handler saves the index-0 item as soon as it is selected.
            string priceAddJustOption = StockOptionSettingManager.StockOptionConfig.StockOptionOverPriceSettingConfig.BasicPrice;
            comboTop.SelectedIndex = 0;
            foreach (var item in comboTop.Items)
            {
                if( item.ToString() == priceAddJustOption )
                {
                    comboTop.SelectedItem = item;
                }
            }
            // SelectedItem is not null here because index 0 was just selected in a three-item
            // list.
            this.basePrice = comboTop.SelectedItem.ToString();
        }
        #endregion

        #region 下拉列表选项变化的回调

        private void TopCombo_SelectionChanged(object ob, EventArgs e)
        {
            // Saves the new base price text and reports it with event code 25 as a left mouse
            // action.
            basePrice = comboTop.SelectedItem.ToString();
            ConfigAccessor.SetProperty<StockOptionConfig, string>(s => s.StockOptionOverPriceSettingConfig.BasicPrice, basePrice);
            CbasCenter.SendCbas(25, FKeyInput.Mouse, FMouseInput.Left, new string[] { "超价的基准价", basePrice, "设置" });
        }
        #endregion

        #region 超价参数配置按钮
        private void ShowOverPriceSet(object obj, EventArgs e)
        {
            // A new window and parameter widget are created for every click.
            windowOverPriceParamSet = new TradeWindow(false);
            windowOverPriceParamSet.Width = 650;
            windowOverPriceParamSet.Height = 600;
            windowOverPriceParamSet.WindowStartupLocation = WindowStartupLocation.CenterOwner ;
            // With the settings window as owner, CenterOwner places the dialog over it.
            windowOverPriceParamSet.Owner = Window.GetWindow(this);

            OverPriceParamSetWidget overPriceParamSetWidget = new OverPriceParamSetWidget(Product);
            overPriceParamSetWidget.UpdateListSource(Product);
            windowOverPriceParamSet.Content = overPriceParamSetWidget;
            windowOverPriceParamSet.Loaded += WindowDefaultSuccessLoaded;
            // Marking preview double-clicks as handled stops them from reaching anything inside
            // the dialog.
            windowOverPriceParamSet.PreviewMouseDoubleClick += (object sender,MouseButtonEventArgs arg) => { arg.Handled = true; return; };
            // ShowDialog blocks until the dialog closes. Only a true result reports save; false or
            // null reports cancel. Event 34 is then sent in either case.
            bool? bValue = windowOverPriceParamSet.ShowDialog();
            if (bValue == true )
            {
                CbasCenter.SendCbas(23, FKeyInput.Mouse, FMouseInput.Left, new string[] { "超价参数", "设置", "保存" });
            }
            else
            {
                CbasCenter.SendCbas(23, FKeyInput.Mouse, FMouseInput.Left, new string[] { "超价参数", "设置", "取消" });
            }
            CbasCenter.SendCbas(34, FKeyInput.Mouse, FMouseInput.Left, new string[] { "国内合约超价参数设置", "设置" });
        }
        /// <summary>
        /// Sets the title and hides the maximize and minimize buttons once the dialog loads, but
        /// only when its Content has been assigned.
        /// </summary>
        private void WindowDefaultSuccessLoaded(object obj,EventArgs e)
        {
            TradeWindow window = obj as TradeWindow;
            if( window.Content != null)
            {
                window.SetTitleContent("超价参数设置");
                window.Title = "超价参数设置";
                window.MaximizeButton.Visibility = Visibility.Collapsed;
                window.MinimizeButton.Visibility = Visibility.Collapsed;
            }    
        }
        #endregion

        /// <summary>
        /// Reselects the base price from config through the same matching as at startup.
        /// </summary>
        public void Refresh()
         {
            LoadComboBox();
        }
    }
}

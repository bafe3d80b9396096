/*
 * Builds a panel that shows the selected open orders above the selected positions under a
 * draggable title bar, meant to sit inside a TradeWindow. The constructor lays out the grid once.
 * Callers then push data through FillOpenOrder and FillPosition, which keep only speculation-hedge
 * entries before handing them to the child widgets. When the order widget reports its expand icon
 * toggled, the position widget is hidden or shown, and the enclosing window shrinks or grows by
 * the order widget's height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Flight.Base;
using Privotec.CompositeControl;
using Privotec.UI;
using Privotec.UI.Controls;
using Flight.Sdk;

namespace Flight.Product.TradeToolBar
{
    /// <summary>
    /// 展示挂单/持仓信息，可以拖动标题，可以关闭
    /// </summary>
    public class OpenOrderPositionWidget : UserControl
    {
        /// <summary>
        /// 最外面的容器
        /// </summary>
        Grid gridMain = new Grid();

        /// <summary>
        /// Open Order
        /// </summary>
        public OpenOrderWidget OpenOrderWidgetField = new OpenOrderWidget();

        /// <summary>
        /// Open Position
        /// </summary>
        public PositionWidget PositionWidgetField = new PositionWidget() { Margin = new Thickness(0, 0, 0, 8) };

        /// <summary>
        /// 显示合约名
        /// </summary>

        public TextBlock txtSymbol = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };

        /// <summary>
        /// 只展示OpenOrder/OpenPosition时，关闭面板
        /// </summary>
        public FlightTransparentButton CloseButton = new FlightTransparentButton();


        public OpenOrderPositionWidget()
        {
            InitMainGrid();
            OpenOrderWidgetField.IsExpandIconChanged += OnExpandIconChanged;
            Content = gridMain;
        }
       

        private void InitMainGrid()
        {
            // Row 0 is the fixed 30px title bar; row 1 takes all remaining height for the order
            // and position lists.
            gridMain.AddRows(new GridLength(30, GridUnitType.Pixel), new GridLength(1, GridUnitType.Star));
            gridMain.SetBackgroundKey(BrushKeys.F1);
            // 标题栏容器
            DockPanel titleDock = new DockPanel()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                LastChildFill = false
            };

            // 拖动标题移动窗口
            titleDock.MouseLeftButtonDown += OnTitleMouseDown;

            titleDock.SetBackgroundKey(BrushKeys.L1);
            // 关闭按钮
            var img1 = new PrivotecIcon("GeometryGroup.CloseBtn")
            {
                Margin = new Thickness(6, 0, 6, 0),
                Width = 16,
            };
            // Only the icon is set here and no Click handler is attached in this class, so closing
            // depends on whoever uses the public CloseButton field.
            CloseButton.Content = img1;

            // 添加右侧关闭按钮
            titleDock.AddChildFLight(CloseButton, Dock.Right);

            // 标题栏图标和文字Label


            var img = new Image { Source = FlightWindowCaptionBar.CreateIconImageSource(), Width = 24, Height = 24, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 3, 5, 3) };
            TextBlock txtTitle = new TextBlock() { Text = "所选挂单/持仓", VerticalAlignment = VerticalAlignment.Center };
            // The symbol suffix is read once, at construction. For a main code with instrument id
            // X it shows "(X)", while index-class codes leave txtSymbol empty.
            if (UserManager.Current.MainCode.ProductClass != ProductClass.Index)
            {
                txtSymbol.Text = $"({UserManager.Current.MainCode.InstrumentId})";
            }
            txtTitle.SetForegroundKey(BrushKeys.DataUnchanged);
            txtSymbol.SetForegroundKey(BrushKeys.DataUnchanged);
            // 添加左侧图标和标题
            titleDock.AddChildFLight(img, Dock.Left);
            // With LastChildFill off, left-docked children line up in the order they are added:
            // icon, title, then symbol, with nothing stretching into the gap before the close
            // button.
            titleDock.AddChildFLight(txtTitle, Dock.Left);
            titleDock.AddChildFLight(txtSymbol, Dock.Left);


            Grid gridContent = new Grid() { Margin = new Thickness(8, 8, 8, 0) };
            // Orders take the star row and grow with the window, positions sit in the auto row
            // sized to their content, and a 3px row separates them.
            gridContent.AddRows(new GridLength(1, GridUnitType.Star), new GridLength(3, GridUnitType.Pixel), new GridLength(0, GridUnitType.Auto));
            var GridSplitter = new GridSplitter { Height = 2, HorizontalAlignment = HorizontalAlignment.Stretch };
            GridSplitter.SetResourceReference(GridSplitter.BackgroundProperty, BrushKeys.L1);
            gridContent.AddChildFLight(OpenOrderWidgetField, 0, 0);
            gridContent.AddChildFLight(PositionWidgetField, 0, 2);
            gridMain.AddChildFLight(titleDock, 0, 0);
            gridMain.AddChildFLight(gridContent, 0, 1);
        }

        private void OnTitleMouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down. The drag happens only when the
            // direct Parent is a TradeWindow; otherwise the click is ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                (Parent as TradeWindow)?.DragMove();
            }
        }
        public void FillPosition(List<PositionInfo> listPosition,bool isUpdate = false)
        {
            // Only speculation-hedge positions reach the widget; a null list stays null through
            // the ?. and is passed on as is.
            var targetList = listPosition?.FindAll(o => o.HedgeFlag == HedgeFlag.Speculation);
            PositionWidgetField.FillPosition(targetList,isUpdate);
        }

        public void FillOpenOrder(List<OrderInfo> listOrder)
        {
            var targetList = listOrder?.FindAll(o => o.HedgeFlag == HedgeFlag.Speculation);
            OpenOrderWidgetField.FillOpenOrder(targetList);
        }

        private void  OnExpandIconChanged(bool isExpand)
        {
            var mainWindow = this.get_nearest_parent_with_type<TradeWindow>();
            if (isExpand)
            {
                PositionWidgetField.Visibility = Visibility.Collapsed;
                // Expanding subtracts the order widget's current rendered height, so a 600px
                // window with a 200px order list becomes 400px.
                mainWindow.Height = mainWindow.ActualHeight - this.OpenOrderWidgetField.ActualHeight;
            }
            else
            {
                PositionWidgetField.Visibility = Visibility.Visible;
                // Adding the same height back returns the window to its earlier size only if the
                // order widget's ActualHeight has not changed in between.
                mainWindow.Height = mainWindow.ActualHeight +this.OpenOrderWidgetField.ActualHeight;
            }
        }


    }
}

/*
 * A price-type picker that lays out one label per OrderType in rows sized by a layout list. Each
 * label shows the enum's description and carries its OrderType in Tag. Clicking a label raises
 * PriceChanged with that text. The MID label starts collapsed and is shown only for the futures
 * and index product classes. That check runs at construction and on each global
 * ProductClassChanged broadcast in the first constructor, or through
 * UpdateOrderTypeByProductClass. Release removes that global subscription.
 */
using Flight.Base;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Jalsavan.Sdk;

namespace Flight.Product.Controls
{
    public class PriceSelectTip : Widget
    {
        public delegate void PriceSelectedChangedHandler(string number);
        public PriceSelectedChangedHandler PriceChanged;

        private List<Label> labels = new List<Label>();
        private Label lblMidPrice;

        /// <summary>
        /// When isLinkWithProductClass is false there is no global subscription, and MID visibility
        /// then changes only through UpdateOrderTypeByProductClass.
        /// </summary>
        public PriceSelectTip(ProductClass product = ProductClass.Futures,
            bool isLinkWithProductClass = true /*是否订阅 ProductClassChanged 事件。如果控件长期存在，不用独立存储区交易，可设为false*/)
        {
            var list = new List<OrderType>
            {
               OrderType.MID,
               OrderType.LMT,
               OrderType.CPT,
               OrderType.LAST,
               OrderType.MKT,
               OrderType.LINE
            };
            InitView(list);
            this.Instance_ProductClassChanged(product);
            if (isLinkWithProductClass)
                AppService.ConsoleEvent.ProductClassChanged += Instance_ProductClassChanged;
        }

        /// <summary>
        /// A null orderTypes leaves the widget with no content. This overload never subscribes to
        /// ProductClassChanged and never runs the product-class check, so a MID entry stays
        /// collapsed until UpdateOrderTypeByProductClass or UpdateOrderPrcie shows it.
        /// </summary>
        public PriceSelectTip(List<OrderType> orderTypes, List<int> tipLayoutList = null)
        {
            if (orderTypes == null)
                return;
            InitView(orderTypes, tipLayoutList);
        }

        /// <summary>
        /// The running total i marks where each row ends. Six types with layout {3,3} give indices
        /// 0-2 and then 3-5. With {4} only the first four types appear. A short final row takes
        /// what remains, and rows stop once the list is used up.
        /// </summary>
        private void InitView(List<OrderType> list, List<int> tipLayoutList = null)
        {
            if (tipLayoutList == null)
            {
                tipLayoutList = new List<int> { 3, 3 };
            }

            StackPanel panel = new StackPanel() { Margin = new Thickness(0, 12, 6, 5), Orientation = Orientation.Vertical, VerticalAlignment = VerticalAlignment.Center };
            int i = 0;
            foreach (var item in tipLayoutList)
            {
                i += item;
                var padel = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 0), HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
                panel.Children.Add(padel);
                for (int j = i - item; j < i; j++)
                {
                    if (j >= list.Count)
                        break;
                    var value = list[j];
                    var str = value.GetEnumDescription();
                    Label label = new Label()
                    {
                        Content = str,
                        VerticalAlignment = VerticalAlignment.Center,
                        Margin = new Thickness(5, 3, 0, 0),
                        BorderThickness = new Thickness(1),
                        Width = 50,
                        Height = 24,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        HorizontalContentAlignment = HorizontalAlignment.Center
                    };
                    label.SetResourceReference(BorderBrushProperty, BrushKeys.L1);
                    label.SetForegroundKey(BrushKeys.C1);
                    label.FontWeight = FontWeights.Bold;
                    // This F1 background is overwritten by the F2 set below, so F2 wins.
                    label.SetResourceReference(BackgroundProperty, BrushKeys.F1);
                    label.MouseEnter += MouseEnterHandle;
                    label.MouseLeave += MouseLeaveHandle;
                    label.MouseDown += MouseDownHandle;
                    label.SetResourceReference(BackgroundProperty, BrushKeys.F2);
                    // The Tag keeps the OrderType for UpdateOrderPrcie, because the visible text
                    // is only a description.
                    label.Tag = list[j];
                    padel.Children.Add(label);
                    labels.Add(label);
                    if (list[j] == OrderType.MID)
                    {
                        lblMidPrice = label;
                        lblMidPrice.Visibility = Visibility.Collapsed;
                    }
                }
                if (i >= list.Count)
                    break;
            }

            var border = new PrivotecIconConst("DrawingGroup.TradingLayoutBorder")
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Stretch = Stretch.Fill,
                SizePattern = IconSizePattern.S12
            };
            Grid parent = new Grid();
            parent.Children.Add(border);
            parent.Children.Add(panel);
            Content = parent;

        }

        private void Instance_ProductClassChanged(ProductClass productClass)
        {
            // Returns early when the list had no MID entry.
            if (lblMidPrice == null) return;
            lblMidPrice.Visibility = productClass == ProductClass.Futures || productClass == ProductClass.Index ? Visibility.Visible : Visibility.Collapsed;

        }

        /// <summary>
        /// 根据产品类型更新价格类型
        /// </summary>
        /// <param name="productClass"></param>
        public void UpdateOrderTypeByProductClass(ProductClass productClass)
        {
            Instance_ProductClassChanged(productClass);
        }

        /// <summary>
        /// 更新报价类型
        /// </summary>
        /// <param name="orderTypes"></param>
        public void UpdateOrderPrcie(List<OrderType> orderTypes)
        {
            // A null list changes nothing. An empty list hides every label. A listed MID becomes
            // visible whatever the product class.
            if (orderTypes == null)
                return;
            foreach (var label in labels)
            {
                var orderType = (OrderType)label.Tag;
                label.Visibility = orderTypes.Contains(orderType) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public void Release()
        {
            AppService.ConsoleEvent.ProductClassChanged -= Instance_ProductClassChanged;
        }
        /// <summary>
        /// Subscribers get the description text, not the OrderType.
        /// </summary>
        private void MouseDownHandle(object obj, EventArgs e)
        {
            Label label = obj as Label;
            PriceChanged?.Invoke(label.Content as string);
        }

        private void MouseEnterHandle(object obj, EventArgs e)
        {
            (obj as Label).SetResourceReference(BackgroundProperty, BrushKeys.T1);
            (obj as Label).SetResourceReference(BorderBrushProperty, BrushKeys.T1);
        }

        /// <summary>
        /// The border stays at T1, so after a first hover it no longer shows the L1 set at
        /// creation.
        /// </summary>
        private void MouseLeaveHandle(object obj, EventArgs e)
        {
            (obj as Label).SetResourceReference(BackgroundProperty, BrushKeys.F2);
            (obj as Label).SetResourceReference(BorderBrushProperty, BrushKeys.T1);
        }
    }
}

using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.UI;

namespace Product.Base
{
    /// <summary>
    /// The layout page's tool bar: the widgets a tab can hold, in five groups (quotes, trade, tools,
    /// strategies, options), and the bar that shows them. A press on a widget starts a drag on the
    /// tab that holds the bar; a click adds the widget there. Only widgets a module serves are
    /// listed (the page's ranking and watch-assist keys have none).
    /// </summary>
    public class FuturesToolsClass
    {
        /// <summary>
        /// The four constants size the items, the group headers and the bar. GetToolsWindow derives
        /// the bar's height from them.
        /// </summary>
        private const double ItemWidth = 80, ItemHeight = 60, HeaderHeight = 24, BarWidth = 96;

        /// <summary>
        /// The argument order is name, key, trade, needs a contract, width, height, least width,
        /// least height. The collections are built once, on first use of the class, so the theme
        /// folder and the tip setting are read only then.
        /// </summary>
        public static ObservableCollection<DiyToolWidgetItem> MessageItemsCollection { get; } = new ObservableCollection<DiyToolWidgetItem>
        {
            Item("分时K线", WidgetKeys.MainChartGroup, false, true, 600, 400, 300, 200),
            Item("自选列表", WidgetKeys.DiyCustomSecurityGridList, false, false, 400, 300, 200, 150),
            Item("简要报价", WidgetKeys.DiySecurityBriefBoard, false, true, 260, 400, 200, 200),
        };

        public static ObservableCollection<DiyToolWidgetItem> TradeItemsCollection { get; } = new ObservableCollection<DiyToolWidgetItem>
        {
            Item("三键下单", TradeWidgetKeys.ThreeKeyBoard, true, true, 300, 360, 260, 300),
            Item("传统下单", TradeWidgetKeys.TraditionalBoard, true, true, 300, 360, 260, 300),
            Item("鼠标下单", TradeWidgetKeys.MouseOrder, true, true, 300, 500, 240, 300),
            Item("持仓", TradeWidgetKeys.QryPositionInfo, true, false, 600, 240, 300, 120),
            Item("委托", TradeWidgetKeys.QryOrderInfo, true, false, 600, 240, 300, 120),
            Item("成交", TradeWidgetKeys.QryTradeInfo, true, false, 600, 240, 300, 120),
            Item("资金", TradeWidgetKeys.AssetControl, true, false, 600, 160, 300, 100),
        };

        public static ObservableCollection<DiyToolWidgetItem> ToolItemsCollection { get; } = new ObservableCollection<DiyToolWidgetItem>
        {
            Item("条件单", TradeWidgetKeys.QryConditionOrder, true, false, 600, 240, 300, 120),
            Item("止损止盈", TradeWidgetKeys.QryStopOrder, true, false, 600, 240, 300, 120),
            Item("交易日志", TradeWidgetKeys.QryTradeLog, true, false, 600, 240, 300, 120),
        };

        public static ObservableCollection<DiyToolWidgetItem> StrategyItemsCollection { get; } = new ObservableCollection<DiyToolWidgetItem>
        {
            Item("网格交易", TradeWidgetKeys.GridStrategyTrade, true, true, 400, 400, 300, 300),
        };

        /// <summary>No option widget is held by the page yet.</summary>
        public static ObservableCollection<DiyToolWidgetItem> OptionItemsCollection { get; } = new ObservableCollection<DiyToolWidgetItem>();

        /// <summary>
        /// TryGetWidgetMinSizeByKey searches the groups in this order and takes the first match.
        /// </summary>
        private static IEnumerable<DiyToolWidgetItem> AllItems => MessageItemsCollection.Concat(TradeItemsCollection).Concat(ToolItemsCollection).Concat(StrategyItemsCollection).Concat(OptionItemsCollection);

        private static DiyToolWidgetItem Item(string name, string key, bool trade, bool needContract, double width, double height, double minWidth, double minHeight)
        {
            // "ThemeLight" takes the White icons. Any other theme takes the Dark ones.
            string theme = ResourcesManager.Current.ThemeName == "ThemeLight" ? "White" : "Dark";
            return new DiyToolWidgetItem
            {
                Name = name, WidgetKeys = key, IsTradeWidget = trade, NeedSearchContact = needContract,
                Width = width, Height = height, MinWidth = minWidth, MinHeight = minHeight,
                Url = new Uri(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "FuturesDiy", theme, key + ".png")).AbsoluteUri,
                // the mouse-order tip shows until the user first adds that widget
                NoticeVisibility = key == TradeWidgetKeys.MouseOrder && FuncGuideConfigManager.instance.GetValue("IsShowDiyMouseOrderTips") != "True" ? Visibility.Visible : Visibility.Hidden,
            };
        }

        /// <summary>The least size of the widget with this key; false (and an empty size) for a key the bar does not hold.</summary>
        public static bool TryGetWidgetMinSizeByKey(string widgetKey, out Size size)
        {
            // A key that is in no group gives false.
            var item = AllItems.FirstOrDefault(i => i.WidgetKeys == widgetKey);
            size = item == null ? new Size() : new Size(item.MinWidth, item.MinHeight);
            return item != null;
        }

        public Border GetToolsWindow()
        {
            var panel = new StackPanel();
            int count = 0;
            foreach (var group in new[] { ("行情", MessageItemsCollection), ("交易", TradeItemsCollection), ("工具", ToolItemsCollection), ("策略", StrategyItemsCollection), ("期权", OptionItemsCollection) })
            {
                // A group with no items, currently the options group, gets no header and adds
                // nothing to the height.
                if (group.Item2.Count == 0) continue;
                var header = new TextBlock { Text = group.Item1, Height = HeaderHeight, Margin = new Thickness(8, 4, 0, 0) };
                header.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C2);
                panel.Children.Add(header);
                foreach (var item in group.Item2)
                {
                    panel.Children.Add(CreateToolImage(item));
                    count++;
                }
                // Each shown group counts one extra item-sized slot for its header. The current
                // lists give 14 items and 4 groups, so count is 18 and the height is 18 × 64 + 24
                // = 1176.
                count++;
            }
            var bar = new Border
            {
                Width = BarWidth,
                Height = count * (ItemHeight + 4) + HeaderHeight,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                BorderThickness = new Thickness(0, 0, 1, 0),
                Child = panel,
            };
            bar.SetResourceReference(Border.BackgroundProperty, BrushKeys.F2);
            bar.SetResourceReference(Border.BorderBrushProperty, BrushKeys.L3);
            // The high Z index keeps the bar above the other children of the tab's grid.
            Panel.SetZIndex(bar, 100);
            return bar;
        }

        private static Border CreateToolImage(DiyToolWidgetItem item)
        {
            var content = new Grid();
            var image = new Image { Stretch = Stretch.Uniform, Height = 36 };
            // A missing icon file leaves the image blank, so BitmapImage is never given a path
            // that is not there.
            if (File.Exists(new Uri(item.Url).LocalPath))
            {
                image.Source = new BitmapImage(new Uri(item.Url));
            }
            var name = new TextBlock { Text = item.Name, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom };
            name.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C1);
            var notice = new Ellipse { Width = 6, Height = 6, Fill = Brushes.Red, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top };
            // The binding reads from the item set as the border's DataContext, which the ellipse
            // inherits.
            notice.SetBinding(UIElement.VisibilityProperty, new Binding(nameof(DiyToolWidgetItem.NoticeVisibility)));
            content.Children.Add(image);
            content.Children.Add(name);
            content.Children.Add(notice);
            var border = new Border { Width = ItemWidth, Height = ItemHeight, Margin = new Thickness(8, 2, 8, 2), DataContext = item, Child = content, Cursor = Cursors.Hand, Background = Brushes.Transparent };
            border.SetBinding(UIElement.OpacityProperty, new Binding(nameof(DiyToolWidgetItem.Opacity)));
            // The tab is looked up at press time because the bar has no parent when it is built.
            // Outside a tab the press does nothing.
            border.MouseLeftButtonDown += (s, e) => FindTab(border)?.ToolsMouseLeftButtonDown(s, e);
            border.MouseLeftButtonUp += (s, e) => FindTab(border)?.ToolsMouseLeftButtonUp(s, e);
            return border;
        }

        /// <summary>The layout tab whose content holds the bar (the bar is a child of the tab's content grid).</summary>
        private static DiyHeadTabItem FindTab(DependencyObject element)
        {
            while (element != null && !(element is DiyHeadTabItem))
            {
                // The logical parent is tried first and the visual parent only when there is none.
                element = LogicalTreeHelper.GetParent(element) ?? VisualTreeHelper.GetParent(element);
            }
            return element as DiyHeadTabItem;
        }
    }
}

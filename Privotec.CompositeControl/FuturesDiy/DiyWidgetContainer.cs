using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// A box of the custom futures layout page: its widgets as tabs (the tab strip, TabHeight
    /// high, is the box's top edge and its drag handle), grips on the right and bottom edges to
    /// resize it, and on the strip's right the linked security (a contract picker when NeedSearch
    /// is set and the security may change). The widgets of a box share its security, trade account
    /// and product class; boxes of one Group are kept in step by the page. Each widget sits in a
    /// TabItem of the box's TabControl, which is the box's content, so a widget finds its box as
    /// Parent.Parent.Parent.
    /// </summary>
    public class DiyWidgetContainer : ContentControl, IDisposable
    {
        /// <summary>
        /// The height of the tab strip above the widgets.
        /// </summary>
        public const double TabHeight = 24;

        private const double GripSize = 5;

        private readonly TabControl tabControl = new TabControl { Padding = new Thickness(0), BorderThickness = new Thickness(0) };
        private readonly SecuritySearchTextBox searchBox = new SecuritySearchTextBox { Width = 110 };
        private readonly TextBlock securityText = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };
        private ObservableCollection<FrameworkElement> menuItemsSource;
        private Security selectedSecurity = Security.BadSecurity;
        private string group = string.Empty;
        private bool needSearch;
        private bool showSecurityName;
        private bool isSecurityChangeable = true;
        private bool isHotStatus;
        private Size pendingSize;

        public DiyWidgetContainer(LayoutWindow ownerWindow)
        {
            OwnerWindow = ownerWindow;
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            BorderThickness = new Thickness(1);
            SetResourceReference(BorderBrushProperty, BrushKeys.L2);
            SetResourceReference(BackgroundProperty, BrushKeys.F1);
            Template = MakeTemplate();
            Content = tabControl;
            SetValue(HeaderContentProperty, MakeHeader());
            tabControl.SelectionChanged += (s, e) =>
            {
                if (e.OriginalSource == tabControl)
                {
                    TabControlSelectionChanged?.Invoke(this, e);
                }
            };
            tabControl.PreviewMouseLeftButtonDown += (s, e) =>
            {
                if (FindTabItem(e.OriginalSource as DependencyObject) != null && !IsLocked)
                {
                    TabItemMouseLeftButtonDown?.Invoke(this, e);
                }
            };
            searchBox.CodeChanged += OnSearchCodeChanged;
            MenuItemsSource = new ObservableCollection<FrameworkElement>();
        }

        #region events

        /// <summary>
        /// A widget was closed by its tab's close button (the args are a WidgetRemovedEventArgs).
        /// </summary>
        public event EventHandler RemoveItemClick;

        /// <summary>
        /// The box joined another group; GroupCopy holds the group it left.
        /// </summary>
        public event EventHandler GroupChange;

        /// <summary>
        /// The user picked another security in the box.
        /// </summary>
        public event EventHandler ClickChangeSecurity;

        /// <summary>
        /// The mouse went down on the box's drag handle (the empty part of the tab strip).
        /// </summary>
        public event MouseButtonEventHandler DragElementMouseLeftButtonDown;

        /// <summary>
        /// The mouse went down on a widget's tab.
        /// </summary>
        public event MouseButtonEventHandler TabItemMouseLeftButtonDown;

        public event SelectionChangedEventHandler TabControlSelectionChanged;

        /// <summary>
        /// The box was resized by a grip.
        /// </summary>
        public event EventHandler<ThumbResizeRoutedEventArgs> ThumbResize;

        /// <summary>
        /// The box is about to be removed; a handler may cancel.
        /// </summary>
        public event CancelEventHandler Removing;

        #endregion

        public LayoutWindow OwnerWindow { get; }

        /// <summary>
        /// The widgets, in tab order.
        /// </summary>
        public ObservableCollection<FrameworkElement> MenuItemsSource
        {
            get => menuItemsSource;
            set
            {
                if (menuItemsSource != null)
                {
                    menuItemsSource.CollectionChanged -= OnItemsChanged;
                }
                menuItemsSource = value ?? new ObservableCollection<FrameworkElement>();
                menuItemsSource.CollectionChanged += OnItemsChanged;
                tabControl.Items.Clear();
                foreach (var widget in menuItemsSource)
                {
                    tabControl.Items.Add(MakeTabItem(widget));
                }
                if (tabControl.Items.Count > 0 && tabControl.SelectedIndex < 0)
                {
                    tabControl.SelectedIndex = 0;
                }
            }
        }

        public int WidgetItemsCount => menuItemsSource.Count;

        /// <summary>
        /// The height below the tab strip.
        /// </summary>
        public double ContentHeight
        {
            get => double.IsNaN(Height) ? 0 : Height - TabHeight;
            set => Height = value + TabHeight;
        }

        public double ContentMinHeight
        {
            get => MinHeight - TabHeight;
            set => MinHeight = value + TabHeight;
        }

        /// <summary>
        /// Show a contract picker on the tab strip.
        /// </summary>
        public bool NeedSearch
        {
            get => needSearch;
            set
            {
                needSearch = value;
                UpdateHeader();
            }
        }

        public bool ShowSecurityName
        {
            get => showSecurityName;
            set
            {
                showSecurityName = value;
                UpdateHeader();
            }
        }

        /// <summary>
        /// False while a widget holds the security fixed (a running strategy).
        /// </summary>
        public bool IsSecurityChangeable
        {
            get => isSecurityChangeable;
            set
            {
                isSecurityChangeable = value;
                UpdateHeader();
            }
        }

        /// <summary>
        /// A locked box keeps its widgets, place and size.
        /// </summary>
        public bool IsLocked { get; set; }

        /// <summary>
        /// Resize only when the grip is let go (for widgets that are slow to lay out).
        /// </summary>
        public bool IsDelayResize { get; set; }

        /// <summary>
        /// Highlighted as the target of a drag.
        /// </summary>
        public bool IsHotStatus
        {
            get => isHotStatus;
            set
            {
                isHotStatus = value;
                SetResourceReference(BorderBrushProperty, value ? BrushKeys.L4 : BrushKeys.L2);
            }
        }

        /// <summary>
        /// The linkage group; boxes of one group share security, account and product class.
        /// </summary>
        public string Group
        {
            get => group;
            set
            {
                value = value ?? string.Empty;
                if (value == group)
                {
                    return;
                }
                GroupCopy = group;
                group = value;
                GroupChange?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The group the box was in before its last change.
        /// </summary>
        public string GroupCopy { get; private set; } = string.Empty;

        /// <summary>
        /// The hash code of the page that holds the box.
        /// </summary>
        public int DiyPageHashCode { get; set; }

        /// <summary>
        /// The security of the box, handed to each widget that takes one.
        /// </summary>
        public Security SelectedSecurity
        {
            get => selectedSecurity;
            set
            {
                selectedSecurity = value ?? Security.BadSecurity;
                foreach (var widget in menuItemsSource.OfType<ISecuritySettable>())
                {
                    widget.security = selectedSecurity;
                }
                UpdateHeader();
            }
        }

        public ChartLinkageRangeParam ChartLinkagePara { get; set; }

        public BrokerAccount SelectedTradeAccount { get; set; }

        public string SelectedTradeGroup { get; set; }

        public ProductClass ProductClassType { get; set; }

        /// <summary>
        /// Sets the trade account (or group) of the box and of each widget that takes one.
        /// </summary>
        public void SetTradeAccount(BrokerAccount account, string tradeGroupID)
        {
            SelectedTradeAccount = account;
            SelectedTradeGroup = tradeGroupID;
            foreach (var widget in menuItemsSource.OfType<ITradeAccountSettable>().ToList())
            {
                widget.SetTradeAccount(account, tradeGroupID);
            }
        }

        /// <summary>
        /// Sets the product class of the box and of each widget that takes one.
        /// </summary>
        public void SetProductClass(ProductClass productClass)
        {
            ProductClassType = productClass;
            foreach (var widget in menuItemsSource.OfType<IProductClassSettable>().ToList())
            {
                widget.SetProductClass(productClass);
            }
        }

        public void SetMainTabControlSelectedItem(FrameworkElement widget)
        {
            var item = tabControl.Items.OfType<TabItem>().FirstOrDefault(t => t.Content == widget);
            if (item != null)
            {
                tabControl.SelectedItem = item;
            }
        }

        /// <summary>
        /// Takes the tab's widget out of the box (to move it elsewhere), with no close event.
        /// </summary>
        public void RemoveMenuItem(TabItem item)
        {
            if (item?.Content is FrameworkElement widget)
            {
                menuItemsSource.Remove(widget);
            }
        }

        /// <summary>
        /// The widgets in tab order.
        /// </summary>
        public List<FrameworkElement> GetItemsInOrder()
        {
            return tabControl.Items.OfType<TabItem>().Select(t => t.Content).OfType<FrameworkElement>().ToList();
        }

        public void SetWidth(double width)
        {
            Width = Math.Max(MinWidth, width);
        }

        public void SetHeight(double height)
        {
            Height = Math.Max(MinHeight, height);
        }

        /// <summary>
        /// Asks the Removing handlers whether the box may go.
        /// </summary>
        public void InvokeRemoving(CancelEventArgs e)
        {
            Removing?.Invoke(this, e);
        }

        public void Dispose()
        {
            menuItemsSource.CollectionChanged -= OnItemsChanged;
            foreach (var widget in menuItemsSource.OfType<IDisposable>().ToList())
            {
                widget.Dispose();
            }
            tabControl.Items.Clear();
            searchBox.CodeChanged -= OnSearchCodeChanged;
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                tabControl.Items.Clear();
                return;
            }
            if (e.OldItems != null)
            {
                foreach (FrameworkElement widget in e.OldItems)
                {
                    var item = tabControl.Items.OfType<TabItem>().FirstOrDefault(t => t.Content == widget);
                    if (item != null)
                    {
                        item.Content = null;
                        tabControl.Items.Remove(item);
                    }
                }
            }
            if (e.NewItems != null)
            {
                var index = e.NewStartingIndex;
                foreach (FrameworkElement widget in e.NewItems)
                {
                    var item = MakeTabItem(widget);
                    if (index >= 0 && index <= tabControl.Items.Count)
                    {
                        tabControl.Items.Insert(index++, item);
                    }
                    else
                    {
                        tabControl.Items.Add(item);
                    }
                }
            }
            if (tabControl.SelectedIndex < 0 && tabControl.Items.Count > 0)
            {
                tabControl.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// A widget's tab: the first part of the widget's name (name_key_...) and a close button.
        /// </summary>
        private TabItem MakeTabItem(FrameworkElement widget)
        {
            var close = new TextBlock { Text = "×", Cursor = Cursors.Hand, Margin = new Thickness(6, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            close.MouseLeftButtonUp += (s, e) =>
            {
                e.Handled = true;
                CloseWidget(widget);
            };
            var header = new DockPanel { Height = TabHeight - 4 };
            DockPanel.SetDock(close, Dock.Right);
            header.Children.Add(close);
            header.Children.Add(new TextBlock { Text = (widget.Name ?? string.Empty).Split('_')[0], VerticalAlignment = VerticalAlignment.Center });
            return new TabItem { Header = header, Content = widget };
        }

        private void CloseWidget(FrameworkElement widget)
        {
            if (IsLocked)
            {
                return;
            }
            if (menuItemsSource.Count == 1)
            {
                var cancel = new CancelEventArgs();
                InvokeRemoving(cancel);
                if (cancel.Cancel)
                {
                    return;
                }
            }
            menuItemsSource.Remove(widget);
            (widget as IDisposable)?.Dispose();
            RemoveItemClick?.Invoke(this, new WidgetRemovedEventArgs(widget));
        }

        private void OnSearchCodeChanged(Code_F code)
        {
            if (!IsSecurityChangeable || code.IsBad || !QuerySupport.GetJALSAVANMarketCode(code, out string market, out string product))
            {
                return;
            }
            SelectedSecurity = new Security(market, product);
            ClickChangeSecurity?.Invoke(this, EventArgs.Empty);
        }

        private UIElement MakeHeader()
        {
            var handle = new Border { Width = 16, Background = Brushes.Transparent, Cursor = Cursors.SizeAll, ToolTip = "拖动" };
            handle.Child = new TextBlock { Text = "⠿", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            handle.MouseLeftButtonDown += (s, e) =>
            {
                if (!IsLocked)
                {
                    DragElementMouseLeftButtonDown?.Invoke(this, e);
                }
            };
            var panel = new StackPanel { Orientation = Orientation.Horizontal, Height = TabHeight, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top };
            panel.Children.Add(securityText);
            panel.Children.Add(searchBox);
            panel.Children.Add(handle);
            return panel;
        }

        private void UpdateHeader()
        {
            searchBox.Visibility = NeedSearch && IsSecurityChangeable ? Visibility.Visible : Visibility.Collapsed;
            securityText.Visibility = ShowSecurityName && !Security.IsNullOrBad(selectedSecurity) ? Visibility.Visible : Visibility.Collapsed;
            securityText.Text = Security.IsNullOrBad(selectedSecurity) ? string.Empty : selectedSecurity.Code.ToString();
        }

        private static TabItem FindTabItem(DependencyObject element)
        {
            while (element != null && !(element is TabItem))
            {
                if (element is TabControl)
                {
                    return null;
                }
                element = element is Visual || element is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return element as TabItem;
        }

        /// <summary>
        /// Border around the tabs, the header over the strip's right end, and the resize grips.
        /// </summary>
        private ControlTemplate MakeTemplate()
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            var grid = new FrameworkElementFactory(typeof(System.Windows.Controls.Grid));
            border.AppendChild(grid);
            grid.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            var header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(HeaderContentProperty));
            header.SetValue(VerticalAlignmentProperty, VerticalAlignment.Top);
            header.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
            grid.AppendChild(header);
            grid.AppendChild(MakeGrip(DragDirection.Right, GripSize, double.NaN, HorizontalAlignment.Right, VerticalAlignment.Stretch, Cursors.SizeWE));
            grid.AppendChild(MakeGrip(DragDirection.Down, double.NaN, GripSize, HorizontalAlignment.Stretch, VerticalAlignment.Bottom, Cursors.SizeNS));
            grid.AppendChild(MakeGrip(DragDirection.Right | DragDirection.Down, GripSize * 2, GripSize * 2, HorizontalAlignment.Right, VerticalAlignment.Bottom, Cursors.SizeNWSE));
            return new ControlTemplate(typeof(DiyWidgetContainer)) { VisualTree = border };
        }

        private FrameworkElementFactory MakeGrip(DragDirection direction, double width, double height, HorizontalAlignment horizontal, VerticalAlignment vertical, Cursor cursor)
        {
            var grip = new FrameworkElementFactory(typeof(Thumb));
            grip.SetValue(WidthProperty, width);
            grip.SetValue(HeightProperty, height);
            grip.SetValue(HorizontalAlignmentProperty, horizontal);
            grip.SetValue(VerticalAlignmentProperty, vertical);
            grip.SetValue(CursorProperty, cursor);
            grip.SetValue(OpacityProperty, 0.0);
            grip.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler((s, e) => pendingSize = new Size(ActualWidth, ActualHeight)));
            grip.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler((s, e) => OnGripDelta(direction, e)));
            grip.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler((s, e) =>
            {
                if (IsDelayResize && !IsLocked)
                {
                    ApplySize(direction);
                }
            }));
            return grip;
        }

        private void OnGripDelta(DragDirection direction, DragDeltaEventArgs e)
        {
            if (IsLocked)
            {
                return;
            }
            if ((direction & DragDirection.Right) != 0)
            {
                pendingSize.Width = Math.Max(MinWidth, pendingSize.Width + e.HorizontalChange);
            }
            if ((direction & DragDirection.Down) != 0)
            {
                pendingSize.Height = Math.Max(MinHeight, pendingSize.Height + e.VerticalChange);
            }
            if (!IsDelayResize)
            {
                ApplySize(direction);
            }
        }

        private void ApplySize(DragDirection direction)
        {
            SetWidth(pendingSize.Width);
            SetHeight(pendingSize.Height);
            ThumbResize?.Invoke(this, new ThumbResizeRoutedEventArgs(this, direction));
        }

        private static readonly DependencyProperty HeaderContentProperty =
            DependencyProperty.Register("HeaderContent", typeof(object), typeof(DiyWidgetContainer));
    }
}

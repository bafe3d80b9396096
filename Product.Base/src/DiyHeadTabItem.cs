/*
 * Runs one tab of a free-form layout page: widget containers sit in a grid, each placed by its
 * top-left margin, and before a layout is chosen the tab can show a template picker instead. A
 * static template list is shared by every tab. It holds the blank page, system templates and user
 * templates, feeds the picker, is written back to configuration when user templates change, and is
 * mirrored into filtered copies by a collection-changed handler. The mouse handlers share
 * clickSource, dragDiyWidgetContainer, oldPoint and sizeMouseContainer. A left-button press
 * records what was grabbed, moves snap, move or tear off containers or show a tool preview, and
 * the preview button-up handler drops, merges and resets that state. Widgets carry an encoded
 * "name_key_isTrade_needContract" name that layouts save and parse back. A per-key counter limits
 * how many of each widget a tab may hold, and group dictionaries let containers in one group share
 * security, trade account and product class.
 */
using Flight.API;
using Flight.Base;
using Privotec.BusinessModule;
using Privotec.Cbas;
using Privotec.CompositeControl;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Privotec.Util;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Product.Base
{
    /// <summary>
    /// One tab of the custom futures layout page. Widget containers are absolutely positioned by
    /// margin inside _mainGrid, and this class handles dragging, snapping, resizing, merging,
    /// locking and the template picker shown before a layout is chosen.
    /// </summary>
    public partial class DiyHeadTabItem : DragTabItem, INewThemeColorChangedInterface
    {
        /// <summary>
        /// Becomes true once LoadTemplateMouseLeftButtonDown or InitLayout has filled the tab,
        /// whichever template type was chosen.
        /// </summary>
        public bool Inited { get; set; }

        /// <summary>
        /// The editing surface that becomes Content once a layout is chosen. It holds the tool
        /// window, receives focus taken from text boxes, anchors the widget-limit tip and gives the
        /// area that new widgets are centered in.
        /// </summary>
        private Grid gridTabItemContent = null;
        private ScrollViewer scrollViewerMainGrid = null;
        /// <summary>
        /// Every DiyWidgetContainer is added to this grid at cell 0,0 and positioned only by its
        /// left and top margin, with right and bottom kept at 0. Stacking is controlled by
        /// Panel.ZIndex. Its Width and Height are pinned during a container drag and set back to
        /// NaN afterwards.
        /// </summary>
        private Grid _mainGrid = null;
        /// <summary>
        /// These menu parts are created the first time the more icon is pressed and are null before
        /// that. They are kept as fields so MoreMouseLeftButtonDown can switch their visibility on
        /// each later press.
        /// </summary>
        private MenuItem renameMenu;
        private MenuItem saveMenu;
        private MenuItem menuCopy;
        private MenuItem menuLock;
        private MenuItem menuClear;
        private Separator separator;
        /// <summary>
        /// Rebuilt from scratch on every CreateTemplateSelectGrid call, and this field keeps only
        /// the latest instance.
        /// </summary>
        private Grid templateSelectGrid = null;//模板选择页面
        /// <summary>
        /// Built on the first press of the more icon and reused after that. Its Opened handler lets
        /// extra menu items refresh themselves each time it opens.
        /// </summary>
        private ContextMenu ExpandMenu = null;
        private FuturesToolsClass futuresToolsClass = null;
        /// <summary>
        /// Null until the first OpenToolsWindow call. The mouse-move handler checks it for null
        /// before switching its hit testing.
        /// </summary>
        private Border toolsWindow = null;//工具插件栏 
        /// <summary>
        /// Floating preview during a tool drag. Its Child switches between toolsPopupInside, a
        /// small copy of the tool icon shown over the toolbar, and toolsPopupOutside, a full-size
        /// outline shown elsewhere.
        /// </summary>
        private Popup moveImagePopup = null;
        private Border toolsPopupInside = null;
        private Border toolsPopupOutside = null;
        /// <summary>
        /// Its meaning depends on clickSource. For a tool drag it is the press point inside the
        /// tool image. For a tab drag it is the press point in grid coordinates, and it is set to
        /// the current grid position again after a tear-off.
        /// </summary>
        private Point oldPoint;
        /// <summary>
        /// The cursor's offset from the grabbed container's top-left corner at press time, stored
        /// as a Size. Subtracting it from the cursor keeps the same spot of the container under the
        /// pointer.
        /// </summary>
        private Size sizeMouseContainer;
        /// <summary>
        /// Tolerance in pixels used for snapping to grid edges and neighbours. It is also the extra
        /// height of the header hot area and the step by which repeated auto-placed widgets
        /// cascade.
        /// </summary>
        private readonly int DISTANCE;
        /// <summary>
        /// The container being dragged or torn from. ContainerMouseLeftButtonUp clears it, and
        /// after a tear-off it points at the newly created container.
        /// </summary>
        private DiyWidgetContainer dragDiyWidgetContainer = null;
        /// <summary>
        /// The tab item found under the mouse when a container's tab was pressed. A tear-off needs
        /// it to know which widget to pull out.
        /// </summary>
        private TabItem mouseDownTabItem = null;
        /// <summary>
        /// Passed to every dialog this tab opens, to new containers and to the widgets that take an
        /// owner window.
        /// </summary>
        private LayoutWindow _ownerWindow;
        /// <summary>
        /// The picker's card list. ChangeTemplateSource swaps its ItemsSource between the master
        /// list and filtered copies.
        /// </summary>
        private ItemsControl _templateItemsControl;
        /// <summary>
        /// Height of a container's header strip. Only this strip counts as a drop or merge target,
        /// and the tool preview adds it to the widget height.
        /// </summary>
        private const double TAB_ITEM_HEIGHT = 24;
        /// <summary>
        /// Gap left between a snapped container and its neighbour, and between the rightmost
        /// container and an auto-placed one.
        /// </summary>
        private readonly int ContainGap;
        /// <summary>
        /// Extra preview height added for tools that need contract search, matching the search
        /// panel their container will show.
        /// </summary>
        private int OLDSEARCHPANELHEIGHT;
        // 收集itemcontrol
        public static ObservableCollection<DiyTemplateItem> TemplateItemsCollection { get; set; } = new ObservableCollection<DiyTemplateItem>();
        /// <summary>
        /// True while the tab shows the picker. It hides the tab-specific menu items and makes
        /// InitLayout skip building containers.
        /// </summary>
        public bool IsTempalteSelectItem = false;
        /// <summary>
        /// Set when the tab is filled from a system template, before that template is read.
        /// </summary>
        public bool IsSystemTemplateLayout = false;
        /// <summary>
        /// Set by SaveAsTemplate to a new timestamp ID. SaveLayoutConfig writes the layout file
        /// under whatever value it holds.
        /// </summary>
        public string LayoutID;
        /// <summary>
        /// One-shot latch so ShowSaveTip asks the tab control only once per tab.
        /// </summary>
        private bool _isShowSaveTip = false;
        /// <summary>
        /// The last auto-placed point for each tool name. ToolsMouseLeftButtonUp offsets from it so
        /// repeated adds of the same tool cascade instead of stacking.
        /// </summary>
        private Dictionary<string, Point> dicWidgetInitLocation;
        /// <summary>
        /// Number of live widgets per widget key: raised in CreateRealWidget, lowered when a
        /// container reports a removed widget, and cleared by ClearContainer. IsCanAddWidget checks
        /// it against the limits.
        /// </summary>
        private Dictionary<string, int> dicWidgetCount;

        // 监视同一组内插件的品种、帐户、产品类型
        public Dictionary<string, Security> GroupSecurityDic = new Dictionary<string, Security>();
        public Dictionary<string, Tuple<BrokerAccount, string>> GroupTradeAccountDic = new Dictionary<string, Tuple<BrokerAccount, string>>();
        public Dictionary<string, ProductClass> GroupProductClassDic = new Dictionary<string, ProductClass>();

        // 组件移动源
        private ClickSource clickSource = ClickSource.None;

        /// <summary>
        /// 不同模板的资源
        /// </summary>
        private static List<ObservableCollection<DiyTemplateItem>> _listMyTemplates = new List<ObservableCollection<DiyTemplateItem>>();

        #region DependencyProperty
        /// <summary>
        /// Default false. The containers follow the lock only through the CLR setter of LockStatus,
        /// because the propagation is written there and not in property metadata. A plain SetValue
        /// or a binding that writes this property changes the value without touching the
        /// containers. The lock menu header binds to it for its text.
        /// </summary>
        public static readonly DependencyProperty LockStatusProperty =
            DependencyProperty.Register("LockStatus", typeof(bool), typeof(DiyHeadTabItem), new PropertyMetadata(false));

        #endregion

        #region MenuItems

        /// <summary>
        /// Must be set before the more icon is first pressed, because MakeMSContextMenu adds these
        /// items at the top of the menu. Items that implement IDiyMenuItem are notified each time
        /// the menu opens, and all of them are hidden in picker mode.
        /// </summary>
        public List<MenuItem> ExtraMenuItems { get; set; }

        #endregion

        /// <summary>
        /// Templates load once per process. Later config changes rebuild only the user entries.
        /// </summary>
        static DiyHeadTabItem()
        {
            // 加载模板
            LoadTemplate();
            // Hooked after the first load, so the mirror handler only sees later changes to the
            // master list.
            TemplateItemsCollection.CollectionChanged += OnTemplateCollectionChanged;
            // 监听配置变化，更新模板列表
            AppService.ConfigAccessor.Subscribe<FuturesDiyTemplateJson, FuturesDiyTemplateJson>(obj => obj, OnTemplateConfigChanged);
        }
        /// <summary>
        /// Only appends, in a fixed order: blank page, then system templates, then user templates,
        /// and the picker shows them in that order. It runs once from the static constructor; a
        /// second call would add every entry again.
        /// </summary>
        private static void LoadTemplate()
        {
            // The template type is -1 for the blank page, 0 for system templates (cover images
            // under the app folder) and 1 for user templates (stored cover path).
            TemplateItemsCollection.Add(new DiyTemplateItem("-1", "空白页", -1, ""));

            //系统模板
            FuturesDiySysTemplateJson sysTemp = AppService.ConfigAccessor.Get<FuturesDiySysTemplateJson>();
            // A missing config or an empty data list simply adds no system entries.
            if (sysTemp != null && sysTemp.data != null && sysTemp.data.Count > 0)
            {
                foreach (var item in sysTemp.data)
                {
                    // Each product type hides the one system template that does not apply to it.
                    if (item.Name == "日常盯盘" && ApiController.Instance.ProductType == ProductType.Flight_Option)
                        continue;
                    if (item.Name == "普通交易" && ApiController.Instance.ProductType == ProductType.Flight_Future)
                        continue;

                    // System entries get an absolute cover path, built from the application base
                    // directory, this folder and the entry's Url. User entries below keep their
                    // stored Url unchanged.
                    string coverImageFloder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res\\FutureDiy\\SystemTemplate\\CoverImage");
                    TemplateItemsCollection.Add(new DiyTemplateItem(item.LayoutID, item.Name, 0, Path.Combine(coverImageFloder, item.Url)));
                }
            }

            //用户模板
            FuturesDiyTemplateJson template = AppService.ConfigAccessor.Get<FuturesDiyTemplateJson>();
            // User templates come from a separate configuration object, and each becomes a type 1
            // entry with its saved layout ID, name and cover path.
            if (template != null && template.data != null && template.data.Count > 0)
            {
                foreach (var item in template.data)
                {
                    TemplateItemsCollection.Add(new DiyTemplateItem(item.LayoutID, item.Name, 1, item.Url));
                }
            }


        }
        /// <summary>
        /// Cover images that no template entry references are deleted.
        /// </summary>
        private void DeleteUselessCoverImages()
        {
            // 删除无效的模板封面图片
            FuturesDiyTemplateManager.GetInstance().DeleteTemplateCoverImage(TemplateItemsCollection.Select(r => r.TemplateUrl));
        }
        /// <summary>
        /// Rebuilds only the type 1 entries from configuration and leaves the blank and system
        /// entries in place. Every removal and add raises its own CollectionChanged, so the
        /// filtered "my" lists are updated one item at a time. The user entries come back as new
        /// DiyTemplateItem objects, not the ones the picker showed before.
        /// </summary>
        private static void OnTemplateConfigChanged()
        {
            FuturesDiyTemplateJson template = AppService.ConfigAccessor.Get<FuturesDiyTemplateJson>();
            // The list is copied with ToList first, because removing items while enumerating the
            // live collection would throw.
            foreach (var item in TemplateItemsCollection.Where(r => r.TemplateType == 1).ToList())
            {
                TemplateItemsCollection.Remove(item);
            }

            // A null config or null data removes every user entry and adds none.
            if (template?.data != null)
            {
                foreach (var item in template.data)
                {
                    TemplateItemsCollection.Add(new DiyTemplateItem(item.LayoutID, item.Name, 1, item.Url));
                }
            }
        }
        /// <summary>
        /// The tab is found through the icon's TemplatedParent, so the handler works from the tab
        /// header template. ExpandMenu and its item fields belong to this instance, while
        /// visibility and placement follow the tab that was found.
        /// </summary>
        public void MoreMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is PrivotecIcon icon)
            {
                DiyHeadTabItem tabItem = icon.TemplatedParent as DiyHeadTabItem;
                if (tabItem != null)
                {
                    // The menu is built once per tab, and MakeMSContextMenu reads ExtraMenuItems,
                    // so that list must be set first.
                    if (ExpandMenu == null)
                    {
                        // MakeExpandMenu fills renameMenu, saveMenu and the other item fields. The
                        // visibility code below depends on them existing.
                        ExpandMenu = MakeExpandMenu();
                        ExpandMenu.Opened += this.OnExpandMenuOpened;
                    }
                    // In the template picker, only the close items are offered.
                    if (tabItem.IsTempalteSelectItem)
                    {
                        renameMenu.Visibility = Visibility.Collapsed;
                        saveMenu.Visibility = Visibility.Collapsed;
                        menuCopy.Visibility = Visibility.Collapsed;
                        menuLock.Visibility = Visibility.Collapsed;
                        menuClear.Visibility = Visibility.Collapsed;
                        separator.Visibility = Visibility.Collapsed;
                        ExtraMenuItems.ForEach(r => r.Visibility = Visibility.Collapsed);
                    }
                    else
                    {
                        renameMenu.Visibility = Visibility.Visible;
                        saveMenu.Visibility = Visibility.Visible;
                        menuCopy.Visibility = Visibility.Visible;
                        menuLock.Visibility = Visibility.Visible;
                        menuClear.Visibility = Visibility.Visible;
                        separator.Visibility = Visibility.Visible;
                        ExtraMenuItems.ForEach(r => r.Visibility = Visibility.Visible);
                    }
                    // Before the menu has been measured, ActualWidth is 0, so 166 (its set Width)
                    // right-aligns the menu under the tab.
                    ExpandMenu.HorizontalOffset = tabItem.ActualWidth - (ExpandMenu.ActualWidth == 0 ? 166 : ExpandMenu.ActualWidth);
                    ExpandMenu.PlacementTarget = tabItem;
                    ExpandMenu.Placement = PlacementMode.Bottom;
                    ExpandMenu.IsOpen = true;
                    // Marking the press handled stops it from routing further up the tree after
                    // the menu has opened.
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Runs on every opening, so IDiyMenuItem entries can update from the current tab control
        /// and tab before they are shown. The control is passed as null when this tab's parent is
        /// not a DiyHeadTabControl.
        /// </summary>
        private void OnExpandMenuOpened(object sender, RoutedEventArgs e)
        {
            foreach (var item in ExtraMenuItems)
            {
                if (item is IDiyMenuItem diyMenu)
                {
                    diyMenu.OnNotifyContextMenuOpening(this.Parent as DiyHeadTabControl, this);
                }
            }
        }

        /// <summary>
        /// The final item order is the extra items, copy, lock, clear and the separator from
        /// MakeMSContextMenu, then rename, save as template, close and close all. Every item built
        /// by MakeMoreMenuItem also carries its own click handler that records an action with its
        /// header text, next to the handlers attached here.
        /// </summary>
        private ContextMenu MakeExpandMenu()
        {
            ContextMenu menu = new ContextMenu() { Width = 166 };
            MakeMSContextMenu(menu);

            renameMenu = MakeMoreMenuItem("重命名");
            // The chain of pattern checks makes this a no-op unless the menu was opened on a
            // DiyHeadTabItem inside a DiyHeadTabControl. An empty result means the dialog was
            // cancelled, and the header stays as it was.
            renameMenu.Click += ((sender, e) =>
            {
                MenuItem menuItem = sender as MenuItem;
                if (menuItem is MenuItem item && item.Parent is ContextMenu contextMenu && contextMenu.PlacementTarget is DiyHeadTabItem tabItem && tabItem.Parent is DiyHeadTabControl)
                {
                    string rename = "";
                    // ReNameTemplateTip checks for duplicates against the other tab headers in the
                    // same control and excludes this tab's own header.
                    ReNameTemplateTip(tabItem.Header.ToString(), "FuturesTemplateCtrl.LayputTipInputBlockName", ref rename);
                    if (!string.IsNullOrEmpty(rename))
                    {
                        tabItem.Header = rename;
                    }
                }
            });
            menu.Items.Add(renameMenu);
            saveMenu = MakeMoreMenuItem("保存为模板");
            saveMenu.Click += ((sender, e) =>
            {
                SaveAsTemplate();
            });
            menu.Items.Add(saveMenu);
            MenuItem closeItem = MakeMoreMenuItem("关闭布局");
            closeItem.SetForegroundKey(BrushKeys.Red6);
            // Order matters here: the user confirms first, then the widgets get a chance to veto,
            // then the selection moves away, and only then are the widgets disposed and the tab
            // removed.
            closeItem.Click += ((sender, e) =>
            {
                DiyHeadTabControl tc = this.Parent as DiyHeadTabControl;
                if (!ConfirmDeleteLayout())
                {
                    return;
                }
                if (!IsCanClearContainers(_mainGrid))
                {
                    return;
                }
                // The next tab is selected before this one is removed, so the control never
                // selects a removed item.
                if (tc.SelectedItem == this)
                {
                    DiyHeadTabItem tabItem = tc.CurrentNextItem();
                    tc.SelectedItem = tabItem;
                }
                // Disposes the widgets and resets the widget counts before the tab leaves the
                // control.
                ClearContainer();
                tc.Items.Remove(this);
            });
            menu.Items.Add(closeItem);
            MenuItem closeAllItem = MakeMoreMenuItem("关闭所有布局");
            closeAllItem.SetForegroundKey(BrushKeys.Red6);
            // The user confirms once for all tabs. After that each tab is checked for a veto and
            // cleared by itself, starting from the last one.
            closeAllItem.Click += ((sender, e) =>
            {
                if (!ConfirmDeleteAllLayout())
                {
                    return;
                }
                DiyHeadTabControl tc = this.Parent as DiyHeadTabControl;
                // The loop runs backwards because tabs are removed inside it. It stops at the
                // first tab whose widgets refuse removal, leaving earlier tabs open.
                for (int i = tc.Items.Count - 1; i >= 0; i--)
                {
                    DiyHeadTabItem tabItem = tc.Items[i] as DiyHeadTabItem;
                    if (!IsCanClearContainers(tabItem._mainGrid))
                    {
                        return;
                    }
                    // Uses the other tab's own ClearContainer, so its own widgets are disposed and
                    // its own counts are reset, not this tab's.
                    tabItem.ClearContainer();
                    tc.Items.Remove(tabItem);
                }
            });
            menu.Items.Add(closeAllItem);
            return menu;

        }

        /// <summary>
        /// The shared items go in front of the tab-specific ones. ExtraMenuItems must be non-null
        /// here. The same MenuItem objects are placed in this menu, and a WPF element can have only
        /// one logical parent, so these items can belong to one menu at a time.
        /// </summary>
        private void MakeMSContextMenu(ContextMenu menu)
        {
            foreach (var item in ExtraMenuItems)
            {
                menu.Items.Add(item);
            }

            menuCopy = MakeMoreMenuItem("复制");
            menuCopy.Click += OnCopyTabItem;
            menu.Items.Add(menuCopy);

            menuLock = MakeLockUnlockItem();
            menuLock.Click += OnLock;
            menu.Items.Add(menuLock);

            menuClear = MakeMoreMenuItem("清空组件");
            menuClear.Click += OnClearContainer;
            menu.Items.Add(menuClear);

            // The separator is collapsed together with the tab-specific items while the tab is in
            // picker mode.
            separator = new Separator { Height = 1, Margin = new Thickness(0, 4, 4, 3) };
            separator.SetBackgroundKey(BrushKeys.L2);
            separator.HorizontalAlignment = HorizontalAlignment.Stretch;
            menu.Items.Add(separator);
        }
        /// <summary>
        /// Every item made here records an action carrying the "标签页" tag and its own header at
        /// click time. WPF calls handlers in the order they were attached, so this one runs before
        /// any Click handler added later.
        /// </summary>
        private MenuItem MakeMoreMenuItem(string header)
        {
            var item = new MenuItem { Header = header };
            item.Click += ((sender, e) =>
            {
                MenuItem menuItem = sender as MenuItem;
                CbasControl.SendActionAnywhere(25031, PageNames.FuturesDiyPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.None, null, new string[] { "标签页", menuItem.Header.ToString() });
            });
            return item;
        }
        /// <summary>
        /// The header is computed from LockStatus through EnumsConverter, so the label changes
        /// whenever LockStatus does. This recording handler is attached before OnLock, so the
        /// action record reads the label as it was before the toggle.
        /// </summary>
        private MenuItem MakeLockUnlockItem()
        {
            MenuItem item = new MenuItem();
            item.SetBinding(MenuItem.HeaderProperty, new Binding("LockStatus") { Source = this, Converter = new Privotec.Sdk.EnumsConverter(), ConverterParameter = "true:解锁组件|锁定组件" });
            item.Click += ((sender, e) =>
            {
                MenuItem menuItem = sender as MenuItem;
                CbasControl.SendActionAnywhere(25031, PageNames.FuturesDiyPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.None, null, new string[] { "标签页", menuItem.Header.ToString() });
            });
            return item;
        }
        /// <summary>
        /// Copying is handled by the parent DiyHeadTabControl, which receives this tab.
        /// </summary>
        private void OnCopyTabItem(object sender, RoutedEventArgs e)
        {
            (this.Parent as DiyHeadTabControl).CopyTabItem(this);
        }
        /// <summary>
        /// Goes through the CLR setter, so every container's IsLocked and, for the selected tab,
        /// the control's lock display follow.
        /// </summary>
        private void OnLock(object sender, RoutedEventArgs e)
        {
            LockStatus = !LockStatus;
        }
        /// <summary>
        /// Only the user is asked here; IsCanClearContainers is not consulted, unlike closing a
        /// layout. The tab keeps its header and lock state.
        /// </summary>
        private void OnClearContainer(object sender, RoutedEventArgs e)
        {
            StandardWindow win = new FuturesTemplateCtrl(this._ownerWindow, "确认", "", FuturesTemplateCtrlType.Clear) { Win = { ContentText = "确认清空组件？", Title = "清空组件" } }.Win;
            if (win.ShowDialog() == StandardDialogResult.OK)
            {
                ClearContainer();
            }
        }
        /// <summary>
        /// 创建选择一个模板的页面
        /// </summary>
        /// <returns></returns>
        public Grid CreateTemplateSelectGrid()
        {
            // Two columns, a fixed 32-pixel one and a star one, and three rows: 51 pixels, 38
            // pixels, and the rest for the scrolling card list.
            templateSelectGrid = new Grid();
            templateSelectGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(32, GridUnitType.Pixel) });
            templateSelectGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            templateSelectGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(51, GridUnitType.Pixel) });
            templateSelectGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(38, GridUnitType.Pixel) });
            templateSelectGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // 切换来源
            TabControl sourcesTab = new TabControl() { BorderThickness = new Thickness(0), Margin = new Thickness(0, 0, 0, -4), VerticalAlignment = VerticalAlignment.Bottom };
            // Clearing Style drops the default tab control look. Each tab is then styled
            // individually with the resource looked up by the key DiyTemplateTabItemStyle.
            sourcesTab.Style = null;
            sourcesTab.SetBackgroundKey(BrushKeys.Transparent);
            TabItem all = new TabItem { Header = "全部" };
            TabItem build = new TabItem { Header = "系统" };
            TabItem mytemps = new TabItem { Header = "我的" };
            all.SetValue(TabItem.StyleProperty, Application.Current.Resources["DiyTemplateTabItemStyle"]);
            sourcesTab.Items.Add(all);
            build.SetValue(TabItem.StyleProperty, Application.Current.Resources["DiyTemplateTabItemStyle"]);
            sourcesTab.Items.Add(build);
            mytemps.SetValue(TabItem.StyleProperty, Application.Current.Resources["DiyTemplateTabItemStyle"]);
            sourcesTab.Items.Add(mytemps);
            // ChangeTemplateSource relies on the order the tabs were added: index 0 is all, 1 is
            // system, 2 is mine.
            sourcesTab.SelectionChanged += ((sender, e) =>
            {
                ChangeTemplateSource((sender as TabControl).SelectedIndex);
            });

            // 滚动
            _templateItemsControl = new ItemsControl { ItemsSource = TemplateItemsCollection };
            // A WrapPanel lets the template cards flow into rows across the available width. Each
            // card's look comes from the DiyTemplate resource.
            ItemsPanelTemplate panelTemplate = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
            _templateItemsControl.ItemsPanel = panelTemplate;
            _templateItemsControl.SetValue(ItemsControl.ItemTemplateProperty, Application.Current.Resources["DiyTemplate"]);
            ScrollViewer scrollTemp = new ScrollViewer();
            scrollTemp.Content = _templateItemsControl;

            //标题
            TextBlock tbTitle = new TextBlock { Text = "选择模板", HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Bottom };
            tbTitle.SetForegroundKey(BrushKeys.C1);
            tbTitle.SetFontSizeKey(FontKeys.Normal);


            templateSelectGrid.AddChild(tbTitle, 1, 0);


            templateSelectGrid.AddChild(sourcesTab, 1, 1);

            templateSelectGrid.AddChild(scrollTemp, 1, 2);
            return templateSelectGrid;
        }
        /// <summary>
        /// 锁定状态
        /// </summary>
        public bool LockStatus
        {
            get
            {
                return (bool)GetValue(LockStatusProperty);

            }
            set
            {
                SetValue(LockStatusProperty, value);
                // _mainGrid must already exist. Each container gets the same lock, and the tab
                // control's lock display follows only while this tab is selected.
                foreach (var item in _mainGrid.Children)
                {
                    if (item is DiyWidgetContainer container)
                    {
                        container.IsLocked = value;
                    }
                }
                // Only the selected tab drives the tab control's shared lock flag, so locking a
                // background tab leaves that flag alone.
                if (IsSelected)
                {
                    var tc = this.Parent as DiyHeadTabControl;
                    if (tc != null)
                    {
                        tc.LockStatus = value;
                    }
                }
            }
        }

        /// <summary>
        /// 预览区模板点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void LoadTemplateMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is a card Border whose DataContext is the template entry, and the entry's
            // type picks the loader. A type outside -1, 0 and 1 loads nothing, and Inited is still
            // set to true.
            DiyTemplateItem item = (sender as Border).DataContext as DiyTemplateItem;
            if (item.TemplateType == -1)
            {
                // The blank page goes straight to an empty editing surface with the toolbar,
                // without reading any layout file.
                LoadNewTemplateItem();
            }
            else if (item.TemplateType == 0)
            {
                IsSystemTemplateLayout = true;
                LoadSystemTemplateItem(item.Name, item.TemplateID);
            }
            else if (item.TemplateType == 1)
            {
                LoadUserTemplateItem(item.Name, item.TemplateID);
            }

            Inited = true;
        }
        /// <summary>
        /// 加载空白模板
        /// </summary>
        public void LoadNewTemplateItem()
        {
            // Switches from the picker to an empty editing surface for a fresh layout.
            _mainGrid.Children.Clear();
            IsTempalteSelectItem = false;
            // The tab gets a unique header, starting from the text "新布局".
            base.Header = (this.Parent as DiyHeadTabControl).GetUniqueHeader("新布局", false);
            Content = gridTabItemContent;
            // On a tab where the toolbar is already in the grid, OpenToolsWindow toggles it, so
            // this call hides a visible toolbar.
            OpenToolsWindow();
        }
        /// <summary>
        /// 加载系统模板
        /// </summary>
        /// <param name="header"></param>
        public void LoadSystemTemplateItem(string header, string layoutID)
        {
            // The header is made unique before the file is read, but it is only applied after the
            // JSON parses and has data. Text that does not parse to data leaves the tab unchanged
            // and shows no message. Only an empty read shows the message, which quotes the tab's
            // current header.
            try
            {
                header = (this.Parent as DiyHeadTabControl).GetUniqueHeader(header, true);
                string File = FuturesDiyLayoutManager.GetInstance().ReadSystemLayoutJson(layoutID);
                if (!string.IsNullOrEmpty(File))
                {
                    FuturesDiyLayoutJson futuresLayoutJson = JsonParser.Instanse.DeserializeToStr<FuturesDiyLayoutJson>(File);
                    if (futuresLayoutJson != null && futuresLayoutJson.data != null)
                    {
                        base.Header = header;
                        // Passing a security here is what makes a system template replace the
                        // security saved with each container.
                        Security defaultSecurity = GetDefaultSecurity();
                        InitLayout(futuresLayoutJson, defaultSecurity);
                        CbasControl.SendActionAnywhere(25040, PageNames.FuturesDiyPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.None, null, new string[] { "新增系统模板布局", header });
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("模板\"" + base.Header?.ToString() + "\"已损坏，无法加载");
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failure before InitLayout runs leaves the
                // tab as it was.
                APMLogger.AddQuoteExceptionAndLocal(ex, "DiyHeadTabItem.LoadSystemTemplateItem");

            }
        }
        /// <summary>
        /// 加载用户模板
        /// </summary>
        /// <param name="header"></param>
        public void LoadUserTemplateItem(string header, string layoutID)
        {
            // Same steps as the system loader, but it reads the user layout store, keeps each
            // container's saved security and records no action. After logging it rethrows, so the
            // caller sees the failure.
            try
            {
                header = (this.Parent as DiyHeadTabControl).GetUniqueHeader(header, true);
                // Reads from the user layout store by ID, while system templates use
                // ReadSystemLayoutJson.
                string File = FuturesDiyLayoutManager.GetInstance().ReadJson(layoutID);
                if (!string.IsNullOrEmpty(File))
                {
                    FuturesDiyLayoutJson futuresLayoutJson = JsonParser.Instanse.DeserializeToStr<FuturesDiyLayoutJson>(File);
                    if (futuresLayoutJson != null && futuresLayoutJson.data != null)
                    {
                        base.Header = header;
                        InitLayout(futuresLayoutJson);
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("模板\"" + base.Header?.ToString() + "\"已损坏，无法加载");
                }

            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "DiyHeadTabItem.LoadUserTemplateItem");
                throw ex;
            }
        }
        /// <summary>
        /// 初始化布局
        /// </summary>
        /// <param name="LayoutJson"></param>
        public void InitLayout(FuturesDiyLayoutJson LayoutJson, Security defaultSecurity = null, bool isTemplate = false)
        {
            // A null layout or null data returns before anything changes, so the tab keeps its
            // content and lock state.
            if (LayoutJson == null || LayoutJson.data == null)
            {
                return;
            }

            // The grid is cleared synchronously, while the replacement containers only arrive
            // through the queued idle callbacks below. For a short time after this method returns,
            // the tab is empty.
            _mainGrid.Children.Clear();
            // With isTemplate true the JSON only puts the tab into picker mode, and none of its
            // containers are built.
            IsTempalteSelectItem = isTemplate;

            if (!IsTempalteSelectItem)
            {
                if (LayoutJson.data.Containers != null)
                {
                    foreach (var contain in LayoutJson.data.Containers)
                    {
                        // Each container is built in its own idle-priority dispatcher call, so a
                        // large layout fills in after the tab has rendered. One bad container is
                        // logged and skipped without stopping the others.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                #region  遍历组件
                                // sizeMin starts at double.MaxValue in both dimensions. If no
                                // widget replaces it, those maximum values are passed on as the
                                // container's minimum width and content height.
                                List<FrameworkElement> widgetList = new List<FrameworkElement>();
                                Size sizeMin = new Size(double.MaxValue, double.MaxValue);
                                for (int i = 0; i < contain.WidgetList.Count; i++)
                                {
                                    FuturesDiyWidgetJsonData widget = contain.WidgetList[i];
                                    // Widget names are encoded as "name_key_isTrade_needContract",
                                    // the same form CreateRealWidget builds with string.Join. A
                                    // name segment that itself contains '_' would shift every
                                    // later field.
                                    string widgetName = widget.Name.Split('_')[0];
                                    string widgetKey = widget.Name.Split('_')[1];
                                    // The flags were written with bool.ToString, so they read back
                                    // as "True" or "False". Any other text makes bool.Parse throw,
                                    // and the catch below then skips the whole container.
                                    bool widgetType = bool.Parse(widget.Name.Split('_')[2]);
                                    bool widgetContract = bool.Parse(widget.Name.Split('_')[3]);
                                    string widgetConfig = widget.Config;
                                    widgetList.Add(CreateRealWidget(widgetName, widgetKey, widgetType, widgetContract, widgetConfig));
                                    Size sizeCurrent;
                                    // The lookup's return value is ignored, so whatever it writes
                                    // to sizeCurrent takes part in the comparison below.
                                    FuturesToolsClass.TryGetWidgetMinSizeByKey(widgetKey, out sizeCurrent);
                                    // The smaller size replaces the current minimum only when it
                                    // is smaller in both dimensions. Example: with a minimum of
                                    // (300,200), a widget of (250,250) does not replace it.
                                    if (sizeCurrent.Width < sizeMin.Width && sizeCurrent.Height < sizeMin.Height)
                                    {
                                        sizeMin = sizeCurrent;
                                    }
                                }
                                #endregion
                                // A stored security is the text "a|b". Its two parts go to the
                                // Security constructor in reverse order. A non-null
                                // defaultSecurity, as system templates pass, overrides what was
                                // stored for every container.
                                var security = defaultSecurity == null ? new Security(contain.Security.Split('|')[1], contain.Security.Split('|')[0]) : defaultSecurity;
                                // Every size and position is stored as text and read with
                                // double.Parse and bool.Parse, which follow the current culture;
                                // text that does not parse throws and drops this container through
                                // the catch. needChangeMargin is false, so saved positions are
                                // used without snapping, and every restored container is
                                // security-changeable.
                                GetWidgetContainer(double.Parse(contain.Width), double.Parse(contain.ContentHeight), sizeMin.Width, sizeMin.Height, widgetList, new Thickness(double.Parse(contain.Left), double.Parse(contain.Top), 0, 0), false, bool.Parse(contain.NeedSearch), contain.Group, security, true, contain.ShowSecurityName);
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Quote.LogError("Diy InitLayout error, msg:" + ex.ToString());
                            }
                        }), DispatcherPriority.ApplicationIdle);
                    }
                }
                // Content switches to the editing surface at once, and the queued containers
                // appear in it as the dispatcher reaches idle.
                Content = gridTabItemContent;
            }
            else
            {
                // In picker mode a new picker grid becomes the content, and the layout data is not
                // used.
                Content = CreateTemplateSelectGrid();
            }
            // Every loaded layout starts locked, and setting LockStatus also locks each container
            // that already exists. The containers created later in the idle callbacks pick up the
            // lock from LockStatus in GetWidgetContainer.
            LockStatus = true;
            Inited = true;
        }
        /// <summary>
        /// Appends to the shared list, and the change is mirrored into the filtered "my" lists. It
        /// does not save configuration; SaveAsTemplate calls SaveTemplateConfig afterwards.
        /// </summary>
        public static void AddNewUserTemplateItem(DiyTemplateItem item)
        {
            TemplateItemsCollection.Add(item);
        }
        /// <summary>
        /// 修改选择模板的名称
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void EditTemplateMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is the edit icon inside a template card. An empty or unchanged name does
            // nothing. Otherwise the rename goes through the parent control and the user list is
            // saved to configuration, and the save happens even when there is no DiyHeadTabControl
            // parent.
            string rename = "";
            DiyTemplateItem item = ((sender as PrivotecIcon).DataContext as DiyTemplateItem);
            ReNameTemplateTip(item.Name, "FuturesTemplateCtrl.TemplateTipInputBlockName", ref rename);
            if (!string.IsNullOrEmpty(rename) && item.Name != rename)
            {
                DiyHeadTabControl tc = this.Parent as DiyHeadTabControl;
                if (tc != null)
                {
                    tc.RenameDiyTemplate(item.TemplateID, rename);
                }
                SaveTemplateConfig();
            }
        }
        /// <summary>
        /// 打开修改名称弹窗
        /// </summary>
        /// <param name="name"></param>
        /// <param name="tipKey"></param>
        /// <param name="rename"></param>
        public void ReNameTemplateTip(string name, string tipKey, ref string rename)
        {
            // This tab's own name does not count as a duplicate.
            List<string> repeatNameList = (this.Parent as TabControl).Items.Cast<TabItem>().Select(r => r.Header.ToString()).ToList();
            // This needs a TabControl parent whose items are all TabItems with a non-null header,
            // and a non-null header on this tab.
            repeatNameList.Remove(base.Header.ToString());
            // The same dialog serves tab renames and template renames, told apart only by tipKey.
            // In both cases duplicates are checked against tab headers, and system template names
            // are handed over separately. A cancelled dialog leaves rename as it came in.
            FuturesTemplateCtrl control = new FuturesTemplateCtrl(this._ownerWindow, "重命名", name, FuturesTemplateCtrlType.Rename) { TipMessageKey = tipKey, RepeatTextList = repeatNameList, IsAllowRepeat = false, SystemTemplateNameList = TemplateItemsCollection.Where(dr => dr.TemplateType == 0).Select(dr => dr.Name).ToList(), IsTemplateSave = false };
            if (control.Win.ShowDialog() == StandardDialogResult.OK)
            {
                rename = control.Win.TbReName.Text;
            }
        }
        /// <summary>
        /// 修改选择模板名称
        /// </summary>
        /// <param name="TemplateID"></param>
        /// <param name="name"></param>
        public void RenameDiyTemplateItem(string TemplateID, string name)
        {
            // 用户模板不能同名
            DiyTemplateItem existTemplate = TemplateItemsCollection.FirstOrDefault(r => r.Name == name);
            // Any other entry already holding the new name is removed, so afterwards only the
            // renamed entry carries it. Example: renaming ID A to "X" while ID B is named "X"
            // removes B, then A becomes "X". Only the first entry with the given ID is renamed.
            if (existTemplate != null && existTemplate.TemplateID != TemplateID)
            {
                TemplateItemsCollection.Remove(existTemplate);
            }
            for (int i = 0; i < TemplateItemsCollection.Count; i++)
            {
                if (TemplateItemsCollection[i].TemplateID == TemplateID)
                {
                    TemplateItemsCollection[i].Name = name;
                    break;
                }
            }
        }
        /// <summary>
        /// 保存模板后修改模板列表
        /// </summary>
        /// <param name="coverLayoutID">要覆盖的旧的ID</param>
        /// <param name="layoutID">覆盖后的新的ID</param>
        /// <param name="imageUrl">封面图地址</param>
        public static void UpdateDiyTemplateItem(string coverLayoutID, string layoutID, string imageUrl)
        {
            // Only the first entry with the old ID changes, and its name is kept. The ID and cover
            // path are changed in place on the existing entry, without removing or adding it.
            for (int i = 0; i < TemplateItemsCollection.Count; i++)
            {
                if (TemplateItemsCollection[i].TemplateID == coverLayoutID)
                {
                    TemplateItemsCollection[i].TemplateID = layoutID;
                    TemplateItemsCollection[i].TemplateUrl = imageUrl;
                    break;
                }
            }
        }
        /// <summary>
        /// 删除模板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DelTemplateMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is the delete icon inside a template card. After the user confirms, the
            // entry leaves the list through the parent control, the user list is saved, and then
            // the layout file stored under that ID is deleted.
            DiyTemplateItem item = (sender as PrivotecIcon).DataContext as DiyTemplateItem;

            //删除模板
            StandardWindow win = new FuturesTemplateCtrl(this._ownerWindow, "确认", item.Name, FuturesTemplateCtrlType.Delete) { Win = { ContentText = "确认删除模板\"" + item.Name + "\"?", Title = "删除模板" } }.Win;
            if (win.ShowDialog() == StandardDialogResult.OK)
            {
                DiyHeadTabControl tc = this.Parent as DiyHeadTabControl;
                if (tc != null)
                {
                    tc.RemoveDiyTemplate(item.TemplateID);
                }
                SaveTemplateConfig();
                DeleteLayoutConfig(item.TemplateID);
            }
        }

        /// <summary>
        /// 删除选择模板
        /// </summary>
        /// <param name="TemplateID"></param>
        public void RemoveDiyTemplateItem(string TemplateID)
        {
            // Removes only the first entry with the ID. RemoveAt raises a Remove change, which the
            // mirror handler passes on to the filtered lists.
            for (int i = 0; i < TemplateItemsCollection.Count; i++)
            {
                if (TemplateItemsCollection[i].TemplateID == TemplateID)
                {
                    TemplateItemsCollection.RemoveAt(i);
                    break;
                }
            }
        }
        /// <summary>
        ///  切换右上角预览模板区模板资源
        /// </summary>
        /// <param name="selectIndex"></param>
        private void ChangeTemplateSource(int selectIndex)
        {
            if (selectIndex == 2) //我的模板
            {
                // This filtered copy is registered so that later master changes reach it through
                // OnTemplateCollectionChanged.
                var tempList = new ObservableCollection<DiyTemplateItem>(TemplateItemsCollection.Where(r => r.TemplateType == 1));
                if (!_listMyTemplates.Contains(tempList))
                {
                    _listMyTemplates.Add(tempList);
                }
                _templateItemsControl.ItemsSource = tempList;
            }
            else if (selectIndex == 1)//系统模板
            {
                // The system view is a snapshot that is not registered for updates, so changes to
                // the master list reach it only when the tab is selected again.
                var tempList = new ObservableCollection<DiyTemplateItem>(TemplateItemsCollection.Where(r => r.TemplateType == 0));
                _templateItemsControl.ItemsSource = tempList;
            }
            else
            {
                _templateItemsControl.ItemsSource = TemplateItemsCollection;
            }
        }
        public void OpenToolsWindow()
        {
            // The toolbar and its FuturesToolsClass are created once per tab and reused for the
            // life of the tab.
            if (toolsWindow == null)
            {
                futuresToolsClass = new FuturesToolsClass();
                toolsWindow = futuresToolsClass.GetToolsWindow();
            }

            // The first call adds the toolbar. Later calls toggle its visibility.
            if (!gridTabItemContent.Children.Contains(toolsWindow))
            {
                gridTabItemContent.AddChild(toolsWindow, 0, 0);
            }
            else
            {
                toolsWindow.Visibility = toolsWindow.IsVisible ? Visibility.Collapsed : Visibility.Visible;
            }
            // The 18-pixel top and right margin is set again on every call.
            toolsWindow.Margin = new Thickness(0, 18, 18, 0);
        }

        private void ClearGroupSecurityDic(string Group)
        {
            // An empty group name is never tracked. The loop stops at the first container still in
            // the group.
            if (!string.IsNullOrEmpty(Group))
            {
                // count is only used as a found flag, because the loop breaks at the first match.
                int count = 0;
                foreach (var item in _mainGrid.Children)
                {
                    DiyWidgetContainer diyWidgetContainer = item as DiyWidgetContainer;
                    if (diyWidgetContainer != null && diyWidgetContainer.Group == Group)
                    {
                        count++;
                        break;
                    }
                }
                if (count == 0)
                {
                    if (GroupSecurityDic.ContainsKey(Group))
                    {
                        GroupSecurityDic.Remove(Group);
                    }
                    if (GroupTradeAccountDic.ContainsKey(Group))
                    {
                        GroupTradeAccountDic.Remove(Group);
                    }
                    if (GroupProductClassDic.ContainsKey(Group))
                    {
                        GroupProductClassDic.Remove(Group);
                    }
                }
            }
        }
        /// <summary>
        /// Dispose runs after the container has left the grid. Its Group is read after Dispose, so
        /// the group name has to stay readable on a disposed container.
        /// </summary>
        private void RemoveContainer(DiyWidgetContainer container)
        {
            if (container != null)
            {
                // The container leaves the grid before the group check, so the container itself is
                // not counted as still using the group.
                _mainGrid.Children.Remove(container);
                container.Dispose();
                ClearGroupSecurityDic(container.Group);
            }
        }
        /// <summary>
        /// Only records the group's security in this tab's dictionary and does not push it to the
        /// other containers of the group. A container that joins the group later takes it up in
        /// DiyWidgetContainer_GroupChanged.
        /// </summary>
        private void UpdateSameGroupSecurity(string Group, Security security)
        {
            if (!string.IsNullOrEmpty(Group))
            {
                GroupSecurityDic[Group] = security;
            }
        }
        /// <summary>
        /// Does nothing when this tab is not inside a DiyHeadTabControl.
        /// </summary>
        private void ShowLockTip()
        {
            DiyHeadTabControl tc = this.Parent as DiyHeadTabControl;
            if (tc != null)
            {
                tc.ShowLockTip();
            }
        }
        private void ShowSaveTip()
        {
            // The save tip appears only once per tab.
            if (_isShowSaveTip)
            {
                return;
            }
            // The latch is set before the parent is checked, so it is used up even when there is
            // no DiyHeadTabControl parent.
            _isShowSaveTip = true;
            DiyHeadTabControl tc = this.Parent as DiyHeadTabControl;
            if (tc != null)
            {
                tc.ShowSaveTip();
            }
        }
        public void SaveAsTemplate()
        {
            // The duplicate list holds user template names only, and system names are passed
            // separately. When the dialog reports a repeat through RepeatOrNot, the existing user
            // template with the entered name is overwritten instead of a new one being added.
            var control = new FuturesTemplateCtrl(this._ownerWindow, "保存为模板", base.Header.ToString(), FuturesTemplateCtrlType.Add) { TipMessageKey = "FuturesTemplateCtrl.TemplateTipInputBlockName", RepeatTextList = TemplateItemsCollection.Where(dr => dr.TemplateType == 1).Select(dr => dr.Name).ToList(), SystemTemplateNameList = TemplateItemsCollection.Where(dr => dr.TemplateType == 0).Select(dr => dr.Name).ToList() };
            if (control.Win.ShowDialog() == StandardDialogResult.OK)
            {
                // The new layout ID is the current time at one-second resolution. It also names
                // the cover image and the layout file.
                LayoutID = DateTime.Now.ToString("yyyyMMddHHmmss");
                string imageUrl = FuturesDiyTemplateManager.GetInstance().GetCoverImageUrl(LayoutID);
                // The cover snapshot is taken from _mainGrid before the list changes. A failed
                // snapshot is logged, and the template is still saved with this image path.
                ConvertToPng(_mainGrid, imageUrl);

                if (control.RepeatOrNot)
                {
                    // Overwriting an existing template keeps the entry but moves it to the new ID
                    // and image, and deletes the old layout file.
                    string templateID = TemplateItemsCollection.Where(dr => dr.Name == control.Win.TbReName.Text).Select(dr => dr.TemplateID).ToList()[0];
                    UpdateDiyTemplateItem(templateID, LayoutID, imageUrl);
                    DeleteLayoutConfig(templateID);
                }
                else
                {
                    AddNewUserTemplateItem(new DiyTemplateItem(LayoutID, control.Win.TbReName.Text, 1, imageUrl));
                }
                // The layout file is written under the new ID before the template list that
                // references it is saved.
                SaveLayoutConfig();
                SaveTemplateConfig();
            }
        }
        /// <summary>
        /// Returns true only for an OK result, so closing the dialog any other way counts as
        /// cancel.
        /// </summary>
        private bool ConfirmDeleteLayout()
        {
            var control = new FuturesTemplateCtrl(this._ownerWindow, "确认", base.Header.ToString(), FuturesTemplateCtrlType.Delete) { Win = { ContentText = "确认删除布局\"" + base.Header.ToString() + "\"?", Title = "删除布局" } };
            return control.Win.ShowDialog() == StandardDialogResult.OK;
        }
        /// <summary>
        /// Same dialog type as the single delete. This tab's header is passed in, while the message
        /// text refers to all layouts.
        /// </summary>
        private bool ConfirmDeleteAllLayout()
        {
            var control = new FuturesTemplateCtrl(this._ownerWindow, "确认", base.Header.ToString(), FuturesTemplateCtrlType.Delete) { Win = { ContentText = "确认删除全部布局?", Title = "删除全部布局" } };
            return control.Win.ShowDialog() == StandardDialogResult.OK;
        }
        private bool ConvertToPng(Grid element, string imageUrl)
        {
            try
            {
                // A Graphics for the zero window handle, which is the desktop, supplies the screen
                // DPI.
                System.Drawing.Graphics currentGraphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
                // The snapshot uses the screen DPI and is then scaled down to a 222x116 cover
                // image.
                RenderTargetBitmap bmp = new RenderTargetBitmap((int)element.ActualWidth, (int)element.ActualHeight, currentGraphics.DpiX, currentGraphics.DpiY, PixelFormats.Default);
                // The bitmap size is the grid's actual size truncated to whole pixels. A grid of
                // zero width or height makes the constructor throw, which is logged and returns
                // false.
                bmp.Render(element);
                PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
                pngEncoder.Frames.Add(BitmapFrame.Create(bmp));
                // The PNG goes through a memory stream so it can be reopened as a System.Drawing
                // image for scaling and then written to imageUrl.
                using (MemoryStream ms = new MemoryStream())
                {
                    pngEncoder.Save(ms);
                    ms.Position = 0;
                    System.Drawing.Bitmap img = ScreenCutHelper.ZoomBitMap(new System.Drawing.Bitmap(System.Drawing.Image.FromStream(ms)), 222, 116);
                    img.Save(imageUrl);
                    img.Dispose();
                }
                return true;
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "DiyHeadTabItem.ConvertToPng");
                return false;
            }
        }
        /// <summary>
        /// FuturesDiyLayoutJson is built from this tab, and the file name comes from LayoutID, so
        /// LayoutID has to be set first.
        /// </summary>
        private void SaveLayoutConfig()
        {
            string json = JsonParser.Instanse.Serialize(new FuturesDiyLayoutJson(this));
            FuturesDiyLayoutManager.GetInstance().WriteJson(json, LayoutID);
        }
        private void DeleteLayoutConfig(string layoutID)
        {
            FuturesDiyLayoutManager.GetInstance().DeleteLayoutFile(layoutID);
        }
        /// <summary>
        /// Writes all user entries in their current list order and replaces the stored list. Blank
        /// and system entries are filtered out and never written.
        /// </summary>
        private void SaveTemplateConfig()
        {
            var userTemplates = TemplateItemsCollection.Where(dr => dr.TemplateType == 1);

            FuturesDiyTemplateJson sourceTemplateJson = new FuturesDiyTemplateJson()
            {
                data = new List<FuturesDiyTemplateJsonData>()
            };

            foreach (var item in userTemplates)
            {
                sourceTemplateJson.data.Add(new FuturesDiyTemplateJsonData()
                {
                    Name = item.Name,
                    Url = item.TemplateUrl,
                    LayoutID = item.TemplateID
                });
            }

            AppService.ConfigAccessor.Set(sourceTemplateJson);
        }
        public void ToolsMouseEnter(object sender, MouseEventArgs e)
        {
        }
        public void ToolsMouseLeave(object sender, MouseEventArgs e)
        {
        }
        /// <summary>
        /// 点是否在某组件上
        /// </summary>
        /// <param name="diyWidgetExcept"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        private DiyWidgetContainer GetStayDiyWidget(DiyWidgetContainer diyWidgetExcept, Point point)
        {
            // Only each container's header strip, TAB_ITEM_HEIGHT tall from its top margin, is
            // tested, with inclusive edges. The first match in child order wins, whatever the
            // z-index. Example: a point at (120, 40) hits a container at left 100, top 30 and
            // width 300, because 40 lies within 30 to 54.
            foreach (var item in _mainGrid.Children)
            {
                DiyWidgetContainer diyWidget = item as DiyWidgetContainer;
                if (diyWidget != null && diyWidgetExcept != diyWidget)
                {
                    if (IsPointStayRectangle(diyWidget.Margin.Left, diyWidget.Width, diyWidget.Margin.Top, TAB_ITEM_HEIGHT, point))
                    {
                        return diyWidget;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 根据主Grid边缘和其他组件计算吸附后的位置
        /// 返回需要修正的left、right、top、bottom值
        /// </summary>
        /// <param name="beginX"></param>
        /// <param name="beginY"></param>
        /// <returns></returns>
        private Dictionary<string, double> GetRealLeftAndTop(double beginX, double beginY, DiyWidgetContainer diyWidgetSelf)
        {
            // left and top are new margins from aligning near edges. right and bottom are also a
            // left and a top margin, worked out by aligning the far edges. Callers apply left then
            // right and top then bottom, so a far-edge match overrides a near-edge one, and a
            // later neighbour in child order overwrites an earlier one.
            var result = new Dictionary<string, double>();

            #region 主Grid其他边缘寻找

            // With a DISTANCE of 10, a beginX of 7 snaps to 0, while 11 does not.
            if (beginX <= DISTANCE)
            {
                result["left"] = 0;
            }

            // The bottom-edge test comes before the top-edge test, so a container near both edges
            // snaps to the top. The same ordering makes the right grid edge win over the left.
            if (Math.Abs(_mainGrid.ActualHeight - beginY - diyWidgetSelf.ActualHeight) <= DISTANCE)
            {
                // The grid-edge tests use the moving container's ActualWidth and ActualHeight,
                // while the neighbour tests below use its Width and Height.
                result["top"] = _mainGrid.ActualHeight - diyWidgetSelf.ActualHeight;
            }

            if (beginY <= DISTANCE)
            {
                result["top"] = 0;
            }

            if (Math.Abs(_mainGrid.ActualWidth - beginX - diyWidgetSelf.ActualWidth) <= DISTANCE)
            {
                result["left"] = _mainGrid.ActualWidth - diyWidgetSelf.ActualWidth;
            }
            #endregion

            #region 组件寻找
            foreach (var item in _mainGrid.Children)
            {
                DiyWidgetContainer diyWidget = item as DiyWidgetContainer;
                if (diyWidget != null && diyWidgetSelf != diyWidget)
                {
                    // This applies only when the two containers overlap vertically, widened by
                    // DISTANCE, so a widget far above or below never causes horizontal snapping.
                    if (!(beginY > diyWidget.Margin.Top + diyWidget.Height + DISTANCE || beginY + diyWidgetSelf.Height + DISTANCE < diyWidget.Margin.Top))
                    {
                        // Aligns left edges, so both containers start at the same x.
                        if (Math.Abs(beginX - diyWidget.Margin.Left) <= DISTANCE)
                        {
                            result["left"] = diyWidget.Margin.Left;
                        }
                        else if (Math.Abs(beginX - (diyWidget.Margin.Left + diyWidget.Width)) <= DISTANCE)
                        {
                            // This snaps next to the neighbour's right side, leaving a ContainGap
                            // gap. Example: a neighbour at left 100 with width 300 puts this one
                            // at 400 + ContainGap.
                            result["left"] = diyWidget.Margin.Left + diyWidget.Width + ContainGap;
                        }

                        if (Math.Abs(beginX + diyWidgetSelf.Width - diyWidget.Margin.Left) <= DISTANCE)
                        {
                            // This places the far edge flush against the neighbour's left side
                            // with a gap. Example: a neighbour at 500, width 200 and a gap of 4
                            // give a left of 296.
                            result["right"] = diyWidget.Margin.Left - diyWidgetSelf.Width - ContainGap;
                        }
                        else if (Math.Abs(beginX + diyWidgetSelf.Width - (diyWidget.Margin.Left + diyWidget.Width)) <= DISTANCE)
                        {
                            result["right"] = diyWidget.Margin.Left + diyWidget.Width - diyWidgetSelf.Width;
                        }
                    }

                    // This applies only when the two containers overlap horizontally, widened by
                    // DISTANCE. It mirrors the vertical test above for top and bottom snapping.
                    if (!(beginX > diyWidget.Margin.Left + diyWidget.Width + DISTANCE || beginX + diyWidgetSelf.Width + DISTANCE < diyWidget.Margin.Left))
                    {
                        if (Math.Abs(beginY - diyWidget.Margin.Top) <= DISTANCE)
                        {
                            result["top"] = diyWidget.Margin.Top;
                        }
                        else if (Math.Abs(beginY - (diyWidget.Margin.Top + diyWidget.Height)) <= DISTANCE)
                        {
                            // Mirrors the horizontal gap: the top is placed ContainGap below the
                            // neighbour's bottom. Example: a neighbour at top 50 with height 200
                            // puts this one at 250 plus ContainGap.
                            result["top"] = diyWidget.Margin.Top + diyWidget.Height + ContainGap;
                        }

                        if (Math.Abs(beginY + diyWidgetSelf.Height - diyWidget.Margin.Top) <= DISTANCE)
                        {
                            result["bottom"] = diyWidget.Margin.Top - diyWidgetSelf.Height - ContainGap;
                        }
                        else if (Math.Abs(beginY + diyWidgetSelf.Height - (diyWidget.Margin.Top + diyWidget.Height)) <= DISTANCE)
                        {
                            // Aligns bottom edges. Example: a neighbour at top 50 with height 200
                            // and a moving height of 120 give a top of 130.
                            result["bottom"] = diyWidget.Margin.Top + diyWidget.Height - diyWidgetSelf.Height;
                        }
                    }
                }
            }
            #endregion

            return result;
        }
        /// <summary>
        /// 将NaN或负数修正为0
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private double CorrectDoubleValue(double value)
        {
            // This also guards against the NaN margins of unplaced elements.
            if (!(double.IsNaN(value) || value < 0))
            {
                return value;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Reads the widget key from the second '_' segment of the newly selected tab's content
        /// name. Content not named by CreateRealWidget makes the split fail, and that exception
        /// propagates out of the handler.
        /// </summary>
        private void ContainerTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var container = sender as DiyWidgetContainer;
                if (container == null)
                {
                    return;
                }
                if (e.AddedItems == null || e.AddedItems.Count <= 0)
                {
                    return;
                }
                var item = e.AddedItems[0] as TabItem;
                if (item == null)
                {
                    return;
                }
                var fe = item.Content as FrameworkElement;
                if (fe == null)
                {
                    return;
                }
                string widgetName = fe.Name.Split('_')[1];
                // Only a container whose selected tab is a main chart group delays resizing.
                container.IsDelayResize = widgetName == WidgetKeys.MainChartGroup;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private void ContainerDragElementMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DealElementMouseLeftButtonDown(sender, e, ClickSource.ContainerDrag);
        }
        private void ContainerMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DealElementMouseLeftButtonDown(sender, e, ClickSource.ContainerOwn);
        }
        /// <summary>
        /// Clears the drag target and pressed tab on any left-button release inside a container.
        /// clickSource is reset separately in OnPreviewMouseLeftButtonUp.
        /// </summary>
        private void ContainerMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            mouseDownTabItem = null;
            dragDiyWidgetContainer = null;
        }
        private void ContainerTabItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The tab item is found by hit testing at the moment of the press, so a later tear-off
            // knows which widget to pull out.
            mouseDownTabItem = Helpers.GetElementUnderMouse<TabItem>();
            DealElementMouseLeftButtonDown(sender, e, ClickSource.ContainerTabItem);
        }
        public void ToolsMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DealElementMouseLeftButtonDown(sender, e, ClickSource.ToolImage);
        }
        /// <summary>
        /// This records which element started the press. OnMouseMove and the button-up handler then
        /// act on this source.
        /// </summary>
        private void DealElementMouseLeftButtonDown(object sender, EventArgs e, ClickSource source)
        {
            clickSource = source;
            if (source == ClickSource.ContainerOwn)
            {
                #region 容器自己
                var container = sender as DiyWidgetContainer;
                if (container != null)
                {
                    // Example: with containers at z 3 and 5, clicking the one at 3 moves it to 6,
                    // while clicking the one at 5 leaves everything as it is.
                    int maxZindex = GetMaxZindex();
                    // The container is raised only when another container sits above it, which
                    // keeps z-indexes from growing on repeated clicks of the top container.
                    if (maxZindex > Panel.GetZIndex(container))
                    {
                        maxZindex++;
                        Panel.SetZIndex(container, maxZindex);
                    }
                }
                #endregion
            }
            else if (source == ClickSource.ContainerDrag)
            {
                #region 拖拽子容器
                var container = sender as DiyWidgetContainer;
                if (container != null)
                {
                    dragDiyWidgetContainer = container;
                    Point point = (e as MouseButtonEventArgs).GetPosition(_mainGrid);
                    // This stores the grab offset inside the container, so the container keeps the
                    // same point under the cursor while it moves.
                    sizeMouseContainer.Width = point.X - container.Margin.Left;
                    sizeMouseContainer.Height = point.Y - container.Margin.Top;
                    // The grid size is frozen for the whole drag so that moving a container past
                    // the visible area does not make the grid grow or reflow.
                    // OnPreviewMouseLeftButtonUp sets it back to NaN.
                    _mainGrid.Height = _mainGrid.ActualHeight;
                    _mainGrid.Width = _mainGrid.ActualWidth;
                }
                #endregion
            }
            else if (source == ClickSource.ContainerTabItem)
            {
                #region 拖拽子容器
                var container = sender as DiyWidgetContainer;
                if (container != null)
                {
                    dragDiyWidgetContainer = container;
                    // For a tab drag the press point is kept in grid coordinates. A tear-off
                    // offsets the new container by how far the pointer has moved since then.
                    oldPoint = (e as MouseButtonEventArgs).GetPosition(_mainGrid);
                }
                #endregion
            }
            else if (source == ClickSource.ToolImage)
            {
                #region 拖拽工具插件
                var image = sender as Border;
                if (image != null)
                {
                    DiyToolWidgetItem toolItem = image.DataContext as DiyToolWidgetItem;
                    if (toolItem != null)
                    {
                        // A small 80x60 copy of the tool icon. It carries the tool item as
                        // DataContext, so the move and drop handlers can tell which tool is being
                        // dragged.
                        Border imgInside = new Border { BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(2) };
                        Image img = new Image
                        {
                            Source = new BitmapImage(new Uri(toolItem.Url)),
                            HorizontalAlignment = HorizontalAlignment.Center,
                            Stretch = Stretch.Fill
                        };
                        imgInside.SetBackgroundKey(BrushKeys.Gray5);
                        imgInside.SetBorderBrushKey(BrushKeys.L1);
                        imgInside.Child = img;
                        toolsPopupInside = new Border { Width = 80, Height = 60, Child = imgInside, DataContext = toolItem };
                        // Relative to the pressed tool image, not to the grid.
                        oldPoint = (e as MouseButtonEventArgs).GetPosition(image);
                        // The popup gets its child now but stays closed until the first move with
                        // the button held. OnPreviewMouseLeftButtonUp only treats the press as a
                        // drop once the popup is open.
                        moveImagePopup.Child = toolsPopupInside;
                    }
                }
                #endregion
            }
            // Every press recomputes the merge highlights.
            SetContainerIntoHotStatus();
        }
        /// <summary>
        /// Dispatches on clickSource set at press time and on the left button still being down, so
        /// a move without a recorded press only refreshes hit testing and highlights.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (toolsWindow != null)
            {
                // Hit testing on the toolbar is switched off while a container is dragged, so the
                // toolbar does not take the drop. It is switched back on at the next mouse move.
                toolsWindow.IsHitTestVisible = true;
            }
            if (clickSource == ClickSource.ToolImage && e.LeftButton == MouseButtonState.Pressed && toolsPopupInside != null)
            {
                #region 拖拽图片
                // Capturing on the grid keeps move and release events coming while the pointer is
                // over the popup or outside the grid. The release handler gives the capture up
                // first.
                if (!_mainGrid.IsMouseCaptured)
                {
                    _mainGrid.CaptureMouse();
                }

                if (!moveImagePopup.IsOpen)
                {
                    moveImagePopup.IsOpen = true;
                    (toolsPopupInside.DataContext as DiyToolWidgetItem).Opacity = 0.2;
                }

                Point point = Mouse.GetPosition(_mainGrid);
                Point pointWin = toolsWindow.TranslatePoint(new Point(0, 0), _mainGrid);
                // The toolbar rectangle comes from its position translated into grid coordinates
                // and its set Width and Height, with inclusive edges.
                if (IsPointStayRectangle(pointWin.X, toolsWindow.Width, pointWin.Y, toolsWindow.Height, point))
                {
                    if (moveImagePopup.Child != toolsPopupInside)
                    {
                        moveImagePopup.Child = toolsPopupInside;
                    }
                }
                else
                {
                    // Each time the pointer leaves the toolbar, a fresh outline is built, because
                    // the child is the small icon again at that point.
                    if (moveImagePopup.Child != toolsPopupOutside)
                    {
                        var toolWidget = toolsPopupInside.DataContext as DiyToolWidgetItem;
                        // The outside preview has the size the real container will have: the
                        // widget height, plus the search panel height when the widget needs a
                        // contract, plus the tab header.
                        toolsPopupOutside = new Border { IsHitTestVisible = false, Width = toolWidget.Width, BorderThickness = new Thickness(1, 1, 1, 1), Height = toolWidget.Height + (toolWidget.NeedSearchContact == true ? OLDSEARCHPANELHEIGHT : 0) + TAB_ITEM_HEIGHT };
                        toolsPopupOutside.SetBackgroundKey(BrushKeys.F2);
                        toolsPopupOutside.SetBorderBrushKey(BrushKeys.L3);
                        moveImagePopup.Child = toolsPopupOutside;
                    }
                }

                // The popup is offset by the grab point inside the tool image, so the preview
                // stays under the cursor in the same relative spot.
                moveImagePopup.PlacementRectangle = new Rect(point.X - oldPoint.X, point.Y - oldPoint.Y, 0, 0);
                #endregion
            }
            else if (clickSource == ClickSource.ContainerDrag && e.LeftButton == MouseButtonState.Pressed)
            {
                #region 拖拽容器

                // A locked layout stops the drag and shows the tip. Resetting clickSource means
                // the tip appears once per press, not on every move.
                if (LockStatus)
                {
                    ShowLockTip();
                    // The grid size pinned at press time has to be released here: with clickSource
                    // reset, the button-up handler will not reach the branch that would otherwise
                    // release it.
                    _mainGrid.Height = Double.NaN;
                    _mainGrid.Width = Double.NaN;
                    clickSource = ClickSource.None;
                    return;
                }
                if (toolsWindow != null)
                {
                    toolsWindow.IsHitTestVisible = false;
                }
                if (dragDiyWidgetContainer != null)
                {
                    Point point = e.GetPosition(_mainGrid);
                    double left = point.X - sizeMouseContainer.Width;
                    double top = point.Y - sizeMouseContainer.Height;
                    // The raw position keeps the grab offset, and snapping may then replace either
                    // coordinate.
                    var dic = GetRealLeftAndTop(left, top, dragDiyWidgetContainer);
                    double resultLeft;
                    if (dic.TryGetValue("left", out resultLeft))
                    {
                        left = resultLeft;
                    }
                    double resultRight;
                    if (dic.TryGetValue("right", out resultRight))
                    {
                        left = resultRight;
                    }
                    double resultTop;
                    if (dic.TryGetValue("top", out resultTop))
                    {
                        top = resultTop;
                    }
                    double resultBottom;
                    if (dic.TryGetValue("bottom", out resultBottom))
                    {
                        top = resultBottom;
                    }
                    dragDiyWidgetContainer.Margin = new Thickness(left, top, 0, 0);
                    // The first real move of a container prompts the user to save.
                    ShowSaveTip();
                }

                #endregion
            }
            else if (clickSource == ClickSource.ContainerTabItem && e.LeftButton == MouseButtonState.Pressed)
            {
                #region 拖拽资源
                // A locked tab ignores tab drags without showing the lock tip.
                if (LockStatus)
                {
                    clickSource = ClickSource.None;
                    return;
                }
                if (dragDiyWidgetContainer != null && mouseDownTabItem != null)
                {
                    // A container with a fixed security keeps its tabs. clickSource stays as it
                    // is, so every later move runs into this same check.
                    if (!dragDiyWidgetContainer.IsSecurityChangeable)
                        return;

                    Point pointDiyGrid = e.GetPosition(_mainGrid);
                    // While the pointer is still within the header strip (tab height plus
                    // DISTANCE), the tab is not torn off. This lets small movements while clicking
                    // a tab do nothing.
                    if (IsPointInContrainerMoveOutHotArea(dragDiyWidgetContainer, pointDiyGrid))
                    {
                        return;
                    }
                    // This tears off the tab: the widget leaves its container and goes into a new
                    // container of the same size, group and security at the dragged offset. From
                    // here the drag continues as a normal container drag.
                    dragDiyWidgetContainer.RemoveMenuItem(mouseDownTabItem);

                    // Example: a container at left 100, pressed at x 150 and now at x 230, gives
                    // the new container a left of 180. Negative results are clamped to 0.
                    double left = CorrectDoubleValue(dragDiyWidgetContainer.Margin.Left + pointDiyGrid.X - oldPoint.X);
                    double top = CorrectDoubleValue(dragDiyWidgetContainer.Margin.Top + pointDiyGrid.Y - oldPoint.Y);
                    FrameworkElement ele = mouseDownTabItem.Content as FrameworkElement;
                    string widgetKey = ele.Name.Split('_')[1];
                    Size sizeMin = new Size(dragDiyWidgetContainer.MinWidth, dragDiyWidgetContainer.ContentMinHeight);
                    // This is an out parameter, so whatever the lookup writes replaces the
                    // container-based starting value.
                    FuturesToolsClass.TryGetWidgetMinSizeByKey(widgetKey, out sizeMin);
                    // The fourth name segment is the needs-contract flag, and it becomes the new
                    // container's needSearch argument.
                    bool isKline = bool.Parse(ele.Name.Split('_')[3]);
                    // The new container takes the source's width, content height, group, security
                    // and changeability. It is not snapped, and it receives the same widget
                    // element after RemoveMenuItem has been called on the old container.
                    var newDiyWidget = GetWidgetContainer(dragDiyWidgetContainer.Width, dragDiyWidgetContainer.ContentHeight, sizeMin.Width, sizeMin.Height, new List<FrameworkElement> { ele }, new Thickness(left, top, 0, 0), false, isKline, dragDiyWidgetContainer.Group, dragDiyWidgetContainer.SelectedSecurity, dragDiyWidgetContainer.IsSecurityChangeable);
                    dragDiyWidgetContainer = newDiyWidget;
                    oldPoint = e.GetPosition(_mainGrid);
                    // Switching the source here makes the following mouse moves move the new
                    // container instead of tearing off again.
                    clickSource = ClickSource.ContainerDrag;
                }
                #endregion
            }
            // Highlights are recomputed on every move so the container under the dragged one
            // lights up.
            SetContainerIntoHotStatus();
        }
        /// <summary>
        /// The finally block always resets clickSource and the highlights, even when a branch
        /// returns early.
        /// </summary>
        private void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Capture taken during a tool drag is released first, whatever the source of the
                // press.
                if (_mainGrid.IsMouseCaptured)
                {
                    _mainGrid.ReleaseMouseCapture();
                }
                if (clickSource == ClickSource.ToolImage && moveImagePopup != null && moveImagePopup.IsOpen)
                {
                    #region 拖拽到可码组件
                    moveImagePopup.IsOpen = false;
                    (toolsPopupInside.DataContext as DiyToolWidgetItem).Opacity = 1; //恢复透明度
                    Point point = Mouse.GetPosition(_mainGrid);
                    Point pointWin = toolsWindow.TranslatePoint(new Point(0, 0), _mainGrid);
                    // A drop back onto the toolbar cancels the add and only closes the preview.
                    if (!IsPointStayRectangle(pointWin.X, toolsWindow.Width, pointWin.Y, toolsWindow.Height, point))
                    {
                        DiyToolWidgetItem itemData = toolsPopupInside.DataContext as DiyToolWidgetItem;
                        // The limit check comes before anything is created. Over the limit a tip
                        // is shown on the editing surface and nothing is added.
                        if (!IsCanAddWidget(itemData.WidgetKeys))
                        {
                            TippBox.Show("FuturesDiy.LimitWidgetCount", gridTabItemContent, PlacementMode.Center, 2);
                            return;
                        }

                        // Adding the MouseOrder tool writes a guide config flag and hides that
                        // tool's notice mark.
                        if (itemData.WidgetKeys == "MouseOrder")
                        {
                            FuncGuideConfigManager.instance.SetValue("IsShowDiyMouseOrderTips", "True");
                            itemData.NoticeVisibility = Visibility.Hidden;
                        }

                        // The target lookup uses the raw pointer. A new container instead goes at
                        // the pointer minus the grab offset inside the tool image, clamped to 0,
                        // and it is snapped because needAttach defaults to true.
                        DiyWidgetContainer container = GetStayDiyWidget(null, point);
                        // A drop onto the header of a container that allows security changes adds
                        // the widget as a new tab there. Any other drop creates a new container at
                        // the drop point, less the grab offset.
                        if (container == null || !container.IsSecurityChangeable) // 页面没有组件允许改品种的
                            CreateWidget(itemData, CorrectDoubleValue(point.X - oldPoint.X), CorrectDoubleValue(point.Y - oldPoint.Y));
                        else
                            AddWidgetItemToDiyWidgetContainer(container, itemData);
                        ShowSaveTip();
                        CbasControl.SendActionAnywhere(25031, PageNames.FuturesDiyPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.None, null, new string[] { "新增插件", itemData.Name });
                    }
                    // Cleared so later moves no longer treat this press as an image drag.
                    toolsPopupInside = null;
                    #endregion
                }
                else if (clickSource == ClickSource.ContainerDrag)
                {
                    #region 拖拽移动容器，查看是并入其他容器
                    if (dragDiyWidgetContainer != null)
                    {
                        if (dragDiyWidgetContainer.IsMouseCaptured)
                        {
                            dragDiyWidgetContainer.ReleaseMouseCapture();
                        }

                        // Containers with a fixed security are never merged, neither as the
                        // dragged container nor as the target.
                        if (!dragDiyWidgetContainer.IsSecurityChangeable)
                            return;

                        Point point = Mouse.GetPosition(_mainGrid);
                        // Only the header strip of another container under the pointer counts as a
                        // merge target.
                        DiyWidgetContainer container = GetStayDiyWidget(dragDiyWidgetContainer, point);
                        if (container != null)
                        {
                            if (!container.IsSecurityChangeable)
                                return;

                            #region 转移子项
                            // The dragged container is removed and disposed, and its widget list
                            // is then moved tab by tab into the target container.
                            RemoveContainer(dragDiyWidgetContainer);
                            // Each moved widget is handed the target's trade account and product
                            // class in AddWidgetToDiyWidgetContainer, so it follows the target's
                            // settings.
                            foreach (var item in dragDiyWidgetContainer.MenuItemsSource)
                            {
                                AddWidgetToDiyWidgetContainer(container, item);
                            }
                            #endregion
                        }
                    }
                    // NaN gives the grid back its automatic size after the drag froze it.
                    _mainGrid.Height = Double.NaN;
                    _mainGrid.Width = Double.NaN;
                    #endregion
                }
            }
            finally
            {
                // This runs on every exit path, including the early returns, so no drag state
                // outlives the mouse release.
                clickSource = ClickSource.None;
                SetContainerIntoHotStatus();
            }
        }
        private void OnLayoutGridMouseLeave(object sender, MouseEventArgs e)
        {
            // Recomputes the highlights; with the button released, this only clears them.
            SetContainerIntoHotStatus();
        } // 离开页面取消hotstatus状态
        private void OnLayOutGridMouseDown(object sender, MouseButtonEventArgs e)
        {
            // 点击在TextBox上时不处理，避免TextBox失去焦点
            UIElement uie = Helpers.GetElementUnderMouse<System.Windows.Controls.TextBox>();
            if (uie != null)
            {
                return;
            }
            // Clicking anywhere but a text box moves focus from a focused text box to the editing
            // surface, so that text box loses focus.
            if (Keyboard.FocusedElement is System.Windows.Controls.TextBox)
                gridTabItemContent.Focus();
        }
        /// <summary>
        /// 拉抻拉伸，调用比较频繁，配合thubm的拖动，一直在调用
        /// </summary>
        private void ContainerThumbResize(object sender, ThumbResizeRoutedEventArgs e)
        {
            // Runs on each thumb move. Snapping is computed from the current margin, and each
            // result is applied only when the drag direction includes that edge. The right and
            // bottom results change the size, while left and top change both size and position.
            var container = e.ResizeContainer;
            double left = CorrectDoubleValue(container.Margin.Left);
            double top = CorrectDoubleValue(container.Margin.Top);

            var dragdirection = e.DragDirection;
            var dic = GetRealLeftAndTop(left, top, container);
            double resultLeft;
            if (dic.TryGetValue("left", out resultLeft))
            {
                if ((dragdirection & DragDirection.Left) == DragDirection.Left) //只处理resize控制杆的
                {
                    // Snapping the left edge while dragging the left handle keeps the right edge
                    // fixed. Example: a left edge of 100 snapping to 96 adds 4 to the width.
                    container.SetWidth(container.Width + (container.Margin.Left - resultLeft));
                    container.Margin = new Thickness(resultLeft, container.Margin.Top, 0, 0);
                }
            }
            double resultRight;
            if (dic.TryGetValue("right", out resultRight))
            {
                if ((dragdirection & DragDirection.Right) == DragDirection.Right)
                {
                    // The right and bottom values are left positions for the far edge, so the size
                    // changes by their distance from the current margin.
                    container.SetWidth(container.Width + (resultRight - container.Margin.Left));
                }
            }
            double resultTop;
            if (dic.TryGetValue("top", out resultTop))
            {
                if ((dragdirection & DragDirection.Up) == DragDirection.Up)
                {
                    // Example: a top of 50 snapping to 44 adds 6 to the height and moves the top
                    // up to 44, so the bottom edge stays where it was.
                    container.SetHeight(container.Height + (container.Margin.Top - resultTop));
                    container.Margin = new Thickness(container.Margin.Left, resultTop, 0, 0);
                }
            }
            double resultBottom;
            if (dic.TryGetValue("bottom", out resultBottom))
            {
                if ((dragdirection & DragDirection.Down) == DragDirection.Down)
                {
                    // Example: a container at top 100 with a snap result of 104 grows from height
                    // 200 to 204.
                    container.SetHeight(container.Height + (resultBottom - container.Margin.Top));
                }
            }
        }
        /// <summary>
        /// 模板类型发生变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnTemplateCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Single-item adds and removes on the master collection are mirrored into every
            // filtered "my templates" list, using only the first changed item.
            if (_listMyTemplates == null || !_listMyTemplates.Any())
                return;
            foreach (var source in _listMyTemplates)
            {
                // Only Add and Remove are mirrored. OnTemplateConfigChanged and the single add and
                // remove calls change the master one item at a time, which this handler passes on.
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    source.Add(e.NewItems[0] as DiyTemplateItem);
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    source.Remove(e.OldItems[0] as DiyTemplateItem);
                }
            }
        }
        #region 工具方法

        /// <summary>
        /// 判断点是否进入矩形
        /// </summary>
        /// <param name="beginX"></param>
        /// <param name="width"></param>
        /// <param name="beginY"></param>
        /// <param name="height"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        private bool IsPointStayRectangle(double beginX, double width, double beginY, double height, Point point)
        {
            // The edges are inclusive, so a point exactly on the right or bottom edge counts as
            // inside.
            if (point.X >= beginX && point.X <= beginX + width && point.Y >= beginY && point.Y <= beginY + height)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断鼠标是否移动出容器的挪动热区
        /// </summary>
        /// <param name="container"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        private bool IsPointInContrainerMoveOutHotArea(DiyWidgetContainer container, Point point)
        {
            if (container == null)
            {
                return false;
            }
            double tabHeight = TAB_ITEM_HEIGHT + DISTANCE;
            // The header hot area is truncated to whole pixels.
            System.Drawing.Rectangle rec = new System.Drawing.Rectangle((int)container.Margin.Left, (int)container.Margin.Top, (int)container.Width, (int)tabHeight);
            // System.Drawing.Rectangle excludes its right and bottom edges. Example: for left 100
            // and width 300, x 399 is inside and x 400 is not.
            if (rec.Contains((int)point.X, (int)point.Y))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 拖拽互放区放热区
        /// </summary>
        private void SetContainerIntoHotStatus()
        {
            // All highlights are cleared first, and only the container under the dragged one is
            // highlighted, when neither is locked or fixed.
            foreach (var item in _mainGrid.Children)
            {
                DiyWidgetContainer diyWidget = item as DiyWidgetContainer;
                if (diyWidget != null)
                {
                    diyWidget.IsHotStatus = false;
                }
            }

            if (LockStatus)
                return;

            if (dragDiyWidgetContainer == null)
            {
                return;
            }
            if (!dragDiyWidgetContainer.IsSecurityChangeable)
                return;
            // The button state is read from Mouse rather than from event arguments, so callers
            // without button arguments, such as mouse leave, get the same check.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Point point = Mouse.GetPosition(_mainGrid);
            DiyWidgetContainer container = GetStayDiyWidget(dragDiyWidgetContainer, point);
            if (container != null)
            {
                if (!container.IsSecurityChangeable)
                    return;

                container.IsHotStatus = true;
                // Both the target and the dragged container are highlighted as a merge pair.
                dragDiyWidgetContainer.IsHotStatus = true;
            }
        }
        public void ToolsMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clearing the pending preview makes OnMouseMove stop treating this press as an image
            // drag.
            toolsPopupInside = null;
            DiyToolWidgetItem itemData = (sender as Border).DataContext as DiyToolWidgetItem;
            if (!IsCanAddWidget(itemData.WidgetKeys))
            {
                TippBox.Show("FuturesDiy.LimitWidgetCount", gridTabItemContent, PlacementMode.Center, 2);
                return;
            }

            if (itemData.WidgetKeys == "MouseOrder")
            {
                FuncGuideConfigManager.instance.SetValue("IsShowDiyMouseOrderTips", "True");
                itemData.NoticeVisibility = Visibility.Hidden;
            }

            double maxRight = GetMaxRight();
            double left = 0;
            double top = 0;
            // A new widget is appended to the right of the rightmost container when it fits.
            // Otherwise the first one of a given name is centered, and each later one is offset by
            // DISTANCE on both axes. Example: with DISTANCE 10, a center at (400,300) is followed
            // by (410,310).
            if (maxRight + itemData.Width + ContainGap > _mainGrid.ActualWidth)
            {
                Point point;
                if (dicWidgetInitLocation.TryGetValue(itemData.Name, out point))
                {
                    point.X = point.X + DISTANCE;
                    point.Y = point.Y + DISTANCE;
                }
                else
                {
                    // Centering uses the size of gridTabItemContent, the editing surface, rather
                    // than _mainGrid.
                    point = new Point(gridTabItemContent.ActualWidth / 2 - itemData.Width / 2, gridTabItemContent.ActualHeight / 2 - itemData.Height / 2);
                }
                // The point is stored per tool name, so each tool cascades on its own.
                dicWidgetInitLocation[itemData.Name] = point;
                left = dicWidgetInitLocation[itemData.Name].X;
                top = dicWidgetInitLocation[itemData.Name].Y;
            }
            else
            {
                left = maxRight + ContainGap;
            }
            // needAttach is false here, so the computed position is used as it is, with no
            // snapping.
            CreateWidget(itemData, left, top, false);
            ShowSaveTip();
            CbasControl.SendActionAnywhere(25031, PageNames.FuturesDiyPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.None, null, new string[] { "新增插件", itemData.Name });
        }
        private void CreateWidget(DiyToolWidgetItem item, double left, double top, bool needAttach = true)
        {
            // needAttach becomes GetWidgetContainer's needChangeMargin. The container takes the
            // tool item's sizes, uses the tool's NeedSearchContact for needSearch, and gets an
            // empty group and the default security.
            Thickness thickness = new Thickness(left, top, 0, 0);
            var diyWidgets = new List<FrameworkElement> { CreateRealWidget(item.Name, item.WidgetKeys, item.IsTradeWidget, item.NeedSearchContact) };
            GetWidgetContainer(item.Width, item.Height, item.MinWidth, item.MinHeight, diyWidgets, thickness, needAttach, item.NeedSearchContact);
        }
        /// <summary>
        /// 创建真实的组件
        /// </summary>
        /// <param name="name"></param>
        /// <param name="widgetKey"></param>
        /// <param name="isTradeWidget"></param>
        /// <param name="isNeedContract"></param>
        /// <param name="widgetConfig">插件配置信息</param>
        /// <returns></returns>
        private FrameworkElement CreateRealWidget(string name, string widgetKey, bool isTradeWidget, bool isNeedContract, string widgetConfig = null)
        {

            // isTradeWidget decides which factory handles the key. A null widget returns before it
            // is named or counted, so it never affects the limits.
            FrameworkElement diyWidget;
            if (!isTradeWidget) //行情插件
            {
                diyWidget = GetQuotesWidget(widgetKey, widgetConfig);
            }
            else //交易插件
            {
                diyWidget = GetTradeWidget(widgetKey, widgetConfig);
            }
            if (diyWidget == null)
            {
                return null;
            }
            if (diyWidget is Widget widget)
            {
                widget.WidgetKey = widgetKey;
            }
            // This encoding is what gets saved in layouts and later split on '_' to recover the
            // key and flags, so the field order here must match the parsing.
            diyWidget.Name = string.Join("_", name, widgetKey, isTradeWidget, isNeedContract);
            // Every created widget is counted, including those restored from layouts, so the
            // per-key limits cover loaded widgets too.
            UpdateWidgetCount(widgetKey, true);
            return diyWidget;
        }
        /// <summary>
        /// 获取新的行情组件
        /// </summary>
        /// <param name="key"></param>
        /// <param name="widgetConfig">插件配置信息</param>
        /// <returns></returns>
        private FrameworkElement GetQuotesWidget(string key, string widgetConfig = null)
        {
            // Main chart groups are built directly with the owner window, and the custom security
            // list gets the owner window through the host. Every other key is created with no
            // owner. A config string is applied only when the widget implements IDiyConfig and the
            // string is not empty.
            Widget widget = null;
            try
            {
                if (key == WidgetKeys.MainChartGroup)
                {
                    widget = new MainChartGroup(_ownerWindow, null);
                }
                else if (key == WidgetKeys.DiyCustomSecurityGridList)
                {
                    widget = ModuleHost.CreateWidget(key, _ownerWindow);
                }
                else if (key == WidgetKeys.DiySecurityBriefBoard)
                {
                    widget = ModuleHost.CreateWidget(key, null);
                    (widget as IDiyWidget).IsDiyWidget = true;
                }
                else
                {
                    widget = ModuleHost.CreateWidget(key, null);
                }
                if (widget is IDiyConfig diyWidget && !string.IsNullOrEmpty(widgetConfig))
                {
                    diyWidget.SetConfig(widgetConfig);
                }
                if (widget is IDiyWidget diyWidgetBase)
                {
                    diyWidgetBase.IsDiyWidget = true;
                }
                return widget;
            }
            finally
            {
                // The key-specific setup runs in finally, after the widget is created and
                // configured. For these keys the casts expect the created widget to implement the
                // listed interfaces.
                if (key == WidgetKeys.FuturesSecurityRank)
                {
                    (widget as IBlockSettable).block = Privotec.Core.Blocks.FuturesSummaryRank;
                    (widget as ISmallWindowPopupConfig).IsShowTrendPopup = false;
                    (widget as ISummaryRankAndWatchAssistConfigurable).set_border_thickness = true;
                    // If no fields have been set, one default field is set explicitly.
                    if ((widget as IQuoteFieldsSettable).Fields == null) // 未设置字段时，显式设置一个默认 Field
                        (widget as IQuoteFieldsSettable).Fields = new Privotec.Core.QuoteField[] { Privotec.Core.QuoteFields.position_increase_daily };
                }
                else if (key == WidgetKeys.MainChartGroup)
                {
                    // The indicator component lists are read from the config manager again each
                    // time a main chart group is created.
                    var TrendIndicatorCompenents = FuncComponentConfigManager.Instance.GetAllTrendComponents();
                    var CandleIndicatorCompenents = FuncComponentConfigManager.Instance.GetAllCandleComponents();
                    var TickIndicatorCompenents = FuncComponentConfigManager.Instance.GetAllTickComponents();

                    // A main chart group created here always belongs to the layout group.
                    widget.CastGroup = WidgetGroups.InLayout; //MainChartGroup而且是自定义模式进来一定是自定义情况
                    (widget as IMainChartGroupParamter).TrendIndicator = new HashSet<string> { };
                    (widget as IMainChartGroupParamter).TickIndicator = new HashSet<string> { IndicatorIds.TickIndicatorId };
                    (widget as IMainChartGroupParamter).TrendFuncList = TrendIndicatorCompenents;
                    (widget as IMainChartGroupParamter).CandleFuncList = CandleIndicatorCompenents;
                    (widget as IMainChartGroupParamter).TickFuncList = TickIndicatorCompenents;
                    (widget as IMainChartGroupPageInteractive).ChartGroupType = Flight.Base.ChartGroupBusType.BOTH;
                    (widget as IMainChartGroupPageInteractive).InitView();
                    (widget as IMainChartGroupPageInteractive).SetFloatwindowDockgrid(_mainGrid);
                    (widget as IMainChartGroupPageInteractive).SetZoomIndexMemoryType(ZoomIndexMemoryTypes.Quote);
                }
                else if (key == WidgetKeys.FuturesWatchAssist)
                {
                    (widget as IFuturesWatchAssist).IfShowSmallWindowButton = false;
                    (widget as IFuturesWatchAssist).IfShowTitlePanel = false;
                }
            }
        }
        /// <summary>
        /// 获取交易组件
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private FrameworkElement GetTradeWidget(string key, string widgetConfig = null)
        {
            // Every supported key except the traditional board creates a host trade widget under
            // the same key. A key not listed leaves fe null, and null is returned.
            FrameworkElement fe = null;
            if (key == TradeWidgetKeys.ThreeKeyBoard)
            {
                fe = ModuleHost.CreatTradeWidget(TradeWidgetKeys.ThreeKeyBoard) as FrameworkElement;
                (fe as IThreeKeyBoardCustomBoardSettable).boardType = Privotec.Interface.TradeBoardType.CustomBoard;
            }
            else if (key == TradeWidgetKeys.TraditionalBoard)
            {
                // A traditional board is the three-key board widget with a different board type,
                // not a separate widget.
                fe = ModuleHost.CreatTradeWidget(TradeWidgetKeys.ThreeKeyBoard) as FrameworkElement;
                (fe as IThreeKeyBoardCustomBoardSettable).boardType = Privotec.Interface.TradeBoardType.TraditionalBoard;
            }
            else if (key == TradeWidgetKeys.QryPositionInfo)
            {
                fe = ModuleHost.CreatTradeWidget(TradeWidgetKeys.QryPositionInfo) as FrameworkElement;
            }
            else if (key == TradeWidgetKeys.QryOrderInfo)
            {
                fe = ModuleHost.CreatTradeWidget(TradeWidgetKeys.QryOrderInfo) as FrameworkElement;
            }
            else if (key == TradeWidgetKeys.QryTradeInfo)
            {
                fe = ModuleHost.CreatTradeWidget(TradeWidgetKeys.QryTradeInfo) as FrameworkElement;
            }
            else if (key == TradeWidgetKeys.QryConditionOrder)
            {
                fe = ModuleHost.CreatTradeWidget(TradeWidgetKeys.QryConditionOrder) as FrameworkElement;
            }
            else if (key == TradeWidgetKeys.QryStopOrder)
            {
                fe = ModuleHost.CreatTradeWidget(TradeWidgetKeys.QryStopOrder) as FrameworkElement;
            }
            else if (key == TradeWidgetKeys.AssetControl)
            {
                fe = ModuleHost.CreatTradeWidget(TradeWidgetKeys.AssetControl) as FrameworkElement;
            }
            else if (key == TradeWidgetKeys.QryTradeLog)
            {
                fe = ModuleHost.CreatTradeWidget(TradeWidgetKeys.QryTradeLog) as FrameworkElement;
            }
            else if (key == TradeWidgetKeys.GridStrategyTrade)
            {
                fe = ModuleHost.CreatTradeWidget(TradeWidgetKeys.GridStrategyTrade) as FrameworkElement;
            }
            else if (key == TradeWidgetKeys.MouseOrder)
            {
                fe = ModuleHost.CreatTradeWidget(TradeWidgetKeys.MouseOrder) as FrameworkElement;
            }

            // A saved config is applied after creation, and only for widgets implementing
            // IDiyConfig.
            if (fe is IDiyConfig diyWidget && !string.IsNullOrEmpty(widgetConfig))
            {
                diyWidget.SetConfig(widgetConfig);
            }
            return fe;
        }
        /// <summary>
        /// 获取一个容器
        /// </summary>
        /// <param name="width"></param>
        /// <param name="contentHeight"></param>
        /// <param name="MinWidth"></param>
        /// <param name="ContentMinHeight"></param>
        /// <param name="diyWidgets"></param>
        /// <param name="thickness"></param>
        /// <param name="needChangeMargin">是否需要调整位置</param>
        /// <param name="needSearch">是否需要输入品种</param>
        /// <param name="group">同组容器之间会同步品种等信息</param>
        /// <param name="security">默认品种</param>
        /// <returns></returns>
        private DiyWidgetContainer GetWidgetContainer(double width, double contentHeight, double MinWidth, double ContentMinHeight, IEnumerable<FrameworkElement> diyWidgets, Thickness thickness, bool needChangeMargin, bool needSearch = false, string group = "", Security security = null, bool isSecurityChangeable = true, bool needShowSecurityName = false)
        {
            // Everything is set before the container joins the grid, including IsLocked from the
            // tab's current lock and DiyPageHashCode from this tab's hash code.
            var container = new DiyWidgetContainer(this._ownerWindow)
            {
                Width = width,
                ContentHeight = contentHeight,
                MinWidth = MinWidth,
                ContentMinHeight = ContentMinHeight,
                MenuItemsSource = new ObservableCollection<FrameworkElement>(diyWidgets),
                NeedSearch = needSearch,
                Group = group,
                IsSecurityChangeable = isSecurityChangeable,
                ShowSecurityName = needShowSecurityName,
                IsLocked = LockStatus, // 默认值
                DiyPageHashCode = this.GetHashCode()
            };
            if (needChangeMargin)
            {
                //修正边缘
                var dic = GetRealLeftAndTop(thickness.Left, thickness.Top, container);
                double resultLeft;
                if (dic.TryGetValue("left", out resultLeft))
                {
                    thickness.Left = resultLeft;
                }
                double resultRight;
                if (dic.TryGetValue("right", out resultRight))
                {
                    thickness.Left = resultRight;
                }
                double resultTop;
                if (dic.TryGetValue("top", out resultTop))
                {
                    thickness.Top = resultTop;
                }
                double resultBottom;
                if (dic.TryGetValue("bottom", out resultBottom))
                {
                    thickness.Top = resultBottom;
                }
            }
            container.Margin = thickness;
            // The handler lowers the count for the removed widget's key, read from the second '_'
            // segment of its name. It also unlocks the whole tab, even when the container
            // survives.
            container.RemoveItemClick += ((sender, e) =>
            {
                var item = (e as WidgetRemovedEventArgs).RemovedWidget as FrameworkElement;
                string widgetKey = item.Name.Split('_')[1];
                UpdateWidgetCount(widgetKey, false);
                // A container with no widgets left is removed, and its group entries are dropped
                // if no other container uses that group.
                if (container.WidgetItemsCount == 0)
                {
                    RemoveContainer(container);
                }
                // 删除插件后解除锁定状态
                LockStatus = false;
            });
            // Every container event is routed back to this tab's handlers, which is how dragging,
            // merging, resizing and group syncing see each container.
            container.GroupChange += DiyWidgetContainer_GroupChanged;
            container.ClickChangeSecurity += DiyWidgetContainer_SercurityChanged;
            container.PreviewMouseLeftButtonDown += ContainerMouseLeftButtonDown;
            container.PreviewMouseLeftButtonUp += ContainerMouseLeftButtonUp;
            container.DragElementMouseLeftButtonDown += ContainerDragElementMouseLeftButtonDown;
            container.TabItemMouseLeftButtonDown += ContainerTabItemMouseLeftButtonDown;
            container.TabControlSelectionChanged += ContainerTabControlSelectionChanged;
            container.ThumbResize += ContainerThumbResize;
            // A new container always goes above all existing ones.
            Panel.SetZIndex(container, GetMaxZindex() + 1);
            _mainGrid.AddChild(container, 0, 0);
            // A missing or bad security falls back to the default security.
            container.SelectedSecurity = security == null || security.Equals(Security.BadSecurity) ? GetDefaultSecurity() : security;
            return container;
        }
        private void DiyWidgetContainer_GroupChanged(object sender, EventArgs e)
        {
            // The old group, GroupCopy, is released at the end even when the new group is empty,
            // so leaving a group for no group still frees its shared entries.
            var container = sender as DiyWidgetContainer;
            if (container != null)
            {
                // Usual groups share security, account and product class only within this tab.
                // Over-screen groups also sync through LinkageManager across pages. The first
                // container in a group seeds the shared value, and later ones adopt it.
                if (!DiyGroup.IsEmptyGroup(container.Group))
                {
                    var isUsualGroup = DiyGroup.IsUsualGroup(container.Group);
                    //处理品种字典
                    if (GroupSecurityDic.ContainsKey(container.Group) && isUsualGroup)
                    {
                        container.SelectedSecurity = GroupSecurityDic[container.Group];
                    }
                    else
                    {
                        if (DiyGroup.IsOverScreenGroup(container.Group))
                        {
                            var SecurityDic = LinkageManager.GetInstance().GroupSecurityDic;
                            if (SecurityDic.ContainsKey(container.Group))
                            {
                                container.SelectedSecurity = SecurityDic[container.Group];
                            }
                            else
                            {
                                LinkageManager.GetInstance().GroupSecurityDic[container.Group] = container.SelectedSecurity;
                            }
                        }
                        // Example: the first container joining a usual group stores its security
                        // here, and a second container joining later adopts that security instead
                        // of its own.
                        GroupSecurityDic[container.Group] = container.SelectedSecurity;
                    }
                    //处理帐户字典
                    if (GroupTradeAccountDic.ContainsKey(container.Group) && isUsualGroup)
                    {
                        container.SetTradeAccount(GroupTradeAccountDic[container.Group].Item1, GroupTradeAccountDic[container.Group].Item2);
                    }
                    else
                    {
                        if (DiyGroup.IsOverScreenGroup(container.Group))
                        {
                            var TradeAccountDic = LinkageManager.GetInstance().GroupTradeAccountDic;
                            if (TradeAccountDic.ContainsKey(container.Group))
                            {
                                container.SetTradeAccount(TradeAccountDic[container.Group].Item1, TradeAccountDic[container.Group].Item2);
                            }
                            else
                            {
                                LinkageManager.GetInstance().GroupTradeAccountDic[container.Group] = new Tuple<BrokerAccount, string>(container.SelectedTradeAccount, container.SelectedTradeGroup);
                            }
                        }
                        GroupTradeAccountDic[container.Group] = new Tuple<BrokerAccount, string>(container.SelectedTradeAccount, container.SelectedTradeGroup);
                    }
                    //处理产品类型字典
                    if (GroupProductClassDic.ContainsKey(container.Group) && isUsualGroup)
                    {
                        container.SetProductClass(GroupProductClassDic[container.Group]);
                    }
                    else
                    {
                        if (DiyGroup.IsOverScreenGroup(container.Group))
                        {
                            var ProductClassDic = LinkageManager.GetInstance().GroupProductClassDic;
                            // An Unknown product class is treated as not set, so the container's
                            // own class replaces it.
                            if (ProductClassDic.ContainsKey(container.Group) && ProductClassDic[container.Group] != ProductClass.All)
                            {
                                container.SetProductClass(ProductClassDic[container.Group]);
                            }
                            else
                            {
                                LinkageManager.GetInstance().GroupProductClassDic[container.Group] = container.ProductClassType;
                            }
                        }
                        GroupProductClassDic[container.Group] = container.ProductClassType;
                    }

                }
                // 将老分组的队列清空
                ClearGroupSecurityDic(container.GroupCopy);
            }

        }
        /// <summary>
        /// Only this tab's record for the group is updated, so the new security reaches other
        /// containers when they next join the group.
        /// </summary>
        private void DiyWidgetContainer_SercurityChanged(object sender, EventArgs e)
        {
            // 修改本组的品种
            var container = sender as DiyWidgetContainer;
            if (container != null)
            {
                UpdateSameGroupSecurity(container.Group, container.SelectedSecurity);
            }
        }
        private Security GetDefaultSecurity()
        {
            // The default is the main contract for the "rb" kind. When that is unavailable, a
            // fixed commodity index security is used.
            Security mainSecurity = MainContractClass.Getinstance().GetMainSecurityByKind("rb");
            if (mainSecurity == null || mainSecurity.Equals(Security.BadSecurity)) //取不到主力合约时使用默认品种
            {
                return new Security(Markets.CommodityIndex, "850001");
            }
            return mainSecurity;
        }
        /// <summary>
        /// 获取最大的图层顺序
        /// </summary>
        /// <returns></returns>
        private int GetMaxZindex()
        {
            // Starts at 0, so an empty grid gives 0 and the first container added gets z-index 1.
            int maxZindex = 0;
            foreach (var item in _mainGrid.Children)
            {
                DiyWidgetContainer container = item as DiyWidgetContainer;
                if (container != null && Panel.GetZIndex(container) > maxZindex)
                {
                    maxZindex = Panel.GetZIndex(container);
                }
            }
            return maxZindex;
        }
        /// <summary>
        /// 往一个容器添加组件
        /// </summary>
        /// <param name="diyWidgetContainer"></param>
        /// <param name="widget"></param>
        private void AddWidgetToDiyWidgetContainer(DiyWidgetContainer diyWidgetContainer, FrameworkElement widget)
        {
            // The widget is added to the target's tabs and selected. The trade account and product
            // class are copied only when the widget supports them.
            diyWidgetContainer.MenuItemsSource.Add(widget);
            diyWidgetContainer.SetMainTabControlSelectedItem(widget);
            ITradeAccountSettable wdtradeAccount = widget as ITradeAccountSettable;
            if (wdtradeAccount != null)
            {
                wdtradeAccount.SetTradeAccount(diyWidgetContainer.SelectedTradeAccount, diyWidgetContainer.SelectedTradeGroup);
            }
            IProductClassSettable wdProductClass = widget as IProductClassSettable;
            if (wdProductClass != null)
            {
                wdProductClass.SetProductClass(diyWidgetContainer.ProductClassType);
            }
        }
        private void AddWidgetItemToDiyWidgetContainer(DiyWidgetContainer diyWidgetContainer, DiyToolWidgetItem item)
        {
            // Creates and counts a fresh widget, unlike AddWidgetToDiyWidgetContainer, which moves
            // an existing one. It does not copy the account or product class.
            FrameworkElement diyWidget = CreateRealWidget(item.Name, item.WidgetKeys, item.IsTradeWidget, item.NeedSearchContact);
            diyWidgetContainer.MenuItemsSource.Add(diyWidget);
            diyWidgetContainer.SetMainTabControlSelectedItem(diyWidget);
            return;
        }
        private double GetMaxRight()
        {
            // The largest left plus width among containers, or 0 for an empty grid. Vertical
            // position and z-order do not matter.
            double maxRight = 0;
            foreach (var item in _mainGrid.Children)
            {
                DiyWidgetContainer diyWidget = item as DiyWidgetContainer;
                if (diyWidget != null)
                {
                    if (diyWidget.Margin.Left + diyWidget.Width > maxRight)
                    {
                        maxRight = diyWidget.Margin.Left + diyWidget.Width;
                    }
                }
            }
            return maxRight;
        }

        #endregion

        public string ColorProfileName { get; set; }
        public void OnThemeColorLoaded(object obj, EventArgs e)
        {
            // Before the tab is loaded, the call is ignored.
            if (this.IsLoaded)
            {
                this.HandleThemeColorChanged();
            }
        }

        /// <summary>
        /// 主题切换
        /// </summary>
        public void HandleThemeColorChanged()
        {
            //按主题切换工具插件图标路径
            if (ResourcesManager.Current.ThemeName.Equals("ThemeLight"))
            {
                // Toolbar icon paths switch between the "Dark" and "White" image variants to match
                // the theme.
                foreach (var item in FuturesToolsClass.MessageItemsCollection)
                {
                    item.Url = item.Url.Replace("Dark", "White");
                }
                foreach (var item in FuturesToolsClass.TradeItemsCollection)
                {
                    item.Url = item.Url.Replace("Dark", "White");
                }
                foreach (var item in FuturesToolsClass.ToolItemsCollection)
                {
                    item.Url = item.Url.Replace("Dark", "White");
                }
                foreach (var item in FuturesToolsClass.StrategyItemsCollection)
                {
                    item.Url = item.Url.Replace("Dark", "White");
                }
                foreach (var item in FuturesToolsClass.OptionItemsCollection)
                {
                    item.Url = item.Url.Replace("Dark", "White");
                }
            }
            else
            {
                // Any theme other than ThemeLight uses the Dark icons. The tool collections are
                // static, so one call changes the icons for every tab.
                foreach (var item in FuturesToolsClass.MessageItemsCollection)
                {
                    item.Url = item.Url.Replace("White", "Dark");
                }
                foreach (var item in FuturesToolsClass.TradeItemsCollection)
                {
                    item.Url = item.Url.Replace("White", "Dark");
                }
                foreach (var item in FuturesToolsClass.ToolItemsCollection)
                {
                    item.Url = item.Url.Replace("White", "Dark");
                }
                foreach (var item in FuturesToolsClass.StrategyItemsCollection)
                {
                    item.Url = item.Url.Replace("White", "Dark");
                }
                foreach (var item in FuturesToolsClass.OptionItemsCollection)
                {
                    item.Url = item.Url.Replace("White", "Dark");
                }
            }
        }
        /// <summary>
        /// 清空所有组件
        /// </summary>
        private void ClearContainer()
        {
            //MainGrid下的所有组件全部卸载
            PrivotecWindow.DisposeAllInWidget(_mainGrid);
            //清除dicWidgetCount内的数据
            dicWidgetCount.Clear();
            //MainGrid内的所有组件
            _mainGrid.Children.Clear();
        }
        /// <summary>
        /// 更新组件的数量
        /// </summary>
        /// <param name="widgetKey"></param>
        /// <param name="isAdd">是否数量加操作</param>
        private void UpdateWidgetCount(string widgetKey, bool isAdd)
        {
            int count;
            // Example: two adds and then one remove leave a count of 1 for that key. A remove for
            // a key never added creates no entry.
            if (isAdd)
            {
                if (dicWidgetCount.TryGetValue(widgetKey, out count))
                {
                    count++;
                    dicWidgetCount[widgetKey] = count;
                }
                else
                {
                    dicWidgetCount[widgetKey] = 1;
                }
            }
            else
            {
                if (dicWidgetCount.TryGetValue(widgetKey, out count))
                {
                    // The count never goes below zero, even if removals outnumber additions.
                    count = count <= 0 ? 0 : count - 1;
                    dicWidgetCount[widgetKey] = count;
                }
            }
        }
        /// <summary>
        /// 对于插件数目，添加s上限判断，不允许添加超过数目的插件
        /// </summary>
        /// <param name="widgetKey"></param>
        /// <returns></returns>
        private bool IsCanAddWidget(string widgetKey)
        {
            bool isCanAdd = true;
            // A key with no entry counts as zero. Up to 20 main chart groups and up to 10 of any
            // other widget key are allowed per tab.
            if (dicWidgetCount.TryGetValue(widgetKey, out int count))
            {
                // Example: with 10 of one quote widget already counted, an 11th is refused, while
                // a main chart group is refused only at the 21st.
                if (widgetKey == WidgetKeys.MainChartGroup)
                {
                    if (count >= 20)
                        isCanAdd = false;
                }
                else
                {
                    if (count >= 10)
                    {
                        isCanAdd = false;
                    }
                }
            }
            return isCanAdd;
        }
        /// <summary>
        /// Exposes the container grid so outside code can walk the containers of this tab.
        /// </summary>
        public Panel GetMainPanel()
        {
            return _mainGrid;
        }

        /// <summary>
        /// 判断是否可以清空所有组件
        /// </summary>
        /// <returns></returns>
        public static bool IsCanClearContainers(Panel mainGrid)
        {
            // A null panel counts as clearable. The loop is static, so close-all can check the
            // grids of other tabs.
            if (mainGrid == null || mainGrid.Children == null)
            {
                return true;
            }
            // The foreach casts every child to DiyWidgetContainer, so the panel must hold only
            // containers.
            foreach (DiyWidgetContainer container in mainGrid.Children)
            {
                CancelEventArgs cancelEvent = new CancelEventArgs();
                // Each widget container may veto removal through CancelEventArgs. One veto keeps
                // the whole tab.
                container.InvokeRemoving(cancelEvent);
                if (cancelEvent.Cancel)
                {
                    return false;
                }
            }
            return true;
        }
    }
}

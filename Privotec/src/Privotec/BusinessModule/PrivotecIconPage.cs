/*
 * Builds a browser page for the icon resources in one nested skin resource dictionary, with a
 * category drop-down and a search box on top, a scrollable area in the middle and a footer showing
 * the count and the naming rule. The constructor builds the top and footer at once, but the icon
 * area is filled only on the first Loaded event. Each icon key is sorted by value type into a
 * colourful (DrawingGroup) or line (GeometryGroup) group, then into a category panel taken from
 * the key's second dot-separated segment. The drop-down and the search box then show or hide
 * panels and filter them through those two category dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;
using Privotec.UI.Controls;
using Privotec.Sdk;
using Privotec.UI;

namespace Privotec.BusinessModule
{
    public class PrivotecIconPage: UserControl
    {
        /// <summary>
        /// Holds the category drop-down and the search row; docked at the top of the root panel.
        /// </summary>
        private StackPanel _topPanel = new StackPanel() { Orientation = Orientation.Horizontal };
        private DockPanel _centerPanel = new DockPanel();
        /// <summary>
        /// Holds one IconCategoryPanel per DrawingGroup category; it stacks above the separator and
        /// the GeometryGroup panel inside _centerPanel.
        /// </summary>
        private DockPanel _drawingPanel = new DockPanel();
        private DockPanel _geometryPanel = new DockPanel();
        private StackPanel _notifyPanel = new StackPanel() { Orientation = Orientation.Horizontal };
        private ScrollViewer _viewer = new ScrollViewer();
        private ComboBox _comboBoxCategort = new ComboBox()
        {
            Margin = new Thickness(0),
            Padding = new Thickness(0),
            BorderThickness = new Thickness(0),
            VerticalAlignment = VerticalAlignment.Center
        };
        private TextBox _searchBox = new TextBox()
        {
            VerticalAlignment = VerticalAlignment.Center,
            TextAlignment = TextAlignment.Left,
            Width = 400,
            Background = Brushes.Transparent
        };
        /// <summary>
        /// The icon source, looked up by string key when each icon is built.
        /// </summary>
        private ResourceDictionary _iconRd;
        /// <summary>
        /// Keyed by category name, so the same category can exist for both icon types without
        /// clashing; filled only by LoadResources.
        /// </summary>
        private Dictionary<string, IconCategoryPanel> _dicGeometryIconCategory = new Dictionary<string, IconCategoryPanel>();
        private Dictionary<string, IconCategoryPanel> _dicDrawingIconCategory = new Dictionary<string, IconCategoryPanel>();

        private const int ITEM_WIDTH = 400;
        private const string OTHER_CATEGORY = "其他";
        private const string ALL_CATEGORY = "全部";
        private const string DRAWINGS_CATEGORY = "DrawingGroup";
        private const string GEOMETRY_CATEGORY = "GeometryGroup";
        /// <summary>
        /// Makes the Loaded handler build the icon area once, since Loaded can fire again when the
        /// control is re-attached to the visual tree.
        /// </summary>
        private bool _isFirstLoaded = true;

        public PrivotecIconPage()
        {
            // The scroll viewer is added last, so it takes the space left between the top bar and
            // the footer.
            DockPanel panel = new DockPanel();
            _viewer.Content = _centerPanel;
            panel.AddChild(_topPanel, Dock.Top);
            panel.AddChild(_notifyPanel, Dock.Bottom);
            panel.AddChild(_viewer, Dock.Top);

            Loaded += PrivotecIconPage_Loaded;
            Content = panel;

            // Takes the first merged dictionary of the first merged dictionary of the skin. This
            // indexing throws if either level has no merged dictionaries, and InitBottomLayout
            // reads its Count, so it must run before that call.
            _iconRd = ResourcesManager.Current.Skeleton.ResourceDictionary.MergedDictionaries[0].MergedDictionaries[0];

            InitTopLayout();
            InitBottomLayout();
        }

        private void PrivotecIconPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isFirstLoaded)
            {
                InitCenterLayout();
                _isFirstLoaded = false;
            }
        }

        /// <summary>
        /// Splits on '.', and only keys with more than two segments get a named category. For
        /// example, "GeometryGroup.Arrow.Left" gives "Arrow", while "GeometryGroup.Search" has two
        /// segments and gives OTHER_CATEGORY.
        /// </summary>
        private bool BelongtoCategory(string iconName, out string categoryName)
        {
            var strList = iconName.Split('.');
            bool belongto = strList.Length > 2;
            categoryName = belongto ? strList[1] : OTHER_CATEGORY;
            return belongto;
        }

        private void InitTopLayout()
        {
            TextBlock tb = GetTextBlock("类别");
            _comboBoxCategort.SetResourceReference(StyleProperty, "TriangleComboBox");
            _comboBoxCategort.SetBackgroundKey(BrushKeys.Transparent);
            _comboBoxCategort.SetBorderBrushKey(BrushKeys.Transparent);

            _topPanel.Children.Add(tb);
            _topPanel.Children.Add(_comboBoxCategort);

            PrivotecIcon icon = new PrivotecIcon("GeometryGroup.Search");
            icon.MouseLeftButtonDown += new MouseButtonEventHandler(BtnSearch);
            StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 4, 0, 4) };
            sp.Children.Add(_searchBox);
            sp.Children.Add(icon);
            _topPanel.Children.Add(sp);

            //固定快捷键
            _searchBox.InputBindings.Add(new KeyBinding()
            {
                Key = Key.Enter,
                Command = new RelayCommand(null, (o) =>
                {
                    StartSearch();
                })
            });
        }

        private void InitCenterLayout()
        {
            _drawingPanel.AddChild(new TextBlock() { Text = DRAWINGS_CATEGORY }, Dock.Top);
            _drawingPanel.SetBackgroundKey(BrushKeys.F2);
            _centerPanel.AddChild(_drawingPanel, Dock.Top);

            _centerPanel.AddChild(new Separator(), Dock.Top);

            _geometryPanel.AddChild(new TextBlock() { Text = GEOMETRY_CATEGORY }, Dock.Top);
            _centerPanel.AddChild(_geometryPanel, Dock.Top);

            // LoadResources must run before InitCombox, because the drop-down entries are read
            // from the category dictionaries it fills.
            LoadResources();
            InitCombox();
        }

        private void LoadResources()
        {
            // Keys whose value is neither a GeometryGroup nor a DrawingGroup get no panel and are
            // skipped.
            foreach (var rdKey in _iconRd.Keys)
            {
                var name = rdKey.ToString();
                if (name == null) continue;

                var panel = GetIconPanel(name, out bool isColorful);
                if (panel == null) continue;

                var dicCategory = isColorful ? _dicDrawingIconCategory : _dicGeometryIconCategory;
                var geometryPanel = isColorful ? _drawingPanel : _geometryPanel;

                // The return value is ignored; only the category name (or OTHER_CATEGORY) is used.
                BelongtoCategory(name, out string categoryName);
                if (dicCategory.ContainsKey(categoryName))
                {
                    dicCategory[categoryName].AddIconPanel(panel);
                }
                else
                {
                    var icp = new IconCategoryPanel(categoryName);
                    icp.AddIconPanel(panel);
                    dicCategory.Add(categoryName, icp);
                    // A category panel is docked when its category first appears. OTHER_CATEGORY
                    // is docked at the bottom, so it stays below the named categories.
                    geometryPanel.AddChild(icp, categoryName.Equals(OTHER_CATEGORY) ? Dock.Bottom : Dock.Top);
                }
            }
        }

        private void InitBottomLayout()
        {
            // Counts every key in the dictionary, including any that LoadResources skips.
            var tb1 = GetTextBlock($"总数：{_iconRd.Count}");
            var tb2 = GetTextBlock("命名规范：一级名称代表类型，二级代表分类，三级及之后代表icon名称，以.分隔，只有两级的视为其他类别");
            _notifyPanel.Children.Add(tb1);
            _notifyPanel.Children.Add(tb2);
        }

        private TextBlock GetTextBlock(string text) {
            return new TextBlock()
            {
                Text = text,
                VerticalAlignment = VerticalAlignment.Center,
                TextAlignment = TextAlignment.Left,
                Margin = new Thickness(8),
                Background = Brushes.Transparent
            };
        }

        /// <summary>
        /// Returns null when the value is neither group type. isColorful is true only for
        /// DrawingGroup values, which use PrivotecIconConst instead of PrivotecIcon.
        /// </summary>
        private IconPanel? GetIconPanel(string iconName, out bool isColorful)
        {
            IconPanel panel = new IconPanel();
            UIElement? icon = null;
            isColorful = false;

            if (_iconRd[iconName] is GeometryGroup)
            {
                icon = new PrivotecIcon(iconName.ToString()) { Margin = new Thickness(8), SizePattern = IconSizePattern.H1 };
            }

            if (_iconRd[iconName] is DrawingGroup)
            {
                isColorful = true;
                icon = new PrivotecIconConst(iconName.ToString()) { Margin = new Thickness(8), SizePattern = IconSizePattern.H1 };
            }

            if (icon == null) return null;

            panel.AddIcon(icon);
            panel.AddText(iconName.ToString());
            return panel;
        }

        private void InitCombox()
        {
            var collection = _comboBoxCategort.Items;
            collection.Add(new ComboBoxItem() { Content = ALL_CATEGORY });
            // The selection is set before SelectionChanged is subscribed at the end of this
            // method, so this first selection runs no filtering.
            _comboBoxCategort.SelectedIndex = 0;//设置成第一个

            //分割线
            _comboBoxCategort.Items.Add(new Separator());

            //彩色图标
            foreach (var item in _dicDrawingIconCategory.Keys)
            {
                // OTHER_CATEGORY is skipped in the loop and added after it, so it always comes
                // last in each group, whether or not that type has such a category.
                if (item.Equals(OTHER_CATEGORY)) continue;

                // Tag records which icon type the entry belongs to, so the same category name
                // under both types can be told apart when selected.
                _comboBoxCategort.Items.Add(new ComboBoxItem()
                {
                    Content = item,
                    Tag = DRAWINGS_CATEGORY
                });
            }

            _comboBoxCategort.Items.Add(new ComboBoxItem()
            {
                Content = OTHER_CATEGORY,
                Tag = DRAWINGS_CATEGORY
            });

            _comboBoxCategort.Items.Add(new Separator());

            //线条图标
            foreach (var item in _dicGeometryIconCategory.Keys) {
                if (item.Equals(OTHER_CATEGORY)) continue;

                _comboBoxCategort.Items.Add(new ComboBoxItem()
                {
                    Content = item,
                    Tag = GEOMETRY_CATEGORY
                });
            }

            _comboBoxCategort.Items.Add(new ComboBoxItem()
            {
                Content = OTHER_CATEGORY,
                Tag = GEOMETRY_CATEGORY
            });

            _comboBoxCategort.SelectionChanged += new SelectionChangedEventHandler(ComboBoxCategort_SelectionChanged);
        }

        private void ComboBoxCategort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Separator entries are not ComboBoxItems, so selecting one changes nothing.
            if (_comboBoxCategort.SelectedItem is not ComboBoxItem item) return;

            var categoryName = item.Content.ToString();
            if (string.IsNullOrEmpty(categoryName)) return;

            // Clearing the search means a category switch always shows the whole category, not the
            // previous search result.
            _searchBox.Text = string.Empty;
            // For the all entry, Tag is never read, because isAll short-circuits the condition.
            bool isAll = categoryName.Equals(ALL_CATEGORY);

            foreach (var key in _dicDrawingIconCategory.Keys)
            {
                // A panel stays visible only for the all entry, or when both its type tag and its
                // name match the selection. For example, choosing "Arrow" tagged DRAWINGS_CATEGORY
                // hides the GeometryGroup "Arrow" panel.
                _dicDrawingIconCategory[key].Visibility = (isAll || (item.Tag.Equals(DRAWINGS_CATEGORY) && key.Equals(categoryName))) ? Visibility.Visible : Visibility.Collapsed;
                // The flag is set before Filter runs, so the panel's filtering knows that the
                // category selection hid it.
                _dicDrawingIconCategory[key].IsCategoryFilter = _dicDrawingIconCategory[key].Visibility == Visibility.Collapsed;
                _dicDrawingIconCategory[key].Filter(_searchBox.Text);
            }

            foreach (var key in _dicGeometryIconCategory.Keys) {
                _dicGeometryIconCategory[key].Visibility = (isAll || (item.Tag.Equals(GEOMETRY_CATEGORY) && key.Equals(categoryName))) ? Visibility.Visible : Visibility.Collapsed;
                _dicGeometryIconCategory[key].IsCategoryFilter = _dicGeometryIconCategory[key].Visibility == Visibility.Collapsed;
                _dicGeometryIconCategory[key].Filter(_searchBox.Text);
            }
        }

        private void BtnSearch(object sender, EventArgs e)
        {
            StartSearch();
        }

        /// <summary>
        /// Filters every category panel of both types with the same text, including panels the
        /// drop-down has collapsed; their IsCategoryFilter flag is left as it is.
        /// </summary>
        private void StartSearch()
        {
            var searchStr = _searchBox.Text;
            foreach (var categoryPanel in _dicDrawingIconCategory.Values)
            {
                categoryPanel.Filter(searchStr);
            }
            foreach (var categoryPanel in _dicGeometryIconCategory.Values)
            {
                categoryPanel.Filter(searchStr);
            }
        }
    }
}

/*
 * Lets the user choose which entries of an id-to-text dictionary are shown, and in what order, and
 * stores that choice as a comma-separated id list through two events. Two panels are built. The
 * upper one lists ShowItemsCollection. The lower one lists UnShowItemsCollection, which holds
 * every entry, with the shown ones collapsed. Entries move either through their plus or minus icon
 * or by dragging a copy of their button inside a popup. Mouse-down starts a drag, preview
 * mouse-move reorders live or parks a hidden placeholder, and mouse-up commits the drop and saves.
 * The lists are first filled on the first Loaded event, and ResetConfig depends on that having
 * happened.
 */
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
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

namespace Flight.Product
{
    internal class MouseOrderSettingControl : UserControl
    {
        /// <summary>
        /// Number of item cells per row, used by GetMouseOverItem to turn a row and cell into a
        /// list position; the constructor overwrites this default.
        /// </summary>
        private int _columeIndex = 2;
        public int ColumeIndex { get { return _columeIndex; } set { _columeIndex = value; } }

        string _sectionName;
        /// <summary>
        /// How many dictionary entries are shown when no stored order exists or when ResetConfig
        /// runs.
        /// </summary>
        int _defalutNumber;
        double _borderWidth = 450;
        private Popup _popup;
        private Button _button;
        /// <summary>
        /// Pool of every dictionary entry. Entries that are currently shown stay in it but are
        /// collapsed, so hiding and re-showing only toggles ItemVis.
        /// </summary>
        ObservableCollection<MouseOrderSettingItem> _unShowItemsCollection = new ObservableCollection<MouseOrderSettingItem>();
        public ObservableCollection<MouseOrderSettingItem> UnShowItemsCollection { get { return _unShowItemsCollection; } set { _unShowItemsCollection = value; } }
        /// <summary>
        /// Shown entries, in display order. They are separate objects from the pool entries and are
        /// matched to them by Id.
        /// </summary>
        ObservableCollection<MouseOrderSettingItem> _showItemsCollection = new ObservableCollection<MouseOrderSettingItem>();
        public ObservableCollection<MouseOrderSettingItem> ShowItemsCollection { get { return _showItemsCollection; } set { _showItemsCollection = value; } }
        private bool _isFristLoad = true;
        /// <summary>
        /// Set while an icon click is being handled; ItemMouseMove clears it and skips one drag
        /// step if it is still set.
        /// </summary>
        private bool _isIconMouseDown;
        /// <summary>
        /// Id to display text. Its enumeration order decides which entries count as the default
        /// ones.
        /// </summary>
        private Dictionary<int, string> _dicItems;

        /// <summary>
        /// Offset of the press inside the grabbed button, so the dragged copy keeps the same grab
        /// point under the cursor.
        /// </summary>
        Point _oldPoint;
        Cursor _oldCursor;
        Border _bBorder;
        Border _tBorder;

        /// <summary>
        /// Asked for the stored comma-separated id list on first load; an empty or missing answer
        /// falls back to the defaults.
        /// </summary>
        public event Func<string> GetPositionItemConfig;
        /// <summary>
        /// Receives the comma-separated id list of the shown entries after each change is saved.
        /// </summary>
        public event Action<string> SetPositionItemConfig;

        /// <summary>
        /// True after any user edit, reset or committed drop; reset to false after the initial
        /// load.
        /// </summary>
        public bool _hasChanged = false;
        MouseOrderSettingItem _hiddenItem = null;
        /// <summary>
        /// Records whether a drag from the shown list reordered it, so that a drop onto an item
        /// only counts as a change if something moved.
        /// </summary>
        bool _isMoved = false;



        /// <summary>
        /// The dictionary is kept by reference. The content tree is built at once, but the lists
        /// are only filled when the control first loads.
        /// </summary>
        public MouseOrderSettingControl(Dictionary<int, string> dicAsset, int defalutNumber, double borderWidth = 450)
        {
            // Shares the application resources so that the brush and geometry keys used by the
            // templates resolve.
            this.Resources = Application.Current.Resources;
            _dicItems = dicAsset;
            this._defalutNumber = defalutNumber;
            this._borderWidth = borderWidth;
            // With the default width, 450 / 85 = 5.29, truncated to 5 cells per row; 85 matches
            // the cell width GetMouseOverItem assumes.
            ColumeIndex = (int)(borderWidth / 85);
            this.Content = GetContentGrid();
            this.Loaded += MouseOrderSettingControl_Loaded;

        }

        /// <summary>
        /// Restores the default selection and saves it. Each dictionary key must already have a
        /// pool entry, which the first Loaded event provides; otherwise FirstOrDefault yields null.
        /// </summary>
        public void ResetConfig()
        {
            ShowItemsCollection.Clear();
            int index = 0;
            foreach (var item in _dicItems)
            {
                // Takes the first _defalutNumber entries in enumeration order; with 0 nothing is
                // shown.
                if (index >= _defalutNumber)
                    break;
                ShowItemsCollection.Add(new MouseOrderSettingItem(item.Key, item.Value, Visibility.Visible));
                index++;
            }
            // Pool entries are reused rather than re-added, and only their visibility is flipped
            // to mirror the new shown list.
            foreach (var item in _dicItems)
            {
                if (ShowItemsCollection.Count(dr => dr.Id == item.Key)is 0)
                {
                    UnShowItemsCollection.FirstOrDefault(o => o.Id == item.Key).ItemVis = Visibility.Visible;
                }
                else
                {
                    UnShowItemsCollection.FirstOrDefault(o => o.Id == item.Key).ItemVis = Visibility.Collapsed;
                }
            }
            SetModifyStatus(true);
            SavePositionItem();
        }

        private void MouseOrderSettingControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Guards against refilling the lists, which would duplicate every entry, when the
            // control is unloaded and loaded again.
            if (_isFristLoad)
            {
                SetDefaulttShowItemsCollection();
                _isFristLoad = false;
            }
        }
        /// <summary>
        /// 获取默认的ShowItemsCollection
        /// </summary>
        private void SetDefaulttShowItemsCollection()
        {
            // Builds the initial shown list from the stored ids, or from the defaults, and then
            // fills the pool once with every entry.
            string positionItem = GetPositionItemConfig?.Invoke();
            if (!string.IsNullOrEmpty(positionItem))
            {
                // Ids that do not parse or are not in the dictionary are skipped. For "3,x,7" with
                // keys 3 and 7, entries 3 and 7 are shown in that order, and a repeated id adds a
                // second entry.
                var dicItemsId = positionItem.Split(',');
                foreach (var id in dicItemsId)
                {
                    int intid;
                    if (int.TryParse(id, out intid) && _dicItems.ContainsKey(intid))
                        ShowItemsCollection.Add(new MouseOrderSettingItem(intid, _dicItems[intid], Visibility.Visible));
                }
            }
            else
            {
                int index = 0;
                foreach (var item in _dicItems)
                {
                    if (index >= _defalutNumber)
                        break;
                    ShowItemsCollection.Add(new MouseOrderSettingItem(item.Key, item.Value, Visibility.Visible));
                    index++;
                }
            }
            // Every dictionary entry gets exactly one pool entry here, hidden (Collapsed) if it is
            // already shown.
            foreach (var item in _dicItems)
            {
                if (ShowItemsCollection.Count(dr => dr.Id == item.Key)is 0)
                {
                    UnShowItemsCollection.Add(new MouseOrderSettingItem(item.Key, item.Value, Visibility.Visible));
                }
                else
                {
                    UnShowItemsCollection.Add(new MouseOrderSettingItem(item.Key, item.Value, Visibility.Collapsed));
                }
            }
            // A load is not a user change, so the flag is cleared.
            SetModifyStatus(false);
        }
        /// <summary>
        /// 获取容器grid
        /// </summary>
        private Grid GetContentGrid()
        {
            // Builds the root grid holding the two stacked panels and the drag popup.
            Grid grid = new Grid() { Margin = new Thickness(5) };
            this.SetBackgroundKey(BrushKeys.F1);
            // Preview handlers on the whole control keep tracking the drag over both panels. Mouse
            // capture in ButtonMouseDown extends this beyond the control.
            this.PreviewMouseMove += ItemMouseMove;
            this.PreviewMouseUp += ItemMouseUp;
            grid.AddRows(new GridLength(1, GridUnitType.Star));
            StackPanel stackPanel = new StackPanel();
            // The pool panel ("T") goes into _bBorder and the shown panel into _tBorder. _tBorder
            // is added first, so the shown panel sits on top.
            _bBorder = GetBorder("T");
            _tBorder = GetBorder("B");
            stackPanel.Children.Add(_tBorder);
            stackPanel.Children.Add(_bBorder);
            Button resetBtn = new Button() { Content = "恢复默认",Width=70,Height=25,VerticalContentAlignment=VerticalAlignment.Center };
            resetBtn.Click += (sender, e) =>
            {
                ShowItemsCollection.Clear();
                foreach (KeyValuePair<int, string> item in _dicItems)
                {
                    if (item.Key <= 10)
                    {
                        ShowItemsCollection.Add(new MouseOrderSettingItem(item.Key, item.Value, Visibility.Visible));
                    }
                }
                foreach (var item in _dicItems)
                {
                    if (ShowItemsCollection.Count(dr => dr.Id == item.Key) is 0)
                    {
                        UnShowItemsCollection.FirstOrDefault(o => o.Id == item.Key).ItemVis = Visibility.Visible;
                    }
                    else
                    {
                        UnShowItemsCollection.FirstOrDefault(o => o.Id == item.Key).ItemVis = Visibility.Collapsed;
                    }
                }
                SetModifyStatus(true);
            };

            // Popup that carries the dragged button copy; its position is moved through
            // PlacementRectangle on each mouse move.
            _popup = new Popup() { AllowsTransparency = true, StaysOpen = true, IsOpen = false, Placement = PlacementMode.Bottom, PlacementTarget = this.Content as Grid };
            grid.AddChildFLight(stackPanel);
            grid.AddChildFLight(_popup);
            return grid;
        }
        /// <summary>
        /// 保存配置文件
        /// </summary>
        private void SavePositionItem()
        {
            // Ids are written in display order, with duplicates dropped. For example, ids 3, 1, 3
            // become "3,1", and an empty list gives an empty string.
            List<int> items = new List<int>();
            items = ShowItemsCollection.Select(dr => dr.Id).ToList();
            SetPositionItemConfig?.Invoke(string.Join(",", items.Distinct()).TrimEnd(','));
        }


        /// <summary>
        /// 获取容器的边框
        /// </summary>
        private Border GetBorder(string position)
        {
            // Builds one titled panel: "T" makes the pool with plus icons, and any other value
            // makes the shown list with minus icons.
            Border border = new Border() { HorizontalAlignment = HorizontalAlignment.Left, Width = _borderWidth };
            border.SetBorderBrushKey(BrushKeys.L1);
            Grid grid = new Grid() { Width = _borderWidth, HorizontalAlignment = HorizontalAlignment.Left };
            grid.AddRows(new GridLength(25, GridUnitType.Pixel), new GridLength(1, GridUnitType.Star));
            var topicText = new TextBlock() { Text = position == "T" ? "备选信息" : "展示信息", HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5, 0, 0, 0) };
            topicText.SetForegroundKey(BrushKeys.C2);
            ItemsControl itemsControl = new ItemsControl() { Width = _borderWidth,ItemsSource= position == "T" ? this.UnShowItemsCollection : this.ShowItemsCollection };
            // Items flow left to right and wrap into rows; GetMouseOverItem relies on this layout
            // to find the item under the pointer.
            ItemsPanelTemplate template = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
            itemsControl.ItemsPanel = template;
            itemsControl.MinHeight = 30;
            DataTemplate dataTemplate = new DataTemplate();
            FrameworkElementFactory wapPanel = new FrameworkElementFactory(typeof(WrapPanel));
            wapPanel.SetValue(WrapPanel.MinHeightProperty, 25D);
            wapPanel.SetValue(WrapPanel.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            wapPanel.SetBinding(WrapPanel.WidthProperty, new Binding("WapPanelWidth"));
            wapPanel.SetValue(WrapPanel.MarginProperty, new Thickness(5, 5, 0, 5));
            // ItemVis drives visibility. Hidden keeps an item's slot in the wrap flow, and
            // Collapsed removes it.
            wapPanel.SetBinding(WrapPanel.VisibilityProperty, new Binding("ItemVis"));
            // The button type records which panel an item lives in. ButtonMouseDown copies the
            // type, and the drop logic branches on it.
            FrameworkElementFactory button = position == "T" ? new FrameworkElementFactory(typeof(Button)) : new FrameworkElementFactory(typeof(ItemButton));
            button.SetValue(Button.VerticalAlignmentProperty, VerticalAlignment.Bottom);
            button.SetValue(Button.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            button.SetBinding(Button.ContentProperty, new Binding("Text"));
            button.SetBinding(Button.VisibilityProperty, new Binding("ItemVis"));
            // Every button starts a drag on left press, handled in ButtonMouseDown.
            button.AddHandler(ItemButton.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(ButtonMouseDown));
            button.SetValue(ItemButton.CursorProperty, Cursors.SizeAll);
            button.SetBinding(ItemButton.WidthProperty, new Binding("ButtonWidth"));
            button.SetValue(Button.PaddingProperty, new Thickness(0, 0, 0, 0));
            button.SetValue(Button.FontSizeProperty, 12d);
            button.SetValue(WrapPanel.HeightProperty, 25D);

            wapPanel.AppendChild(button);
            FrameworkElementFactory labelElementFactory = new FrameworkElementFactory(typeof(Label));
            labelElementFactory.SetValue(Label.VerticalAlignmentProperty, VerticalAlignment.Top);
            // Negative margins pull the icon label left and up so it overlaps the button's corner.
            labelElementFactory.SetValue(Label.MarginProperty, new Thickness(-8, -4, 0, 0));
            labelElementFactory.SetValue(Label.WidthProperty, 15D);
            labelElementFactory.SetValue(Label.HorizontalAlignmentProperty, HorizontalAlignment.Right);
            labelElementFactory.SetBinding(Label.VisibilityProperty, new Binding("ItemVis"));
            wapPanel.AppendChild(labelElementFactory);
            FrameworkElementFactory iconElementFactory = new FrameworkElementFactory(typeof(PrivotecIcon));
            // The pool shows a green plus to add an entry, and the shown list shows a red minus to
            // remove it.
            if (position == "T")
            {
                iconElementFactory.SetResourceReference(PrivotecIcon.IconGeometryProperty, "GeometryGroup.Drawline.Plus.Sign");
                iconElementFactory.SetResourceReference(PrivotecIcon.IconFillProperty, BrushKeys.Green6);
                iconElementFactory.SetResourceReference(PrivotecIcon.IconHoverFillProperty, BrushKeys.Green8);
            }
            else
            {
                iconElementFactory.SetResourceReference(PrivotecIcon.IconGeometryProperty, "GeometryGroup.Drawline.Minus.Sign");
                iconElementFactory.SetResourceReference(PrivotecIcon.IconFillProperty, BrushKeys.Red6);
                iconElementFactory.SetResourceReference(PrivotecIcon.IconHoverFillProperty, BrushKeys.Red8);

            }
            // Icon clicks are handled separately from button presses by IconMouseDown.
            iconElementFactory.AddHandler(PrivotecIcon.MouseLeftButtonDownEvent, new MouseButtonEventHandler(IconMouseDown));
            labelElementFactory.AppendChild(iconElementFactory);
            dataTemplate.VisualTree = wapPanel;
            itemsControl.ItemTemplate = dataTemplate;

            grid.AddChildFLight(topicText);
            grid.AddChildFLight(itemsControl, 0, 1);
            border.Child = grid;
            return border;
        }

        /// <summary>
        /// Matches by Id because pool and shown entries are different objects; only the first match
        /// is changed.
        /// </summary>
        private void SetUnShowItemVisbility(MouseOrderSettingItem sourceItem, Visibility visibility)
        {
            foreach (var item in UnShowItemsCollection)
            {
                if (sourceItem.Id.Equals(item.Id))
                {
                    item.ItemVis = visibility;
                    break;
                }
            }
        }
        private void SetModifyStatus(bool hasChange = true)
        {
            _hasChanged = hasChange;
        }

        /// <summary>
        /// Runs on each drag step while the pointer is inside the shown panel. A drag from the
        /// shown list moves the dragged entry to the hovered index straight away. A drag from the
        /// pool inserts or moves a hidden placeholder to that index instead.
        /// </summary>
        private void DealMoveItem()
        {
            Point rPoint = Mouse.GetPosition(_tBorder);
            if (IsStayBorder(_tBorder, rPoint))
            {
                MouseOrderSettingItem topItem = GetMouseOverItem(rPoint);
                if (topItem != null)
                {
                    // An ItemButton copy means the drag began in the shown list; its DataContext
                    // is the same object that is in ShowItemsCollection.
                    if (_button is ItemButton)
                    { 
                        if (!topItem.Id.Equals((_button.DataContext as MouseOrderSettingItem).Id))
                        {
                            // Hovering over the dragged entry itself changes nothing, which stops
                            // it from moving back and forth once it has taken the hovered slot.
                            if (ShowItemsCollection.IndexOf(_button.DataContext as MouseOrderSettingItem) != ShowItemsCollection.IndexOf(topItem))
                            {
                                _isMoved = true;
                                ShowItemsCollection.Move(ShowItemsCollection.IndexOf(_button.DataContext as MouseOrderSettingItem), ShowItemsCollection.IndexOf(topItem));
                            }
                            else
                                _isMoved = false;
                        }
                    }
                    else
                    {
                        if (_button != null)
                        {
                            // A new placeholder is made when none exists, when it belongs to
                            // another id, or when it has already been taken out of the list.
                            // Otherwise the existing one is only moved, so one drag never leaves
                            // two placeholders.
                            if (_hiddenItem is null || !_hiddenItem.Id.Equals((_button.DataContext as MouseOrderSettingItem).Id) || !ShowItemsCollection.Contains(_hiddenItem))
                            {
                                _hiddenItem = new MouseOrderSettingItem((_button.DataContext as MouseOrderSettingItem).Id, (_button.DataContext as MouseOrderSettingItem).Text, Visibility.Visible) { ItemVis = Visibility.Hidden };
                                ShowItemsCollection.Insert(ShowItemsCollection.IndexOf(topItem), _hiddenItem);
                            }
                            else
                            {
                                ShowItemsCollection.Move(ShowItemsCollection.IndexOf(_hiddenItem), ShowItemsCollection.IndexOf(topItem));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts a point relative to the shown panel into a 1-based list position. It assumes
        /// 85-pixel-wide cells, 35-pixel-tall rows and a 30-pixel title band, and returns null past
        /// the last entry.
        /// </summary>
        private MouseOrderSettingItem GetMouseOverItem(Point rpoint)
        {
            double x = rpoint.X < 0 ? 0 : rpoint.X;
            double y = rpoint.Y - 30;
            // Worked example with ColumeIndex 5 and point (180, 80): x = 180 gives row 180 / 85 +
            // 1 = 3; y = 50 gives col 50 / 35 + 1 = 2; the position is (2 - 1) * 5 + 3 = 8, the
            // eighth shown entry.
            int row = (int)x / 85 + 1;
            int col = (int)y / 35 + 1;
            Dictionary<int, MouseOrderSettingItem> dicShowItems = new Dictionary<int, MouseOrderSettingItem>();
            int index = 1;
            foreach (var item in ShowItemsCollection)
            {
                dicShowItems.Add(index, item);
                index++;
            }
            if (!dicShowItems.ContainsKey((col - 1) * ColumeIndex + row))
                return null;
            return dicShowItems[(col - 1) * ColumeIndex + row];
        }
        /// <summary>
        /// The point must lie within the panel's width, with 5 pixels of slack on the left, and
        /// below its first 30 pixels, so the title band never counts as a drop area.
        /// </summary>
        private bool IsStayBorder(Border border, Point point)
        {
            if (point.X < -5 || point.X > border.ActualWidth)
                return false;
            if (point.Y < 30 || point.Y > border.ActualHeight)
                return false;
            return true;
        }


        /// <summary>
        /// 移动items处理
        /// </summary>
        private void DealMouseUp()
        {
            // Commits a drag on release. Dropping on the pool removes a shown entry or cancels a
            // pool drag. Dropping on the shown panel appends, reorders or turns the placeholder
            // into a real entry. Dropping anywhere else restores the source.
            Point rPointBottom = Mouse.GetPosition(_bBorder);
            Point rPointTop = Mouse.GetPosition(_tBorder);
            if (IsStayBorder(_bBorder, rPointBottom))
            {
                if (_button is ItemButton)
                {
                    // At least two entries must remain shown. With two or fewer the drop is
                    // refused, the entry is made visible again, and the method leaves before
                    // saving.
                    if (ShowItemsCollection.Count <= 2)
                    {
                        (_button.DataContext as MouseOrderSettingItem).ItemVis = Visibility.Visible;
                        _button = null;
                        TippBox.Show("FuturesPosition.MoreLessLimitByTwo", this);
                        return;
                    }
                    // Uncollapses the matching pool entry before removing the shown one, so the
                    // entry reappears in the pool.
                    foreach (var item in UnShowItemsCollection)
                    {
                        if (item.Id.Equals((_button.DataContext as MouseOrderSettingItem).Id))
                        {
                            item.ItemVis = Visibility.Visible;
                            break;
                        }
                    }
                    ShowItemsCollection.Remove(_button.DataContext as MouseOrderSettingItem);
                    SetModifyStatus(true);
                }
                else
                {
                    if (_button != null)
                    {
                        if (_hiddenItem != null && ShowItemsCollection.Contains(_hiddenItem))
                            ShowItemsCollection.Remove(_hiddenItem);
                        (_button.DataContext as MouseOrderSettingItem).ItemVis = Visibility.Visible;
                    }
                }
            }
            else if (IsStayBorder(_tBorder, rPointTop))
            {
                // A null result means the pointer is on the empty area after the last entry, so
                // the dragged entry goes to the end.
                var item = GetMouseOverItem(rPointTop);
                if (item is null)
                {

                    if (_button is ItemButton)
                    {
                        // A shown entry dropped on empty space moves to the last position.
                        ShowItemsCollection.Move(ShowItemsCollection.IndexOf(_button.DataContext as MouseOrderSettingItem), ShowItemsCollection.Count - 1);
                        (_button.DataContext as MouseOrderSettingItem).ItemVis = Visibility.Visible;
                    }
                    else if (_button != null)
                    {
                        (_button.DataContext as MouseOrderSettingItem).ItemVis = Visibility.Collapsed;
                        // The placeholder is dropped and a fresh visible entry is appended, so the
                        // pool entry ends up collapsed and the new entry sits last.
                        if (_hiddenItem != null && ShowItemsCollection.Contains(_hiddenItem))
                            ShowItemsCollection.Remove(_hiddenItem);
                        ShowItemsCollection.Add(new MouseOrderSettingItem((_button.DataContext as MouseOrderSettingItem).Id, (_button.DataContext as MouseOrderSettingItem).Text, Visibility.Visible));
                    }
                    SetModifyStatus(true);
                }
                else
                {
                    if (_button is ItemButton)
                    {
                        (_button.DataContext as MouseOrderSettingItem).ItemVis = Visibility.Visible;
                        // The order was already changed during the drag, so the drop only records
                        // a change if a move happened.
                        if (_isMoved)
                        {
                            _isMoved = false;
                            SetModifyStatus(true);
                        }
                    }
                    else if (_button != null)
                    {
                        (_button.DataContext as MouseOrderSettingItem).ItemVis = Visibility.Collapsed;
                        // Making the placeholder visible turns it into the real shown entry at the
                        // slot it was reserving.
                        _hiddenItem.ItemVis = Visibility.Visible;
                        SetModifyStatus(true);
                    }
                }
            }
            else
            {
                // Outside both panels the drag is cancelled: the placeholder is removed and the
                // source item reappears.
                if (_hiddenItem != null && ShowItemsCollection.Contains(_hiddenItem))
                    ShowItemsCollection.Remove(_hiddenItem);
                (_button.DataContext as MouseOrderSettingItem).ItemVis = Visibility.Visible;

            }
            // Every completed drop clears the drag state and saves, even when nothing changed.
            _button = null;
            _hiddenItem = null;
            SavePositionItem();
        }


        /// <summary>
        /// Starts a drag. It puts a copy of the pressed button, of the same type and sharing its
        /// DataContext, into the popup, and hides the original entry while keeping its slot. It
        /// then captures the mouse on the root grid so move and release events keep coming.
        /// </summary>
        private void ButtonMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is ItemButton)
            {
                this._button = new ItemButton() { Content = (sender as ItemButton).Content, Width = (sender as ItemButton).Width, Height = (sender as ItemButton).Height, DataContext = (sender as ItemButton).DataContext, Cursor = Cursors.SizeAll };
            }
            else
            {
                this._button = new Button() { Content = (sender as Button).Content, Width = (sender as Button).Width, Height = (sender as Button).Height, DataContext = (sender as Button).DataContext, Cursor=Cursors.SizeAll };
            }
            _popup.Child = this._button;
            _oldPoint = e.GetPosition(sender as Button);
            _popup.IsOpen = true;
            (((Button)sender).DataContext as MouseOrderSettingItem).ItemVis = Visibility.Hidden;
            _oldCursor = (this.Content as Grid).Cursor;
            (this.Content as Grid).Cursor = Cursors.SizeAll;
            (this.Content as Grid).CaptureMouse();
        }
        /// <summary>
        /// Handles the plus and minus icons. The action follows from whether the icon's entry is in
        /// the shown list, not from the icon's look.
        /// </summary>
        private void IconMouseDown(object sender, MouseButtonEventArgs e)
        {
            _isIconMouseDown = true;
            var icon = sender as PrivotecIcon;
            if (icon != null)
            {
                if (ShowItemsCollection.Contains(icon.DataContext as MouseOrderSettingItem))
                {
                    // Same rule as for dragging: at least two entries stay shown. This return
                    // leaves _isIconMouseDown set.
                    if (ShowItemsCollection.Count <= 2)
                    {
                        TippBox.Show("FuturesPosition.MoreLessLimitByTwo", this);
                        return;
                    }
                    SetUnShowItemVisbility(icon.DataContext as MouseOrderSettingItem, Visibility.Visible);
                    ShowItemsCollection.Remove(icon.DataContext as MouseOrderSettingItem);
                }
                else
                {
                    var item = icon.DataContext as MouseOrderSettingItem;
                    if (item != null)
                    {
                        // Avoids adding a second shown entry with the same Id when a pool entry is
                        // clicked more than once.
                        if (ShowItemsCollection.FirstOrDefault(o => o.Id == item.Id) == null)
                        {
                            ShowItemsCollection.Add(new MouseOrderSettingItem(item.Id, item.Text, Visibility.Visible));
                        }
                        item.ItemVis = Visibility.Collapsed;
                    }
                }
            }
            SetModifyStatus(true);
            SavePositionItem();
            _isIconMouseDown = false;
        }

        /// <summary>
        /// Only acts while the left button is held and a drag copy exists. It places the popup at
        /// the pointer minus the grab offset and then updates the shown list's order.
        /// </summary>
        private void ItemMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (this._button != null)
                {
                    // Skips this one step after an icon click that left the flag set, and clears
                    // the flag.
                    if (_isIconMouseDown)
                    {
                        _isIconMouseDown = false;
                        return;
                    }
                    if (!_popup.IsOpen)
                    {
                        _popup.IsOpen = true;
                    }
                    var point = Mouse.GetPosition((this.Content as Grid));
                    _popup.PlacementRectangle = new Rect(point.X - _oldPoint.X, point.Y - _oldPoint.Y, 0, 0);
                    DealMoveItem();
                }
            }
        }

        /// <summary>
        /// The popup being open marks an active drag. DealMouseUp reads the pointer positions
        /// before the capture is released and the cursor is restored.
        /// </summary>
        private void ItemMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_popup.IsOpen)
            {
                if (this._button != null)
                {
                    DealMouseUp();
                }
                _popup.IsOpen = false;
                (this.Content as Grid).ReleaseMouseCapture();
                (this.Content as Grid).Cursor = _oldCursor;
            }
        }

    }
}

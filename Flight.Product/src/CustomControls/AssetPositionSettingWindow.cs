/*
 * Lets the user pick which asset entries to show, and in what order, then saves the chosen ids to
 * configuration as a comma-separated list. The left panel lists every entry of the supplied
 * dictionary and collapses those already shown; the right panel holds the shown entries in display
 * order. Entries move between panels by clicking the corner add/minus icon, or by dragging a clone
 * held in a popup while the content grid captures the mouse. Mouse move and mouse up on the window
 * drive the drag, using the clone in button, the placeholder in hiddenItem and the isMoved flag.
 * HasChanged decides whether closing asks to save first.
 */
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using static Jalsavan.Sdk.AppService;
using Flight.Base;

namespace Flight.Product.CustomControls
{
    /// <summary>
    /// 账户设置窗口
    /// </summary>
    internal class AssetPositionSettingWindow : TradeWindow
    {
        #region 控件
        /// <summary>
        /// Hosts the floating clone of the dragged button; it is open only while a drag is in
        /// progress.
        /// </summary>
        private Popup popup;
        /// <summary>
        /// Clone of the pressed item button, or null when nothing is dragged. An ItemButton means
        /// the drag started in the right (shown) panel; a plain Button means it started in the left
        /// panel.
        /// </summary>
        private Button button;
        /// <summary>
        /// Set by an icon press so that the next drag mouse-move is skipped instead of moving an
        /// item.
        /// </summary>
        private bool isIconMouseDown;

        /// <summary>
        /// Every selectable entry, keyed by integer id, with the text shown on its button.
        /// </summary>
        private Dictionary<int, string> _dicAsset;
        /// <summary>
        /// Number of grid columns that GetMouseOverItem assumes for the right panel.
        /// </summary>
        private int columeIndex = 2;
        /// <summary>
        /// Setting 2 makes the window 450 wide; any other value makes it 660, so the panel holds
        /// more columns.
        /// </summary>
        public int ColumeIndex
        {
            get => columeIndex;
            set
            {
                columeIndex = value;
                this.Width = columeIndex == 2 ? 450 : 660;
            }
        }


        #endregion
        #region 属性
        
        public ObservableCollection<AssetPositionSettingItem> UnShowItemsCollection
        {
            get
            {
                return _unShowItemsCollection;
            }
            set
            {
                _unShowItemsCollection = value;
            }
        }
        public ObservableCollection<AssetPositionSettingItem> ShowItemsCollection
        {
            get
            {
                return _showItemsCollection;
            }
            set
            {
                _showItemsCollection = value;
            }

        }
        #endregion
        #region 字段

        /// <summary>
        /// Left panel items: one per dictionary entry. Shown entries stay in this list but have
        /// ItemVis Collapsed.
        /// </summary>
        private ObservableCollection<AssetPositionSettingItem> _unShowItemsCollection = new ObservableCollection<AssetPositionSettingItem>();
        /// <summary>
        /// Right panel items in display order; the saved id list follows this order.
        /// </summary>
        private ObservableCollection<AssetPositionSettingItem> _showItemsCollection = new ObservableCollection<AssetPositionSettingItem>();

        /// <summary>
        /// Pointer offset inside the pressed button, kept so the popup clone stays under the same
        /// grab point.
        /// </summary>
        private Point oldPoint;
        /// <summary>
        /// Cursor of the content grid before the drag, put back on mouse up.
        /// </summary>
        private Cursor oldCursor;

        private Border lBorder;
        private Border rBorder;

        /// <summary>
        /// Unsaved-change flag read by CheckHasUnSave when the window closes.
        /// </summary>
        public bool HasChanged = false;
        /// <summary>
        /// Placeholder inserted into the right list while a left-panel item is dragged over it; its
        /// Hidden visibility keeps an empty slot at the drop position.
        /// </summary>
        private AssetPositionSettingItem hiddenItem;
        /// <summary>
        /// True when a right-panel drag has actually reordered the list, so mouse up knows to mark
        /// the window as changed.
        /// </summary>
        private bool isMoved;
        #endregion

        #region 构造函数

        /// <summary>
        /// The content grid is built before the collections are filled. Its ItemsControls hold
        /// these collection instances, so the lists must be changed in place, not replaced through
        /// the property setters.
        /// </summary>
        public AssetPositionSettingWindow(Dictionary<int,string> dicAsset) : base(false)
        {
            this.Resources = Application.Current.Resources;

            _dicAsset = dicAsset;
            Height = 500;
            this.SetResourceReference(StyleProperty, typeof(PrivotecWindow));
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            Content = GetContentGrid();

            // Closing is cancelled only when the save prompt returns No; see CheckHasUnSave.
            this.Closing += (sender, e) =>
            {
                if (!CheckHasUnSave())
                {
                    e.Cancel = true;
                    return;
                }
            };


            // Title and caption buttons are changed in Loaded because CaptionBar is used only once
            // the window has loaded.
            this.Loaded += (sender, e) =>
            {
                this.SetTitleContent("账户信息数据设置");

                CaptionBar.SystemButtons.MaximizeButton.Visibility = Visibility.Collapsed;
                CaptionBar.SystemButtons.MinimizeButton.Visibility = Visibility.Collapsed;
                CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                ResizeMode = System.Windows.ResizeMode.NoResize;

            };
            SetDefaulttShowItemsCollection();


        }

        /// <summary>
        /// Fills both panels. With a saved config "3,1" and a dictionary holding 1, 3 and 7, the
        /// right list becomes 3 then 1, and the left list holds 1, 3 and 7 with 1 and 3 collapsed.
        /// Ids that do not parse, or are not in the dictionary, are skipped.
        /// </summary>
        private void SetDefaulttShowItemsCollection()
        {
            // Comma-separated ids saved by SavePositionItem; empty or null means nothing has been
            // saved yet.
            var defaultItemsConfig = ConfigAccessor.GetProperty<AssetPositionItemsConfigModel,string>(s=>s.AssetPositionItems.AssetPositionItemsID);           

            if (!string.IsNullOrEmpty(defaultItemsConfig))
            {
                foreach (string sId in defaultItemsConfig.Split(','))
                {
                    int position;
                    if (int.TryParse(sId, out position) ==true)
                    {                  
                        if (_dicAsset.ContainsKey(position) == true)
                        {
                            ShowItemsCollection.Add(new AssetPositionSettingItem(position, _dicAsset[position], Visibility.Visible));
                        }
                    }
                }
            }
            else
            {
                // With no saved list, the default shows every key up to 10, in dictionary order.
                foreach (var item in _dicAsset)
                {
                    if (item.Key<=10)
                    {
                        ShowItemsCollection.Add(new AssetPositionSettingItem(item.Key, item.Value, Visibility.Visible));
                    }
                }
            }

            // The left list gets one entry per dictionary key, in the same order, so later lookups
            // by id always find a left entry.
            foreach (var item in _dicAsset)
            {
                if (ShowItemsCollection.Where(dr => dr.Id == item.Key).Count() ==0)
                {
                    UnShowItemsCollection.Add(new AssetPositionSettingItem(item.Key, item.Value, Visibility.Visible));
                }
                else
                {
                    UnShowItemsCollection.Add(new AssetPositionSettingItem(item.Key, item.Value, Visibility.Collapsed));
                }
            }
            // Loading the defaults does not count as a user change.
            SetModifyStatus(false);
        }

        /// <summary>
        /// Builds a two-row layout: the two panels with a 5-pixel gap above, and the button bar (30
        /// high) below. It also hooks the window-level preview mouse handlers that drive dragging.
        /// </summary>
        private Grid GetContentGrid()
        {
            Grid rGrid = new Grid { Margin = new Thickness(5) };

            

            (this as ContentControl).SetBackgroundKey(BrushKeys.F1);

            // Preview events on the window see every move and release, including those over the
            // popup clone.
            this.PreviewMouseMove += ItemMouseMove;
            this.PreviewMouseUp += ItemMouseUp;

            rGrid.AddRows(new GridLength(1, GridUnitType.Star), new GridLength(30));
            Grid grid = new Grid();
            var columnWidths = new[] { new GridLength(1, GridUnitType.Star), new GridLength(5), new GridLength(1, GridUnitType.Star) };
            foreach (var width in columnWidths)
            {
                ColumnDefinition col = new ColumnDefinition { Width = width };
                grid.ColumnDefinitions.Add(col);
            }

            lBorder = GetBorder("L");
            rBorder = GetBorder("R");
            grid.AddChildFLight(lBorder, 0, 0);
            grid.AddChildFLight(rBorder, 2, 0);

            DockPanel panel = new DockPanel{ VerticalAlignment = VerticalAlignment.Bottom };

            Button restoreBtn = new Button { Content = "恢复默认", Width = 70, Height = 25, VerticalContentAlignment = VerticalAlignment.Center };
            // Resets the right list to the default keys up to 10 and updates visibility on the
            // existing left entries by id. FirstOrDefault finds a match because the left list was
            // built with every dictionary key.
            restoreBtn.Click += (sender, e) =>
            {
                ShowItemsCollection.Clear();
                foreach (var item in _dicAsset)
                {
                    if (item.Key<=10)
                    {
                        ShowItemsCollection.Add(new AssetPositionSettingItem(item.Key, item.Value, Visibility.Visible));
                    }
                }
                foreach (var item in _dicAsset)
                {
                    if (ShowItemsCollection.Where(dr => dr.Id == item.Key).Count() == 0)
                    {
                        UnShowItemsCollection.Where(o => o.Id == item.Key).FirstOrDefault().ItemVis = Visibility.Visible;
                    }
                    else
                    {
                        UnShowItemsCollection.Where(o => o.Id == item.Key).FirstOrDefault().ItemVis = Visibility.Collapsed;
                    }
                }

                SetModifyStatus(true);
            };

            Button cancelBtn = new Button { Content = "不保存", Width = 70, Height = 25, VerticalContentAlignment = VerticalAlignment.Center ,HorizontalAlignment= HorizontalAlignment.Right };
            // HasChanged is cleared first, so the Closing handler lets the window close without
            // prompting.
            cancelBtn.Click += (sender, e) =>
            {
                HasChanged = false;
                this.DialogResult = false;
            };

            OkButton okBtn = new OkButton(false) { Content = "保存", Width = 70, MinWidth = 70, Height = 25, VerticalContentAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Right,Margin=new Thickness(10,0,0,0) };
            // HasChanged is cleared before saving, because SavePositionItem sets DialogResult,
            // which closes the window and runs the Closing check.
            okBtn.Click += (sender, e) =>
            {
                HasChanged = false;
                SavePositionItem();
               
            };

            panel.AddChildFLight(restoreBtn, Dock.Left);
            panel.AddChildFLight(okBtn, Dock.Right);
            panel.AddChildFLight(cancelBtn, Dock.Right);          

            // Popup added to the same grid cell as the panels; ItemMouseMove positions it through
            // PlacementRectangle.
            popup = new Popup
            {
                AllowsTransparency = true,
                StaysOpen = true,
                IsOpen = false,
                Placement = PlacementMode.Bottom,
                PlacementTarget = Content as Grid
            };
            rGrid.AddChildFLight(grid, 0, 0);
            rGrid.AddChildFLight(panel, 0, 1);
            rGrid.AddChildFLight(popup, 0, 0);
            return rGrid;
        }

        /// <summary>
        /// Saves the right-list ids in display order. Ids 3, 1, 7 are stored as "3,1,7". Setting
        /// DialogResult to true then closes the dialog.
        /// </summary>
        private void SavePositionItem()
        {
            ConfigAccessor.SetProperty<AssetPositionItemsConfigModel, string>(s => s.AssetPositionItems.AssetPositionItemsID, 
                                        string.Join(",", ShowItemsCollection.Select(dr => dr.Id)).TrimEnd(','));            
            DialogResult = true;
        }



        #endregion

        #region 事件
        /// <summary>
        /// 关闭前确认是否有数据修改后未保存
        /// </summary>
        /// <returns></returns>
        public bool CheckHasUnSave()
        {
            // OK saves and allows closing, No keeps the window open with the flag still set, and
            // any other result discards the edits and allows closing.
            if (HasChanged)
            {
                var dialogResult = DialogWindowShow.Show("确认保存修改内容？", "保存设置", "确认保存", "取消");
                if (dialogResult == StandardDialogResult.OK)
                {
                    SavePositionItem();
                    HasChanged = false;
                }
                else if (dialogResult == StandardDialogResult.No)
                {
                    HasChanged = true;
                    return false;
                }
                else
                {
                    HasChanged = false;
                }
            }
            return true;
        }
        /// <summary>
        /// Builds one panel. "L" gives the left "未展示" list of plain Buttons with an add icon; any
        /// other value gives the right "正在展示" list of ItemButtons with a minus icon. The button
        /// type is how the drag handlers later tell which panel a drag came from.
        /// </summary>
        private Border GetBorder(string position)
        {
            Border border = new Border { BorderThickness = new Thickness(1) };

            border.SetBorderBrushKey(BrushKeys.L1);

            Grid grid = new Grid();
            // A 25-high header row above the item area. IsStayBorder ignores the top 30 pixels, so
            // drops on the header do not count as being inside the panel.
            grid.AddRows(new GridLength(25), new GridLength(1, GridUnitType.Star));

            TextBlock txt = new TextBlock
            {
                Text = (position == "L" ? "未展示" : "正在展示"),
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0)
            };
            txt.Foreground = Theme.Brushes[BrushKeys.DataUnchanged].Clone();

            ItemsControl itemsControl = new ItemsControl();
            // Binds directly to the collection instance that exists at this moment.
            itemsControl.ItemsSource = position == "L" ? UnShowItemsCollection : ShowItemsCollection;

            // Items wrap in rows. GetMouseOverItem assumes cells 105 wide and 35 tall.
            ItemsPanelTemplate itemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
            itemsControl.ItemsPanel = itemsPanel;

            DataTemplate itemTemplate = new DataTemplate();

            // Each item is a WrapPanel whose width comes from the item's WapPanelWidth. Binding
            // its Visibility to ItemVis lets Collapsed entries drop out of the left layout.
            FrameworkElementFactory pannelFactory = new FrameworkElementFactory(typeof(WrapPanel));
            pannelFactory.SetBinding(WidthProperty, new Binding("WapPanelWidth"));         
            pannelFactory.SetValue(MarginProperty, new Thickness(5, 5, 0, 5));
            pannelFactory.SetBinding(VisibilityProperty, new Binding("ItemVis"));


            // Binds button width, text and visibility to the item. The preview mouse-down starts a
            // drag.
            FrameworkElementFactory buttonFactory = position == "L" ? new FrameworkElementFactory(typeof(Button)) : new FrameworkElementFactory(typeof(ItemButton));
            buttonFactory.SetBinding(WidthProperty, new Binding("ButtonWidth"));
            buttonFactory.SetValue(HeightProperty, Double.Parse("25"));
            buttonFactory.SetValue(VerticalAlignmentProperty, VerticalAlignment.Bottom);
            buttonFactory.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            buttonFactory.SetBinding(ContentProperty, new Binding("Text"));
            buttonFactory.SetBinding(VisibilityProperty, new Binding("ItemVis"));
            buttonFactory.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(ButtonMouseDown));
            buttonFactory.SetValue(CursorProperty, Cursors.SizeAll);

            pannelFactory.AppendChild(buttonFactory);

            // A 15x15 label pulled 8 pixels up and left onto the button's corner holds the icon.
            FrameworkElementFactory labelFactory = new FrameworkElementFactory(typeof(Label));
            labelFactory.SetValue(WidthProperty, 15d);
            labelFactory.SetValue(HeightProperty, 15d);
            labelFactory.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
            labelFactory.SetValue(VerticalAlignmentProperty, VerticalAlignment.Top);
            labelFactory.SetValue(MarginProperty, new Thickness(-8, -8, 0, 0));
            labelFactory.SetBinding(VisibilityProperty, new Binding("ItemVis"));
            pannelFactory.AppendChild(labelFactory);

            FrameworkElementFactory iconFactory = new FrameworkElementFactory(typeof(PrivotecIcon));
            if(position== "L")
                iconFactory.SetResourceReference(PrivotecIcon.IconGeometryProperty, "GeometryGroup.WhiteCircleAdd");
            else
                iconFactory.SetResourceReference(PrivotecIcon.IconGeometryProperty, "GeometryGroup.WhiteCircleMinus");
            iconFactory.SetResourceReference(PrivotecIcon.IconFillProperty, "PrivotecIcon.Static.Fill");
            iconFactory.SetResourceReference(PrivotecIcon.IconHoverFillProperty, "PrivotecIcon.MouseOver.Fill");
            // Icon click adds or removes the item without dragging; see IconMouseDown.
            iconFactory.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(IconMouseDown));
            labelFactory.AppendChild(iconFactory);

            itemTemplate.VisualTree = pannelFactory;
            itemsControl.ItemTemplate = itemTemplate;

            grid.AddChildFLight(txt, 0, 0);
            grid.AddChildFLight(itemsControl, 0, 1);
            border.Child = grid;
            return border;
        }

        /// <summary>
        /// Sets the visibility of the left entry with the same id as sourceItem. Matching by id is
        /// needed because right-list items are separate objects, not the left entries.
        /// </summary>
        private void SetUnShowItemVisbility(AssetPositionSettingItem sourceItem, Visibility visibility)
        {
            foreach (var item in UnShowItemsCollection)
            {
                if (sourceItem.Id.Equals(item.Id) == true)
                {
                    item.ItemVis = visibility;
                    break;
                }
            }
        }
        /// <summary>
        /// 设置此窗体“已修改未保存”标志
        /// </summary>
        /// <param name="hasChange"></param>
        private void SetModifyStatus(bool hasChange = true)
        {
            HasChanged = hasChange;
        }

        /// <summary>
        /// Runs on every drag move. It acts only while the pointer is inside the right panel and
        /// over an item, and it rearranges the right list live so the drop position can be seen.
        /// </summary>
        private void DealMoveItem()
        {
            Point rPoint = Mouse.GetPosition(rBorder);
            if (this.IsStayBorder(this.rBorder, rPoint))
            {
                var overItem = this.GetMouseOverItem(rPoint);
                if(overItem != null)
                {
                    // A right-panel drag moves the dragged item into the slot of the item under
                    // the pointer. Its hidden source keeps the gap at the new position.
                    if (button is ItemButton)
                    {
                        if (!overItem.Id.Equals((button.DataContext as AssetPositionSettingItem).Id))
                        {
                            if (ShowItemsCollection.IndexOf((button.DataContext as AssetPositionSettingItem)) != ShowItemsCollection.IndexOf(overItem))
                            {
                                isMoved = true;
                                ShowItemsCollection.Move(ShowItemsCollection.IndexOf((button.DataContext as AssetPositionSettingItem)), ShowItemsCollection.IndexOf(overItem));
                            }
                            else
                            {
                                isMoved = false;
                            }
                        }
                    }
                    else if (button != null)
                    {
                        // A left-panel drag inserts a new Hidden placeholder copy before the
                        // hovered item. It reuses the placeholder if it has the same id and is
                        // still in the list; otherwise it creates one.
                        if (hiddenItem == null || !hiddenItem.Id.Equals((button.DataContext as AssetPositionSettingItem).Id) || !ShowItemsCollection.Contains(hiddenItem))
                        {
                            hiddenItem = new AssetPositionSettingItem((button.DataContext as AssetPositionSettingItem).Id, (button.DataContext as AssetPositionSettingItem).Text, Visibility.Visible);
                            hiddenItem.ItemVis = Visibility.Hidden;
                            ShowItemsCollection.Insert(ShowItemsCollection.IndexOf(overItem), hiddenItem);
                        }
                        else
                        {
                            ShowItemsCollection.Move(ShowItemsCollection.IndexOf(hiddenItem), ShowItemsCollection.IndexOf(overItem));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns a right-panel point into a 1-based cell number and looks that cell up in a map of
        /// cells to items. Two-column items fill two cells; when one would begin on the last
        /// column, that cell is skipped so the item starts on the next row. Example with 2 columns,
        /// items A, wide B, C: A takes 1, B takes 2, 3 and 4, C takes 5. The point (120, 70) gives
        /// w 2 and h 2, cell 4, which is B. It returns null for cells past the end.
        /// </summary>
        private AssetPositionSettingItem GetMouseOverItem(Point rpoint)
        {
            // Callers first pass IsStayBorder, which allows X down to -5; negative X is clamped so
            // it maps to the first column.
            double x = rpoint.X < 0 ? 0 : rpoint.X;
            // Takes off the 30-pixel header band that IsStayBorder excludes.
            double y = rpoint.Y - 30;
            int w = (int)x / 105 + 1;
            int h = (int)y / 35 + 1;
            Dictionary<int, AssetPositionSettingItem> dic = new Dictionary<int, AssetPositionSettingItem>();

            int index = 1;
            foreach (var item in ShowItemsCollection)
            {
                dic.Add(index, item);
                if (item.IsTwoColumn())
                {
                    if (index % this.ColumeIndex == 0)
                    {
                        index = index + 1;
                        dic.Add(index, item);
                    }
                    index++;
                    dic.Add(index, item);
                }
                
                index++;
            }

            if(!dic.ContainsKey((h - 1) * this.ColumeIndex + w))
                return null;
            return dic[(h-1) * this.ColumeIndex + w];
        }

        /// <summary>
        /// True when the point, relative to the border, is inside its width (with a 5-pixel margin
        /// on the left) and below the 30-pixel header.
        /// </summary>
        private bool IsStayBorder(Border border, Point point)
        {
            if(point.X < -5 || point.X > border.ActualWidth)
                return false;
            if(point.Y < 30 || point.Y > border.ActualHeight)
                return false;
            return true;
        }

        /// <summary>
        /// Finishes a drag according to where the pointer is released: the left panel, empty space
        /// in the right panel, an item in the right panel, or outside both. In every case the drag
        /// clone is cleared at the end.
        /// </summary>
        private void DealMouseUp()
        {
            Point lPoint = Mouse.GetPosition(this.lBorder);
            Point rPoint = Mouse.GetPosition(this.rBorder);
            if (this.IsStayBorder(this.lBorder, lPoint))
            {
                if (button is ItemButton)
                {
                    // The right list may not drop to fewer than two items. The source is shown
                    // again and a tip appears instead.
                    if (ShowItemsCollection.Count <= 2)
                    {
                        (button.DataContext as AssetPositionSettingItem).ItemVis = Visibility.Visible;
                        button = null;
                        Privotec.Sdk.TippBox.Show("FuturesPosition.MoreLessLimitByTwo", this, PlacementMode.Center);
                        return;
                    }
                    // Removing from the right shows the matching left entry again.
                    foreach (var item in UnShowItemsCollection)
                    {
                        if (item.Id.Equals((button.DataContext as AssetPositionSettingItem).Id))
                        {
                            item.ItemVis = Visibility.Visible;
                            break;
                        }
                    }

                    ShowItemsCollection.Remove(button.DataContext as AssetPositionSettingItem);
                    this.SetModifyStatus(true);
                }
                else if (button != null)
                {
                    // A left-panel drag dropped back on the left only throws away the placeholder
                    // and shows the source again.
                    if(hiddenItem != null && ShowItemsCollection.Contains(hiddenItem))
                    {
                        ShowItemsCollection.Remove(hiddenItem);
                    }
                    (button.DataContext as AssetPositionSettingItem).ItemVis = Visibility.Visible;
                }
            }
            else if (this.IsStayBorder(this.rBorder, rPoint))
            {
                // Released over empty right-panel space: the item goes to the end of the list.
                if(this.GetMouseOverItem(rPoint) == null)
                {
                    if (button is ItemButton)
                    {
                        // A right-panel item moves to the last position.
                        ShowItemsCollection.Move(ShowItemsCollection.IndexOf((button.DataContext as AssetPositionSettingItem)), ShowItemsCollection.Count - 1);
                        (button.DataContext as AssetPositionSettingItem).ItemVis = Visibility.Visible;
                    }
                    else if (button != null)
                    {
                        (button.DataContext as AssetPositionSettingItem).ItemVis = Visibility.Collapsed;
                        if (hiddenItem != null && ShowItemsCollection.Contains(hiddenItem))
                        {
                            ShowItemsCollection.Remove(hiddenItem);
                        }
                        // A left-panel item collapses in the left list, the placeholder is
                        // removed, and a new copy is appended.
                        ShowItemsCollection.Add(new AssetPositionSettingItem((button.DataContext as AssetPositionSettingItem).Id, (button.DataContext as AssetPositionSettingItem).Text, Visibility.Visible));                      
                    }
                    this.SetModifyStatus(true);
                }
                else
                {
                    if (button is ItemButton)
                    {
                        (button.DataContext as AssetPositionSettingItem).ItemVis = Visibility.Visible;
                        // Released on an item after a right-panel drag: only a reorder made during
                        // the drag counts as a change.
                        if (isMoved == true)
                        {
                            isMoved = false;
                            this.SetModifyStatus(true);
                        }                          
                    }
                    else if (button != null)
                    {
                        (button.DataContext as AssetPositionSettingItem).ItemVis = Visibility.Collapsed;
                        // Released on an item after a left-panel drag: the Hidden placeholder
                        // becomes the real shown item at that position, and the left source
                        // collapses.
                        hiddenItem.ItemVis = Visibility.Visible;
                        hiddenItem = null;
                        this.SetModifyStatus(true);
                    }
                }
            }
            else
            {
                // Released outside both panels: all drag effects are undone.
                if (hiddenItem != null && ShowItemsCollection.Contains(hiddenItem))
                {
                    ShowItemsCollection.Remove(hiddenItem);
                }
                (button.DataContext as AssetPositionSettingItem).ItemVis = Visibility.Visible;
            }
            button = null;
        }
        /// <summary>
        /// Starts a drag. It clones the pressed button into the popup, keeping its type, size, text
        /// and DataContext, so the clone refers to the same item object as the source. The source
        /// is then hidden, which keeps its slot, and the content grid captures the mouse so the
        /// release is received even off the window.
        /// </summary>
        private void ButtonMouseDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;

            if (element is ItemButton)
            {
                button = new ItemButton
                {
                    Content = (element as ItemButton).Content,
                    Width = element.Width,
                    Height = element.Height,
                    DataContext = (element as ItemButton).DataContext,
                    Cursor = Cursors.SizeAll
                };             
            }
            else
            {
                button = new Button
                {
                    Content = (element as Button).Content,
                    Width = element.Width,
                    Height = element.Height,
                    DataContext = (element as Button).DataContext,
                    Cursor = Cursors.SizeAll
                };
            }

            popup.Child = button;

            // Grab offset within the pressed button, used by ItemMouseMove to place the clone.
            oldPoint = e.GetPosition(element);

            popup.IsOpen = true;
            ((element as Button).DataContext as AssetPositionSettingItem).ItemVis = Visibility.Hidden;

            oldCursor = (Content as Grid).Cursor;
            (Content as Grid).Cursor = Cursors.SizeAll;
            (Content as Grid).CaptureMouse();

        }

        /// <summary>
        /// Icon click. A right-list item is removed and its left entry shown again, unless only two
        /// items remain, in which case a tip appears and nothing changes. A left entry is appended
        /// to the right as a new copy and collapsed on the left.
        /// </summary>
        private void IconMouseDown(object sender, MouseButtonEventArgs e)
        {
            isIconMouseDown = true;
            var icon = sender as PrivotecIcon;
            if (icon != null)
            {
                if (ShowItemsCollection.Contains((icon.DataContext as AssetPositionSettingItem)))
                {
                    if (ShowItemsCollection.Count <= 2)
                    {
                        Privotec.Sdk.TippBox.Show("FuturesPosition.MoreLessLimitByTwo", this, PlacementMode.Center);
                        // The limit return also skips marking the window as changed.
                        return;
                    }
                    this.SetUnShowItemVisbility(icon.DataContext as AssetPositionSettingItem, Visibility.Visible);
                    ShowItemsCollection.Remove(icon.DataContext as AssetPositionSettingItem);
                }
                else
                {
                    ShowItemsCollection.Add(new AssetPositionSettingItem((icon.DataContext as AssetPositionSettingItem).Id, (icon.DataContext as AssetPositionSettingItem).Text, Visibility.Visible));
                    (icon.DataContext as AssetPositionSettingItem).ItemVis = Visibility.Collapsed;
                }
            }
            // Reached for every path except the two-item limit.
            this.SetModifyStatus(true);
        }
        /// <summary>
        /// Moves the popup clone while the left button is held during a drag, then lets
        /// DealMoveItem update the right list.
        /// </summary>
        private void ItemMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && button != null)
            {
                // Consumes the icon flag and skips this one move.
                if (isIconMouseDown == true)
                {
                    isIconMouseDown = false;
                    return;
                }
                if (!popup.IsOpen)
                {
                    popup.IsOpen = true;
                }

                Point point = e.GetPosition(Content as Grid);

                // Offsets the popup by the grab point. Grabbing at (10, 5) with the pointer at
                // (200, 120) puts the clone at (190, 115).
                popup.PlacementRectangle = new Rect(point.X - this.oldPoint.X, point.Y - oldPoint.Y, 0, 0);

                this.DealMoveItem();
            }
        }

        /// <summary>
        /// Ends a drag only when the popup is open. It closes the popup, releases the mouse capture
        /// and restores the cursor saved at mouse down.
        /// </summary>
        private void ItemMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (popup.IsOpen)
            {
                if (this.button != null)
                {
                    this.DealMouseUp();
                }

                popup.IsOpen = false;

                (Content as Grid).ReleaseMouseCapture();
                (Content as Grid).Cursor = oldCursor;
            }
        }
        #endregion
    }
}

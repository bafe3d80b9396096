/*
 * Lets the user pick and order the draw-line tools kept in the custom toolbar, using two bound
 * lists: the chosen tools, loaded from DrawlineConfigSetting.CustomDrawlinesKeys, and every known
 * tool, each marked checked when its key is chosen. Tools join the chosen list by an add icon or
 * by dragging from the full list, leave it by a minus icon while more than three remain, and are
 * reordered by dragging within it. A press records the held item in _selectedIcon, shows its icon
 * in a popup and captures the mouse on MainBorder. Moves then reorder the list or slide a
 * placeholder copy (_hiddenIcon) through it, and release keeps or drops that placeholder and
 * resets both fields. Nothing is written until OK, which saves the keys in displayed order and
 * reloads every draw-line control's buttons.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.UI;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.UIControl
{
    public partial class DrawlineCustomToolWindow : Window
    {
        #region Property

        /// <summary>
        /// The chosen tools in toolbar order; CustomToolList shows this list, and OK saves its keys
        /// in this order.
        /// </summary>
        public ObservableCollection<CustomDragIconModel> CustomSelectedToolCollection
        {
            get { return _customSelectedIconCollection; }
            set { _customSelectedIconCollection = value; }
        }

        /// <summary>
        /// One model per tool that has both a name and a geometry entry. Its models are separate
        /// instances from the chosen list's and are matched to them only by NameKey.
        /// </summary>
        public ObservableCollection<CustomDragIconModel> AllIconCollection
        {
            get { return _allIconCollection; }
            set { _allIconCollection = value; }
        }

        #endregion

        #region Field

        /// <summary>
        /// ItemsSource is set once in the constructor to the instance held then, so replacing the
        /// list through the property afterwards changes only this field.
        /// </summary>
        private ObservableCollection<CustomDragIconModel> _customSelectedIconCollection =
            new ObservableCollection<CustomDragIconModel>();

        private ObservableCollection<CustomDragIconModel> _allIconCollection = new ObservableCollection<CustomDragIconModel>();

        /// <summary>
        /// Rotation pair given to chosen-list models. Added or dragged-in tools get 4 then -4;
        /// loaded tools alternate the pair by position.
        /// </summary>
        private double startAngle = 4;
        private int endAngle = -4;
        /// <summary>
        /// When true, the next mouse move is swallowed and the flag is cleared.
        /// </summary>
        private bool _isIconMouseDown;
        /// <summary>
        /// Item held from mouse press to release. It may belong to either list, and DealMoveIcon
        /// and DealMouseUp branch on which one.
        /// </summary>
        private CustomDragIconModel _selectedIcon;
        /// <summary>
        /// Placeholder copy of a full-list item, inserted into the chosen list while that item is
        /// dragged over it. It is null when no such drag is over the list.
        /// </summary>
        private CustomDragIconModel _hiddenIcon;

        #endregion

        #region Constructor

        public DrawlineCustomToolWindow()
        {
            this.InitializeComponent();


            LoadCustomToolIconCollection();
            LoadAllToolIconCollection();

            CustomToolList.ItemsSource = CustomSelectedToolCollection;
            AllToolList.ItemsSource = AllIconCollection;
        }

        #endregion

        #region Event Method
        /// <summary>
        /// Remove Custom Tool
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MinusTool_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is PrivotecIcon)
            {
                if (CustomSelectedToolCollection.Count > 3)
                {
                    PrivotecIcon icon = sender as PrivotecIcon;
                    if (icon != null)
                    {
                        CustomDragIconModel panel = icon.DataContext as CustomDragIconModel;
                        if (panel != null)
                        {
                            panel.IsSelected = false;
                            panel.IsChecked = false;
                            // Only the chosen-list model is removed here; the full-list entry with
                            // the same key is found below and unchecked, stopping at the first
                            // match.
                            this.CustomSelectedToolCollection.Remove(panel);

                            //  update all icons 
                            foreach (CustomDragIconModel model in AllIconCollection)
                            {
                                if (model.NameKey == panel.NameKey)
                                {
                                    model.IsChecked = false;
                                    e.Handled = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Removal is refused when only three tools remain, so the chosen list never
                    // drops below three; a tip is shown to the right of the pressed icon.
                    DrawLineToolInit.Instance.ShowTip("至少选择3个画线类型", sender as UIElement, System.Windows.Controls.Primitives.PlacementMode.Right);
                }
                e.Handled = true;
            }
        }

        private void AddTool_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is PrivotecIcon)
            {
                PrivotecIcon icon = sender as PrivotecIcon;
                if (icon != null)
                {
                    CustomDragIconModel panel = icon.DataContext as CustomDragIconModel;
                    if (panel != null)
                    {
                        // The full-list item keeps its own instance and is only marked checked; a
                        // separate model is built for the chosen list, so unchecking it later goes
                        // through the NameKey match in MinusTool_MouseDown.
                        panel.IsChecked = true;

                        CustomDragIconModel newPanel = new CustomDragIconModel(panel.ChineseName, panel.NameKey);
                        newPanel.GeometryValue = panel.GeometryValue;
                        newPanel.IsSelected = false;
                        newPanel.StartAngle = startAngle;
                        newPanel.EndAngle = endAngle;
                        this.CustomSelectedToolCollection.Add(newPanel);

                        e.Handled = true;
                    }
                }
            }
            e.Handled = true;
        }

        private void CustomDrawlineIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border)
            {
                Border icon = sender as Border;
                if (icon != null)
                {
                    CustomDragIconModel panel = icon.DataContext as CustomDragIconModel;
                    if (panel != null)
                    {
                        panel.IsSelected = true;
                        _selectedIcon = panel;

                        SetPopupChild(panel.GeometryValue);
                        DrawlineIconPopup.IsOpen = true;

                        // Capturing on MainBorder sends the following moves and the release to
                        // MainBorder's handlers even when the pointer leaves the list or the
                        // window.
                        MainBorder.CaptureMouse();
                    }
                }
            }
        }

        private void AllDrawlineIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is DockPanel)
            {
                DockPanel icon = sender as DockPanel;
                if (icon != null)
                {
                    CustomDragIconModel panel = icon.DataContext as CustomDragIconModel;
                    if (panel != null)
                    {
                        // The full-list item is marked checked as soon as it is pressed.
                        // DealMouseUp clears the mark again unless its tool is in the chosen list.
                        panel.IsChecked = true;
                        _selectedIcon = panel;

                        SetPopupChild(panel.GeometryValue);
                        DrawlineIconPopup.IsOpen = true;

                        MainBorder.CaptureMouse();
                    }
                }
            }
        }

        private void MainBorder_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The open popup marks a drag started by one of the press handlers; a release without
            // one is ignored.
            if (DrawlineIconPopup.IsOpen)
            {
                if (_selectedIcon != null)
                {
                    _selectedIcon.IsSelected = false;

                    // DealMouseUp reads the pointer position and both drag fields, and it sets
                    // both to null before the popup is closed and capture released.
                    DealMouseUp();
                }
                DrawlineIconPopup.IsOpen = false;
                MainBorder.ReleaseMouseCapture();
            }
        }

        private void MainBorder_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves only count while the left button is down and an item is held, so ordinary
            // hovering never changes the lists.
            if (e.LeftButton == MouseButtonState.Pressed && _selectedIcon != null)
            {
                if (_isIconMouseDown)
                {
                    _isIconMouseDown = false;
                    return;
                }
                if (!DrawlineIconPopup.IsOpen)
                {
                    DrawlineIconPopup.IsOpen = true;
                }

                Point point = Mouse.GetPosition(MainBorder);
                // Places the floating icon 21 px left of and 11 px above the pointer, in
                // MainBorder coordinates.
                this.DrawlineIconPopup.PlacementRectangle = new Rect(point.X - 21, point.Y - 11, 0, 0);
                DealMoveIcon();
            }
        }
        #endregion

        #region Click Event Function

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            // The key list is rebuilt from scratch so its order matches the displayed order of the
            // chosen list.
            DrawlineConfigSetting.CustomDrawlinesKeys.Clear();
            foreach (CustomDragIconModel customDragIconModel in CustomSelectedToolCollection)
            {
                // Choosing a bull or bear profit-loss line saves its bubble-visible profile entry
                // as false; SetBtnBubbleVisible runs after each item whatever its key.
                if (customDragIconModel.NameKey == DrawlineConfigNames.BullProfitLossLine)
                {
                    DrawlineConfigSetting.SaveInitProfile("BullProfitLossLineBubbleVisible", "false");
                }
                else if (customDragIconModel.NameKey == DrawlineConfigNames.BearProfitLossLine)
                {
                    DrawlineConfigSetting.SaveInitProfile("BearProfitLossLineBubbleVisible", "false");
                }
                DrawlineAllToolPopup.GetInstance().SetBtnBubbleVisible();
                DrawlineConfigSetting.CustomDrawlinesKeys.Add(customDragIconModel.NameKey);
            }
            foreach (var drawLineControl in DrawlineManager.GetInstance().DrawLineControls)
            {
                // Each open draw-line control rebuilds its button group from the new keys before
                // the setting is persisted.
                drawLineControl.ReLoadLineBtnGroup(DrawlineConfigSetting.CustomDrawlinesKeys);
            }

            DrawlineConfigSetting.SaveCustomDrawlineTools();
            DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Cancel writes nothing, so CustomDrawlinesKeys keeps its earlier contents and the
            // edited collections are dropped with the window.
            DialogResult = false;
        }
        #endregion

        #region Utility Method

        private void LoadCustomToolIconCollection()
        {
            CustomSelectedToolCollection.Clear();
            // Counts only the keys actually added, so the angle alternation follows displayed
            // positions: the first shown item gets StartAngle -4 and EndAngle 4, the second 4 and
            // -4.
            int no = 1;
            foreach (string s in DrawlineConfigSetting.CustomDrawlinesKeys)
            {
                string chineseName;
                string geometry;
                // A key lacking either a display name or a geometry resource name is skipped and
                // does not appear in the chosen list.
                if (DrawlineConfigSetting.AllZiZhuDic.TryGetValue(s, out chineseName) &&
                    DrawlineConfigSetting.AllNameGeometryDic.TryGetValue(s, out geometry))
                {
                    CustomDragIconModel model = new CustomDragIconModel(chineseName, s);
                    if (no % 2 == 0)
                    {
                        model.StartAngle = startAngle;
                        model.EndAngle = endAngle;
                    }
                    else
                    {
                        model.StartAngle = endAngle;
                        model.EndAngle = startAngle;
                    }

                    // The geometry dictionary holds an application resource key; the resource
                    // itself is fetched and cast to Geometry here.
                    model.GeometryValue = (Geometry)Application.Current.Resources[geometry];
                    CustomSelectedToolCollection.Add(model);
                    no++;
                }
            }
        }

        private void LoadAllToolIconCollection()
        {
            AllIconCollection.Clear();
            // The full list follows the enumeration order of AllZiZhuDic, and only tools with a
            // geometry entry are listed.
            foreach (KeyValuePair<string, string> kv in DrawlineConfigSetting.AllZiZhuDic)
            {
                string geometry;
                if (DrawlineConfigSetting.AllNameGeometryDic.TryGetValue(kv.Key, out geometry))
                {
                    CustomDragIconModel model = new CustomDragIconModel(kv.Value, kv.Key);
                    if (DrawlineConfigSetting.CustomDrawlinesKeys.Contains(kv.Key))
                    {
                        model.IsChecked = true;
                    }
                    model.GeometryValue = (Geometry)Application.Current.Resources[geometry];
                    AllIconCollection.Add(model);
                }
            }
        }

        private void DealMoveIcon()
        {
            // Pointer coordinates are taken relative to CustomToolList, the same space used by
            // IsStayItemsControl and GetMouseOverItem.
            Point point = Mouse.GetPosition(CustomToolList);
            if (IsStayItemsControl(point))
            {
                CustomDragIconModel model = GetMouseOverItem(point);

                if (model != null && _selectedIcon != null && _selectedIcon != null)
                {
                    // A held item from the chosen list is simply moved to the hovered slot.
                    // Example: [A,B,C] with A held over C gives Move(0,2), making [B,C,A].
                    if (CustomSelectedToolCollection.Contains(_selectedIcon))
                    {
                        if (CustomSelectedToolCollection.IndexOf(_selectedIcon) !=
                            CustomSelectedToolCollection.IndexOf(model))
                        {
                            CustomSelectedToolCollection.Move(CustomSelectedToolCollection.IndexOf(_selectedIcon),
                                CustomSelectedToolCollection.IndexOf(model));
                        }
                    }
                    else if (!HasChosenKey(_selectedIcon, _hiddenIcon))
                    {
                        // A new placeholder is made when none exists, when it belongs to another
                        // tool, or when it was taken out of the list. Otherwise the existing one
                        // slides to the hovered slot. Example: [A,B,C] with D held over B inserts
                        // D at 1, giving [A,D,B,C]; moving over C then gives Move(1,3), making
                        // [A,B,C,D].
                        if (_hiddenIcon == null || _hiddenIcon.NameKey != _selectedIcon.NameKey ||
                            !CustomSelectedToolCollection.Contains(_hiddenIcon))
                        {
                            _hiddenIcon = new CustomDragIconModel(_selectedIcon.ChineseName, _selectedIcon.NameKey);
                            _hiddenIcon.GeometryValue = _selectedIcon.GeometryValue;
                            _hiddenIcon.IsSelected = true;
                            _hiddenIcon.StartAngle = startAngle;
                            _hiddenIcon.EndAngle = endAngle;

                            CustomSelectedToolCollection.Insert(CustomSelectedToolCollection.IndexOf(model), _hiddenIcon);
                        }
                        else
                        {
                            CustomSelectedToolCollection.Move(CustomSelectedToolCollection.IndexOf(_hiddenIcon),
                                CustomSelectedToolCollection.IndexOf(model));
                        }
                    }
                }
            }
            else
            {
                // Leaving the list removes the placeholder and clears the field, so re-entering
                // builds a fresh one.
                if (_hiddenIcon != null && CustomSelectedToolCollection.Contains(_hiddenIcon))
                {
                    CustomSelectedToolCollection.Remove(_hiddenIcon);
                    _hiddenIcon = null;
                }
            }
        }

        private void DealMouseUp()
        {
            Point point = Mouse.GetPosition(CustomToolList);
            if (IsStayItemsControl(point))
            {
                // Releasing over the list with a placeholder present makes the placeholder a
                // normal chosen entry: its highlight is cleared and the source full-list item
                // stays checked.
                if (_hiddenIcon != null)
                {
                    _selectedIcon.IsChecked = true;
                    _hiddenIcon.IsSelected = false;
                }
                else
                {
                    // With no placeholder, the dragged item was either already in the chosen list
                    // or never entered it. The source stays checked only if its tool is chosen.
                    _selectedIcon.IsChecked = AllIconCollection.Contains(_selectedIcon) && HasChosenKey(_selectedIcon, null);
                }
            }
            else
            {
                // Releasing outside the list discards any placeholder, so a drag from the full
                // list adds nothing.
                if (_hiddenIcon != null && CustomSelectedToolCollection.Contains(_hiddenIcon))
                {
                    CustomSelectedToolCollection.Remove(_hiddenIcon);
                }
                _selectedIcon.IsChecked = AllIconCollection.Contains(_selectedIcon) && HasChosenKey(_selectedIcon, null);
            }
            // Both fields are cleared on every release, which ends the drag for
            // MainBorder_MouseMove.
            _hiddenIcon = null;
            _selectedIcon = null;
        }

        /// <summary>
        /// Linear scan by NameKey; except is skipped by reference, so passing null counts every
        /// chosen item.
        /// </summary>
        private bool HasChosenKey(CustomDragIconModel icon, CustomDragIconModel except)
        {
            foreach (CustomDragIconModel model in CustomSelectedToolCollection)
            {
                if (model != except && model.NameKey == icon.NameKey)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Check Whether The Mouse Stay ItemsControl
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private bool IsStayItemsControl(Point point)
        {
            // Bounds are inclusive and allow up to 5 px left of the list's left edge.
            // GetMouseOverItem truncates those small negative X values to column 1.
            if (point.X < -5 || point.X > CustomToolList.ActualWidth)
                return false;
            if (point.Y < 0 || point.Y > CustomToolList.ActualHeight)
                return false;
            return true;
        }

        /// <summary>
        /// Maps the pointer to a chosen item by treating the list as a grid of 37 by 35 px cells,
        /// twelve per row, numbered from 1. Example: point (80, 40) gives column 80/37+1 = 3, row
        /// 40/35+1 = 2, so item (2-1)*12+3 = 15.
        /// </summary>
        private CustomDragIconModel GetMouseOverItem(Point point)
        {
            double x = point.X;
            double y = point.Y;

            //horizontal
            int xNo = (int)x / 37 + 1;
            //vertical
            int yNo = (int)y / 35 + 1;
            Dictionary<int, CustomDragIconModel> toolsDictionary = new Dictionary<int, CustomDragIconModel>();
            int no = 1;
            foreach (CustomDragIconModel model in CustomSelectedToolCollection)
            {
                toolsDictionary.Add(no, model);
                no++;
            }

            const int MaxRowNo = 12;
            int toolNo = (yNo - 1) * MaxRowNo + xNo;
            if (toolsDictionary.ContainsKey(toolNo))
            {
                return toolsDictionary[toolNo];
            }
            else if (toolNo > toolsDictionary.Count)
            {
                // A slot past the last item returns the last item while the pointer is no lower
                // than the last occupied row. With 7 items, row 1 column 10 (slot 10) returns item
                // 7, because 7/12+1 = 1; any lower row returns null.
                if (yNo > toolsDictionary.Count / MaxRowNo + 1)
                    return null;

                return toolsDictionary[toolsDictionary.Count];
            }
            return null;
        }

        private void SetPopupChild(Geometry geometry)
        {
            // A new button is built for each press to show the held tool's geometry at 14 by 14 px
            // inside the drag popup.
            SimpleSvgButton ucButton = new SimpleSvgButton
            {
                IconWidth = 14,
                IconHeight = 14,
                MainIconGeometry = geometry,
                MainBorderCornerRadius = new CornerRadius(2)
            };
            // Resource references rather than fixed brushes let the popup icon follow theme brush
            // changes; icon fill and hover fill use the same brush.
            ucButton.SetResourceReference(SimpleSvgButton.IconFillProperty, BrushKeys.C1);
            ucButton.SetResourceReference(SimpleSvgButton.IconHoverFillProperty, BrushKeys.C1);
            ucButton.SetResourceReference(SimpleSvgButton.MainBorderBackgroudProperty, BrushKeys.F3);
            ucButton.SetResourceReference(SimpleSvgButton.MainBorderHoverBackgroudProperty, BrushKeys.F4);
            DrawlineIconPopup.Child = ucButton;

        }
        #endregion

        /// <summary>
        /// Shows the window modally; the result is true after OK and false after Cancel.
        /// </summary>
        public bool? ShowDialogWindow()
        {
           return this.ShowDialog();
        }

    }
}

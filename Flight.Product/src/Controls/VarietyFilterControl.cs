/*
 * Renders a compact header that opens a popup for filtering positions by variety, grouped under a
 * commodity and a financial category, and reports the committed choice through
 * VarietySelectionChanged. Callers pass positions to UpdateVarieties, and UpdateVarietiesCore then
 * derives variety codes, names and categories, reconciles the committed selection, rebuilds the
 * popup items and refreshes the header text. While the popup is open, clicks on tiles and check
 * boxes only edit _pendingSelectedVarieties. OK copies that set into _selectedVarieties through
 * CommitSelection; Cancel, an outside click or window deactivation discard it when the popup
 * closes. Position updates or SupportArbitrage changes that arrive while the popup is open are
 * parked in _deferredPositions and applied from Popup_Closed, so the item list is not rebuilt
 * while it is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Flight.Base;
using Flight.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using Jalsavan.Sdk;

namespace Flight.Product.Controls
{
    /// <summary>
    /// 持仓页品种过滤控件（DropDown样式）。
    /// 负责：按品种过滤、全选/单项同步、弹层勾选后点击确定再刷新。
    /// </summary>
    public class VarietyFilterControl : UserControl
    {
        private const string AllVarietiesText = "全部品种";
        private const string MultiSelectText = "多选";
        private const string CategoryCommodity = "商品";
        private const string CategoryFinancial = "金融";
        private const double PopupMaxHeight = 300d;
        private const int VarietyColumns = 4;
        private const double VarietyItemWidth = 80d;
        private const double VarietyItemHeight = 28d;
        private const double VarietyItemHorizontalGap = 8d;
        private const double VarietyItemVerticalGap = 8d;
        private const double PopupHorizontalPadding = 8d;

        private Popup _popup;
        private Border _headerBorder;
        private StackPanel _varietyPanel;
        private CheckBox _allCheckBox;
        private TextBlock _displayText;
        /// <summary>
        /// Latest positions that arrived while the popup was open. Popup_Closed hands them to
        /// UpdateVarietiesCore and clears the field; a newer update while the popup is still open
        /// replaces them.
        /// </summary>
        private List<PositionInfo> _deferredPositions;

        // 是否支持套利合约展示（从SupportArbitrage设置而来）
        private bool _supportArbitrage = true;

        /// <summary>
        /// Changing the value rebuilds the variety list from the last positions given to
        /// UpdateVarieties, because this flag decides whether combination positions are kept. While
        /// the popup is open the rebuild is deferred until it closes. Assigning the current value
        /// does nothing.
        /// </summary>
        public bool SupportArbitrage
        {
            get { return _supportArbitrage; }
            set
            {
                if (_supportArbitrage == value)
                {
                    return;
                }

                _supportArbitrage = value;
                if (_popup != null && _popup.IsOpen)
                {
                    _deferredPositions = new List<PositionInfo>(_lastPositions);
                    return;
                }

                UpdateVarietiesCore(new List<PositionInfo>(_lastPositions));
            }
        }

        /// <summary>
        /// Raised with a fresh copy of the committed selection plus the select-all flag, and only
        /// when either differs from its value before a commit or rebuild. Handlers can keep or
        /// change the set without touching the control's state.
        /// </summary>
        public event Action<HashSet<string>, bool> VarietySelectionChanged;

        /// <summary>
        /// Category check boxes keyed by category text, refilled by BuildPopupContent for each
        /// visible category.
        /// </summary>
        private readonly Dictionary<string, CheckBox> _categoryCheckBoxes = new Dictionary<string, CheckBox>();
        /// <summary>
        /// Popup tiles keyed by variety code. Keys are compared case-insensitively like the other
        /// code-keyed collections, so codes that differ only in case share one entry.
        /// </summary>
        private readonly Dictionary<string, VarietyItemVisual> _varietyItems =
            new Dictionary<string, VarietyItemVisual>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Defines the set of known varieties; its Count is the total used by every select-all and
        /// tri-state calculation.
        /// </summary>
        private readonly Dictionary<string, string> _varietyNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> _varietyCategories = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Category to codes, rebuilt from _varietyCategories in UpdateVarietiesCore and read when
        /// building and painting the popup.
        /// </summary>
        private readonly Dictionary<string, List<string>> _categoryVarieties = new Dictionary<string, List<string>>();

        /// <summary>
        /// Committed selection seen by callers; whenever _selectAll is true it holds every known
        /// code.
        /// </summary>
        private readonly HashSet<string> _selectedVarieties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        // 用户取消选中列表：记录掉导致 _selectAll=false 的品种
        // 当有用户取消选中后，_selectAll=false 保持
        private HashSet<string> _userCancelledVarieties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Working copy edited inside the popup. It is seeded on open and reaches
        /// _selectedVarieties only through CommitSelection.
        /// </summary>
        private HashSet<string> _pendingSelectedVarieties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Copy of the last position list, kept so that a SupportArbitrage change can rebuild
        /// without a new UpdateVarieties call.
        /// </summary>
        private List<PositionInfo> _lastPositions = new List<PositionInfo>();
        /// <summary>
        /// Committed select-all flag. CommitSelection sets it when the user commits none or every
        /// variety, and UpdateVarietiesCore sets it when the selection empties or grows back to
        /// cover every variety.
        /// </summary>
        private bool _selectAll = true;
        /// <summary>
        /// Set while the code itself changes check boxes or tiles, so the tile and select-all
        /// handlers ignore input during those changes. Nested users save and restore the previous
        /// value rather than clearing it.
        /// </summary>
        private bool _isUpdating;
        /// <summary>
        /// Tells Popup_Closed whether the close came from OK; on any other close, pending edits are
        /// thrown away.
        /// </summary>
        private bool _isPopupCommit;
        /// <summary>
        /// While true, UpdateVarietiesCore does not raise VarietySelectionChanged. It is set around
        /// the closes started by CommitSelection and Unloaded.
        /// </summary>
        private bool _suppressSelectionChanged;

        // 使用图标字符表示箭头（兼容多版本.NET）
        private readonly string _downArrowIcon = "▼";
        private readonly string _upArrowIcon = "▲";

        /// <summary>
        /// Arrow glyph next to the header text. It starts as the down glyph and shows the up glyph
        /// while the popup is open.
        /// </summary>
        private readonly TextBlock _arrowText = new TextBlock
        {
            Text = "▼",
            FontSize = 8,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(5, 0, 0, 0)
        };

        /// <summary>
        /// Window whose mouse and deactivation events are hooked while the popup is open; null when
        /// nothing is hooked.
        /// </summary>
        private Window _ownerWindow;

        public VarietyFilterControl()
        {
            InitializeUI();
        }

        /// <summary>
        /// Builds the whole visual tree in code: a header border holding text and arrow, and a
        /// popup holding a scrolling variety panel, a divider and a bottom row with the select-all
        /// box and the OK and Cancel buttons.
        /// </summary>
        private void InitializeUI()
        {
            var root = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center
            };

            var headerBorder = new Border
            {
                BorderThickness = new Thickness(1),
                Margin = new Thickness(0, 2, 5, 2),
                CornerRadius = new CornerRadius(2),
                Padding = new Thickness(6, 0, 6, 0),
                Cursor = Cursors.Hand,
                MinWidth = 50,
                MinHeight = 19
            };
            _headerBorder = headerBorder;
            headerBorder.SetBorderBrushKey(BrushKeys.L2);
            headerBorder.SetBackgroundKey(BrushKeys.F1);

            var header = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center
            };

            _displayText = new TextBlock
            {
                Text = AllVarietiesText,
                VerticalAlignment = VerticalAlignment.Center
            };
            _displayText.SetForegroundKey(BrushKeys.C1);
            _arrowText.SetForegroundKey(BrushKeys.C1);

            header.Children.Add(_displayText);
            header.Children.Add(_arrowText);
            headerBorder.Child = header;

            // 鼠标悬浮时文字变本色
            headerBorder.MouseEnter += Border_MouseEnter;
            // 鼠标离开时文字变为DataUnChanged色
            headerBorder.MouseLeave += Border_MouseLeave;

            // Because StaysOpen is true, the popup does not close itself on outside clicks.
            // Closing is done by the header toggle, the buttons and the owner window handlers
            // hooked in Popup_Opened.
            _popup = new Popup
            {
                StaysOpen = true,
                AllowsTransparency = true,
                PlacementTarget = headerBorder,
                Placement = PlacementMode.Bottom //下弹出现
            };
            _popup.Opened += Popup_Opened;
            _popup.Closed += Popup_Closed;

            // Fixed width of 348 + 24 = 372.
            var popupBorder = new Border
            {
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(2),
                Padding = new Thickness(8),
                Width = 348+24
            };
            popupBorder.SetBorderBrushKey(BrushKeys.L1);
            popupBorder.SetBackgroundKey(BrushKeys.F1);
            var popupRoot = new StackPanel
            {
                Orientation = Orientation.Vertical
            };

            // Height is capped at 200 so long variety lists scroll vertically; horizontal
            // scrolling is disabled so tiles wrap instead.
            var popupScroll = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                Margin = new Thickness(0,0,-12,0),
                MaxHeight = 200,
                Width = 360
            };

            _varietyPanel = new StackPanel
            {
                Orientation = Orientation.Vertical
            };

            popupScroll.Content = _varietyPanel;
            popupRoot.Children.Add(popupScroll);
            //增加一条线
            var horizontalLine = new Border
            {
                Height = 1,
                Margin = new Thickness(0, 6, 0, 6),
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            horizontalLine.SetBackgroundKey(BrushKeys.L1);
            popupRoot.Children.Add(horizontalLine);

            var bottomActionPanel = new DockPanel
            {
                LastChildFill = false,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            // Three-state so it can show a partial selection. Its toggling is done by
            // AllCheckBox_PreviewMouseLeftButtonDown, not by the CheckBox itself.
            _allCheckBox = new CheckBox
            {
                Content = "全选",
                IsThreeState = true,
                Margin = new Thickness(7, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            _allCheckBox.PreviewMouseLeftButtonDown += AllCheckBox_PreviewMouseLeftButtonDown;
            DockPanel.SetDock(_allCheckBox, Dock.Left);
            bottomActionPanel.Children.Add(_allCheckBox);

            var actionButtons = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right
            };

            var okButton = new OkButton
            {
                Content = "确定",
                Width = 76,
                Height = 30,
                FontSize = 14,
                BorderThickness = new Thickness(0),
            };
            okButton.Click += OkButton_Click;
            okButton.SetBorderBrushKey(BrushKeys.L2);
            var cancelButton = new DialogButton
            {
                Content = "取消",
                Width = 76,
                Height = 30,
                FontSize = 14,
                Margin = new Thickness(8, 0, 0, 0),
                BorderThickness = new Thickness(0),
            };
            cancelButton.SetBorderBrushKey(BrushKeys.L2);
            cancelButton.Click += CancelButton_Click;
            actionButtons.Children.Add(okButton);
            actionButtons.Children.Add(cancelButton);
            DockPanel.SetDock(actionButtons, Dock.Right);
            bottomActionPanel.Children.Add(actionButtons);

            popupRoot.Children.Add(bottomActionPanel);
            popupBorder.Child = popupRoot;
            _popup.Child = popupBorder;

            // Opening and closing happen on button up; the down handler only marks the press
            // handled.
            headerBorder.MouseLeftButtonUp += Border_MouseLeftButtonUp;
            headerBorder.MouseLeftButtonDown += Border_MouseLeftButtonDown;

            root.Children.Add(headerBorder);
            Content = root;

            // Unloading closes the popup and unhooks the owner window, so the control does not
            // stay subscribed to a window it has left.
            Unloaded += VarietyFilterControl_Unloaded;
            IsEnabledChanged += VarietyFilterControl_IsEnabledChanged;
        }

        /// <summary>
        /// Mutes the header colors while disabled; the hover handlers set their own colors again
        /// afterwards.
        /// </summary>
        private void VarietyFilterControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsEnabled)
            {
                _displayText.SetForegroundKey(BrushKeys.C1);
                _arrowText.SetForegroundKey(BrushKeys.C1);
            }
            else
            {
                _displayText.SetForegroundKey(BrushKeys.C2);
                _arrowText.SetForegroundKey(BrushKeys.C2);
            }
        }

        /// <summary>
        /// Closes without committing and with events suppressed, so a deferred rebuild run from
        /// that close does not notify listeners of a control that is going away.
        /// </summary>
        private void VarietyFilterControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _suppressSelectionChanged = true;
            try
            {
                ClosePopup(false);
                DetachOwnerWindowEvents();
            }
            finally
            {
                _suppressSelectionChanged = false;
            }
        }

        /// <summary>
        /// 鼠标离开时文字变为DataUnChanged色
        /// </summary>
        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            _displayText.SetForegroundKey(BrushKeys.DataUnchanged);
            _arrowText.SetForegroundKey(BrushKeys.DataUnchanged);
        }

        /// <summary>
        /// 鼠标悬浮时文字变本色
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            _displayText.SetForegroundKey(BrushKeys.C4);
            _arrowText.SetForegroundKey(BrushKeys.C4);
        }

        /// <summary>
        /// 鼠标按下处理
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 阻止事件冒泡
            e.Handled = true;
        }

        /// <summary>
        /// Reports the click through CbasCenter, then toggles the popup. Closing from here discards
        /// pending edits, just as Cancel does.
        /// </summary>
        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // CBAS埋点：品种选择点击事件
            CbasCenter.SendCbas((int)CbasPageCode.持仓页, FKeyInput.鼠标左键, FMouseInput.单击,
                new[] { "持仓", "品种选择" });

            if (_popup.IsOpen)
            {
                ClosePopup(false);
            }
            else
            {
                _popup.IsOpen = true;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Runs on each open: resets the commit flag, hooks the owner window and seeds the pending
        /// set. When _selectAll is true the seed is every known code rather than the committed set,
        /// so all tiles start selected.
        /// </summary>
        private void Popup_Opened(object sender, EventArgs e)
        {
            _isPopupCommit = false;
            _arrowText.Text = _upArrowIcon;
            AttachOwnerWindowEvents();

            _pendingSelectedVarieties = _selectAll
                ? new HashSet<string>(_varietyNames.Keys, StringComparer.OrdinalIgnoreCase)
                : new HashSet<string>(_selectedVarieties, StringComparer.OrdinalIgnoreCase);

            ApplySelectionToUI(_pendingSelectedVarieties);
        }

        /// <summary>
        /// Runs on every close path. Unless CommitSelection closed the popup, pending edits are
        /// dropped by resetting the pending set to the committed one. Positions deferred while the
        /// popup was open are then applied.
        /// </summary>
        private void Popup_Closed(object sender, EventArgs e)
        {
            DetachOwnerWindowEvents();
            _arrowText.Text = _downArrowIcon;

            if (!_isPopupCommit)
            {
                _pendingSelectedVarieties = new HashSet<string>(_selectedVarieties, StringComparer.OrdinalIgnoreCase);
            }

            ApplyDeferredVarietiesIfNeeded();
        }

        /// <summary>
        /// Records whether this close is a commit before changing IsOpen, because Popup_Closed
        /// reads the flag.
        /// </summary>
        private void ClosePopup(bool isCommit)
        {
            _isPopupCommit = isCommit;
            if (_popup != null)
            {
                _popup.IsOpen = false;
            }
        }

        /// <summary>
        /// Hooks the window hosting the control. It returns early when there is no window or the
        /// same window is already hooked, which prevents a double subscription when the popup
        /// reopens.
        /// </summary>
        private void AttachOwnerWindowEvents()
        {
            var window = Window.GetWindow(this);
            if (window == null || window == _ownerWindow)
            {
                return;
            }

            DetachOwnerWindowEvents();
            _ownerWindow = window;
            _ownerWindow.PreviewMouseDown += OwnerWindow_PreviewMouseDown;
            _ownerWindow.Deactivated += OwnerWindow_Deactivated;
        }

        private void DetachOwnerWindowEvents()
        {
            if (_ownerWindow == null)
            {
                return;
            }

            _ownerWindow.PreviewMouseDown -= OwnerWindow_PreviewMouseDown;
            _ownerWindow.Deactivated -= OwnerWindow_Deactivated;
            _ownerWindow = null;
        }

        /// <summary>
        /// Closes the popup on any mouse press in the owner window except presses on the header,
        /// whose button-up handler toggles it. Without that exception the press would close the
        /// popup and the following button-up would reopen it.
        /// </summary>
        private void OwnerWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!_popup.IsOpen)
            {
                return;
            }

            var originalSource = e.OriginalSource as DependencyObject;
            if (originalSource != null && IsDescendantOf(originalSource, _headerBorder))
            {
                return;
            }

            ClosePopup(false);
        }

        /// <summary>
        /// Switching to another window closes the popup without committing.
        /// </summary>
        private void OwnerWindow_Deactivated(object sender, EventArgs e)
        {
            ClosePopup(false);
        }

        /// <summary>
        /// Walks up from child, preferring the logical parent and falling back to the visual
        /// parent, and returns true once parent is met. VisualTreeHelper.GetParent throws
        /// InvalidOperationException for elements that are not visuals, such as text content; that
        /// case ends the walk and returns false.
        /// </summary>
        private static bool IsDescendantOf(DependencyObject child, DependencyObject parent)
        {
            if (child == null || parent == null)
            {
                return false;
            }

            var current = child;
            while (current != null)
            {
                if (current == parent)
                {
                    return true;
                }

                var logicalParent = LogicalTreeHelper.GetParent(current);
                if (logicalParent != null)
                {
                    current = logicalParent;
                    continue;
                }

                try
                {
                    current = VisualTreeHelper.GetParent(current);
                }
                catch (InvalidOperationException)
                {
                    current = null;
                }
            }

            return false;
        }

        /// <summary>
        /// Toggles every tile and category box in the pending selection. The new state is checked
        /// unless the box is already fully checked, so an unchecked or partial box selects
        /// everything and a checked box clears everything. Marking the event handled stops the
        /// CheckBox from also cycling through its three states.
        /// </summary>
        private void AllCheckBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Skipped while the code itself is updating, and in that case the event is left
            // unhandled.
            if (_isUpdating || _allCheckBox == null)
            {
                return;
            }

            _isUpdating = true;
            try
            {
                var isChecked = _allCheckBox.IsChecked != true;
                if (isChecked)
                {
                    _pendingSelectedVarieties = new HashSet<string>(_varietyNames.Keys, StringComparer.OrdinalIgnoreCase);
                }
                else
                {
                    _pendingSelectedVarieties.Clear();
                }

                _allCheckBox.IsChecked = isChecked;

                foreach (var item in _varietyItems)
                {
                    SetVarietyItemSelected(item.Value, isChecked);
                }

                foreach (var categoryCheckBox in _categoryCheckBoxes)
                {
                    categoryCheckBox.Value.IsChecked = isChecked;
                }
            }
            finally
            {
                _isUpdating = false;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Same pattern for one category. Checking adds every code of the category to the pending
        /// set and unchecking removes them; the tiles and the select-all box are then brought in
        /// line. Example: with commodity codes {a, b, c} and only a pending, the box shows partial,
        /// and a click adds b and c and checks it.
        /// </summary>
        private void CategoryCheckBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var checkBox = sender as CheckBox;
            var category = checkBox?.Tag as string;
            List<string> codes;
            if (checkBox == null || string.IsNullOrEmpty(category) || !_categoryVarieties.TryGetValue(category, out codes))
            {
                return;
            }

            _isUpdating = true;
            try
            {
                var isChecked = checkBox.IsChecked != true;
                if (isChecked)
                {
                    foreach (var code in codes)
                    {
                        _pendingSelectedVarieties.Add(code);
                    }
                }
                else
                {
                    foreach (var code in codes)
                    {
                        _pendingSelectedVarieties.Remove(code);
                    }
                }

                checkBox.IsChecked = isChecked;
                foreach (var code in codes)
                {
                    VarietyItemVisual itemVisual;
                    if (!_varietyItems.TryGetValue(code, out itemVisual))
                    {
                        continue;
                    }

                    SetVarietyItemSelected(itemVisual, isChecked);
                }
            }
            finally
            {
                _isUpdating = false;
            }

            e.Handled = true;
            // Recomputed from counts; for example, 3 of 5 known varieties pending leaves
            // select-all partial.
            SetTriStateCheckBox(_allCheckBox, _pendingSelectedVarieties.Count, _varietyNames.Count);
        }

        private void UpdateAllCheckBoxState()
        {
            if (_pendingSelectedVarieties.Count == _varietyNames.Count)
            {
                _allCheckBox.IsChecked = true;
            }
            else if (_pendingSelectedVarieties.Count == 0)
            {
                _allCheckBox.IsChecked = false;
            }
        }

        /// <summary>
        /// Toggles one tile's code in the pending set, repaints that tile, then recomputes every
        /// category box and the select-all box from the pending set.
        /// </summary>
        private void VarietyItemBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isUpdating)
            {
                return;
            }

            var border = sender as Border;
            var varietyCode = border?.Tag as string;
            if (!string.IsNullOrEmpty(varietyCode))
            {
                var wasChecked = _pendingSelectedVarieties.Contains(varietyCode);
                if (wasChecked)
                {
                    _pendingSelectedVarieties.Remove(varietyCode);
                }
                else
                {
                    _pendingSelectedVarieties.Add(varietyCode);
                }

                VarietyItemVisual itemVisual;
                if (_varietyItems.TryGetValue(varietyCode, out itemVisual))
                {
                    SetVarietyItemSelected(itemVisual, !wasChecked);
                }

                UpdateHeaderCheckBoxes(_pendingSelectedVarieties);
            }

            // 阻止事件冒泡
            e.Handled = true;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            CommitSelection();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ClosePopup(false);
        }

        /// <summary>
        /// Applies the pending edits. Pending codes are first filtered to the currently known
        /// varieties. Committing none of them or all of them both become select-all with every code
        /// selected, so committing an empty choice does not filter out everything. Otherwise each
        /// known code left out is recorded in _userCancelledVarieties, which lets
        /// UpdateVarietiesCore tell rejected varieties apart from newly arrived ones. Example:
        /// known {a, b, c} with pending {a} gives selection {a}, _selectAll false and cancelled {b,
        /// c}; pending {} gives selection {a, b, c} and _selectAll true.
        /// </summary>
        private void CommitSelection()
        {
            var previousSelection = new HashSet<string>(_selectedVarieties, StringComparer.OrdinalIgnoreCase);
            var previousSelectAll = _selectAll;
            var committedSelection = new HashSet<string>(
                _pendingSelectedVarieties.Where(code => _varietyNames.ContainsKey(code)),
                StringComparer.OrdinalIgnoreCase);
            var committedSelectAll = committedSelection.Count == 0 || committedSelection.Count == _varietyNames.Count;

            if (committedSelectAll)
            {
                committedSelection.Clear();
                foreach (var code in _varietyNames.Keys)
                {
                    committedSelection.Add(code);
                }

                _userCancelledVarieties.Clear();
            }
            else
            {
                _userCancelledVarieties.Clear();
                foreach (var code in _varietyNames.Keys)
                {
                    if (!committedSelection.Contains(code))
                    {
                        _userCancelledVarieties.Add(code);
                    }
                }
            }

            _selectedVarieties.Clear();
            foreach (var code in committedSelection)
            {
                _selectedVarieties.Add(code);
            }

            _selectAll = committedSelectAll;
            UpdateDisplayText();

            // Suppressed during the close because Popup_Closed may apply deferred positions, and a
            // rebuild run from that close should not raise its own event. The comparison below
            // uses the state captured before both steps.
            _suppressSelectionChanged = true;
            try
            {
                ClosePopup(true);
            }
            finally
            {
                _suppressSelectionChanged = false;
            }

            // Notifies only when the selected set or the select-all flag changed; committing the
            // same choice again raises nothing.
            if (!_selectedVarieties.SetEquals(previousSelection) || _selectAll != previousSelectAll)
            {
                VarietySelectionChanged?.Invoke(new HashSet<string>(_selectedVarieties, StringComparer.OrdinalIgnoreCase), _selectAll);
            }
        }

        /// <summary>
        /// Paints tiles and three-state boxes from the given set while _isUpdating is held. The
        /// previous flag value is restored, so calls made from within UpdateVarietiesCore keep its
        /// guard.
        /// </summary>
        private void ApplySelectionToUI(HashSet<string> selection)
        {
            var originalUpdating = _isUpdating;
            _isUpdating = true;
            try
            {
                foreach (var item in _varietyItems)
                {
                    SetVarietyItemSelected(item.Value, selection.Contains(item.Key));
                }

                foreach (var categoryCheckBox in _categoryCheckBoxes)
                {
                    List<string> codes;
                    if (!_categoryVarieties.TryGetValue(categoryCheckBox.Key, out codes) || codes.Count == 0)
                    {
                        categoryCheckBox.Value.IsChecked = false;
                        continue;
                    }

                    var selectedCount = codes.Count(selection.Contains);
                    SetTriStateCheckBox(categoryCheckBox.Value, selectedCount, codes.Count);
                }

                SetTriStateCheckBox(_allCheckBox, selection.Count, _varietyNames.Count);
            }
            finally
            {
                _isUpdating = originalUpdating;
            }
        }

        /// <summary>
        /// Same as the box part of ApplySelectionToUI, without repainting tiles; used after a
        /// single tile has already been repainted.
        /// </summary>
        private void UpdateHeaderCheckBoxes(HashSet<string> selection)
        {
            var originalUpdating = _isUpdating;
            _isUpdating = true;
            try
            {
                foreach (var categoryCheckBox in _categoryCheckBoxes)
                {
                    List<string> codes;
                    if (!_categoryVarieties.TryGetValue(categoryCheckBox.Key, out codes) || codes.Count == 0)
                    {
                        categoryCheckBox.Value.IsChecked = false;
                        continue;
                    }

                    var selectedCount = codes.Count(selection.Contains);
                    SetTriStateCheckBox(categoryCheckBox.Value, selectedCount, codes.Count);
                }

                SetTriStateCheckBox(_allCheckBox, selection.Count, _varietyNames.Count);
            }
            finally
            {
                _isUpdating = originalUpdating;
            }
        }

        /// <summary>
        /// Recreates all category boxes and tiles from _categoryVarieties. Because the tile and box
        /// maps are cleared here, any selection painting must come after this call. Categories
        /// appear commodity first, then financial, each with its codes sorted.
        /// </summary>
        private void BuildPopupContent()
        {
            _categoryCheckBoxes.Clear();
            _varietyPanel.Children.Clear();
            _varietyItems.Clear();

            var visibleCategories = GetVisibleCategories();
            foreach (var category in visibleCategories)
            {
                List<string> codes;
                if (!_categoryVarieties.TryGetValue(category, out codes) || codes.Count == 0)
                {
                    continue;
                }

                var categoryCheckBox = CreateCategoryCheckBox(category);
                _categoryCheckBoxes[category] = categoryCheckBox;
                _varietyPanel.Children.Add(categoryCheckBox);

                // Each cell is 80 + 8 = 88 wide and 28 + 8 = 36 high, so a 364-wide panel holds
                // four tiles per row (4 × 88 = 352).
                var varietyList = new WrapPanel
                {
                    Orientation = Orientation.Horizontal,
                    ItemWidth = VarietyItemWidth + VarietyItemHorizontalGap,
                    ItemHeight = VarietyItemHeight + VarietyItemVerticalGap,
                    Margin = new Thickness(0, 0, 0, 8),
                    Width = 364
                };

                foreach (var code in codes.OrderBy(x => x))
                {
                    // Falls back to the code when no name is stored.
                    var name = _varietyNames.TryGetValue(code, out var resolvedName) ? resolvedName : code;
                    var itemBorder = CreateVarietyItem(code, name);
                    varietyList.Children.Add(itemBorder);
                }

                _varietyPanel.Children.Add(varietyList);
            }
        }

        private CheckBox CreateCategoryCheckBox(string category)
        {
            var checkBox = new CheckBox
            {
                Content = category,
                Tag = category,
                Margin = new Thickness(0, 0, 0, 8),
                IsThreeState = true,
                VerticalAlignment = VerticalAlignment.Center
            };
            checkBox.PreviewMouseLeftButtonDown += CategoryCheckBox_PreviewMouseLeftButtonDown;

            return checkBox;
        }

        private Border CreateVarietyItem(string code, string name)
        {
            var displayName = string.IsNullOrEmpty(name) || name == code ? code : name;
            var text = new TextBlock
            {
                Text = displayName,
                ToolTip = displayName,
                TextTrimming = TextTrimming.CharacterEllipsis,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0)
            };
            text.SetForegroundKey(BrushKeys.C2);

            // The code is kept in Tag so the click handler can find its variety. The tile is 72 ×
            // 22 inside its 88 × 36 cell, which leaves the gaps between tiles.
            var border = new Border
            {
                Tag = code,
                Width = VarietyItemWidth - 8,
                Height = VarietyItemHeight - 6,
                Margin = new Thickness(0),
                CornerRadius = new CornerRadius(2),
                BorderThickness = new Thickness(1),
                Cursor = Cursors.Hand,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                Child = text
            };
            border.SetBorderBrushKey(BrushKeys.L2);
            border.SetBackgroundKey(BrushKeys.F3);
            border.MouseLeftButtonUp += VarietyItemBorder_MouseLeftButtonUp;
            // Registering the tile here lets selection painting find it by code.
            _varietyItems[code] = new VarietyItemVisual(code, border, text);
            return border;
        }

        /// <summary>
        /// Returns only the categories that currently hold codes, in a fixed
        /// commodity-then-financial order.
        /// </summary>
        private List<string> GetVisibleCategories()
        {
            var categories = new List<string>();

            List<string> commodityCodes;
            if (_categoryVarieties.TryGetValue(CategoryCommodity, out commodityCodes) && commodityCodes.Count > 0)
            {
                categories.Add(CategoryCommodity);
            }

            List<string> financialCodes;
            if (_categoryVarieties.TryGetValue(CategoryFinancial, out financialCodes) && financialCodes.Count > 0)
            {
                categories.Add(CategoryFinancial);
            }
            return categories;
        }

        /// <summary>
        /// Picks the header text by rule order. All selected, or one or fewer known varieties,
        /// shows the all text; one selected variety shows its name; exactly one whole category with
        /// nothing else shows the category; anything else shows the multi-select text. Example:
        /// with known {a, b, c}, where a and b are commodity and c is financial, selecting a shows
        /// a's name, a and b shows the commodity text, and a and c shows the multi-select text.
        /// </summary>
        private void UpdateDisplayText()
        {
            if (_displayText == null)
            {
                return;
            }

            if (_selectAll || (_varietyNames.Count > 0 && _selectedVarieties.Count == _varietyNames.Count))
            {
                _displayText.Text = AllVarietiesText;
                return;
            }

            if (_varietyNames.Count <= 1)
            {
                _displayText.Text = AllVarietiesText;
                return;
            }

            string singleName;
            if (TryGetSingleSelectedVarietyName(_selectedVarieties, out singleName))
            {
                _displayText.Text = singleName;
                return;
            }

            string singleCategory;
            if (TryGetSingleSelectedCategory(_selectedVarieties, out singleCategory))
            {
                _displayText.Text = singleCategory;
                return;
            }

            _displayText.Text = MultiSelectText;
        }

        /// <summary>
        /// Succeeds only for exactly one non-empty code, returning its stored name, or the code
        /// itself when the name is missing or empty.
        /// </summary>
        private bool TryGetSingleSelectedVarietyName(HashSet<string> selection, out string varietyName)
        {
            varietyName = string.Empty;
            if (selection == null || selection.Count != 1)
            {
                return false;
            }

            var code = selection.FirstOrDefault();
            if (string.IsNullOrEmpty(code))
            {
                return false;
            }

            string resolvedName;
            if (_varietyNames.TryGetValue(code, out resolvedName) && !string.IsNullOrEmpty(resolvedName))
            {
                varietyName = resolvedName;
            }
            else
            {
                varietyName = code;
            }

            return true;
        }

        /// <summary>
        /// Counts the visible categories that are fully selected and those that are partly
        /// selected, ignoring untouched ones. It succeeds only when exactly one is full and none is
        /// partial, and that category is left in the out value. On failure the out value may still
        /// hold the last full category, so callers must check the result.
        /// </summary>
        private bool TryGetSingleSelectedCategory(HashSet<string> selection, out string category)
        {
            category = string.Empty;
            int fullyCheckedCategoryCount = 0;
            int mixedCategoryCount = 0;

            foreach (var currentCategory in GetVisibleCategories())
            {
                List<string> codes;
                if (!_categoryVarieties.TryGetValue(currentCategory, out codes) || codes.Count == 0)
                {
                    continue;
                }

                var selectedCount = codes.Count(selection.Contains);
                if (selectedCount == 0)
                {
                    continue;
                }

                if (selectedCount == codes.Count)
                {
                    fullyCheckedCategoryCount++;
                    category = currentCategory;
                    continue;
                }

                mixedCategoryCount++;
            }

            return fullyCheckedCategoryCount == 1 && mixedCategoryCount == 0;
        }

        /// <summary>
        /// Public entry for new positions. A null list is treated as empty, which clears every
        /// variety. The list is copied and remembered for SupportArbitrage, and while the popup is
        /// open the copy waits in _deferredPositions.
        /// </summary>
        public void UpdateVarieties(List<PositionInfo> positions)
        {
            if (positions == null)
            {
                positions = new List<PositionInfo>();
            }

            var copiedPositions = new List<PositionInfo>(positions);
            _lastPositions = copiedPositions;

            if (_popup != null && _popup.IsOpen)
            {
                _deferredPositions = copiedPositions;
                return;
            }

            UpdateVarietiesCore(copiedPositions);
        }

        /// <summary>
        /// Rebuilds the known varieties from positions and reconciles the committed selection. It
        /// then rebuilds the popup and header, and raises VarietySelectionChanged when the
        /// selection or select-all changed and events are not suppressed.
        /// </summary>
        private void UpdateVarietiesCore(List<PositionInfo> positions)
        {
            var previousSelection = new HashSet<string>(_selectedVarieties, StringComparer.OrdinalIgnoreCase);
            var previousSelectAll = _selectAll;

            // 获取当前持仓中的品种列表
            var allVarietyCodes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var varietyCategoryMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (var position in positions)
            {
                if (position == null)
                {
                    continue;
                }

                // 如果SupportArbitrage为false，跳过套利合约（ProductClass == 3）
                if (!SupportArbitrage && position.ProductClass == ProductClass.Combination)
                {
                    continue;
                }

                // Only the first position of each variety code counts, so that position's exchange
                // and product class decide the category. Positions whose symbol yields no code are
                // dropped.
                var varietyCode = GetVarietyCode(position.Symbol);
                if (string.IsNullOrEmpty(varietyCode) || allVarietyCodes.ContainsKey(varietyCode))
                {
                    continue;
                }

                // 获取品种中文名称
                var varietyName = GetVarietyName(varietyCode);
                allVarietyCodes[varietyCode] = varietyName;
                varietyCategoryMap[varietyCode] = GetVarietyCategory(position, varietyCode);
            }

            // 更新内部字典
            _varietyNames.Clear();
            _varietyCategories.Clear();
            foreach (var item in allVarietyCodes)
            {
                _varietyNames[item.Key] = item.Value;
            }
            foreach (var item in varietyCategoryMap)
            {
                _varietyCategories[item.Key] = item.Value;
            }

            _categoryVarieties.Clear();
            foreach (var item in _varietyCategories)
            {
                // A missing category falls back to commodity.
                var category = item.Value ?? CategoryCommodity;
                List<string> codes;
                if (!_categoryVarieties.TryGetValue(category, out codes))
                {
                    codes = new List<string>();
                    _categoryVarieties[category] = codes;
                }
                codes.Add(item.Key);
            }

            // 清理已选品种列表中不存在的项
            _selectedVarieties.RemoveWhere(v => !_varietyNames.ContainsKey(v));
            _userCancelledVarieties.RemoveWhere(v => !_varietyNames.ContainsKey(v));

            // 如果没有选中品种，默认全选
            if (!_selectAll && _selectedVarieties.Count == 0 && _varietyNames.Count > 0)
            {
                _selectAll = true;
                _userCancelledVarieties.Clear();
            }

            // 检查是否有新增品种（首次加载或无用户自定义时全选新增品种）
            // 仅当 _selectAll:true 或 无用户取消时可见，默认全选新进来的品种
            // 规则1：检查是否有新进来的品种（既未被选中也未被取消）
            // 规则2：当品种数量达到上限（数量相等）时，强制切换 _selectAll 为 true
            if (_selectAll)
            {
                // 全选所有
                _selectedVarieties.Clear();
                foreach (var code in _varietyNames.Keys)
                {
                    _selectedVarieties.Add(code);
                }
            }
            else
            {
                // 检查新进来的品种并默认全选（不在已选中列表且不在用户取消列表中）
                foreach (var code in _varietyNames.Keys)
                {
                    // A code in neither set arrived after the last commit and is selected by
                    // default, while codes in _userCancelledVarieties stay excluded. Example:
                    // selected {a}, cancelled {b}, and a new c arrives, so the selection becomes
                    // {a, c}.
                    if (!_selectedVarieties.Contains(code) && !_userCancelledVarieties.Contains(code))
                    {
                        _selectedVarieties.Add(code);
                    }
                }

                // 规则2：如果选中品种数量达到上限（数量相等），切换回 _selectAll:true
                if (_varietyNames.Count > 0 && _selectedVarieties.Count == _varietyNames.Count)
                {
                    // Example: known {a, b, c}, selected {a, b}, cancelled {c}. Once c's positions
                    // close, known becomes {a, b} and the selection covers it, so the filter
                    // returns to select-all and a later c is selected again.
                    _selectAll = true;
                    _userCancelledVarieties.Clear();
                }
            }

            // The popup is rebuilt even when the selection is unchanged, because codes, names or
            // categories may differ.
            var originalUpdating = _isUpdating;
            _isUpdating = true;
            try
            {
                BuildPopupContent();
                ApplySelectionToUI(new HashSet<string>(_selectedVarieties, StringComparer.OrdinalIgnoreCase));
                UpdateDisplayText();
            }
            finally
            {
                _isUpdating = originalUpdating;
            }

            if ((!_selectedVarieties.SetEquals(previousSelection) || _selectAll != previousSelectAll) && !_suppressSelectionChanged)
            {
                VarietySelectionChanged?.Invoke(new HashSet<string>(_selectedVarieties, StringComparer.OrdinalIgnoreCase), _selectAll);
            }
        }

        /// <summary>
        /// Runs after a close and does nothing when nothing was deferred or the popup is open
        /// again. Clearing the field before the rebuild makes each deferred list apply only once.
        /// </summary>
        private void ApplyDeferredVarietiesIfNeeded()
        {
            if (_deferredPositions == null || (_popup != null && _popup.IsOpen))
            {
                return;
            }

            var positions = _deferredPositions;
            _deferredPositions = null;
            UpdateVarietiesCore(positions);
        }

        /// <summary>
        /// Positions on the CFFEX, SH or SZ exchanges, or with ProductClass.Index, count as
        /// financial. Everything else, including a null position, counts as commodity.
        /// </summary>
        private string GetVarietyCategory(PositionInfo position, string varietyCode)
        {
            if (position == null)
            {
                return CategoryCommodity;
            }

            if (position.Exchange == Exchange_F.CFFEX
                || position.Exchange == Exchange_F.SH
                || position.Exchange == Exchange_F.SZ)
            {
                return CategoryFinancial;
            }

            if (position.ProductClass == ProductClass.Index)
            {
                return CategoryFinancial;
            }

            return CategoryCommodity;
        }

        /// <summary>
        /// 获取品种名称
        /// </summary>
        private string GetVarietyName(string varietyCode)
        {
            // Looks the code up in VarietyManager.VarietyInfos; when there is no entry or its name
            // is empty, the code itself is used.
            if (VarietyManager.VarietyInfos.TryGetValue(varietyCode, out var varInfo) && !string.IsNullOrEmpty(varInfo.Name))
            {
                return varInfo.Name;
            }
            return varietyCode;
        }

        /// <summary>
        /// Parses the symbol through Code_F. Blank symbols and parse failures give an empty string,
        /// which UpdateVarietiesCore skips; failures are logged rather than thrown.
        /// </summary>
        private string GetVarietyCode(string symbol)
        {
            if (string.IsNullOrWhiteSpace(symbol))
            {
                return string.Empty;
            }

            try
            {
                var code = new Code_F(symbol);
                return code.GetVarietyCode() ?? string.Empty;
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError($"VarietyFilterControl GetVarietyCode failed. Symbol={symbol}, Error={ex}");
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the committed selection; in select-all state
        /// the copy contains every known code.
        /// </summary>
        public HashSet<string> GetSelectedVarieties()
        {
            return new HashSet<string>(_selectedVarieties, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 是否为全选状态
        /// </summary>
        public bool IsAllSelected => _selectAll;

        /// <summary>
        /// Restores select-all with every known code and refreshes the header without raising
        /// VarietySelectionChanged. If the popup is open, the pending edits are replaced so the
        /// shown boxes match.
        /// </summary>
        public void Reset()
        {
            var originalUpdating = _isUpdating;
            _isUpdating = true;
            try
            {
                _selectAll = true;
                _selectedVarieties.Clear();
                foreach (var code in _varietyNames.Keys)
                {
                    _selectedVarieties.Add(code);
                }

                UpdateDisplayText();

                // 如果列表已打开，则重置勾选状态并刷新弹出列表UI
                if (_popup.IsOpen)
                {
                    _pendingSelectedVarieties = new HashSet<string>(_selectedVarieties, StringComparer.OrdinalIgnoreCase);
                    ApplySelectionToUI(_pendingSelectedVarieties);
                }
            }
            finally
            {
                _isUpdating = originalUpdating;
            }
        }

        /// <summary>
        /// Maps counts to a three-state value. Nothing selected, or a total of zero, gives false;
        /// everything selected gives true; anything in between gives null, shown as partial.
        /// Example: 2 of 5 gives null, and 5 of 5 gives true.
        /// </summary>
        private void SetTriStateCheckBox(CheckBox checkBox, int selectedCount, int totalCount)
        {
            if (checkBox == null)
            {
                return;
            }

            if (totalCount <= 0 || selectedCount == 0)
            {
                checkBox.IsChecked = false;
                return;
            }

            if (selectedCount >= totalCount)
            {
                checkBox.IsChecked = true;
            }
            else
            {
                checkBox.IsChecked = null;
            }
        }

        /// <summary>
        /// Swaps brush keys between the selected and unselected look; only appearance changes, not
        /// the selection sets.
        /// </summary>
        private void SetVarietyItemSelected(VarietyItemVisual item, bool isSelected)
        {
            if (isSelected)
            {
                item.Border.SetBorderBrushKey(BrushKeys.Blue6);
                item.Border.SetBackgroundKey(BrushKeys.T2);
                item.Text.SetForegroundKey(BrushKeys.C1);
            }
            else
            {
                item.Border.SetBorderBrushKey(BrushKeys.L2);
                item.Border.SetBackgroundKey(BrushKeys.F1);
                item.Text.SetForegroundKey(BrushKeys.C2);
            }
        }

        /// <summary>
        /// Bundles a tile's code, border and text so that selection painting can recolor both
        /// visual parts.
        /// </summary>
        private sealed class VarietyItemVisual
        {
            public VarietyItemVisual(string code, Border border, TextBlock text)
            {
                Code = code;
                Border = border;
                Text = text;
            }

            public string Code { get; }

            public Border Border { get; }

            public TextBlock Text { get; }
        }
    }
}

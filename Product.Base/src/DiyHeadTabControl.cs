/*
 * Header strip for a custom layout page. It adds layout tabs up to a limit of 20, mirrors the
 * selected tab's lock state in LockStatus, shows timed popup hints, and saves every tab's layout
 * when a LayoutWindowConfigSave message arrives on the event bus. The constructor places an add
 * button on the left and lock, save and toolbox icons on the right. Each icon handler acts on the
 * selected DiyHeadTabItem and refuses template-select items. Tab mouse events and template
 * application are forwarded to handlers that the owning FuturesDiyPage registers by DiyEventType.
 * Dispose must be called to release the timers and undo the bus subscription.
 */
using Flight.Base;
using Privotec.Cbas;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Jalsavan.Sdk;

namespace Product.Base
{
    public class DiyHeadTabControl : Privotec.UI.Controls.DragTabControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Number of ticks the lock icon flashes for; at the 400 ms interval set in ShowLockTip,
        /// six ticks last about 2.4 seconds before the popup closes.
        /// </summary>
        private const int LOCK_FLASH_COUNT = 6;

        public event PropertyChangedEventHandler PropertyChanged;

        private PrivotecIcon lockIcon;
        private PrivotecIcon unLockIcon;
        private PrivotecIcon saveIcon;

        private LayoutWindow _ownerWindow;
        private FuturesDiyPage _diyPage;

        private bool _LockStatus;
        /// <summary>
        /// Display mirror of the selected tab's lock state, assigned from the item by
        /// OnTabSelectionChanged; setting it never writes back to the item.
        /// </summary>
        public bool LockStatus
        {
            get
            {
                return _LockStatus;
            }
            set
            {
                _LockStatus = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("LockStatus"));

                }
                // Runs on every set, even when the value is unchanged, so PropertyChanged is
                // raised and the label content is reassigned each time.
                this.lblLockOrUnlock.Content = LockStatus ? this.lockIcon : unLockIcon;
            }
        }

        /// <summary>
        /// Host for whichever of lockIcon or unLockIcon is current; it is the first child of the
        /// right panel and the anchor for the lock popup.
        /// </summary>
        Label lblLockOrUnlock = new Label();
        /// <summary>
        /// Countdown consumed by OnTimerElapsed and reset to LOCK_FLASH_COUNT by ShowLockTip.
        /// </summary>
        private int _elapseCount = LOCK_FLASH_COUNT;

        /// <summary>
        /// Prototypes only: each new tab receives fresh instances created from their types by
        /// Activator.CreateInstance, so each type needs a parameterless constructor and property
        /// values on the prototypes are not carried over.
        /// </summary>
        public List<MenuItem> ExtraMenuItems { get; set; } = new List<MenuItem>();

        /// <summary>
        /// The bus subscription made here is removed only in Dispose.
        /// </summary>
        public DiyHeadTabControl(LayoutWindow ownerWindow, FuturesDiyPage futuresDiyPage)
        {
            _ownerWindow = ownerWindow;
            _diyPage = futuresDiyPage;
            ControlExtension.SetBackgroundKey(this, BrushKeys.F0);
            InitRightSettingContent();
            this.SelectionChanged += OnTabSelectionChanged;
            DistributedEventBus.Instance.Subscribe<LayoutWindowConfigSave>(OnSaveDiyLayouts);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Lets the page react once the template is applied; the handler receives null event
            // args.
            RaiseCustomEvent(DiyEventType.OnApplyTemplate, this, null);
        }

        private void InitRightSettingContent()
        {
            PrivotecIcon addIcon = new PrivotecIcon("GeometryGroup.DiyAdd")
            {
                ToolTip = "添加新布局",
                SizePattern = (IconSizePattern)1,
            };
            TransparentButton addButton = new TransparentButton
            {
                Padding = new Thickness(7),
                Content = addIcon
            };
            // The click is reported through CbasControl.SendActionAnywhere even when
            // AddBattleTabItem refused a new tab at the limit.
            addButton.Click += (o, e) =>
            {
                AddBattleTabItem();
                CbasControl.SendActionAnywhere(25028, PageNames.FuturesDiyPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown,
                    default(CbasBurying), null, new string[] { "新增选择模板页" });
            };
            this.LeftSettingCtrlContent = addButton;

            PrivotecIcon toolboxIcon = new PrivotecIcon("GeometryGroup.DiyToolbox")
            {
                Margin = new Thickness(0, 0, 10, 0),
                ToolTip = "工具箱",
                Padding = new Thickness(1),
            };
            // Needs a selected, non-template tab; opens its tools window and then sets that tab to
            // unlocked.
            toolboxIcon.MouseLeftButtonDown += (o, e) =>
            {
                if (!(this.SelectedItem is DiyHeadTabItem item))
                {
                    return;
                }
                if (item.IsTempalteSelectItem)
                {
                    TippBox.Show("FuturesDiy.ChooseLayOutFirst", this, PlacementMode.Center, 2);
                    return;
                }
                item.OpenToolsWindow();
                LockORUnLockContainer(false);
            };

            // Shown while unlocked; clicking it locks the selected tab.
            this.unLockIcon = new PrivotecIcon("GeometryGroup.DiyUnLock")
            {
                Margin = new Thickness(0, 0, 10, 0),
                ToolTip = "锁定布局",
                Padding = new Thickness(1),
            };
            // Shown while locked; clicking it unlocks the selected tab.
            this.lockIcon = new PrivotecIcon("GeometryGroup.DiyLock")
            {
                Margin = new Thickness(0, 0, 10, 0),
                ToolTip = "解锁布局",
                Padding = new Thickness(1),
            };
            this.unLockIcon.MouseLeftButtonDown += (o, e) =>
            {
                if (!(this.SelectedItem is DiyHeadTabItem item))
                {
                    return;
                }
                if (item.IsTempalteSelectItem)
                {
                    TippBox.Show("FuturesDiy.ChooseLayOutFirst", this, PlacementMode.Center, 2);
                    return;
                }
                LockORUnLockContainer(true);
            };
            // Unlike the other icons, this handler does not check for a template-select item;
            // LockORUnLockContainer only requires the selection to be a DiyHeadTabItem.
            this.lockIcon.MouseLeftButtonDown += (o, e) =>
            {
                LockORUnLockContainer(false);
            };

            // Set directly because the LockStatus setter has not run yet; the default false picks
            // unLockIcon.
            this.lblLockOrUnlock.Content = this.LockStatus ? this.lockIcon : unLockIcon;

            this.saveIcon = new PrivotecIcon("GeometryGroup.DiySave")
            {
                Margin = new Thickness(0, 0, 10, 0),
                ToolTip = "保存为模板",
                Padding = new Thickness(1),
            };
            this.saveIcon.MouseLeftButtonDown += (o, e) =>
            {
                if (!(this.SelectedItem is DiyHeadTabItem item))
                {
                    return;
                }
                if (item.IsTempalteSelectItem)
                {
                    TippBox.Show("FuturesDiy.ChooseLayOutFirst", this, PlacementMode.Center, 2);
                    return;
                }
                item.SaveAsTemplate();
            };

            // Left-to-right order is the lock label, then save, then toolbox.
            StackPanel rightControl = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center
            };
            rightControl.Children.Add(lblLockOrUnlock);
            rightControl.Children.Add(saveIcon);
            rightControl.Children.Add(toolboxIcon);
            this.RightSettingContent = rightControl;
        }

        private void OnTabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // If the new selection is not a DiyHeadTabItem, LockStatus keeps its previous value.
            if (sender is DiyHeadTabControl tabControl && tabControl.SelectedItem is DiyHeadTabItem item)
            {
                tabControl.LockStatus = item.LockStatus;
            }
        }

        #region 解锁提示

        TopMostPopup topMostPopup;
        private bool disposedValue;
        private System.Timers.Timer _timerLock;
        private TopMostPopup _popupNoMore;
        private System.Timers.Timer _timerNoMore;
        private TopMostPopup _popupSave;
        private System.Timers.Timer _timerSave;

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the UI work is marshalled
        /// through the Dispatcher. Starting at 6, ticks one to five bring the count to 5, 4, 3, 2
        /// and 1 and toggle the opacity 0, 1, 0, 1, 0 with a gold fill. The sixth tick reaches 0,
        /// stops the timer, closes the popup and restores opacity 1 with the C2 fill.
        /// </summary>
        private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                _elapseCount--;
                if (_elapseCount <= 0)
                {
                    _timerLock.Stop();
                    this.topMostPopup.IsOpen = false;
                    this.lockIcon.Opacity = 1;
                    this.lockIcon.FillResouceKey = BrushKeys.C2;
                    return;
                }
                this.lockIcon.Opacity = this.lockIcon.Opacity != 1 ? 1 : 0;
                this.lockIcon.FillResouceKey = BrushKeys.Gold7;
            }));
        }

        /// <summary>
        /// Stop runs on the timer thread and the popup close is queued to the UI thread; without
        /// Stop the auto-resetting timer would keep firing every 2 seconds.
        /// </summary>
        private void OnTimerNoMoreElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                _popupNoMore.IsOpen = false;
            }));
            _timerNoMore.Stop();
        }

        private void OnTimerSaveElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                _popupSave.IsOpen = false;
            }));
            _timerSave.Stop();
        }

        /// <summary>
        /// The popup is created once and reused. A repeated call while flashing resets the
        /// countdown to 6, so the flash restarts its full length.
        /// </summary>
        public void ShowLockTip()
        {
            if (this.topMostPopup == null)
            {
                this.topMostPopup = this.CreateTip("FuturesDiy.LockTip");
            }
            this.topMostPopup.PlacementTarget = this.lblLockOrUnlock;

            this.topMostPopup.HorizontalOffset = -150;
            this.topMostPopup.IsOpen = true;
            _elapseCount = LOCK_FLASH_COUNT;
            if (_timerLock == null)
            {
                _timerLock = new System.Timers.Timer()
                {
                    Interval = 400

                };
                _timerLock.Elapsed += OnTimerElapsed;
            }
            _timerLock.Start();
        }
        /// <summary>
        /// Anchored to the add button and closed by a 2-second timer; raised by AddBattleTabItem
        /// when the tab limit is reached.
        /// </summary>
        private void ShowNoMoreTip()
        {
            if (_popupNoMore == null)
            {
                _popupNoMore = this.CreateTip("FuturesDiy.NoMoreTip");
            }
            _popupNoMore.PlacementTarget = this.LeftSettingCtrlContent;
            _popupNoMore.HorizontalOffset = -105;
            _popupNoMore.IsOpen = true;
            if (_timerNoMore == null)
            {
                _timerNoMore = new System.Timers.Timer()
                {
                    Interval = 2000
                };
                _timerNoMore.Elapsed += OnTimerNoMoreElapsed;
            }
            _timerNoMore.Start();
        }
        /// <summary>
        /// Anchored to the save icon and closed after 2 seconds by OnTimerSaveElapsed.
        /// </summary>
        public void ShowSaveTip()
        {
            if (_popupSave == null)
            {
                _popupSave = this.CreateTip("FuturesDiy.Save");
            }

            _popupSave.PlacementTarget = this.saveIcon;
            _popupSave.HorizontalOffset = -90;

            _popupSave.IsOpen = true;
            if (_timerSave == null)
            {
                _timerSave = new System.Timers.Timer()
                {
                    Interval = 2000
                };
                _timerSave.Elapsed += OnTimerSaveElapsed;
            }

            _timerSave.Start();
        }

        /// <summary>
        /// 获取当前标签的下一个标签页
        /// </summary>
        /// <returns>下一个标签页</returns>
        public DiyHeadTabItem CurrentNextItem()
        {
            // Wraps around. With 3 items and index 2 selected, it returns item 0. With nothing
            // selected (index -1) it also returns item 0. With no items it returns null, and it
            // returns null when the target is not a DiyHeadTabItem.
            if (this.SelectedIndex < this.Items.Count - 1)
            {
                return this.Items[this.SelectedIndex + 1] as DiyHeadTabItem;
            }
            else
            {
                return this.Items.Count > 0 ? this.Items[0] as DiyHeadTabItem : null;
            }
        }

        #endregion

        /// <summary>
        /// Affects only the selected tab and does nothing when no DiyHeadTabItem is selected.
        /// </summary>
        void LockORUnLockContainer(bool lockStatus)
        {
            if (this.SelectedItem is DiyHeadTabItem item)
            {
                item.LockStatus = lockStatus;
            }
        }

        /// <summary>
        /// Tabs are written in CurrentIndex order, not in Items order. Every tab contributes its
        /// name and template flag to the layout list. Only initialised, non-template tabs also
        /// store layout JSON, keyed by header text, so headers must be distinct. Cast requires
        /// every entry in Items to be a DiyHeadTabItem.
        /// </summary>
        private void OnSaveDiyLayouts(LayoutWindowConfigSave arg)
        {
            List<DiyLayoutModel> layouts = new List<DiyLayoutModel>();
            foreach (DiyHeadTabItem item in this.Items.Cast<DiyHeadTabItem>().OrderBy(o => o.CurrentIndex))
            {
                DiyLayoutModel layout = new DiyLayoutModel
                {
                    Name = item.Header.ToString(),
                    IsTemplate = item.IsTempalteSelectItem
                };
                layouts.Add(layout);
                if (!item.IsTempalteSelectItem && item.Inited)
                {
                    string json = JsonParser.Instanse.Serialize(new FuturesDiyLayoutJson(item));
                    _ownerWindow.LayoutConfigInstance.SaveLayoutJson(item.Header.ToString(), json);
                }
            }
            _ownerWindow.LayoutConfigInstance.SaveDiyLayoutInfo(layouts);
        }

        /// <summary>
        /// Clicks whose source is a PrivotecIcon inside the tab are not forwarded to the page.
        /// </summary>
        public void DiyHeadTabItemClick(object sender, MouseButtonEventArgs e)
        {
            if (e.Source is PrivotecIcon)
            {
                return;
            }
            RaiseCustomEvent(DiyEventType.TabItemPreviewMouseLeftButtonDown, sender, e);
        }

        /// <summary>
        /// Does nothing when the page has no handler for the type or the registered handler is
        /// null; _diyPage must not be null.
        /// </summary>
        private void RaiseCustomEvent(DiyEventType type, object sender, EventArgs args)
        {
            if (_diyPage.EventNotifyEventHandlerDic.TryGetValue(type, out DiyNotifyEventHandler handler) && handler != null)
            {
                handler(type, sender, args);
            }
        }

        /// <summary>
        /// At 20 or more tabs it shows the limit hint and returns null, so callers must handle
        /// null. Otherwise the new tab is wired for mouse forwarding and appended without being
        /// selected.
        /// </summary>
        public TabItem AddBattleTabItem()
        {
            if (this.Items.Count >= 20)
            {
                ShowNoMoreTip();
                return null;
            }
            DiyHeadTabItem item = new DiyHeadTabItem(_ownerWindow);
            List<MenuItem> extraMenuItems = new List<MenuItem>();
            foreach (System.Windows.Controls.MenuItem extraItem in this.ExtraMenuItems)
            {
                var newMemuItem = Activator.CreateInstance(extraItem.GetType());
                extraMenuItems.Add(newMemuItem as MenuItem);
            }
            item.ExtraMenuItems = extraMenuItems;
            item.MouseMove += OnItemMouseMove;
            item.PreviewMouseLeftButtonUp += OnItemPreviewMouseLeftButtonUp;
            this.Items.Add(item);
            return item;
        }

        private void OnItemMouseMove(object sender, MouseEventArgs e)
        {
            RaiseCustomEvent(DiyEventType.TabItemMouseMove, sender, e);
        }

        private void OnItemPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            RaiseCustomEvent(DiyEventType.TabItemPreviewMouseLeftButtonUp, sender, e);
        }

        #region 重命名

        /// <summary>
        /// Assumes every entry in Items is a DiyHeadTabItem, because the as-cast result is used
        /// without a null check.
        /// </summary>
        public void RenameDiyTemplate(string TemplateID, string name)
        {
            foreach (var item in Items)
            {
                DiyHeadTabItem it = item as DiyHeadTabItem;
                it.RenameDiyTemplateItem(TemplateID, name);
            }
        }

        public void RemoveDiyTemplate(string TemplateID)
        {
            foreach (var item in Items)
            {
                DiyHeadTabItem it = item as DiyHeadTabItem;
                it.RemoveDiyTemplateItem(TemplateID);
            }
        }
        #endregion
        /// <summary>
        /// 复制页签所有信息
        /// </summary>
        /// <param name="diyHeadTabItem">复制来源页签</param>
        public void CopyTabItem(DiyHeadTabItem diyHeadTabItem)
        {
            try
            {
                // The configuration is captured from the source before the new tab exists. The new
                // tab is added to Items before InitLayout runs, so a failure inside InitLayout
                // leaves the added tab in place. Exceptions are logged and not rethrown.
                FuturesDiyLayoutJson configuration = new FuturesDiyLayoutJson(diyHeadTabItem);
                DiyHeadTabItem item = new DiyHeadTabItem(_ownerWindow);
                List<MenuItem> extraMenuItems = new List<MenuItem>();
                foreach (System.Windows.Controls.MenuItem extraItem in this.ExtraMenuItems)
                {
                    var newMemuItem = Activator.CreateInstance(extraItem.GetType());
                    extraMenuItems.Add(newMemuItem as MenuItem);
                }
                item.ExtraMenuItems = extraMenuItems;
                // A copy of a template-select tab keeps the new item's default header; any other
                // copy gets a header that does not clash with existing tabs.
                if (!diyHeadTabItem.IsTempalteSelectItem)
                {
                    item.Header = GetUniqueHeader(diyHeadTabItem.Header.ToString(), diyHeadTabItem.IsSystemTemplateLayout);
                }
                item.MouseMove += OnItemMouseMove;
                item.PreviewMouseLeftButtonUp += OnItemPreviewMouseLeftButtonUp;
                this.Items.Add(item);
                item.InitLayout(configuration, null, diyHeadTabItem.IsTempalteSelectItem);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "DiyHeadTabControl.CopyTabItem", "");
            }
        }
        /// <summary>
        /// Repeats until the name is unused, adding a suffix from GetHeaderCount. For a non-system
        /// name "A" that is taken, the first pass records "A" and returns "", leaving "A"
        /// unchanged. The second pass returns 1 and yields "A-1". A later copy of "A" gets "A-2",
        /// and a system template gets "A1" instead. Empty or null names are returned as they are.
        /// </summary>
        public string GetUniqueHeader(string expectedHeader, bool isSystemTemplate)
        {
            string headerPamrms = expectedHeader;
            //为空则不重命名
            if (string.IsNullOrEmpty(headerPamrms))
            {
                return headerPamrms;
            }
            List<string> headers = new List<string>();
            foreach (var dr in this.Items)
            {
                if (dr is TabItem item)
                {
                    headers.Add(item.Header.ToString());
                }
            }
            //存在返回true,没有返回false
            while (headers.Contains(headerPamrms))
            {
                var headerCount = GetHeaderCount(headerPamrms);
                if (!isSystemTemplate)
                {
                    headerPamrms = $"{headerPamrms}{(string.IsNullOrEmpty(headerCount) ? headerCount : "-" + headerCount)}";
                }
                else
                {
                    headerPamrms = $"{headerPamrms}{headerCount}";
                }
            }
            return headerPamrms;
        }

        /// <summary>
        /// Per-control counters keyed by the tested name; created lazily and never cleared, so
        /// suffix numbers keep rising across calls even after tabs are removed.
        /// </summary>
        Dictionary<string, int> countDic;
        /// <summary>
        /// The first call for a header stores 0 and returns an empty string; each later call
        /// increments the stored value and returns it as text.
        /// </summary>
        private string GetHeaderCount(string header)
        {
            var count = string.Empty;
            if (string.IsNullOrEmpty(header))
            {
                return count;
            }
            if (countDic == null)
            {
                countDic = new Dictionary<string, int>();
            }
            if (countDic.Keys.Any(o => o.Equals(header)))
            {
                countDic[header] = countDic[header] + 1;
                return countDic[header].ToString();
            }
            else
            {
                countDic.Add(header, 0);
                return count;
            }
        }

        #region 解锁提示
        /// <summary>
        /// The text is bound by resource key, so it follows changes to that resource. The popup
        /// opens 10 units below its target, and each caller sets the target and horizontal offset.
        /// </summary>
        TopMostPopup CreateTip(string textKey)
        {
            var bgColor = Theme.SolidColorBrushes[BrushKeys.Blue5].Color;
            TextBlock textBlock = new TextBlock();
            textBlock.SetResourceReference(TextBlock.TextProperty, textKey);
            return new TopMostPopup(textBlock, bgColor, BrushKeys.Blue5, BrushKeys.Blue4, false)
            {
                Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom,
                VerticalOffset = 10,
                Topmost = false,
                IsActiovePop = false
            };
        }

        #endregion

        #region Dispose

        /// <summary>
        /// A second call does nothing. With disposing false, only the flag is set, and the timers
        /// and bus subscription are left as they are.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _timerLock?.Dispose();
                    _timerNoMore?.Dispose();
                    _timerSave?.Dispose();
                    DistributedEventBus.Instance.Unsubscribe<LayoutWindowConfigSave>(OnSaveDiyLayouts);
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}

/*
 * Shows one category of notifications as a collapsible group. The group is filled once through
 * DataList, then kept current by the static NotificationManager.NotifyIncomeSecond event and by
 * per-item remove callbacks. Items are stacked newest first, and only the first DefaultViewCount
 * of them stay visible until the down arrow is clicked. The header labels switch every item's text
 * wrapping on or off, or clear the whole group. The down/up arrow visibilities act as shared state
 * that records whether the list is collapsed, and the add and remove paths read them. Dispose must
 * be called to detach from the static event.
 */
using Privotec.CompositeControl;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privotec.BusinessModule
{
    public class NotificationGroup : Border, IDisposable
    {
        private TextBlock TitleBlock = new TextBlock();
        private Label ClearLab = new Label() { Margin = new Thickness(0, 0, 20, 0) };
        /// <summary>
        /// Starts Hidden rather than Collapsed so it keeps its layout space in the header. It is
        /// only made visible once items exist.
        /// </summary>
        private Label ExPandLab = new Label() { Margin = new Thickness(0, 0, 25, 0), Visibility = Visibility.Hidden };
        private Label FoldLab = new Label() { Margin = new Thickness(0, 0, 25, 0), Visibility = Visibility.Collapsed };
        private Label DownLab = new Label();
        private Label UpLab = new Label();
        private StackPanel BlockListPanle = new StackPanel() { Orientation = Orientation.Vertical };

        private int _DefaultViewCount = 1;
        /// <summary>
        /// The -1 value marks "no group". The setter then collapses the header, but setting another
        /// value afterwards does not show the header again.
        /// </summary>
        private int _GropuType = -1;
        private DockPanel FirstDoc = new DockPanel() { LastChildFill = false };
        public int GropuType { get => _GropuType; set { _GropuType = value; if (value.Equals(-1)) FirstDoc.Visibility = Visibility.Collapsed; } }

        public int DefaultViewCount { get => _DefaultViewCount; set => _DefaultViewCount = value; }

        /// <summary>
        /// The getter builds a new list on each call, in panel order. It skips children that are
        /// not NotificationBlockItem and items whose data is null.
        /// </summary>
        public List<NotifyData> DataList
        {
            get
            {
                List<NotifyData> data = new List<NotifyData>();
                foreach (var item in BlockListPanle.Children)
                {
                    var block = item as NotificationBlockItem;
                    if (block==null)
                    {
                        continue;
                    }
                    var notify = block.data;
                    if (notify != null)
                    {
                        data.Add(notify);
                    }
                }
                return data;
            }

            // Items are appended to whatever the panel already holds, not swapped in. An empty
            // list collapses the whole group, but the loops below still run.
            set
            {
                if (value.Count<=0)
                {
                    this.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.Visibility = Visibility.Visible;
                }
                foreach (var item in value)
                {
                    NotificationBlockItem block = new NotificationBlockItem(item, RemoveBlockItem);
                    BlockListPanle.Children.Add(block);
                }
                if (value.Count>DefaultViewCount)
                {
                    DownLab.Visibility = Visibility.Visible;
                }
                ExPandLab.Visibility = Visibility.Visible;
                // With DefaultViewCount 1 and three items, only the first item stays visible and
                // SetUpOrDown shows the down arrow.
                SetItemVisibility(DefaultViewCount);
                SetUpOrDown(value.Count);
                TitleBlock.Text = GetCountStr();
            }
        }
        private string GetCountStr()
        {
            // The category name is followed by the total child count in full-width parentheses,
            // counting hidden items as well.
            return string.Format("{0}（{1}）", NotificationTypeManager.Instance.GetKeyName(GropuType), BlockListPanle.Children.Count.ToString());
        }

        #region 构造
        public NotificationGroup(int type)
        {
            ClearLab.SetUIText("Common.Clear");
            ExPandLab.SetUIText("Common.ExPand");
            FoldLab.SetUIText("Common.Fold");
            // The type must be set before DefaultViewCount is looked up, because that lookup is
            // keyed by GropuType.
            GropuType = type;
            DefaultViewCount = NotificationTypeManager.Instance.GetDefaultViewCount(GropuType);
            TitleBlock.SetForegroundKey(BrushKeys.DataUnchanged);
            var rectangle = new System.Windows.Shapes.Rectangle { Width = 2, Height = 14, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(15, 0, 5, 0) , Stretch= System.Windows.Media.Stretch.Uniform};
            rectangle.SetResourceReference(System.Windows.Shapes.Rectangle.FillProperty, BrushKeys.C4);
            rectangle.SetResourceReference(System.Windows.Shapes.Rectangle.StrokeProperty, BrushKeys.C4);
            FirstDoc.AddChild(rectangle, Dock.Left);
            FirstDoc.AddChild(TitleBlock, Dock.Left);
            FirstDoc.AddChild(ExPandLab, Dock.Right);
            FirstDoc.AddChild(FoldLab, Dock.Right);
            FirstDoc.AddChild(ClearLab, Dock.Right);
            SetItem.InitControl(ExPandLab);
            SetItem.InitControl(FoldLab);
            SetItem.InitControl(ClearLab);

            var mainPanel = new DockPanel() { Background = System.Windows.Media.Brushes.Transparent };

            var spline = new System.Windows.Shapes.Rectangle { Height = 1, Margin = new Thickness(15, 5, 0, 5) };
            spline.SetResourceReference(System.Windows.Shapes.Rectangle.FillProperty, BrushKeys.F1);
            spline.SetResourceReference(System.Windows.Shapes.Rectangle.StrokeProperty, BrushKeys.F1);
            var pathPanel = new Grid { Margin = new Thickness(0, 5, 0, 0) };
            DownLab.Content = new PrivotecIcon("GeometryGroup.BottomPanel");
            DownLab.HorizontalAlignment = HorizontalAlignment.Center;
            DownLab.Visibility = Visibility.Collapsed;
            DownLab.ToolTip = "点击查看更多消息";
            UpLab.Content = new PrivotecIcon("GeometryGroup.TopPanel");
            UpLab.HorizontalAlignment = HorizontalAlignment.Center;
            UpLab.Visibility = Visibility.Collapsed;
            UpLab.ToolTip = "点击收拢消息";
            pathPanel.Children.Add(DownLab);
            pathPanel.Children.Add(UpLab);
            mainPanel.AddChild(FirstDoc, Dock.Top);
            mainPanel.AddChild(spline, Dock.Top);
            mainPanel.AddChild(BlockListPanle, Dock.Top);
            mainPanel.AddChild(pathPanel, Dock.Top);

            Padding = new Thickness(0, 5, 0, 5);
            BlockListPanle.PreviewMouseWheel += BlockListPanle_PreviewMouseWheel;
            ClearLab.PreviewMouseLeftButtonDown += ClearLab_PreviewMouseLeftButtonDown;
            // Expand and fold are mirror images: one switches every item to wrapped text, the
            // other back to a single line. Each swaps which of the two labels is visible, so
            // FoldLab being visible means wrapping is on.
            ExPandLab.PreviewMouseLeftButtonDown += async (sender, e) =>
            {
                SetItemTextWrapping(true);
                FoldLab.Visibility = Visibility.Visible;
                ExPandLab.Visibility = Visibility.Collapsed;
            };
            FoldLab.PreviewMouseLeftButtonDown += async (sender, e) =>
            {
                SetItemTextWrapping(false);
                FoldLab.Visibility = Visibility.Collapsed;
                ExPandLab.Visibility = Visibility.Visible;
            };
            // Up collapses the list back to DefaultViewCount items. Down shows all children. Which
            // arrow is visible is what the add and remove paths check to tell collapsed from
            // expanded.
            UpLab.PreviewMouseLeftButtonDown += async (sender, e) =>
            {
                SetItemVisibility(DefaultViewCount);
                UpLab.Visibility = Visibility.Collapsed;
                DownLab.Visibility = Visibility.Visible;
            };
            DownLab.PreviewMouseLeftButtonDown += async (sender, e) =>
            {
                SetItemVisibility(BlockListPanle.Children.Count);
                DownLab.Visibility = Visibility.Collapsed;
                UpLab.Visibility = Visibility.Visible;
            };
            // Subscribing to a static event keeps this group reachable and receiving messages
            // until Dispose removes the handler.
            NotificationManager.NotifyIncomeSecond += NotifyIncomeSeond;
            this.SetBackgroundKey(BrushKeys.Transparent);
            this.Child = mainPanel;
        }

        /// <summary>
        /// Re-raises the wheel movement as a bubbling MouseWheel event from the panel, with the
        /// original sender as its source and the same delta and timestamp.
        /// </summary>
        private void BlockListPanle_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var args = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            args.RoutedEvent = MouseWheelEvent;
            args.Source = sender;
            BlockListPanle.RaiseEvent(args);
        }

        /// <summary>
        /// 清空
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearLab_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The Deactivated handler is detached while the confirmation dialog is open, because
            // opening a dialog deactivates the owning window. It is attached again on both the
            // cancel and confirm paths.
            var window = Privotec.UI.Controls.PrivotecWindow.GetParentWindow(this);
            window.Deactivated -= NotifyData.HiddenEvent;
            var result = DialogWindowShow.Show(string.Format("确认清空 \"{0}\" 所有消息？", NotificationTypeManager.Instance.GetKeyName(GropuType)), "清空消息", "确认清空", "取消");
            // Only the Left button counts as confirming. Any other result restores the handler,
            // refocuses the window and leaves the items untouched.
            if (result != Privotec.UI.StandardWindows.StandardDialogResult.Left)
            {
                window.Deactivated += NotifyData.HiddenEvent;
                window.Focus();
                return;
            }
            BlockListPanle.Children.Clear();
            FoldLab.Visibility = Visibility.Collapsed;
            // Returns the header and arrows to their initial state, so a group that later receives
            // new messages starts out folded and collapsed.
            ExPandLab.Visibility = Visibility.Hidden;
            DownLab.Visibility = Visibility.Collapsed;
            UpLab.Visibility = Visibility.Collapsed;
            this.Visibility = Visibility.Collapsed;
            NotificationManager.Current.RemoveGroup(GropuType);
            window.Deactivated += NotifyData.HiddenEvent;

            // Listeners are told whether any message remains in any group, after this group has
            // been removed from the manager.
            NotificationManager.ClearData?.Invoke(this, NotificationManager.Current.HasMessage());


            Privotec.Cbas.CbasControl.SendActionAnywhere(24935, Jalsavan.Sdk.PageNames.GlobalPage, Cbas.CbasKeyInput.NoneKey, Cbas.CbasMouseInput.LeftButtonDown, Cbas.CbasBurying.None, null, "清空", NotificationTypeManager.Instance.GetKeyName(GropuType), "消息中心");
        }

        /// <summary>
        /// Shows the first count children in panel order and collapses the rest. For example, count
        /// 2 with four items shows items 0 and 1. Passing the full child count shows everything.
        /// </summary>
        private void SetItemVisibility(int count)
        {

            int index = 0;
            foreach (var item in BlockListPanle.Children) {
                NotificationBlockItem child = item as NotificationBlockItem;
                if (index < count)
                {
                    child.Visibility = Visibility.Visible;

                    index++;
                }
                else
                {
                    child.Visibility = Visibility.Collapsed;

                }
            }
        }

        private void SetItemTextWrapping(bool IsneedWrap)
        {
            
            foreach (var item in BlockListPanle.Children)
            {
                NotificationBlockItem child = item as NotificationBlockItem;
                
                if (IsneedWrap)
                {
                    child.MessageBlock.TextWrapping = TextWrapping.Wrap;
                }
                else
                {
                    child.MessageBlock.TextWrapping = TextWrapping.NoWrap;
                }
            }
        }

        /// <summary>
        /// Single-item form used when a new message arrives, so its wrapping matches the current
        /// expand/fold state. A null item is ignored.
        /// </summary>
        private void SetItemTextWrapping(NotificationBlockItem item, bool IsneedWrap)
        {
            if (item==null)
                        {
                return;
                        }
            if (IsneedWrap)
            {
                item.MessageBlock.TextWrapping = TextWrapping.Wrap;
            }
            else
            {
                item.MessageBlock.TextWrapping = TextWrapping.NoWrap;
            }
        }

        /// <summary>
        /// Decides the arrows from a total: above DefaultViewCount shows only the down arrow,
        /// otherwise both are hidden. Either way the list starts collapsed.
        /// </summary>
        private void SetUpOrDown(int count)
        {
            if (count>DefaultViewCount)
            {
                DownLab.Visibility = Visibility.Visible;
                UpLab.Visibility = Visibility.Collapsed;
            }
            else
            {
                DownLab.Visibility = Visibility.Collapsed;
                UpLab.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 新消息到达
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void NotifyIncomeSeond(object obj, NotifyIncomeArgs e)
        {
            // Every group gets every message, so each one filters by its own category type.
            if (e.data.GropuType.Equals(GropuType))
            {
                this.Visibility = Visibility.Visible;
                NotificationBlockItem block = new NotificationBlockItem(e.data, RemoveBlockItem);
                if (BlockListPanle.Children.Count==0)
                {
                    ExPandLab.Visibility = Visibility.Visible;
                }
                // this.Visibility was just set to Visible, so this tests whether FoldLab is
                // visible, that is, whether the group is currently in wrapped mode.
                if (FoldLab.Visibility==this.Visibility)
                {
                    SetItemTextWrapping(block, true);
                }
                int childIndex = GetChildBlockIndex(e.data.Time);
                BlockListPanle.Children.Insert(childIndex, block);
                // The down arrow is only added when neither arrow is showing. If the user has
                // expanded the list (up arrow visible), the new item stays visible and nothing is
                // re-collapsed.
                if (BlockListPanle.Children.Count>DefaultViewCount&&UpLab.Visibility!=Visibility.Visible&&DownLab.Visibility!=Visibility.Visible)
                {
                    DownLab.Visibility = Visibility.Visible;
                }
                // When collapsed, the visible window is reapplied so the newly inserted top item
                // is shown and the item it pushed past the limit is hidden.
                if (DownLab.Visibility==Visibility.Visible)
                {
                    SetItemVisibility(DefaultViewCount);
                }
                // The nearest enclosing ScrollViewer is scrolled to the top so the newest message
                // is in view.
                var scrollViewer = this.GetNearestParentWithType<ScrollViewer>();
                if(scrollViewer!=null)
                scrollViewer.ScrollToTop();


                TitleBlock.Text = GetCountStr();

            }
        }
        /// <summary>
        /// 插入消息
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        private int GetChildBlockIndex(DateTime time)
        {
            // Children are kept newest first. The new message goes before the first existing item
            // with an earlier time. For example, with existing times 5 and 3, time 4 passes 5 (not
            // later), stops at 3 and returns 1. A time equal to an existing one goes after it, and
            // a time older than every item appends at the end.
            int index = 0;
            foreach (NotificationBlockItem item in BlockListPanle.Children)
            {
                if (System.DateTime.Compare(time, item.data.Time) > 0)
                    break;
                index++;
            }
            return index;
        }

        /// <summary>
        /// Passed to each NotificationBlockItem as its remove callback, so the sender is expected
        /// to be the item itself. Anything else is ignored.
        /// </summary>
        private void RemoveBlockItem(object sender, RoutedEventArgs e)
        {
            var child = sender as NotificationBlockItem;
            if (child==null)
            {
                return;
            }
            BlockListPanle.Children.Remove(child);
            if (BlockListPanle.Children.Count<=0)
            {
                this.Visibility = Visibility.Collapsed;
            }
            else
            {
                // In collapsed mode the window is reapplied so the next hidden item moves up into
                // the freed slot. For example, with DefaultViewCount 1 and three items, removing
                // the first shows the second.
                if (DownLab.Visibility==Visibility.Visible)
                {
                    SetItemVisibility(DefaultViewCount);
                }
                // Once the count fits within DefaultViewCount both arrows are hidden, because
                // every remaining item is already visible on either path.
                if (BlockListPanle.Children.Count<=DefaultViewCount)
                {
                    DownLab.Visibility = Visibility.Collapsed;
                    UpLab.Visibility = Visibility.Collapsed;
                }
            }
            TitleBlock.Text = GetCountStr();
            // Fired after every single removal, so listeners learn as soon as the last message
            // anywhere is gone.
            NotificationManager.ClearData?.Invoke(this, NotificationManager.Current.HasMessage());
        }

        public void Dispose()
        {
            NotificationManager.NotifyIncomeSecond -= NotifyIncomeSeond;
        }
        #endregion 构造
    }
}

/*
 * Builds a draggable tab header from a grid that holds a padded text block, an optional extra
 * header control and a hidden red notice dot, and keeps the tab's colours in step with selection,
 * hover and theme changes. Both constructors assemble the header the same way, then wire a
 * selection handler through HearSelectionWhileLoaded that paints the selected tab F4 and every
 * other tab F1. Hover handlers fade a fresh background brush between those two colours, using
 * lazily created animations that the theme callbacks later retarget. Theme updates arrive through
 * HandleThemeColorChanged or the weak-event callback, and only the weak-event path also resets
 * text colours.
 */
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System;

namespace Flight.Product.Controls
{
    public class TabItemAnimation : DragTabItem, System.Windows.IWeakEventListener, INewThemeColorChangedInterface
    {
        #region 修改标签头名称显示
        public void SetHeaderName(string header_name)
        {
            this.tb.Text = header_name;
        }

        public string GetHeaderName()
        {
            return this.tb.Text;
        }
        #endregion

        //旋转角度
        public TabItemOrientation _TbOriention = TabItemOrientation.Down;
        //显示多个标签头，在点击样式里消息推送会有使用
        private Grid grid = new Grid();
        /// <summary>
        /// The initializer's instance is replaced by each constructor with a configured TextBlock,
        /// so read this only after construction.
        /// </summary>
        public TextBlock tb = new TextBlock();
        public Label _lab = new Label();
        /// <summary>
        /// Cached hover-in fade from F1 to F4 over 0.7 s; it stays null until the first hover,
        /// which is why the theme code null-checks it.
        /// </summary>
        ColorAnimation KeyFarmes_Enter;
        /// <summary>
        /// Cached hover-out fade from F4 back to F1 over 0.5 s, created on the first mouse leave.
        /// </summary>
        ColorAnimation KeyFarmes_Leave;
        /// <summary>
        /// Created by AddNoticePoint in both constructors, so ShowNoticePoint can rely on it being
        /// non-null.
        /// </summary>
        private System.Windows.Shapes.Ellipse redPoint;
        //是否增加下左右边线 主要用于在root页面
        private Thickness ThiThickness_br_other = new Thickness(0, 0, 1, 1);//其他时候边线 右，下  默认下方的那几个小页面
        /// <summary>
        /// Written by the TbOriention setter together with ThiThickness_br_other.
        /// </summary>
        private Thickness ThiThickness_br = new Thickness(0, 1, 0, 0);//选中的边线 上
        public Thickness ThiThickness_select = new Thickness(0, 0, 1, 0);//选中tabitem的右边线

        /// <summary>
        /// Only the four-argument constructor assigns this; while it is null,
        /// ChangeHeaderTextVisiable does nothing and no hover handler recolours an extra element.
        /// </summary>
        public System.Windows.Controls.Control _otherHeaderElement;

        /// <summary>
        /// When assigned, ReceiveWeakEvent colours this instead of tb.
        /// </summary>
        public System.Windows.Controls.ContentControl label;

        /// <summary>
        /// The header panel this tab sits in (null until the tab is laid out in a tab control).
        /// </summary>
        public DragTabPanel TabPanel => VisualTreeHelper.GetParent(this) as DragTabPanel;

#region 构造函数

        /// <summary>
        /// Same assembly as the three-argument constructor, plus an extra header element that
        /// shares the grid cell with tb.
        /// </summary>
        public TabItemAnimation(string textName, Control headerElement, object content, WidgetContainer container)
        {
            //初始化tb组件
            this.tb = new TextBlock
            {
                Padding = new Thickness(7, 0, 7, 0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                FontSize = 13,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };

            if (!string.IsNullOrEmpty(textName))
            {
                this.tb.Text = textName;
            }
            this.Margin = new Thickness(0);

            //初始化grid组件，并添加tb文本组件
            this.grid.Children.Add(this.tb);


            if (headerElement != null)
            {
                this._otherHeaderElement = headerElement;
                // Added after tb, so it is drawn above the text in the same grid cell;
                // ChangeHeaderTextVisiable switches which of the two is visible.
                this.grid.Children.Add(headerElement);
            }

            //添加消息推送提醒红点
            AddNoticePoint();

            // The grid becomes the header only after the notice dot is added, so the dot is the
            // topmost child.
            this.Header = grid;
            if (content != null)
                this.Content = content;

            //添加样式
            this.SetResourceReference(StyleProperty, typeof(TabItem));
             
            //添加标签头切换事件时的背景色变化
            SelectionChangedEventHandler onSelectionChanged = (sender, e) =>
            {
                // Reads container.SelectedItem rather than the event arguments, so the handler
                // also works when HearSelectionWhileLoaded calls it with null arguments.
                if (container.SelectedItem != this)
                {
                    this.SetBackgroundKey(BrushKeys.F1);
                    tb.SetForegroundKey(BrushKeys.DataUnchanged);
                }
                else
                {
                    //当标签处于选中状态时，设置标签的前景色和背景色
                    tb.SetForegroundKey(BrushKeys.DataUnchanged);
                    this.SetBackgroundKey(BrushKeys.F4);
                }
            };
            // Subscribes now and ties re-subscription to Loaded and Unloaded.
            HearSelectionWhileLoaded(container, onSelectionChanged);

            this.MouseEnter += (sender, e) =>
            {
                if (this.IsSelected)
                    return;
                // The animation is built once from the theme colours current at the first hover;
                // the theme callbacks update its From and To afterwards.
                if (KeyFarmes_Enter == null)
                {
                    KeyFarmes_Enter = new ColorAnimation() { From = Theme.SolidColorBrushes[BrushKeys.F1].Color, To = Theme.SolidColorBrushes[BrushKeys.F4].Color, Duration = new Duration(TimeSpan.FromSeconds(0.7)) };
                }
                // Each hover gets a new brush for the animation to run on, and the brush from any
                // earlier hover is simply replaced.
                var rrr = new SolidColorBrush();
                rrr.BeginAnimation(SolidColorBrush.ColorProperty, KeyFarmes_Enter, HandoffBehavior.Compose);
                this.Background = rrr;
                // Only the extra element from the four-argument constructor is recoloured here,
                // matching the text.
                if (_otherHeaderElement != null)
                    this._otherHeaderElement?.SetForegroundKey(BrushKeys.Gray10);
                tb.SetForegroundKey(BrushKeys.Gray10);
            };
            this.MouseLeave += (sender, e) =>
            {
                if (this.IsSelected)
                    return;
                if (KeyFarmes_Leave == null)
                {
                    KeyFarmes_Leave = new ColorAnimation() { From = Theme.SolidColorBrushes[BrushKeys.F4].Color, To = Theme.SolidColorBrushes[BrushKeys.F1].Color, Duration = new Duration(TimeSpan.FromSeconds(0.5)) };
                }
                var rrr = new SolidColorBrush();
                rrr.BeginAnimation(SolidColorBrush.ColorProperty, KeyFarmes_Leave, HandoffBehavior.Compose);
                this.Background = rrr;
                if(_otherHeaderElement != null)
                    this._otherHeaderElement?.SetForegroundKey(BrushKeys.DataUnchanged);
                tb.SetForegroundKey(BrushKeys.DataUnchanged);
            };
        }

        /// <summary>
        /// 设置标签页样式
        /// </summary>
        /// <param name="text_name"></param>
        /// <param name="content"></param>
        /// <param name="container"></param>
        public TabItemAnimation(string text_name, object content, WidgetContainer container)
        {
            //初始化tb组件
            this.tb = new TextBlock
            {
                Padding = new Thickness(7, 0, 7, 0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                FontSize = 13,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };

            // An empty or null name leaves tb with no text, so the header shows only the notice
            // dot when it is visible.
            if (!string.IsNullOrEmpty(text_name))
            {
                this.tb.Text = text_name;
            }
            this.Margin = new Thickness(0);

            //初始化grid组件，并添加tb文本组件
            this.grid.Children.Add(this.tb);

            //添加消息推送提醒红点
            AddNoticePoint();

            this.Header = grid;
            if (content != null)
                this.Content = content;

            //添加样式
            this.SetResourceReference(StyleProperty, typeof(TabItem));

            //添加标签头切换事件时的背景色变化
            SelectionChangedEventHandler onSelectionChanged = (sender, e) =>
            {
                if (container.SelectedItem != this)
                {
                    this.SetBackgroundKey(BrushKeys.F1);
                    tb.SetForegroundKey(BrushKeys.DataUnchanged);
                }
                else
                {
                    //当标签处于选中状态时，设置标签的前景色和背景色
                    tb.SetForegroundKey(BrushKeys.DataUnchanged);
                    this.SetBackgroundKey(BrushKeys.F4);
                }
            };
            HearSelectionWhileLoaded(container, onSelectionChanged);

            // The hover handlers here match the four-argument constructor's, except that there is
            // no extra header element to recolour.
            this.MouseEnter += (sender, e) =>
            {
                if (this.IsSelected)
                    return;
                if (KeyFarmes_Enter == null)
                {
                    KeyFarmes_Enter = new ColorAnimation() { From = Theme.SolidColorBrushes[BrushKeys.F1].Color, To = Theme.SolidColorBrushes[BrushKeys.F4].Color, Duration = new Duration(TimeSpan.FromSeconds(0.7)) };
                }
                var rrr = new SolidColorBrush();
                rrr.BeginAnimation(SolidColorBrush.ColorProperty, KeyFarmes_Enter, HandoffBehavior.Compose);
                this.Background = rrr;
                tb.SetForegroundKey(BrushKeys.Gray10);
            };
            this.MouseLeave += (sender, e) =>
            {
                if (this.IsSelected)
                    return;
                if (KeyFarmes_Leave == null)
                {
                    KeyFarmes_Leave = new ColorAnimation() { From = Theme.SolidColorBrushes[BrushKeys.F4].Color, To = Theme.SolidColorBrushes[BrushKeys.F1].Color, Duration = new Duration(TimeSpan.FromSeconds(0.5)) };
                }
                var rrr = new SolidColorBrush();
                rrr.BeginAnimation(SolidColorBrush.ColorProperty, KeyFarmes_Leave, HandoffBehavior.Compose);
                this.Background = rrr;
                tb.SetForegroundKey(BrushKeys.DataUnchanged);
            };
        }
#endregion

        /// <summary>
        /// Only reapplies the background and the fade colours; text colours stay as they are.
        /// </summary>
        /// <summary>
        /// The container holds the handler only while this tab is loaded, so a closed tab is not
        /// kept alive; a tab that comes back catches up on selection changes it missed.
        /// </summary>
        private void HearSelectionWhileLoaded(WidgetContainer container, SelectionChangedEventHandler onSelectionChanged)
        {
            // Subscribing immediately lets a tab that has not been loaded yet still track
            // selection.
            container.SelectionChanged += onSelectionChanged;
            this.Loaded += (sender, e) =>
            {
                // Removing before adding keeps exactly one subscription. The constructor adds one,
                // the first Loaded removes it and adds it back, and an Unloaded then Loaded pair
                // removes it and adds it again.
                container.SelectionChanged -= onSelectionChanged;
                container.SelectionChanged += onSelectionChanged;
                // Replays the handler with null arguments so the colours match the current
                // selection after the tab was unloaded.
                onSelectionChanged(container, null);
            };
            this.Unloaded += (sender, e) => container.SelectionChanged -= onSelectionChanged;
        }

        /// <summary>
        /// Reapplies the selection background and retargets both cached fades to the current theme
        /// colours; text foregrounds are left untouched.
        /// </summary>
        private void ThemeChanged()
        {
            //根据是否选中标签头显示不一样的背景效果
            if (this.IsSelected)
            {
                this.SetBackgroundKey(BrushKeys.F4);
            }
            else
            {
                this.SetBackgroundKey(BrushKeys.F1);
            }
            //鼠标移出后的渐变动画效果，会根据当前主题颜色自动变换渐变效果
            if (KeyFarmes_Leave != null)
            {
                KeyFarmes_Leave.From = Theme.SolidColorBrushes[BrushKeys.F4].Color;
                KeyFarmes_Leave.To = Theme.SolidColorBrushes[BrushKeys.F1].Color;
            }
            //鼠标移入后的渐变动画效果，会根据当前主题颜色自动变换渐变效果
            if (KeyFarmes_Enter != null)
            {
                KeyFarmes_Enter.From = Theme.SolidColorBrushes[BrushKeys.F1].Color;
                KeyFarmes_Enter.To = Theme.SolidColorBrushes[BrushKeys.F4].Color;
            }
        }

        //接收事件通知，event 参数类型可以更好的进行筛选
        bool System.Windows.IWeakEventListener.ReceiveWeakEvent(System.Type managerType, object source, System.EventArgs e)
        {
            //根据是否选中标签头显示不一样的背景效果
            if (this.IsSelected)
            {
                // Selected tabs get the F4 background with Gray10 text, and other tabs get F1 with
                // DataUnchanged; the text colour goes to label when it is set, otherwise to tb.
                this.SetBackgroundKey(BrushKeys.F4);
                if (this.label == null)
                {
                    tb.SetForegroundKey(BrushKeys.Gray10);
                }
                else
                {
                    label.SetForegroundKey(BrushKeys.Gray10);
                }
            }
            else
            {
                this.SetBackgroundKey(BrushKeys.F1);
                if (this.label == null)
                {
                    tb.SetForegroundKey(BrushKeys.DataUnchanged);
                }
                else
                {
                    label.SetForegroundKey(BrushKeys.DataUnchanged);
                }
            }

            // Retargets the cached fades the same way ThemeChanged does, so later hovers use the
            // new theme's colours.
            if (KeyFarmes_Enter != null)
            {
                KeyFarmes_Enter.From = Theme.SolidColorBrushes[BrushKeys.F1].Color;
                KeyFarmes_Enter.To = Theme.SolidColorBrushes[BrushKeys.F4].Color;
            }
            //Background color animation to Leave 
            if (KeyFarmes_Leave != null)
            {
                KeyFarmes_Leave.From = Theme.SolidColorBrushes[BrushKeys.F4].Color;
                KeyFarmes_Leave.To = Theme.SolidColorBrushes[BrushKeys.F1].Color;
            }

            // Returning true reports the event as handled to the weak event manager.
            return true;
        }

        /// <summary>
        /// 标签头旋转   
        /// </summary>
        public TabItemOrientation TbOriention
        {
            get { return _TbOriention; }
            set
            {
                // Up sets all three thicknesses. Down resets only two of them, so after Up then
                // Down, ThiThickness_select keeps (0,0,1,1). Any other value changes no thickness
                // but is still stored.
                if (value.Equals(TabItemOrientation.Up))
                {
                    //添加下左右边线
                    ThiThickness_br = new Thickness(0, 0, 0, 1);
                    ThiThickness_br_other = new Thickness(0, 1, 1, 1);
                    ThiThickness_select = new Thickness(0, 0, 1, 1);
                }
                else if (value.Equals(TabItemOrientation.Down))
                {
                    ThiThickness_br = new Thickness(0, 1, 0, 0);
                    ThiThickness_br_other = new Thickness(0, 0, 1, 1);
                }
                // Writing the public field _TbOriention directly skips the thickness updates
                // above.
                _TbOriention = value;
            }
        }

        private void AddNoticePoint()
        {
            //创建并初始化红色圆点
            redPoint = new Ellipse()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Height = 7,
                Width = 7,
                Margin = new Thickness(0, -2, -5, 0),
                Fill = Theme.Brushes[BrushKeys.DataRise],
                Stroke = Theme.Brushes[BrushKeys.DataRise]
            };

            //添加到要显示的Grid容器中
            grid.Children.Add(redPoint);
            // Starts collapsed; ShowNoticePoint toggles it. The negative top and right margins
            // push the 7 by 7 dot past the grid's top-right corner.
            redPoint.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 设置标签是否显示信息提示框
        /// </summary>
        /// <param name="isShow">是否显示</param>
        public void ShowNoticePoint(bool isShow)
        {
            //设置圆点显示或隐藏的逻辑
            redPoint.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
        }


        /// <summary>
        /// Delegates to ThemeChanged, so unlike the weak-event path it keeps the current text
        /// colours.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            ThemeChanged();
        }

        /// <summary>
        /// 根据标志切换header上textblock和其他控件的显示状态
        /// </summary>
        /// <param name="isVisible"></param>
        public void ChangeHeaderTextVisiable(bool isVisible)
        {
            // Tabs built without an extra header element always keep their text visible.
            if (_otherHeaderElement == null)
                return;
            if (isVisible)
            {
                this.tb.Visibility = Visibility.Visible;
                this._otherHeaderElement.Visibility = Visibility.Collapsed;

            }
            else
            {
                this.tb.Visibility = Visibility.Collapsed;
                this._otherHeaderElement.Visibility = Visibility.Visible;
            }
        }
    }
}

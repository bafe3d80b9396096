/*
 * Wraps one DragTabControl as the tab host for widgets and other content. It exposes the tab
 * control's selection, items and side-panel properties and forwards its SelectionChanged and
 * right-header width events. Content enters through the Add and SetSingleWidget methods, which
 * wrap it in a TabItem or TabItemAnimation named from the given name or header. The private
 * helpers reject names containing dots by returning null, while some public overloads first
 * replace dots with underscores. ClearItem sets isStop so that removing tabs is not reported to
 * SelectionChanged subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Privotec.UI.Controls;
using Jalsavan.Sdk;

namespace Flight.Product.Controls
{
    public class WidgetContainer : System.Windows.Controls.UserControl, IWeakEventListener
    {
        public event SelectionChangedEventHandler SelectionChanged;
        public event Action<double, double> RightHeaderWidthChanged;

        /// <summary>
        /// The single tab control behind every member; all item and selection properties read and
        /// write it.
        /// </summary>
        private readonly DragTabControl _innerTab = new DragTabControl { IsLeftAdpter = false };

        public WidgetContainer()
        {
            var panel = new DockPanel { LastChildFill = true };
            _innerTab.BorderThickness = new Thickness(0);
            panel.AddChildFLight (_innerTab, Dock.Bottom);
            _innerTab.SelectionChanged += HandlerInnerSelectionChanged;
            _innerTab.RightWidthChanged += InnerTab_RightWidthChanged;
            this.Content = panel;
        }

        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            return true;
        }

        /// <summary>
        /// Docks obj and the tab control through AddChildFLight with the same side value, hides the
        /// tab headers and frames the panel with the L1 border brush.
        /// </summary>
        public WidgetContainer(System.Windows.UIElement obj, System.Windows.Controls.Dock type)
        {
            var _border = new Border { BorderThickness = new Thickness(1) };
            DockPanel panel = new DockPanel { LastChildFill = true };
            panel.AddChildFLight(obj, type);
            panel.AddChildFLight(_innerTab, type);
            _innerTab.SelectionChanged += HandlerInnerSelectionChanged;
            _innerTab.RightWidthChanged += InnerTab_RightWidthChanged;
            _innerTab.HideHeader();
            _border.Child = panel;
            _border.SetBorderBrushKey(Privotec.UI.BrushKeys.L1);
            _innerTab.BorderThickness = new Thickness(0);
            this.Content = _border;
        }

        void InnerTab_RightWidthChanged(double oriWidth, double newWidth)
        {
            RightHeaderWidthChanged?.Invoke(oriWidth, newWidth);
        }

        public bool IsTagContentVisible()
        {
            return _innerTab.IsTagContentVisible();
        }

        /// <summary>
        /// While true, selection changes from the inner tabs are marked handled and not forwarded;
        /// ClearItem sets it around its clearing.
        /// </summary>
        public bool isStop=false;
        private void HandlerInnerSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isStop)
            {
                // Marking the event handled stops the routed event from bubbling further up the
                // tree.
                e.Handled = true;
                return;
            }
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(sender, e);
            }
        }

        public void AddTag(TabItem tag)
        {
            this._innerTab.Items.Add(tag);
        }

        public void ClearItem()
        {
            // Any selection change caused by removing the tabs is swallowed rather than reported.
            isStop = true;
            // Each tab's content is released first, so those elements lose their tab parent and
            // can be placed elsewhere later.
            foreach (var item in this._innerTab.Items)
            {
                if (item is TabItem)
                {
                    (item as TabItem).Content=null;
                }
            }

            this._innerTab.Items.Clear();
            isStop = false;
        }
        public TabItem SetSingleWidget(Widget widget, object TagHeader,  string name)
        {
            // This clear does not set isStop, so subscribers see the selection change. If name
            // contains a dot, the container is left empty and null is returned.
            _innerTab.Items.Clear();
            return AddObject(widget, TagHeader, name);
        }
        public TabItem SetSingleWidget(Widget widget, string headerKey, string name)
        {
            _innerTab.Items.Clear();
            return  AddObject(widget, new TextBlock { Text = headerKey }, name);
        }

        public TabItem AddWidget(Widget widget, object TagHeader)
        {
            // Name is the header text with dots replaced, e.g. a header "Quote.List" gives
            // "Quote_List", because a WPF element Name cannot contain dots.
            var tab = new TabItem { Header = TagHeader, Name = TagHeader.ToString().Replace('.', '_'), Content = widget };
            this._innerTab.Items.Add(tab);
            return tab;
        }
        /// <summary>
        /// Dots in Name are replaced with '_', as in AddWidget, so the tab is always created.
        /// </summary>
        public TabItemAnimation AddWidget_Animation(Widget widget, string TagHeaderNameKey, string Name)
        {
            var tab = AddObjectAnimation(widget, "", Name.Replace('.', '_'));
            tab.tb.Text = TagHeaderNameKey;
            tab._lab.Content = TagHeaderNameKey;
            return tab;
        }
        public TabItemAnimation AddWidget_Animation(Object widget, string TagHeaderNameKey, string name)
        {
            var tab = AddObjectAnimation(widget, "", name.Replace('.', '_'));
            tab.tb.Text = TagHeaderNameKey;
            tab._lab.Content = TagHeaderNameKey;
            return tab;
        }
        public TabItemAnimation AddObject_Animation(object widget, string TagHeaderName)
        {
            // Unlike AddObjectAnimation there is no dot check here; it always adds the tab, with
            // Name taken from the header after replacing dots.
            var tab = new TabItemAnimation ("",widget,this){TbOriention = TabItemOrientation.Up };
            tab.tb.Text = TagHeaderName;
            tab.Name = TagHeaderName.Replace('.', '_');
            this._innerTab.Items.Add(tab);
            return tab;
        }
        public TabItem AddWidget(Object widget, object TagHeader, string name)
        {
            return AddObject(widget, TagHeader, name);
        }
        public TabItem AddWidgetTextHeader(Object obj, string headerKey, string name)
        {
            return AddObject(obj, new TextBlock { Text = headerKey }, name);
        }

        private TabItem AddObject(Object obj, Object header, string name)
        {
            // FrameworkElement.Name must be a valid identifier, so dotted names are refused with
            // null rather than letting the assignment throw; callers get no tab.
            if (name.Contains("."))
            {
                return null;
            }
            var tab = new TabItem { Content = obj, Header = header, Name = name };
            this._innerTab.Items.Add(tab);
            return tab;
        }
        private TabItemAnimation AddObjectAnimation(Object obj, string header_key,  string name)
        {
            // Same dot rule as AddObject. Every caller here passes an empty header key and then
            // sets the text on tb and _lab afterwards.
            if (name.Contains("."))
            {
                return null;
            }
            var tab = new TabItemAnimation(header_key,obj,this){TbOriention = TabItemOrientation.Up };
            tab.Name = name;
            this._innerTab.Items.Add(tab);
            return tab;
        }
        /// <summary>
        /// Builds a tab without adding it to the container; unlike AddWidget, the raw header text
        /// is used as Name without replacing dots.
        /// </summary>
        public TabItem CreateWidget(object TagHeader)
        {
            var tab = new TabItem { Header = TagHeader, Name = TagHeader.ToString() };
            return tab;
        }

        public TabItem CreateWidget(object TagHeader,string Key)
        {
            new TextBlock().SetResourceReference(TextBox.TextProperty, Key);
            var tab = new TabItem { Header = TagHeader, Name = TagHeader.ToString() };
            return tab;
        }

        public Object SelectedItem
        {
            get { return this._innerTab.SelectedItem; }
            set { this._innerTab.SelectedItem = value; }
        }

        public int SelectedIndex
        {
            get { return this._innerTab.SelectedIndex; }
            set { this._innerTab.SelectedIndex = value; }
        }

        public ItemCollection Items
        {
            get { return this._innerTab.Items; }
        }

        public bool? IsSynchronizedWithCurrentItem
        {
            get { return this._innerTab.IsSynchronizedWithCurrentItem; }
            set { this._innerTab.IsSynchronizedWithCurrentItem = value; }
        }

        public FrameworkElement RightSettingContent
        {
            get { return this._innerTab.RightSettingContent; }
            set { this._innerTab.RightSettingContent = value; }
        }

        public double RightLeftSize
        {
            get { return this._innerTab.RightLeftSize; }
        }

        public FrameworkElement LeftSettingCtrlContent
        {
            get { return this._innerTab.LeftSettingCtrlContent; }
            set { this._innerTab.LeftSettingCtrlContent = value; }
        }

        /// <summary>
        /// Write-only; sets which side the inner tab strip sits on.
        /// </summary>
        public System.Windows.Controls.Dock TabStripPlacement
        {
            set { this._innerTab.TabStripPlacement = value; }
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using Privotec.Sdk.ModuleModel;
using Privotec.UI.Controls;

namespace Privotec.Sdk
{
    /// <summary>
    /// Widgets shown as the tabs of one tab control. The tab strip (the header) can be hidden, so
    /// that a single widget fills the container. Header texts are localized keys; a tab is named
    /// after name.
    /// </summary>
    public class WidgetContainer : UserControl
    {
        public WidgetContainer(bool isLeftAdpter)
        {
            InnerTab = new DragTabControl { IsLeftAdpter = isLeftAdpter, BorderThickness = new Thickness(0) };
            InnerTab.SelectionChanged += (sender, e) => SelectionChanged?.Invoke(sender, e);
            Content = InnerTab;
        }

        public event SelectionChangedEventHandler SelectionChanged;

        public DragTabControl InnerTab { get; }

        /// <summary>
        /// The header's visibility while it is not hidden by HideHeader.
        /// </summary>
        public Visibility HeaderDefualtVisibility
        {
            get => InnerTab.HeaderBorder.Visibility;
            set => InnerTab.HeaderBorder.Visibility = value;
        }

        public int SelectedIndex
        {
            get => InnerTab.SelectedIndex;
            set => InnerTab.SelectedIndex = value;
        }

        /// <summary>
        /// Hides the tab strip; keepSpace leaves its room empty instead of giving it to the content.
        /// </summary>
        public void HideHeader(bool keepSpace)
        {
            InnerTab.HeaderBorder.Visibility = keepSpace ? Visibility.Hidden : Visibility.Collapsed;
        }

        /// <summary>
        /// Makes widget the only tab; contentVisibility is the widget's own.
        /// </summary>
        public TabItem SetSingleWidget(Widget widget, string headerKey, string name, Visibility contentVisibility)
        {
            InnerTab.Items.Clear();
            return AddWidgetTextHeader(widget, headerKey, name, contentVisibility);
        }

        /// <summary>
        /// Adds content as a tab whose header is the localized text of headerKey.
        /// </summary>
        public TabItem AddWidgetTextHeader(object content, string headerKey, string name, Visibility contentVisibility)
        {
            var header = new TextBlock();
            header.SetUIText(headerKey);
            if (content is UIElement element)
            {
                element.Visibility = contentVisibility;
            }
            var tab = new TabItem { Header = header, Content = content };
            if (!string.IsNullOrEmpty(name))
            {
                tab.Name = name;
            }
            InnerTab.Items.Add(tab);
            if (InnerTab.SelectedIndex < 0)
            {
                InnerTab.SelectedIndex = 0;
            }
            return tab;
        }
    }
}

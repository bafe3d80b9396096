/*
 * Builds the tab control's layout in code and gives it theme brushes. One shared template docks a
 * header border on top, holding a DragTabPanel of tab headers with RightSettingContent docked at
 * its right, and fills the rest with the selected tab's content. The constructor applies the
 * template at once so it can look up the header border and colour it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// A tab control whose header row (HeaderBorder) holds the tab headers on the left and an
    /// optional element (RightSettingContent) on the right; the selected tab's content shows below,
    /// in the template part "contentPanel".
    /// </summary>
    public class PrivotecTabControl : TabControl
    {
        public static readonly DependencyProperty RightSettingContentProperty = DependencyProperty.Register(
            nameof(RightSettingContent), typeof(FrameworkElement), typeof(PrivotecTabControl));

        /// <summary>
        /// Built once and shared by every instance; MakeTemplate seals it so it cannot change after
        /// sharing.
        /// </summary>
        private static readonly ControlTemplate LayoutTemplate = MakeTemplate();

        public PrivotecTabControl()
        {
            Template = LayoutTemplate;
            // Without this the template parts do not exist yet, FindName returns null and
            // HeaderBorder would be null.
            ApplyTemplate();
            HeaderBorder = (Border)Template.FindName("PART_HeaderBorder", this);
            HeaderBorder.SetResourceReference(Border.BackgroundProperty, BrushKeys.F2);
            SetResourceReference(BackgroundProperty, BrushKeys.F1);
        }

        /// <summary>
        /// The header row.
        /// </summary>
        public Border HeaderBorder { get; }

        /// <summary>
        /// Shown at the right end of the header row.
        /// </summary>
        public FrameworkElement RightSettingContent
        {
            get => (FrameworkElement)GetValue(RightSettingContentProperty);
            set => SetValue(RightSettingContentProperty, value);
        }

        /// <summary>
        /// Adds a tab; the first one added is selected.
        /// </summary>
        public void AddItem(TabItem item)
        {
            Items.Add(item);
            // Only the first tab added is selected automatically; later adds keep the current
            // selection.
            if (SelectedItem == null)
            {
                SelectedItem = item;
            }
        }

        private static ControlTemplate MakeTemplate()
        {
            var right = new FrameworkElementFactory(typeof(ContentPresenter));
            right.SetValue(DockPanel.DockProperty, Dock.Right);
            right.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(RightSettingContentProperty));
            var headers = new FrameworkElementFactory(typeof(DragTabPanel), "PART_Headers");
            // The DragTabPanel becomes the items host, so the TabItems in Items are laid out in it
            // as the headers.
            headers.SetValue(Panel.IsItemsHostProperty, true);
            var headerRow = new FrameworkElementFactory(typeof(DockPanel), "PART_HeaderRow");
            // Order matters: a DockPanel's last child fills the remaining space, so the
            // right-docked presenter must come before the headers.
            headerRow.AppendChild(right);
            headerRow.AppendChild(headers);
            var headerBorder = new FrameworkElementFactory(typeof(Border), "PART_HeaderBorder");
            headerBorder.SetValue(DockPanel.DockProperty, Dock.Top);
            headerBorder.AppendChild(headerRow);
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            // Binds the presenter to the TabControl's SelectedContent, so it follows the selected
            // tab.
            content.SetValue(ContentPresenter.ContentSourceProperty, "SelectedContent");
            var contentPanel = new FrameworkElementFactory(typeof(Border), "contentPanel");
            contentPanel.AppendChild(content);
            var root = new FrameworkElementFactory(typeof(DockPanel));
            root.SetValue(Panel.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            root.AppendChild(headerBorder);
            // Added last, so it fills everything below the top-docked header border.
            root.AppendChild(contentPanel);
            var template = new ControlTemplate(typeof(PrivotecTabControl)) { VisualTree = root };
            template.Seal();
            return template;
        }
    }
}

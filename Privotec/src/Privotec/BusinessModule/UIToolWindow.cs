/*
 * Builds a tabbed UI debugging window with a tool page, an icon gallery tab, a placeholder tab and
 * a popup tool, plus a checkbox that toggles Topmost. The icon tab starts empty and is filled when
 * first selected, and the title is set once the window has loaded.
 */
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Privotec.BusinessModule
{
    internal class UIToolWindow : PrivotecWindow
    {
        private PrivotecTabControl MainTab { get; }

        /// <summary>
        /// Kept as a field so SelectionChanged can detect its selection and fill its Content.
        /// </summary>
        private TabItem PrivotecIconItem;
        private CheckBox btn_TopMost;

        public UIToolWindow() : base(true, false)
        {
            MainTab = new PrivotecTabControl() { Margin = new Thickness(0, 0, 0, 0) };
            PrivotecIconItem = new TabItem() { Header = "远航版图标" };
            btn_TopMost = new CheckBox { Content = "置顶", IsChecked = false, Margin = new Thickness(4, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center };
            // Applies the style keyed by the PrivotecWindow type as a dynamic resource reference,
            // so it follows resource changes.
            this.SetResourceReference(StyleProperty, typeof(PrivotecWindow));

            MainTab.AddItem(new TabItem()
            {
                Header = "UI调试工具",
                Content = new PrivotecUIToolPage()
            });

            MainTab.AddItem(PrivotecIconItem);
            MainTab.AddItem(new TabItem()
            {
                Header = "UI控件模板",
                Content = new Label
                {
                    FontSize = Theme.Fonts.FontSize28,
                    Content = "敬请期待！",
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                }

            });
            MainTab.AddItem(new TabItem()
            {
                Header = "弹窗调试工具",
                Content = new StandardPopUITool()
            });

            // The checkbox sits in the tab control's right-hand setting area, and its Checked and
            // Unchecked handlers map directly to Topmost.
            MainTab.RightSettingContent = btn_TopMost;
            btn_TopMost.Checked += Btn_TopMost_Checked;
            btn_TopMost.Unchecked += Btn_TopMost_Unchecked;
            MainTab.SelectionChanged += MainTab_SelectionChanged;
            Loaded += UIToolWindow_Loaded;
            Content = MainTab;
        }

        private void Btn_TopMost_Checked(object sender, RoutedEventArgs e)
        {
            Topmost = true;
        }
        private void Btn_TopMost_Unchecked(object sender, RoutedEventArgs e)
        {
            Topmost = false;
        }
        private void MainTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors inside tab pages, such as list or combo
            // boxes; only events raised by a TabControl are handled.
            if (!(e.Source is TabControl))
            {
                return;
            }

            //当图标tab被选择时再初始化
            if (PrivotecIconItem != null && PrivotecIconItem.IsSelected && PrivotecIconItem.Content == null)
            {
                // Content stays set afterwards, so the page is created only on the first
                // selection.
                PrivotecIconItem.Content = new PrivotecIconPage();
            }
        }

        private void UIToolWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //标题
            SetTitleContent("PrivotecUI");
        }
    }
}

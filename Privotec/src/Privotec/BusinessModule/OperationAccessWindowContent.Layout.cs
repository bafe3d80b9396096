/*
 * Builds the feature-access panel's visual tree in code and wires hb and hc to its two buttons. A
 * busy line and the hidden main panel share one grid cell, so swapping their Visibility swaps what
 * shows. Inside the main panel the button row takes the bottom and the rest holds the query area
 * and the error message, which also share one cell. The constructor is private, so only members of
 * the class create instances, and nothing here decides which part is shown.
 */
using System.Windows;
using System.Windows.Controls;
using Privotec.UI.Controls;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The layout half of the feature-access panel: while the permission is asked, a busy line
    /// (dock_slave); then (dock_main) the feature's query area or the reason it is not open, the
    /// remaining uses, and the search/open and introduction buttons (hb, hc).
    /// </summary>
    public partial class OperationAccessWindowContent
    {
        private OperationAccessWindowContent()
        {
            tb_message = new TextBlock { TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center };
            tb_times = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 10, 0) };
            tb_content_search = new TextBlock { Text = "查询", HorizontalAlignment = HorizontalAlignment.Center };
            // Hidden rather than Collapsed still takes part in layout, so the button is as wide as
            // the wider of the two words.
            tb_content_open = new TextBlock { Text = "开通", HorizontalAlignment = HorizontalAlignment.Center, Visibility = Visibility.Hidden };
            tb_introduction = new TextBlock { Text = intro };

            var searchText = new Grid();
            searchText.Children.Add(tb_content_search);
            // Both words sit in one grid cell and overlap; toggling their Visibility changes the
            // label without resizing the button.
            searchText.Children.Add(tb_content_open);
            btn_search = new Button { Content = searchText, MinWidth = 80, Margin = new Thickness(0, 0, 10, 0) };
            btn_introduction = new Button { Content = tb_introduction, MinWidth = 80 };
            btn_search.Click += hb;
            btn_introduction.Click += hc;

            dock_content_super_query = new DockPanel();
            // Shares a cell with the query area and starts Hidden, so the query area is what shows
            // first.
            dock_content_error_message = new DockPanel { Visibility = Visibility.Hidden };
            dock_content_error_message.AddChild(tb_message, Dock.Top);

            var content = new Grid();
            content.Children.Add(dock_content_super_query);
            content.Children.Add(dock_content_error_message);

            // LastChildFill is false so the last-added tb_times keeps its own width instead of
            // stretching over the free space.
            var buttons = new DockPanel { LastChildFill = false, Margin = new Thickness(0, 10, 0, 0) };
            // Right-docked children line up leftwards in the order added: introduction at the far
            // right, then search, then the remaining uses.
            buttons.AddChild(btn_introduction, Dock.Right);
            buttons.AddChild(btn_search, Dock.Right);
            buttons.AddChild(tb_times, Dock.Right);

            // Starts Hidden; until it is made visible only the busy line shows.
            dock_main = new DockPanel { Margin = new Thickness(15), Visibility = Visibility.Hidden };
            dock_main.AddChild(buttons, Dock.Bottom);
            // Added last, the content fills whatever the bottom button row leaves, since
            // DockPanel's LastChildFill defaults to true.
            dock_main.AddChild(content, Dock.Top);

            dock_slave = new DockPanel();
            dock_slave.AddChild(new TextBlock { Text = "加载中…", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center }, Dock.Top);

            grid_content = new Grid();
            grid_content.Children.Add(dock_main);
            // Added after dock_main, so the busy line is drawn on top of it in the shared cell.
            grid_content.Children.Add(dock_slave);
            Content = grid_content;
        }
    }
}

/*
 * Configures a WPF MenuItem for the watch list menu.
 */
namespace Privotec.Interface
{
    public interface IMenuItemConfig
    {
        void InitWatchListMenuConfig( System.Windows.Controls.MenuItem item );
    }
}

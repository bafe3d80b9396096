/*
 * Opens a settings page chosen by SettingType. Aliases such as Favorite share Basic's value.
 */
namespace Privotec.Interface.Rpc
{
    public interface ITradeSettingsWindowRoute
    {
        void GotoPage(SettingType settingType = SettingType.Basic);
    }
}

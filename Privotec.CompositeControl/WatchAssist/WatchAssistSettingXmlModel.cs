namespace Privotec.CompositeControl.WatchAssist
{
    /// <summary>
    /// The watch assistant's settings (watch_setting.xml). No caller reads a member.
    /// </summary>
    public class WatchAssistSettingXmlModel
    {
    }
}

namespace Privotec.CompositeControl.WatchAssist
{
    /// <summary>
    /// The watch assistant's settings (watch_setting.xml). No caller in the commit reads a member.
    /// </summary>
    public class WatchAssistSettingXmlModel
    {
    }
}

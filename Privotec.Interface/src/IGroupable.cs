/*
 * Holds a WidgetGroup in CastGroup that callers can read and replace.
 */
namespace Privotec.Interface
{
    /// <summary>
    /// 组隔显示的widget
    /// </summary>
    public interface IGroupable
    {
        WidgetGroup CastGroup { get; set; }
    }
}

/*
 * Exposes one read-write flag that says whether the linkage button appears.
 */
namespace Privotec.Interface
{
    /// <summary>
    /// 显示联动按钮
    /// </summary>
    public interface IShowLinkAgeButton
    {
        bool IsShowLinkAgeButton { get; set; }
    }
}

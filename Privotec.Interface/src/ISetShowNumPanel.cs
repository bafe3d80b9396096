/*
 * Exposes one read-write flag that says whether a number panel is shown.
 */
namespace Privotec.Interface
{
    /// <summary>
    /// 设置是否显示数字板接口
    /// </summary>
    public interface ISetShowNumPanel
    {
        bool IsShowNumPanel { get; set; }
    }
}

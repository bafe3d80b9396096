/*
 * Offers one parameterless setup call for a search widget.
 */
namespace Privotec.Interface
{
    public interface ISecuritySearchConfig
    {
        /// <summary>
        /// 注册热搜界面的相关事件
        /// </summary>
        void registe_hotpage_parent_mousedown();
    }
}

using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// 报价主页面 聚焦区域下当前选中的证券
    /// </summary>
    public interface ISecuritySettable
    {
        /// <summary>
        /// Security selected in the focused area of the quotation page.
        /// </summary>
        Security security { get; set; }
    }
}

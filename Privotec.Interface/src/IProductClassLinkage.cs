/*
 * Adds a read-only product class linkage parameter on top of setting a product class.
 */
using Flight.Base;

namespace Privotec.Interface
{
    /// <summary>
    /// 交易品种联动，依附于IProductClassSettable接口扩展一下属性
    /// </summary>
    public interface IProductClassLinkage : IProductClassSettable
    {
        ProductClassLinkageParam ProductLinkageParam { get; }
    }
}

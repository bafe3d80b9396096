using Flight.Base;

namespace Privotec.Interface
{
    /// <summary>
    /// 交易品种
    /// </summary>
    public interface IProductClassSettable
    {
        /// <summary>
        /// 设置数据
        /// </summary>
        void SetProductClass(ProductClass productClass);

        //
        // 摘要:
        //     设置外容器数据（与IContainerSettable交易品种要相同）
        void SetContainerProductClass(ProductClass productClass);
    }
}

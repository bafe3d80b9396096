using System.Collections.Generic;

namespace Flight.Base
{
    /// <summary>
    /// Strategy for filtering contracts by product class.
    /// </summary>
    public interface IContractSearchStrategy
    {
        /// <summary>
        /// 过滤合约
        /// </summary>
        /// <param name="contracts">过滤前的合约</param>
        /// <returns>过滤后的合约</returns>
        List<ContractInfo> Filter(List<ContractInfo> contracts);

        /// <summary>
        /// 是否要过滤某品种类型
        /// </summary>
        /// <param name="productClass">品种类型</param>
        /// <returns>true 表示要过滤这种类型 
        ///          false表示不关心这种类型的合约</returns>
        bool IncludesProductClass(ProductClass productClass);

        /// <summary>
        /// 获取所有要过滤的合约类型
        /// </summary>
        /// <returns>合约类型数组</returns>
        ProductClass[] GetSupportedProductClasses();
    }
}

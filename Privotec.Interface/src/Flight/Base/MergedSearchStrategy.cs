/*
 * Search strategy that covers stocks, indexes and funds together. Its filter returns the list
 * unchanged, replacing only null with an empty list.
 */
using System.Collections.Generic;

namespace Flight.Base
{
    public class MergedSearchStrategy : IContractSearchStrategy
    {
        private static readonly ProductClass[] SupportedClasses = new[]
        {
            ProductClass.Stock,
            ProductClass.Index,
            ProductClass.Fund
        };

        public List<ContractInfo> Filter(List<ContractInfo> contracts)
        {
            return contracts ?? new List<ContractInfo>();
        }

        public bool IncludesProductClass(ProductClass productClass)
        {
            return productClass == ProductClass.Stock
                || productClass == ProductClass.Index
                || productClass == ProductClass.Fund;
        }

        /// <summary>
        /// Returns the same static array on every call, so writing into it changes what later
        /// callers receive.
        /// </summary>
        public ProductClass[] GetSupportedProductClasses() => SupportedClasses;
    }
}

/*
 * Restricts contract searches to one product class chosen at construction. Filter keeps only
 * contracts of that class, and both query methods report just that class.
 */
using System.Collections.Generic;
using System.Linq;

namespace Flight.Base
{
    public class SingleProductClassSearchStrategy : IContractSearchStrategy
    {
        private readonly ProductClass _productClass;

        public SingleProductClassSearchStrategy(ProductClass productClass)
        {
            _productClass = productClass;
        }

        public List<ContractInfo> Filter(List<ContractInfo> contracts)
        {
            if(contracts == null)
                return new List<ContractInfo>();

            // Builds a new list and leaves the input untouched. A null element would throw when
            // its ProductClass is read.
            return contracts.Where(c => c.ProductClass == _productClass).ToList();
        }

        public bool IncludesProductClass(ProductClass productClass)
        {
            return _productClass == productClass;
        }

        /// <summary>
        /// Allocates a new one-element array on each call.
        /// </summary>
        public ProductClass[] GetSupportedProductClasses() => new[] { _productClass };
    }
}

/*
 * Position filter for one product class chosen at construction: Filter keeps positions of that
 * class, and the other methods report and test only that class.
 */
using System.Collections.Generic;
using System.Linq;
using Flight.Base;

namespace Privotec.Interface
{
    public class SingleProductClassFilter : IPositionFilter
    {
        private readonly ProductClass _productClass;

        public SingleProductClassFilter(ProductClass productClass)
        {
            _productClass = productClass;
        }

        public List<PositionInfo> Filter(List<PositionInfo> positions)
        {
            if (positions == null)
            {
                return new List<PositionInfo>();
            }
            // Gives a new list; a filter built for Futures turns one futures and one options
            // position into a one-item list.
            return positions.Where(p => p.ProductClass == _productClass).ToList();
        }

        public ProductClass[] GetVisibleProductClasses()
        {
            // A new array per call, so callers may change it freely.
            return new[] { _productClass };
        }

        public bool IncludesProductClass(ProductClass productClass)
        {
            return _productClass == productClass;
        }
    }
}

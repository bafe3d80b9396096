/*
 * Position filter that keeps only futures and options: Filter builds a new list of those
 * positions, and the other two methods report and test the same pair of classes.
 */
using System.Collections.Generic;
using System.Linq;
using Flight.Base;

namespace Privotec.Interface
{
    public class MergedPositionFilter : IPositionFilter
    {
        /// <summary>
        /// The two classes are also written out in Filter and IncludesProductClass; all three must
        /// agree.
        /// </summary>
        private static readonly ProductClass[] VisibleClasses = new[] { ProductClass.Futures, ProductClass.Options };

        public List<PositionInfo> Filter(List<PositionInfo> positions)
        {
            if (positions == null)
            {
                return new List<PositionInfo>();
            }
            // ToList makes a new list, so the input is left unchanged; futures, stock and options
            // positions give a two-item result.
            return positions.Where(p => p.ProductClass == ProductClass.Futures || p.ProductClass == ProductClass.Options).ToList();
        }

        public ProductClass[] GetVisibleProductClasses()
        {
            return VisibleClasses;
        }

        public bool IncludesProductClass(ProductClass productClass)
        {
            return productClass == ProductClass.Futures || productClass == ProductClass.Options;
        }
    }
}

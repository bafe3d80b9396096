/*
 * Position filter that lets everything through: Filter hands back the caller's own list, or a new
 * empty list for null, and every product class is reported visible and included.
 */
using System.Collections.Generic;
using Flight.Base;

namespace Privotec.Interface
{
    public class AllProductClassFilter : IPositionFilter
    {
        private static readonly AllProductClassFilter _instance = new AllProductClassFilter();

        /// <summary>
        /// Distinct keeps one entry where enum names share a value; the same array instance is
        /// returned to every caller.
        /// </summary>
        private static readonly ProductClass[] AllClasses = ((ProductClass[])Enum.GetValues(typeof(ProductClass))).Distinct().ToArray();

        public static AllProductClassFilter Instance => _instance;

        public List<PositionInfo> Filter(List<PositionInfo> positions)
        {
            return positions ?? new List<PositionInfo>();
        }

        public ProductClass[] GetVisibleProductClasses()
        {
            return AllClasses;
        }

        public bool IncludesProductClass(ProductClass productClass)
        {
            return true;
        }
    }
}

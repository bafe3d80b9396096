/*
 * Filter that changes nothing: Filter returns the list it is given, or a new empty list for null,
 * and every product class counts as visible and included.
 */
using System.Collections.Generic;
using Flight.Base;

namespace Privotec.Interface
{
    public class PassThroughFilter : IPositionFilter
    {
        private static readonly PassThroughFilter _instance = new PassThroughFilter();

        /// <summary>
        /// Distinct drops repeats where enum names share a value; every caller gets this same
        /// array.
        /// </summary>
        private static readonly ProductClass[] AllClasses = ((ProductClass[])Enum.GetValues(typeof(ProductClass))).Distinct().ToArray();

        public static PassThroughFilter Instance => _instance;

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

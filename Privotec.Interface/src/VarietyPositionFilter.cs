/*
 * Filters futures positions by variety. The caller supplies a selector that maps a position to its
 * variety text and a set of selected varieties, and Filter keeps the positions whose variety is in
 * that set. Select-all or an empty selection passes the list through unchanged, and product
 * classes never restrict anything here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Flight.Base;

namespace Privotec.Interface
{
    /// <summary>
    /// 按品种（例如 rb、hc、i）过滤持仓列表。
    /// 调用方通过提供品种选项与选中结果来驱动过滤逻辑。
    /// </summary>
    public class VarietyPositionFilter : IPositionFilter
    {
        /// <summary>
        /// Ignores case, so a selection of RB keeps positions whose selector returns rb.
        /// </summary>
        private readonly HashSet<string> _selectedVarieties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private Func<PositionInfo, string> _varietySelector;
        private bool _selectAll = true;

        public VarietyPositionFilter(Func<PositionInfo, string> varietySelector = null)
        {
            // Without a selector every position maps to an empty variety, so a non-empty selection
            // with select-all off filters out every position.
            _varietySelector = varietySelector ?? (_ => string.Empty);
        }

        public void UpdateVarietySelection(IEnumerable<string> varieties, bool selectAll)
        {
            _selectAll = selectAll;
            // The old selection is cleared before the null check, so passing null leaves an empty
            // set and Filter then passes everything.
            _selectedVarieties.Clear();

            if (varieties == null)
            {
                return;
            }

            foreach (var variety in varieties.Where(v => !string.IsNullOrWhiteSpace(v)))
            {
                _selectedVarieties.Add(variety);
            }
        }

        public void SetVarietySelector(Func<PositionInfo, string> selector)
        {
            _varietySelector = selector ?? (_ => string.Empty);
        }

        public List<PositionInfo> Filter(List<PositionInfo> positions)
        {
            if (positions == null)
            {
                return new List<PositionInfo>();
            }

            if (_selectAll || _selectedVarieties.Count == 0)
            {
                // Returns the caller's own list, not a copy.
                return positions;
            }

            return positions.Where(p =>
            {
                var variety = _varietySelector?.Invoke(p);
                return !string.IsNullOrEmpty(variety) && _selectedVarieties.Contains(variety);
            }).ToList();
        }

        public ProductClass[] GetVisibleProductClasses()
        {
            // 始终返回空数组，让 ProductClassFilterPoop 检测不到可见的产品类别而不显示
            return Array.Empty<ProductClass>();
        }

        public ProductClass[] GetVisibleProductClasses(List<PositionInfo> positions)
        {
            return Filter(positions).Select(p => p.ProductClass).Distinct().ToArray();
        }

        public bool IncludesProductClass(ProductClass productClass)
        {
            return true;
        }
    }
}

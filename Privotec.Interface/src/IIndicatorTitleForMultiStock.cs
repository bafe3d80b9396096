/*
 * Extends the settable title margin with a map from indicator key to a three-state flag, plus a
 * rise/fall panel and grid.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace Privotec.Interface
{
    public interface IIndicatorTitleForMultiStock : IIndicatorTitleMarginSettable
    {
        Dictionary<string, bool?> AllMainIndicatorDic { get; set; }
        StackPanel SpnRiseFall { get; set; }
        Grid GridRiseFall { get; set; }
    }
}

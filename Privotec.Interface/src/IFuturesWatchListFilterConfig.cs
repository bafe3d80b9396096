/*
 * Holds the selected filter tag indices as a set, so duplicates collapse.
 */
using System.Collections.Generic;

namespace Privotec.Interface
{
    public interface IFuturesWatchListFilterConfig
    {
        HashSet<int> CurrentFilterTagIndexSet { get; set; }
    }
}

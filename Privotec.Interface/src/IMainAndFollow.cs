/*
 * Holds a pair of booleans for main and follow state, the first visible index and sort arguments.
 * It refreshes its header from a Block.
 */
using System;
using Privotec.Core;

namespace Privotec.Interface
{
    public interface IMainAndFollow
    {
        Tuple<bool, bool> MainAndFollow
        {
            get;
            set;
        }
        int GetVisibleBegin
        {
            get;set;
        }
        SortArgs GetSortArgs 
        {
            get; set; 
        }

        void UpdateHeader(Block block);
    }
}

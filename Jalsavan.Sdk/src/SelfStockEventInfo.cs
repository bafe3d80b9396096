using System.Collections.Generic;
using Privotec.Core;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// One watch-list edit (a behaviour): the securities added, removed or moved, and for an add or
    /// a move the place they go (0 the head, -1 the end, else the index in the list once the moved
    /// securities are taken out).
    /// </summary>
    public class SelfStockEventInfo
    {
        public SelfBehaveType Behave { get; set; }

        public int Pos { get; set; } = -1;

        public List<Security> securities { get; set; } = new List<Security>();

        public SelfState state { get; set; }
    }
}

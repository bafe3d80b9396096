/*
 * Carries a mutable list of integer ids together with a dragged flag.
 */
using System.Collections.Generic;

namespace Privotec.Interface
{
    public interface IShortIds
    {
        List<int> Ids { get; set; }

        bool IsDragged { get; set; }
    }
}

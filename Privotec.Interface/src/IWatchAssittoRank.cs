/*
 * A write-only Isrank flag set on a watch-assist component.
 */
using System;

namespace Privotec.Interface
{
    public interface IWatchAssittoRank
    {
        Boolean Isrank { set; }
    }
}

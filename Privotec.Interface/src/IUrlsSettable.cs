/*
 * A write-only property that hands over TextMapping and string pairs.
 */
using System;
using System.Collections.Generic;

namespace Privotec.Interface
{
    public interface IUrlsSettable
    {
        ICollection<Tuple<TextMapping, string>> urls { set; }
    }
}

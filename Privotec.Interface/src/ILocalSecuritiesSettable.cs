/*
 * Holds local securities as a property, plus OnlySetSecurities, a separate method taking the same
 * collection type.
 */
using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface
{
    public interface ILocalSecuritiesSettable
    {
        ICollection<Security> local_securities { get; set; }
        void OnlySetSecurities( ICollection<Security> securities );
    }
}

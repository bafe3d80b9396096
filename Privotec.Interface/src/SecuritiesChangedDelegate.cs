/*
 * Callback that delivers a collection of changed securities.
 */
using Privotec.Core;
using System.Collections.Generic;

namespace Privotec.Interface
{
    public delegate void SecuritiesChangedDelegate(ICollection<Security> securities);
}

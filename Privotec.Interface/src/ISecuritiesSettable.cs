/*
 * Holds a readable and settable collection of securities of any ICollection type.
 */
using Privotec;
using Privotec.Core;
using System.Collections.Generic;

namespace Privotec.Interface
{
    /// <summary>
    /// 市场和板块查看
    /// </summary>
    public interface ISecuritiesSettable
    {
        ICollection<Security> securities { get; set; }
    }
}

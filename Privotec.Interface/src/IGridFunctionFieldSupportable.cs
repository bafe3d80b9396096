/*
 * Holds the supported fields as a HashSet, so each Field appears at most once.
 */
using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// 可以显示那些Field
    /// </summary>
    public interface IGridFunctionFieldSupportable
    {
        HashSet<Field> SupportFieldList { get; set; }
    }
}

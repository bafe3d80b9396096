/*
 * Implementers expose a settable callback that receives a set of distinct strings.
 */
using System.Collections.Generic;

namespace Privotec.Interface
{
    public interface IIndicatorEditorCloseEvent
    {
        public System.Action<HashSet<string>> IndicatorEditorCloseHandler { set; get; }
    }
}

/*
 * Holds a selection index and raises SelectionChanged with an object argument.
 */
using System;

namespace Privotec.Interface
{
    public interface ISelectionChangable
    {
        int SelectionIndex{ get; set; }
        event Action<object> SelectionChanged;
    }
}

using System;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// The edges a resize of a layout container moves, combined as flags.
    /// </summary>
    [Flags]
    public enum DragDirection
    {
        None = 0,
        Left = 1,
        Right = 2,
        Up = 4,
        Down = 8,
    }
}

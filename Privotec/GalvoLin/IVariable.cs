using System;

namespace GalvoLin
{
    /// <summary>
    /// A value placed on an axis (a price, a time, ...); values of one axis compare with each other.
    /// </summary>
    public interface IVariable : IComparable
    {
    }
}

using System;

namespace GalvoLin
{
    /// <summary>
    /// A closed stretch [Left, Right] of a discrete axis (a trading session, a price band).
    /// </summary>
    public class ValueSection : IEquatable<ValueSection>
    {
        public ValueSection(IVariable left, IVariable right)
        {
            Left = left;
            Right = right;
        }

        public IVariable Left { get; }

        public IVariable Right { get; }

        public bool Contains(IVariable value) => value != null && Left.CompareTo(value) <= 0 && Right.CompareTo(value) >= 0;

        public bool Equals(ValueSection other) => other != null && Equals(Left, other.Left) && Equals(Right, other.Right);

        public override bool Equals(object obj) => Equals(obj as ValueSection);

        public override int GetHashCode() => (Left?.GetHashCode() ?? 0) * 397 ^ (Right?.GetHashCode() ?? 0);
    }
}

using System;
using System.Collections.Generic;

namespace GalvoLin
{
    /// <summary>
    /// An axis value holding one datum; two values are equal when their data are.
    /// </summary>
    public class Value<T> : IVariable, IEquatable<Value<T>> where T : IComparable
    {
        public Value(T data)
        {
            Data = data;
        }

        public T Data { get; }

        public int CompareTo(object obj) => obj is Value<T> other ? Data.CompareTo(other.Data) : 1;

        public bool Equals(Value<T> other) => other != null && EqualityComparer<T>.Default.Equals(Data, other.Data);

        public override bool Equals(object obj) => Equals(obj as Value<T>);

        public override int GetHashCode() => Data == null ? 0 : Data.GetHashCode();

        public override string ToString() => Data?.ToString() ?? string.Empty;
    }
}

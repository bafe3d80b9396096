/*
 * Defines two internal attributes for nullable metadata: NullableAttribute keeps a byte array of
 * flags, and NullableContextAttribute keeps a single flag. Neither may be applied twice or
 * inherited.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Event | AttributeTargets.Property |
                    AttributeTargets.Field | AttributeTargets.Parameter |
                    AttributeTargets.ReturnValue | AttributeTargets.Class |
                    AttributeTargets.GenericParameter, AllowMultiple = false,
                    Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        public byte[] NullableFlags { get; }

        public NullableAttribute(byte b)
        {
            // The single-byte form wraps its flag in a one-element array, so readers always see an
            // array.
            NullableFlags = new byte[] { b };
        }

        public NullableAttribute(byte[] b)
        {
            // The caller's array reference is stored as given, not copied, so later changes to it
            // show through NullableFlags.
            NullableFlags = b;
        }
    }

    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Delegate |
        AttributeTargets.Interface |
        AttributeTargets.Method |
        AttributeTargets.Struct,
    AllowMultiple = false,
    Inherited = false)]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        public byte Flag { get; }

        public NullableContextAttribute(byte b)
        {
            Flag = b;
        }
    }
}

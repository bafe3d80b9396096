/*
 * Declares an internal, non-inherited attribute, at most one per target, that holds nullability
 * flags as bytes. The single-byte constructor wraps its value in a one-element array; the array
 * constructor stores the given array as is.
 */
namespace System.Runtime.CompilerServices {
    using System;

    [global::System.AttributeUsage(
    AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.GenericParameter | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue,
    AllowMultiple = false,
    Inherited = false)]
    internal sealed class NullableAttribute : Attribute {
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte b) { NullableFlags = new byte[] { b }; }
        public NullableAttribute(byte[] b) { NullableFlags = b; }
    }// class : global::System.Attribute 
}// namespace

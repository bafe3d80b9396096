/*
 * Declares two internal attributes that carry nullability metadata as bytes. NullableAttribute
 * holds an array of flags, and NullableContextAttribute holds a single flag.
 */
#nullable enable

namespace System.Runtime.CompilerServices;

/// <summary>
/// Only one may be applied per target, and it is not inherited.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
internal sealed class NullableAttribute : Attribute
{
    public readonly byte[] NullableFlags;

    /// <summary>
    /// The single-byte form wraps the value in a one-element array, so NullableFlags is read the
    /// same way as with the array form.
    /// </summary>
    public NullableAttribute(byte e) { NullableFlags = new byte[] { e }; }
    /// <summary>
    /// Stores the given array as is, without copying.
    /// </summary>
    public NullableAttribute(byte[] e) { NullableFlags = e; }
}

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
internal sealed class NullableContextAttribute : Attribute
{
    public byte Flag { get; }
    /// <summary>
    /// Flag is set only here, because the property has no setter.
    /// </summary>
    public NullableContextAttribute(byte e) { Flag = e; }
}

#nullable restore

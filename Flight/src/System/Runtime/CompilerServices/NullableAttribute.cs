/*
 * Defines an internal attribute holding nullability flags as bytes, for classes, members,
 * parameters, return values and generic parameters.
 */
namespace System.Runtime.CompilerServices
{
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [AttributeUsage(AttributeTargets.Class |
      AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event |
      AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter,
      AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        /// <summary>
        /// Wraps the single byte in a one-element array, so both constructors store an array.
        /// </summary>
        public NullableAttribute(byte a) { NullableFlags = new byte[] { a }; }
        public NullableAttribute(byte[] a) => NullableFlags = a;
    }
}

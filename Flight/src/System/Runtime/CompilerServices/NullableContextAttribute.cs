/*
 * Defines an internal attribute storing one byte flag on classes, structs, methods, interfaces or
 * delegates, once per target and not inherited.
 */
namespace System.Runtime.CompilerServices
{
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | 
        AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate,
    AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        public NullableContextAttribute(byte a) { Flag = a; }
    }
}

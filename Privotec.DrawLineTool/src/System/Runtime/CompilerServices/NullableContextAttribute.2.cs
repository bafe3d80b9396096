/*
 * Declares an internal attribute storing one nullability flag byte on classes, structs,
 * interfaces, delegates or methods, at most once per target and not inherited.
 */
namespace System.Runtime.CompilerServices {
    using System;

    [global::System.AttributeUsage(
    AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Struct,
    AllowMultiple = false,
    Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute {
        public readonly byte Flag;

        public NullableContextAttribute(byte b) {
          Flag = b;
        }

    }// class : global::System.Attribute 
}// namespace

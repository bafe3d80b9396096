/*
 * Declares an empty internal sealed marker attribute, EmbeddedAttribute.
 */
namespace Microsoft.CodeAnalysis
{
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    internal sealed class EmbeddedAttribute : global::System.Attribute { }
}

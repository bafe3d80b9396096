/*
 * Declares an empty, sealed attribute type with no members or usage rules.
 */
namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}

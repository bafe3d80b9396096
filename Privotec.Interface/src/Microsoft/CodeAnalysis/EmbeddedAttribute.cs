/*
 * Declares an empty, sealed attribute visible only inside its assembly.
 */
using System;

namespace Microsoft.CodeAnalysis;

internal sealed class EmbeddedAttribute : Attribute
{
}

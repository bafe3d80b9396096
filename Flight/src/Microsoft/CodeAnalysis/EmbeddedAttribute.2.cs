/*
 * Declares an empty internal sealed attribute that carries no data.
 */
using System;

namespace Microsoft.CodeAnalysis;

internal sealed class EmbeddedAttribute : Attribute
{
}

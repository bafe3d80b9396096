/*
 * Exposes a read-only cache mapping each security to its field values.
 */
using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface.PaintGridInterface;

public interface ISecurityDataCacheGettable
{
    Dictionary<Security, Dictionary<Field, object>> SecurityFieldDataCache { get; }
}

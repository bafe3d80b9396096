/*
 * Exposes a concurrent registry of grid functions keyed by component type, one per key.
 */
using System.Collections.Concurrent;

namespace Privotec.Interface.PaintGridInterface;

public interface ISecurityGridFunGettable
{
    ConcurrentDictionary<PaintGridComponentType, IPaintGridFunction> PaintGridComponentDic { get; set; }
}

/*
 * Exposes a data-less PositionChanged event and a single bool setter, SetAsynctoSelf.
 */
using System;

namespace Privotec.Interface.Rpc
{
    public interface IPositionStockRpcService
    {
        event Action PositionChanged;
        void SetAsynctoSelf(bool value);
    }
}

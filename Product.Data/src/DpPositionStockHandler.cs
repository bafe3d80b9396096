/*
 * Relays position-change notifications from the shared NewProtocol.PositionStock instance through
 * two service interfaces. Construction order matters, because each wrapper binds to whatever
 * instance NewProtocol.PositionStock holds when it is built.
 */
using System;
using Flight.Base;
using Privotec.Core;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Jalsavan.Sdk;

namespace Product.Data
{
    public class DpPositionStockHandler : IPositionStock
    {
        public DpPositionStockHandler()
        {
            // This replaces the shared instance. Any handler that subscribed to the previous
            // instance, such as an earlier DpPositionStockRpcHandler, stays attached to that old
            // object.
            NewProtocol.PositionStock = new PositionStock();
            NewProtocol.PositionStock.PositionChanged += PositionStock_PositionChanged;
        }

        private void PositionStock_PositionChanged()
        {
            PositionChanged?.Invoke();
        }

        public bool Contains(Security security)
        {
           return NewProtocol.PositionStock.Contains(security);
        }

        public void SetAsynctoSelf(bool value)
        {
            NewProtocol.PositionStock.SetAsynctoSelf(value);
        }

        public event Action PositionChanged;
    }

    public class DpPositionStockRpcHandler : IPositionStockRpcService
    {
        public event Action PositionChanged;

        public void SetAsynctoSelf(bool value)
        {
            NewProtocol.PositionStock.SetAsynctoSelf(value);
        }

        public DpPositionStockRpcHandler()
        {
            // NewProtocol.PositionStock must already be set here; otherwise this subscription
            // throws a NullReferenceException.
            NewProtocol.PositionStock.PositionChanged += OnPositionChanged;
        }

        private void OnPositionChanged()
        {
            PositionChanged?.Invoke();
        }
    }
}

using Jalsavan.Sdk;
using Privotec.Core;
using Privotec.Interface.Rpc;

namespace Product.FuturePro
{
    /// <summary>
    /// The held-position securities in a window process: the data process keeps them and says
    /// when they change; membership is read from this process's NewProtocol.PositionStock where
    /// one is set.
    /// </summary>
    public class BpPositionStockHandler : IPositionStock
    {
        private readonly IPositionStockRpcService _remote = DataProcessService.Get<IPositionStockRpcService>();

        public event Action PositionChanged { add => _remote.PositionChanged += value; remove => _remote.PositionChanged -= value; }

        public bool Contains(Security security) => NewProtocol.PositionStock != null && NewProtocol.PositionStock != this && NewProtocol.PositionStock.Contains(security);

        public void SetAsynctoSelf(bool value) => _remote.SetAsynctoSelf(value);
    }
}

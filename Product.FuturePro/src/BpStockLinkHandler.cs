using Privotec.Interface.Rpc;

namespace Product.FuturePro
{
    /// <summary>Linked securities in a window process: read from the data process, cached until a refresh is asked for.</summary>
    public class BpStockLinkHandler : IStockLinkService
    {
        private readonly IStockLinkService _remote = DataProcessService.Get<IStockLinkService>();

        private StockLinkSnapshot _snapshot;

        public async Task<StockLinkSnapshot> GetStockLinkSnapshot(bool refresh)
        {
            if (_snapshot == null || refresh)
                _snapshot = await _remote.GetStockLinkSnapshot(refresh).ConfigureAwait(false);
            return _snapshot;
        }
    }
}

using Privotec.Interface.Rpc;

namespace Product.FuturePro
{
    /// <summary>The market ini of a window process: read once from the data process, then cached.</summary>
    public class BpMarketIniHandler : IMarketIniService
    {
        private readonly IMarketIniService _remote = DataProcessService.Get<IMarketIniService>();

        private MarketIniSnapshot _snapshot;

        public async Task<MarketIniSnapshot> GetMarketIniSnapshot()
        {
            var snapshot = _snapshot;
            if (snapshot?.MarketIniContent == null)
                _snapshot = snapshot = await _remote.GetMarketIniSnapshot().ConfigureAwait(false);
            return snapshot;
        }
    }
}

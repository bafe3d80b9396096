using Jalsavan.Sdk;
using Privotec.Interface.Rpc;
using Privotec.Util;

namespace Privotec.Sdk
{
    /// <summary>
    /// The linked contracts (the stock-link table) of this process, loaded once from the data
    /// process's IStockLinkService when first asked for (platform type of Privotec.Sdk, built in
    /// Jalsavan.Sdk beside AppService).
    /// </summary>
    public class StockLinkClass
    {
        public static readonly StockLinkClass instance = new StockLinkClass();

        public static StockLinkClass GetInstance() => instance;

        /// <summary>The table as the data process served it; null until loaded.</summary>
        public Task<StockLinkSnapshot> Snapshot { get; }

        private StockLinkClass()
        {
            Snapshot = Task.Run(async () =>
            {
                try
                {
                    return await AppService.GetService<IStockLinkService>().GetStockLinkSnapshot(false).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    LogHelper.Quote.LogError("StockLinkClass: " + ex.Message);
                    return null;
                }
            });
        }
    }
}

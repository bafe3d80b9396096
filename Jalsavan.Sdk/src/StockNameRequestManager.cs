using Privotec.Core;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// The security-name tables Product.IntelligenceTrade's start requests for its markets: each market's real-time,
    /// history and base tables from the quote server (DataCenterWrap.RequestMarketStockNames), kept
    /// by market.
    /// </summary>
    public class StockNameRequestManager
    {
        public static StockNameRequestManager Instance { get; } = new StockNameRequestManager();

        private readonly ConcurrentDictionary<Market, StockNameData[]> _tables = new ConcurrentDictionary<Market, StockNameData[]>();

        public async Task InitStockName(List<Market> markets)
        {
            foreach (var market in markets)
            {
                try
                {
                    var tables = await DataCenterWrap.RequestMarketStockNames(market);
                    if (tables != null)
                    {
                        _tables[market] = tables;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Quote.LogError($"StockNameRequestManager: names of {market} not read: {ex.Message}");
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Jalsavan.Sdk;
using Privotec.Core;
using Privotec.Util;

namespace Privotec.Sdk
{
    /// <summary>
    /// The contracts of the CME real-time markets (UCTF, UCXF, UMEF, UNXF) by code, from the code
    /// database, so a watch-list entry kept under the old foreign-futures market finds its market
    /// (built in Jalsavan.Sdk, where the code database is). Empty while the database is not there.
    /// </summary>
    public class CMERealtimeSecurity
    {
        private static readonly string[] RealtimeMarkets = { "UCTF", "UCXF", "UMEF", "UNXF" };

        public static CMERealtimeSecurity Instance { get; } = new CMERealtimeSecurity();

        public Dictionary<string, Market> DicCodeMarket { get; } = new Dictionary<string, Market>();

        private CMERealtimeSecurity()
        {
            try
            {
                foreach (var model in CodeDB.QueryByMarketCodes(RealtimeMarkets.ToList()))
                {
                    DicCodeMarket[model.Code] = Market.Parse(model.MarketCode);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("CMERealtimeSecurity: code database not read: " + ex.Message);
            }
        }
    }
}

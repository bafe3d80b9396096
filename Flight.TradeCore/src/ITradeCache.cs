/*
 * Shared contract lookup by string key, plus a flag telling whether the lookup has been filled.
 */
using System.Collections.Generic;

namespace Flight.TradeCore
{
    public interface ITradeCache
    {
        Dictionary<string, Flight.Base.ContractInfo> ContractDict { get; set; }

        bool IsInitContractInfos { get; set; }
    }
}

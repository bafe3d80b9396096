using System.Collections.Generic;
using Flight.Base;

namespace Flight.TradeCore
{
    /// <summary>
    /// An adapter that keeps the commission rates it has queried and answers from that cache.
    /// </summary>
    public interface IContractCommision
    {
        List<ContractCommision> GetCacheCommision(GetContractCommisionArg arg);
    }
}

/*
 * Answers per-account feature checks for conditional orders: stop orders, reverse, reposition,
 * option, serial option, MA futures and auto-stop. SupportCreate is overloaded for an order info
 * or a bare symbol. SupportCondition asks asynchronously, given company and counter, for a string
 * list. Two getters list the supporting accounts and per-account condition entries in a
 * ConcurrentDictionary.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flight.Base;

namespace Privotec.Interface
{
    /// <summary>
    /// 条件单功能开关服务
    /// </summary>
    public interface IConditionSwitchService
    {
        bool CanUseStopOrder(BrokerAccount account);

        bool SupportCondiOrder(BrokerAccount account);

        Task<ResultInfo<List<string>>> SupportCondition(ICompany company, Counter counter, BrokerAccount account);

        bool SupportReverseCondiOrder(BrokerAccount account);

        bool SupportReposition(BrokerAccount account);

        bool SupportOption(BrokerAccount account);

        bool SupportSerialOption(BrokerAccount account);

        bool SupportMaFutures(BrokerAccount account);

        bool SupportCreate(BrokerAccount account, CondiOrderInfo order);

        bool SupportCreate(BrokerAccount account, string symbol);

        bool SupportAutoStop(BrokerAccount account);

        List<BrokerAccount> GetSupportCondiOrders();

        ConcurrentDictionary<BrokerAccount, List<ConditionEntry>> GetConditionEntries();
    }
}

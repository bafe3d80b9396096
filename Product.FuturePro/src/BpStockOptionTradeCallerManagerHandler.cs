/*
 * Splits the stock-option trade-caller registry: account, counter and main-trader calls and both
 * events go to the data process proxy, while ITradeCaller objects sit in a local dictionary keyed
 * by BrokerAccount. Get reads only that dictionary, whereas GetTradeCallersCount and
 * ExistTradeCallers answer from the data process's state.
 */
using System.Collections.Concurrent;
using Flight.Base;
using Privotec.Interface;

namespace Product.FuturePro
{
    /// <summary>
    /// The stock option trade-caller registry in a window process: account state from the data
    /// process, this process's trade callers kept here by account.
    /// </summary>
    public class BpStockOptionTradeCallerManagerHandler : IStockOptionTradeCallerManagerService
    {
        private readonly IStockOptionTradeCallerManagerService _remote = DataProcessService.Get<IStockOptionTradeCallerManagerService>();

        /// <summary>
        /// Keys rely on BrokerAccount equality; a second caller for an equal account replaces the
        /// first.
        /// </summary>
        private readonly ConcurrentDictionary<BrokerAccount, ITradeCaller> _tradeCallers = new ConcurrentDictionary<BrokerAccount, ITradeCaller>();

        public event Action<BrokerAccount> StockOptionMainTraderChanged { add => _remote.StockOptionMainTraderChanged += value; remove => _remote.StockOptionMainTraderChanged -= value; }

        public event Action<BrokerAccount, bool> StockOptionTraderChanged { add => _remote.StockOptionTraderChanged += value; remove => _remote.StockOptionTraderChanged -= value; }

        public BrokerAccount GetStockBrokerAccount(BrokerAccount brokerAccount) => _remote.GetStockBrokerAccount(brokerAccount);

        public int GetTradeCallersCount() => _remote.GetTradeCallersCount();

        public Counter GetCurrentCounter() => _remote.GetCurrentCounter();

        public void RemoveAllMainTradeCaller() => _remote.RemoveAllMainTradeCaller();

        public void RemoveStockLink(BrokerAccount account) => _remote.RemoveStockLink(account);

        public bool RemoveTradeCaller(BrokerAccount account, UseTraderMember member, bool disposeImmediately = false)
        {
            // The local entry is removed first, whatever the remote answers; the returned bool is
            // the data process's.
            _tradeCallers.TryRemove(account, out _);
            return _remote.RemoveTradeCaller(account, member, disposeImmediately);
        }

        public BrokerAccount GetMainBrokerAccount() => _remote.GetMainBrokerAccount();

        public ITradeCaller Get(BrokerAccount account, UseTraderMember useTraderMember)
        {
            var caller = Get(account);
            // Example: asking for All returns any stored caller; a caller with null UseMembers
            // matches every member; otherwise the member must be in UseMembers, else null.
            return caller != null && (useTraderMember == UseTraderMember.All || caller.UseMembers == null || caller.UseMembers.Contains(useTraderMember)) ? caller : null;
        }

        /// <summary>
        /// A null account returns null before the lookup, since ConcurrentDictionary rejects null
        /// keys.
        /// </summary>
        public ITradeCaller Get(BrokerAccount account) => account != null && _tradeCallers.TryGetValue(account, out var caller) ? caller : null;

        public ResultInfo AddTradeCaller(ITradeCaller trade)
        {
            // A null caller or one without an account is refused with code -1 and nothing is
            // stored; otherwise the result is code 0.
            if (trade?.BrokerAccount == null)
            {
                return new ResultInfo(-1, "no account");
            }
            _tradeCallers[trade.BrokerAccount] = trade;
            return new ResultInfo(0, "ok");
        }

        public void SetMainAccount(BrokerAccount account, bool isRefreshData = false) => _remote.SetMainAccount(account, isRefreshData);

        public bool ExistTradeCallers(BrokerAccount account, UseTraderMember useTraderMember = UseTraderMember.All) => _remote.ExistTradeCallers(account, useTraderMember);
    }
}

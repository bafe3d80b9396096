/*
 * Answers trade-caller queries from two places: main-account, count and existence calls and both
 * events go to the data process proxy, while Get and AddTradeCaller use only the local dictionary
 * of ITradeCaller objects. RemoveTradeCaller touches both, local first.
 */
using System.Collections.Concurrent;
using Flight.Base;
using Privotec.Interface;

namespace Product.FuturePro
{
    /// <summary>
    /// The trade-caller registry in a window process. The main account and the accounts that are
    /// connected live in the data process and are asked there; the trade callers themselves are
    /// objects of this process and are kept here, by account.
    /// </summary>
    public class BpTradeCallerManagerHandler : ITradeCallerManagerService
    {
        private readonly ITradeCallerManagerService _remote = DataProcessService.Get<ITradeCallerManagerService>();

        /// <summary>
        /// Keyed by BrokerAccount equality; AddTradeCaller overwrites an existing entry for an
        /// equal account.
        /// </summary>
        private readonly ConcurrentDictionary<BrokerAccount, ITradeCaller> _tradeCallers = new ConcurrentDictionary<BrokerAccount, ITradeCaller>();

        public event Action<BrokerAccount> MainTraderChanged { add => _remote.MainTraderChanged += value; remove => _remote.MainTraderChanged -= value; }

        public event Action<BrokerAccount, bool> TraderChanged { add => _remote.TraderChanged += value; remove => _remote.TraderChanged -= value; }

        public int GetTradeCallersCount() => _remote.GetTradeCallersCount();

        public BrokerAccount GetMainBrokerAccount() => _remote.GetMainBrokerAccount();

        public BrokerAccount GetMainBrokerAccount(BrokerAccount account) => _remote.GetMainBrokerAccount(account);

        public void SetMainAccount(BrokerAccount account, bool isRefreshData = false) => _remote.SetMainAccount(account, isRefreshData);

        public List<BrokerAccount> GetMainBrokerAccounts() => _remote.GetMainBrokerAccounts();

        public bool ExistTradeCallers(BrokerAccount account, UseTraderMember useTraderMember = UseTraderMember.All) => _remote.ExistTradeCallers(account, useTraderMember);

        public void RemoveAllMainTradeCaller() => _remote.RemoveAllMainTradeCaller();

        public bool RemoveTradeCaller(BrokerAccount account, UseTraderMember member, bool disposeImmediately = false)
        {
            // The local entry is removed whether or not the remote removal succeeds, and the
            // remote's bool is returned.
            _tradeCallers.TryRemove(account, out _);
            return _remote.RemoveTradeCaller(account, member, disposeImmediately);
        }

        /// <summary>
        /// Null accounts short-circuit to null, since ConcurrentDictionary throws on a null key.
        /// </summary>
        public ITradeCaller Get(BrokerAccount account) => account != null && _tradeCallers.TryGetValue(account, out var caller) ? caller : null;

        public ITradeCaller Get(BrokerAccount account, UseTraderMember useTraderMember)
        {
            var caller = Get(account);
            // Example: member All returns the stored caller as is; a caller whose UseMembers is
            // null matches any member; otherwise a member missing from UseMembers gives null.
            return caller != null && (useTraderMember == UseTraderMember.All || caller.UseMembers == null || caller.UseMembers.Contains(useTraderMember)) ? caller : null;
        }

        public ResultInfo AddTradeCaller(ITradeCaller trade)
        {
            // Callers without an account get code -1 and are not stored; a stored caller gets code
            // 0.
            if (trade?.BrokerAccount == null)
            {
                return new ResultInfo(-1, "no account");
            }
            _tradeCallers[trade.BrokerAccount] = trade;
            return new ResultInfo(0, "ok");
        }
    }
}

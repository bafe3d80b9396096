/*
 * Keeps an ordered list of main broker accounts in which the most recently set account is the main
 * one. It holds no trade callers: both Get overloads return null, and AddTradeCaller fails with
 * code -1. Only SetMainAccount raises an event. Removal and clearing change the list silently, and
 * TraderChanged is never raised here.
 */
using Flight.Base;
using Privotec.Interface;

namespace FutureProDataProcess
{
    /// <summary>The data process's main-account registry: setting a main account raises MainTraderChanged.</summary>
    public class TradeCallerManagerService : ITradeCallerManagerService
    {
        private readonly List<BrokerAccount> _mainAccounts = new List<BrokerAccount>();

        public event Action<BrokerAccount> MainTraderChanged;

        public event Action<BrokerAccount, bool> TraderChanged;

        public int GetTradeCallersCount() => _mainAccounts.Count;

        /// <summary>
        /// This is the last account set, because SetMainAccount moves an account to the end. It
        /// returns null when the list is empty.
        /// </summary>
        public BrokerAccount GetMainBrokerAccount() => _mainAccounts.LastOrDefault();

        /// <summary>
        /// Returns the stored instance that Equals the argument, which may differ from the argument
        /// itself, or null if there is none.
        /// </summary>
        public BrokerAccount GetMainBrokerAccount(BrokerAccount account) => _mainAccounts.FirstOrDefault(a => a.Equals(account));

        public void SetMainAccount(BrokerAccount account, bool isRefreshData = false)
        {
            // Removing before adding keeps each account once. Setting A, B, then A again leaves
            // [B, A], with A as the main account.
            _mainAccounts.Remove(account);
            _mainAccounts.Add(account);
            MainTraderChanged?.Invoke(account);
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the registry through it.
        /// </summary>
        public List<BrokerAccount> GetMainBrokerAccounts() => _mainAccounts.ToList();

        public bool ExistTradeCallers(BrokerAccount account, UseTraderMember useTraderMember = UseTraderMember.All) => _mainAccounts.Contains(account);

        public void RemoveAllMainTradeCaller() => _mainAccounts.Clear();

        public bool RemoveTradeCaller(BrokerAccount account, UseTraderMember member, bool disposeImmediately = false) => _mainAccounts.Remove(account);

        public ITradeCaller Get(BrokerAccount account) => null;

        public ITradeCaller Get(BrokerAccount account, UseTraderMember useTraderMember) => null;

        public ResultInfo AddTradeCaller(ITradeCaller trade) => new ResultInfo(-1, "no trade callers here");
    }
}

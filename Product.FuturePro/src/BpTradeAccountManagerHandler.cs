/*
 * Forwards each account query and edit unchanged to an ITradeAccountService proxy taken from
 * DataProcessService when the instance is built, holding no state of its own; each ResultInfo,
 * list and account returned is the data process's answer, and both event registrations attach
 * straight to the proxy.
 */
using Flight.Base;
using Privotec.Interface;

namespace Product.FuturePro
{
    /// <summary>
    /// The trade accounts in a window process: the data process's ITradeAccountService answers;
    /// its change notices come over the channel to the subscribers here.
    /// </summary>
    public class BpTradeAccountManagerHandler : ITradeAccountService
    {
        private readonly ITradeAccountService _remote = DataProcessService.Get<ITradeAccountService>();

        /// <summary>
        /// Handlers are added to and removed from the proxy itself, so removal needs the same
        /// delegate that was added.
        /// </summary>
        public event Action<TradeAccount, MutliTradeAccountOperate> AccountChanged { add => _remote.AccountChanged += value; remove => _remote.AccountChanged -= value; }

        public event Action<BrokerAccount, string, string> AccountGroupChanged { add => _remote.AccountGroupChanged += value; remove => _remote.AccountGroupChanged -= value; }

        public string GetAccountName(BrokerAccount brokerAccount) => _remote.GetAccountName(brokerAccount);

        public string GetFullAccountName(BrokerAccount brokerAccount) => _remote.GetFullAccountName(brokerAccount);

        public TradeAccount GetAccount(BrokerAccount brokerAccount) => _remote.GetAccount(brokerAccount);

        /// <summary>
        /// Two overloads select by TradeGroup or by group id; defaults such as an empty id and a
        /// null isChecked are passed on as given, leaving any filtering to the data process.
        /// </summary>
        public List<TradeAccount> GetAccounts(TradeGroup group, bool? isChecked = null, bool sortDefault = true) => _remote.GetAccounts(group, isChecked, sortDefault);

        public List<TradeAccount> GetAccounts(string groupID = "", bool? isChecked = null, bool sortDefault = true) => _remote.GetAccounts(groupID, isChecked, sortDefault);

        public ResultInfo AddAccount(TradeAccount account) => _remote.AddAccount(account);

        /// <summary>
        /// All listed accounts go in one remote call, with one ResultInfo back.
        /// </summary>
        public ResultInfo SetAccountIsAvailable(List<BrokerAccount> account, bool isAvailable) => _remote.SetAccountIsAvailable(account, isAvailable);

        public ResultInfo SetAccountUserOrderShare(BrokerAccount account, int orderShare) => _remote.SetAccountUserOrderShare(account, orderShare);

        public ResultInfo SetAccountUserOrderMultiple(BrokerAccount account, decimal orderMultiple) => _remote.SetAccountUserOrderMultiple(account, orderMultiple);

        public ResultInfo SetAccountUserName(BrokerAccount account, string UserName) => _remote.SetAccountUserName(account, UserName);

        public ResultInfo SetAccountApi(BrokerAccount account, int apiID) => _remote.SetAccountApi(account, apiID);

        /// <summary>
        /// SetAccountApi and SetAccountCounter both carry an api id; this variant sends the counter
        /// id and api id together in one call.
        /// </summary>
        public ResultInfo SetAccountCounter(BrokerAccount account, int counterID, int apiID) => _remote.SetAccountCounter(account, counterID, apiID);

        public ResultInfo SetAccounPassword(BrokerAccount account, string password) => _remote.SetAccounPassword(account, password);

        public ResultInfo Remove(TradeAccount account) => _remote.Remove(account);

        public ResultInfo SetAccountGroup(BrokerAccount account, string groupID) => _remote.SetAccountGroup(account, groupID);

        /// <summary>
        /// The bool is returned exactly as the data process gives it.
        /// </summary>
        public bool UpTop(BrokerAccount account) => _remote.UpTop(account);

        public void RemoveAccountsGroup(string groupID) => _remote.RemoveAccountsGroup(groupID);

        /// <summary>
        /// When no member is given, the default All is sent.
        /// </summary>
        public bool GetLoginStatus(BrokerAccount brokerAccount, UseTraderMember useTraderMember = UseTraderMember.All) => _remote.GetLoginStatus(brokerAccount, useTraderMember);
    }
}

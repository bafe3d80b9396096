/*
 * Logs in a batch of broker accounts through ITradeLoginService and reports when the whole batch
 * has finished. LoginAccounts skips accounts that already have a trade caller and pads certain
 * account IDs. For batches of more than one account it preloads variety and contract data, then
 * runs the logins with at most three at a time. _waitingAccounts holds the accounts still pending
 * and _failedLoginAccounts holds the error for each failed account. An account leaves the pending
 * list when its attempt fails in LoginAccounts, or when the service raises LoginSucceed or Inited
 * for it. When the pending list empties, LoginComplete fires once per batch, guarded by
 * IsComplete, and is passed the failure map. The constructor subscribes to the service events and
 * Dispose unsubscribes them.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk.Business;

using Privotec.Api.Quotes;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.UI;

using System.Threading.Tasks;

using Jalsavan.Sdk;

using static Jalsavan.Sdk.NewProtocol;

namespace Flight.Product.MultiTrade
{
    public class TradeLoginManager : IDisposable
    {
        /// <summary>
        /// The lock is static, so all instances share it, even though the lists it guards belong to
        /// each instance.
        /// </summary>
        private static object _objLock = new object();

        private List<BrokerAccount> _waitingAccounts = new();

        /// <summary>
        /// This same dictionary instance is passed to LoginComplete, and the next LoginAccounts
        /// call clears it.
        /// </summary>
        private Dictionary<BrokerAccount, string> _failedLoginAccounts = new();

        /// <summary>
        /// Reset to false at the start of each batch; it stops the three completion paths from
        /// raising LoginComplete more than once.
        /// </summary>
        private bool IsComplete = false;

        #region 事件

        /// <summary>
        /// 登录完成事件
        /// </summary>
        public event Action<Dictionary<BrokerAccount, string>> LoginComplete;

        /// <summary>
        /// 正在登录事件
        /// </summary>
        public event Action<BrokerAccount> LoggingIn;

        #endregion 事件

        /// <summary>
        /// 登录成功
        /// </summary>
        public event Action<BrokerAccount> LoginSuccess;

        /// <summary>
        /// 账户登录失败
        /// </summary>
        public event Action<BrokerAccount, string> AccountLoginFailed;

        /// <summary>
        /// 构造
        /// </summary>
        public TradeLoginManager()
        {
            AppService.GetService<ITradeLoginService>().Inited += Login_Inited;
            AppService.GetService<ITradeLoginService>().LoginSucceed += Login_LoginSucceed;
        }

        /// <summary>
        /// Returns false if verification fails or every given account already has a trade caller.
        /// Returns true once every login attempt has finished.
        /// </summary>
        public async Task<bool> LoginAccounts(List<BrokerAccount> accounts, bool addAccount = false, bool needVerification = true)
        {
            if (needVerification && !TradeLockHelper.FirstLoginVerification()) return false;

            _waitingAccounts.Clear();
            _failedLoginAccounts.Clear();

            // Company data is loaded on demand because CompanyCollection.GetCounter is used below
            // for multi-account batches.
            if (CompanyCollection.Companies == null)
            {
                await QuerySupport.InitCompany();
            }

            accounts?.ForEach(o =>
            {
                //兴证永续一的账户是写死了12位，帐号不足12位会导致SendOrder失败
                if (TradeHelper.IsXJYXone(o.CompanyID, o.CounterID))
                {
                    // Example: "12345" becomes "000000012345". This changes the caller's
                    // BrokerAccount objects in place.
                    o.AccountID = o.AccountID.PadLeft(12, '0');
                }
            });

            var loginTradeAccounts = new List<BrokerAccount>();
            //移除已经登录的帐号
            accounts?.ForEach(o => { if (!AppService.GetService<ITradeCallerManagerService>().ExistTradeCallers(o, UseTraderMember.Quote)) loginTradeAccounts.Add(o); });

            // Null input, an empty list or a list of accounts that are all already connected
            // returns false before any state changes except the cleared lists.
            if (loginTradeAccounts == null || loginTradeAccounts.Count == 0)
            {
                return false;
            }

            _waitingAccounts.AddRange(loginTradeAccounts);

            // Only batches of two or more accounts preload varieties and contract infos. The
            // arbitrage flag comes from the distinct counter types, and accounts whose counter is
            // not found are skipped.
            if (loginTradeAccounts.Count > 1)
            {
                List<CounterType> couterTypes = new List<CounterType>();
                loginTradeAccounts.ForEach(r =>
                {
                    Counter c = CompanyCollection.GetCounter(r);
                    if (c is not null && !couterTypes.Contains(c.CounterType))
                    {
                        couterTypes.Add(c.CounterType);
                    }
                });
                var supportArbitrage = TradeHelper.SupportArbitrage(couterTypes);

                await VarietyManager.InitVariety();
                // ConfigureAwait(false) lets the rest of this method, including the logins and the
                // events they raise, continue on a thread-pool thread.
                await QuerySupport.InitTradeContractInfos(true, supportArbitrage, true).ConfigureAwait(false);
            }

            int count = 0;
            IsComplete = false;
            Func<BrokerAccount, Task> login = async (account) =>
            {
                LoggingIn?.Invoke(account);
                var result = await AppService.GetService<ITradeLoginService>()!.BeginLoginWithRetry(account, UseTraderMember.Quote, addAccount);
                count++;
                // On failure the account is moved from pending to failed and AccountLoginFailed is
                // raised under the lock; its trader is then disposed outside the lock.
                if (result.IsError && account != null)
                {
                    lock (_objLock)
                    {
                        _waitingAccounts?.Remove(account);
                        _failedLoginAccounts[account] = result.ErrorMsg;
                        AccountLoginFailed?.Invoke(account, result.ErrorMsg);
                    }

                    AppService.GetService<ITradeLoginService>()!.DisposeTrader(account);
                }

                //登录成功的账户与失败的账户数量加起来=登录账户数量时再将完成回调出去
                if (count == loginTradeAccounts.Count && _waitingAccounts is { Count: 0 } && !IsComplete)
                {
                    IsComplete = true;
                    LoginComplete?.Invoke(_failedLoginAccounts);
                }
            };
            // At most three logins run at once; the call returns when all of them have finished.
            using var gate = new SemaphoreSlim(3);
            // Example: with 5 accounts, three logins start at once and each of the other two
            // starts when a slot is released.
            await Task.WhenAll(loginTradeAccounts.Select(async account =>
            {
                await gate.WaitAsync();
                try { await login(account); }
                finally { gate.Release(); }
            }));
            return true;
        }

        private void Login_LoginSucceed(BrokerAccount account)
        {
            lock (_objLock)
            {
                // LoginSuccess is raised for every success the service reports, whether or not the
                // account belongs to the current batch.
                if (_waitingAccounts.Contains(account))
                {
                    _waitingAccounts.Remove(account);
                }

                if (_waitingAccounts.Count == 0 && !IsComplete)
                {
                    IsComplete = true;
                    LoginComplete?.Invoke(_failedLoginAccounts);
                }
            }
            LoginSuccess?.Invoke(account);
        }

        private void Login_Inited(ResultInfo<BrokerAccount> result)
        {
            lock (_objLock)
            {
                // An error is recorded only for an account in the current batch, and the account
                // is removed from pending whether or not the result is an error.
                if (result.IsError && _waitingAccounts.Contains(result.Data))
                {
                    _failedLoginAccounts[result.Data] = result.ErrorMsg;

                    AccountLoginFailed?.Invoke(result.Data, result.ErrorMsg);
                }

                if (_waitingAccounts.Contains(result.Data))
                {
                    _waitingAccounts.Remove(result.Data);
                }

                if (_waitingAccounts.Count == 0 && !IsComplete)
                {
                    IsComplete = true;
                    LoginComplete?.Invoke(_failedLoginAccounts);
                }
            }
        }

        /// <summary>
        /// Unsubscribes from the service events added in the constructor; the handlers stay
        /// attached until this is called.
        /// </summary>
        public void Dispose()
        {
            AppService.GetService<ITradeLoginService>().Inited -= Login_Inited;
            AppService.GetService<ITradeLoginService>().LoginSucceed -= Login_LoginSucceed;
        }
    }
}

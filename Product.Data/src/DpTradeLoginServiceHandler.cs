/*
 * Keeps one ITradeCaller per BrokerAccount in a static concurrent map shared by every instance.
 * BeginLoginWithRetry builds a fresh LoginTrader for each call, relays its Inited and LoginSucceed
 * events through this handler, and stores the caller that the login returns. GetTradeCaller reads
 * that entry back, and DisposeTrader disposes and removes it. GetTradeCaller yields a caller for
 * an account only after a login for it has completed.
 */
using Privotec.Interface.Rpc;
using System.Collections.Concurrent;
using Privotec.Interface;
using Jalsavan.Sdk;
using Flight.Base;

namespace Product.Data;
internal class DpTradeLoginServiceHandler : ITradeLoginService
{
    #region 交易者登录
    /// <summary>
    /// Static, so every instance of the handler sees the same account-to-caller map.
    /// </summary>
    private static ConcurrentDictionary<BrokerAccount, ITradeCaller> _dicAccountTradeCaller = new ConcurrentDictionary<BrokerAccount, ITradeCaller>();
    public event Action<ResultInfo<BrokerAccount>> Inited;
    public event Action<BrokerAccount> LoginSucceed;

    public async Task<ResultInfo> BeginLoginWithRetry(BrokerAccount account, UseTraderMember userMember, bool checkAccess = true, bool isReTry = false)
    {
        // A null account returns error -1 without touching the map.
        if (account == null)
        {
            return new ResultInfo(-1, "parameter account is null");
        }
        // The company list is loaded lazily before the first login needs it.
        if (CompanyCollection.Companies is null)
        {
            await QuerySupport.InitCompany();
        }
        // A new LoginTrader per call, with its events wired to this handler's relays.
        LoginTrader loginTrader = new ();
        loginTrader.Inited += Login_Inited;
        loginTrader.LoginSucceed += Login_LoginSucceed;
        // The previous caller is removed from the map; it is disposed below only when the login
        // made a caller of its own in its place (a logged-in caller is handed back as it is).
        _dicAccountTradeCaller.TryRemove(account, out var oldService);
        var result = await loginTrader.BeginLoginWithRetry(account, userMember, checkAccess, isReTry);
        if (oldService != null && result.Data != null && oldService != result.Data)
        {
            oldService.Dispose();
        }
        // result.Data is stored even when it is null, so a failed login can leave a null entry
        // that GetTradeCaller then returns.
        _dicAccountTradeCaller[account] = result.Data;
        // Only the error number and message are returned; the caller itself is reachable only
        // through GetTradeCaller.
        return new ResultInfo(result.ErrorNo, result.ErrorMsg);
    }

    public void DisposeTrader(BrokerAccount account)
    {
        if (account == null)
        {
            return;
        }
        // Disposes first, then removes; nothing happens when the account has no entry.
        if (_dicAccountTradeCaller.TryGetValue(account, out var oldService))
        {
            oldService?.Dispose();
            _dicAccountTradeCaller.TryRemove(account, out var tradeCaller);
        }
    }
    private void Login_Inited(ResultInfo<BrokerAccount> info)
    {
        Inited?.Invoke(info);
    }

    private void Login_LoginSucceed(BrokerAccount caller)
    {
        LoginSucceed?.Invoke(caller);
    }
    #endregion

    /// <summary>
    /// Returns null for a null account, an unknown account, or a stored null entry.
    /// </summary>
    public ITradeCaller? GetTradeCaller(BrokerAccount account)
    {
        if (account == null)
        {
            return null;
        }
        _dicAccountTradeCaller.TryGetValue(account, out var tradeCaller);
        return tradeCaller;
    }
}

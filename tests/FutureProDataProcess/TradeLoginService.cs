using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Interface;
using Privotec.Interface.Rpc;

namespace FutureProDataProcess
{
    /// <summary>
    /// Product.Data's trade login service as the window process reaches it. Under Mono a login's last step
    /// stops in LoginTrader.InitCondition, which reads the WPF condition-address window, before the
    /// caller reaches its manager: an initialised caller is handed on there as that step does (a
    /// stock-option or stock account's to the stock-option manager) before Inited is passed on, once
    /// the login service holds it (it keeps it when the login call returns, which may come after Inited).
    /// </summary>
    public class TradeLoginService : ITradeLoginService
    {
        private readonly ITradeLoginService _login = (ITradeLoginService)AppService.ServiceProvider.GetService(typeof(ITradeLoginService));

        public TradeLoginService()
        {
            _login.Inited += inited => Task.Run(async () =>
            {
                for (int i = 0; i < 100 && !inited.IsError && !HandOn(_login.GetTradeCaller(inited.Data)); i++)
                    await Task.Delay(50);
                Inited?.Invoke(inited);
            });
            _login.LoginSucceed += account => LoginSucceed?.Invoke(account);
        }

        public event Action<ResultInfo<BrokerAccount>> Inited;

        public event Action<BrokerAccount> LoginSucceed;

        public Task<ResultInfo> BeginLoginWithRetry(BrokerAccount account, UseTraderMember userMember, bool checkAccess = true, bool isReTry = false) =>
            _login.BeginLoginWithRetry(account, userMember, checkAccess, isReTry);

        public void DisposeTrader(BrokerAccount account) => _login.DisposeTrader(account);

        public ITradeCaller GetTradeCaller(BrokerAccount account) => _login.GetTradeCaller(account);

        private static bool HandOn(ITradeCaller caller)
        {
            if (caller == null)
                return false;
            if (CompanyCollection.IsStockOptionOrStockAccount(caller.BrokerAccount))
                AppService.GetService<IStockOptionTradeCallerManagerService>().AddTradeCaller(caller);
            else
                AppService.GetService<ITradeCallerManagerService>().AddTradeCaller(caller);
            return true;
        }
    }
}

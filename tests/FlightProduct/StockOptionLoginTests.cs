using System;
using System.Threading.Tasks;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Tests.Jalsavan;
using Xunit;

namespace Tests.FlightProduct
{
    /// <summary>
    /// The stock-option login (StockOptionLoginWindow.ReqLoginHandle): the account logged in through
    /// Product.Data's trade login service with the window's arguments, on the stock-option counter (3) of the
    /// web stand-in's company list, whose front is the data process's CTP stand-in; once its caller
    /// is initialised, the window's login handler makes it the stock-option caller manager's main
    /// account. A wrong password is refused on the same login path as TradeAccountTests shows.
    /// (Under Mono the data process hands the caller on before it passes Inited on: see its TradeLoginService.)
    /// </summary>
    [Collection(AppServiceStart.Name)]
    public class StockOptionLoginTests
    {
        [Fact]
        public async Task AStockOptionAccountLogsInAndBecomesTheMainAccount()
        {
            var login = AppService.GetService<ITradeLoginService>();
            var stockOption = AppService.GetService<IStockOptionTradeCallerManagerService>();
            var account = new BrokerAccount { CompanyID = "C1", CounterID = 3, AccountID = "8801", Password = "111111" };
            var inited = new TaskCompletionSource<ResultInfo<BrokerAccount>>();
            Action<ResultInfo<BrokerAccount>> onInited = r => { if (r.Data == account) inited.TrySetResult(r); };
            login.Inited += onInited;
            try
            {
                var result = await login.BeginLoginWithRetry(account, UseTraderMember.Login, true, false);
                Assert.False(result.IsError, result.ErrorMsg);
                Assert.Same(inited.Task, await Task.WhenAny(inited.Task, Task.Delay(30000)));
                Assert.False(inited.Task.Result.IsError, inited.Task.Result.ErrorMsg);
            }
            finally
            {
                login.Inited -= onInited;
            }

            Assert.True(stockOption.ExistTradeCallers(account, UseTraderMember.Login));
            stockOption.SetMainAccount(account, false);
            Assert.Equal(account, stockOption.GetMainBrokerAccount());
        }
    }
}

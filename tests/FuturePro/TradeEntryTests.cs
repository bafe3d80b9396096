using System.Collections.Concurrent;
using Flight.API;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Interface.Rpc;
using Product.FuturePro;
using Tests.Jalsavan;
using Xunit;

namespace Tests.FuturePro
{
    /// <summary>
    /// A quote window's function key through the trade entries (TradeEntryServiceHandler, here in
    /// the window process, reading the login state and the order helper of the run's data process,
    /// where no stock-option account is logged in): the key's start type goes to the login, whose
    /// start the data process's order helper hands back (tests/FutureProDataProcess).
    /// </summary>
    [Collection(AppServiceStart.Name)]
    public class TradeEntryTests
    {
        [Fact]
        public void AFunctionKeysStartTypeGoesToTheLoginWhereNoAccountOfItsKindIsLoggedIn()
        {
            var helper = AppService.GetService<IFutureOrderHelperService>();
            var started = new BlockingCollection<(MsgType, string)>();
            Action<MsgType, string> onStart = (type, msg) => started.Add((type, msg));
            helper.ReciveFlightMsgAction += onStart;
            try
            {
                // The subscription is sent without waiting for its answer: the key is pressed until
                // a start comes back.
                var start = default((MsgType, string));
                bool got = false;
                for (int i = 0; i < 50 && !got; i++)
                {
                    new TradeEntryServiceHandler().OpenStockOptionFuncMenu(StartType.StockOptionTransfer, WindowType.StockOptionTranferAccount);
                    got = started.TryTake(out start, 100);
                }
                Assert.True(got);
                Assert.Equal((MsgType.StartStockOptionTradeMain, "LoginType=" + (int)StartType.StockOptionTransfer), start);
            }
            finally
            {
                helper.ReciveFlightMsgAction -= onStart;
            }
        }
    }
}

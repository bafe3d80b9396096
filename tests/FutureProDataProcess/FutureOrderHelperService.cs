using System.Reflection;
using Flight.Base;
using Privotec.Interface.Rpc;

namespace FutureProDataProcess
{
    /// <summary>
    /// Product.Data's FutureOrderHelper as the window process reaches it, but for the start of a
    /// stock-option login: under Mono LoginStockOption stops at the WPF dispatcher before it starts
    /// the trading module, so the start it would send it (StartStockOptionTradeMain, with the login's
    /// start type as LoginType) comes back through the helper's own message callback.
    /// </summary>
    public class FutureOrderHelperService : Product.Data.FutureOrderHelper, IFutureOrderHelperService
    {
        public new void LoginStockOption(StartType loginType, string msg = "") => Started(MsgType.StartStockOptionTradeMain, loginType);

        private void Started(MsgType start, StartType loginType) =>
            typeof(Product.Data.FutureOrderHelper).GetMethod("ReciveFlightMsg", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, new object[] { (int)start, "LoginType=" + (int)loginType });
    }
}

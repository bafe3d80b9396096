using System.Reflection;
using Flight.Base;
using Privotec.Interface.Rpc;

namespace FutureProDataProcess
{
    /// <summary>
    /// 013's FutureOrderHelper as the window process reaches it, but for the start of a login:
    /// under Mono LoginFuture and LoginStockOption stop at the WPF dispatcher before they start the
    /// trading module, so the start they would send it (StartTradeMain or StartStockOptionTradeMain,
    /// with the login's start type as LoginType) comes back through the helper's own message callback.
    /// </summary>
    public class FutureOrderHelperService : Product.Data.FutureOrderHelper, IFutureOrderHelperService
    {
        public new void LoginFuture(StartType loginType, string msg = "") => Started(MsgType.StartTradeMain, loginType);

        public new void LoginStockOption(StartType loginType, string msg = "") => Started(MsgType.StartStockOptionTradeMain, loginType);

        private void Started(MsgType start, StartType loginType) =>
            typeof(Product.Data.FutureOrderHelper).GetMethod("ReciveFlightMsg", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, new object[] { (int)start, "LoginType=" + (int)loginType });
    }
}

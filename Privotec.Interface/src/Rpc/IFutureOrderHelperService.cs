/*
 * Declares the bridge for futures and stock option trading. Events push positions, resting orders,
 * stop orders and condition orders out as typed lists, while the Recive methods take the same
 * kinds of data in as strings. Other methods show windows, log in, request data for a SecurityDto,
 * react to security and lock changes, and send messages by MsgType. Stock option members mirror
 * the futures ones for exit, login and main window.
 */
using Flight.Base;
using System;
using System.Collections.Generic;

namespace Privotec.Interface.Rpc
{
    public interface IFutureOrderHelperService
    {
        event Action OnTradeToolBarVisibleChanged;
        event Action ExitCurrentAccount;
        /// <summary>
        /// These notify events carry typed lists, whereas the Recive methods below take strings for
        /// the same kinds of data.
        /// </summary>
        event Action<List<FuturePosition>> PositionNotify;
        event Action<List<FutureRestingOrder>> RestingNotify;
        event Action<List<FutureStopOrder>> StopNotify;
        event Action<bool> EmbedNotify;
        event Action<List<FuturesConditionOrder>> ConditionLoadNotify;
        /// <summary>
        /// These three events carry an untyped object argument, unlike the typed events above.
        /// </summary>
        event Action<object> ConditionClearAllNotify;
        event Action<FuturesConditionOrder> ConditionSetNotify;
        event Action<object> ConditionEraserNotify;
        event Action<object> ConditionStatusCancelNotify;

        /// <summary>
        /// Carries a MsgType and a string, the same pair SendPrivotecMsgAsync takes.
        /// </summary>
        event Action<MsgType, string> ReciveFlightMsgAction;

        event Action StockOptionExitCurrentAccount;
        /// <summary>
        /// companyName defaults to null here but to an empty string in ShowStockOptionMainWindow.
        /// </summary>
        void ShowFuturewMainWindow(StartType startType, string companyName = null);

        void ShowMultiAccoutWindow();

        void WarnShowFutureWin(SecurityDto security);

        void ExcuteExitCurrentAccount();

        void ClosePriceOrder();

        /// <summary>
        /// msg defaults to an empty string, as in LoginStockOption.
        /// </summary>
        void LoginFuture(StartType loginType, string msg = "");

        /// <summary>
        /// The four Request methods take a SecurityDto and return void, so no data comes back from
        /// these calls themselves.
        /// </summary>
        void RequestPosition(SecurityDto security);

        void RequestOpenOrder(SecurityDto security);

        void RequestStopOrder(SecurityDto security);

        void RequestConditionOrder(SecurityDto security);

        void FutureEmbedChanged(bool embed);

        void SendFutureProcessStrMessage(SecurityDto security);

        void HandleSecurityChanged(SecurityDto security);

        /// <summary>
        /// The lock flag arrives as a string named isOpen, not a bool.
        /// </summary>
        void HandleTradeLockChanged(string isOpen);

        void ExcuteOnTradeToolBarVisibleChanged();

        /// <summary>
        /// Despite the Async suffix it returns void, so callers cannot await it.
        /// </summary>
        void SendPrivotecMsgAsync(MsgType msgType, string msg);

        /// <summary>
        /// 收到更新条件单
        /// </summary>
        /// <param name="conditionOrders"></param>
        /// <param name="foreceClear">清除所有条件单线</param>
        void ReciveConditionOrder(string conditionOrders, bool foreceClear = false);
        /// <summary>
        /// 收到更新委托
        /// </summary>
        /// <param name="openOrder"></param>
        void ReciveOpenOrder(string openOrder);

        /// <summary>
        /// 收到更新持仓
        /// </summary>
        /// <param name="positions"></param>
        void RecivePosition(string positions);

        /// <summary>
        /// 收到更新止损单
        /// </summary>
        /// <param name="stopOrder"></param>
        void ReciveStopOrder(string stopOrder, bool foreceExe = false);

        /// <summary>
        /// 收到条件单设置成功
        /// </summary>
        /// <param name="conditionOrders"></param>
        void ReciveConditionSet(string conditionOrders);

        /// <summary>
        /// 清除所有条件单线
        /// </summary>
        void ReciveConditionEraser();

        /// <summary>
        /// 取消条件线状态标记 
        /// </summary>
        void CancelConditionLineStatus();

        /// <summary>
        /// 清除所有条件单线
        /// </summary>
        void ClearAllConditionLines();

        /// <summary>
        /// Stock option counterpart of ExcuteExitCurrentAccount, next to the
        /// StockOptionExitCurrentAccount event.
        /// </summary>
        void StockOptionExcuteExitCurrentAccount();

        void LoginStockOption(StartType loginType, string msg = "");

        /// <summary>
        /// startType defaults to StartType.StockOption and companyName to empty, so a bare call
        /// needs no arguments.
        /// </summary>
        void ShowStockOptionMainWindow(StartType startType = StartType.StockOption, string companyName = "");
    }



}

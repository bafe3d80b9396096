/*
 * Keeps a registry of handlers for the trade caller returned by
 * StockOptionTradeCallerManager.Main, so they can be attached, detached and re-attached in bulk.
 * The Subscribe overloads, picked by the handler's parameter count, cast the delegate to the exact
 * signature of the chosen event, attach it to the current caller and append it to that event's
 * static list. The Remove overloads detach it and drop every copy from the list.
 * RemoveAllTraderCallerEvent and AddAllTraderCallerEvent replay the lists against whichever caller
 * is current, and ClearAllEvent detaches everything and then forgets it. All state is static and
 * shared by every user of the class, and no method touches a caller while Main is null.
 */
using Flight.Base;
using Flight.Sdk.CapturePackage;
using Flight.TradeCore;
using System;
using System.Collections.Generic;
using System.Linq;
using ResponseArg = Flight.Base.ResponseArg;

namespace Flight.TradeCenter
{
    public class StockOptionTradeCallerEventManager
    {
        /// <summary>
        /// Each list records, in subscription order and with duplicates kept, the handlers passed
        /// to Subscribe for one event. They are the only memory of what was attached, so the bulk
        /// detach and re-attach methods depend on them staying in step with Subscribe and Remove.
        /// </summary>
        static List<Action<BrokerAccount, OrderInfo>> _listOnOrderChanged = new List<Action<BrokerAccount, OrderInfo>>();
        static List<Action<BrokerAccount, TransactionInfo>> _listOnTransactionChanged = new List<Action<BrokerAccount, TransactionInfo>>();
        static List<Action<BrokerAccount, TradeErrorType, string>> _listOnError = new List<Action<BrokerAccount, TradeErrorType, string>>();
        static List<Action<BrokerAccount, bool>> _listHasInited = new List<Action<BrokerAccount, bool>>();
        static List<Action<BrokerAccount>> _listOnBankBrokerChanged = new List<Action<BrokerAccount>>();
        static List<Action<BrokerAccount, string>> _listOnConnected = new List<Action<BrokerAccount, string>>();
        static List<Action<BrokerAccount, string>> _listOnDisConnected = new List<Action<BrokerAccount, string>>();
        static List<Action<BrokerAccount, ExecOrderInfo>> _listOnExecOrderChanged = new List<Action<BrokerAccount, ExecOrderInfo>>();
        static List<Action<BrokerAccount, TradeMsg>> _listNotify = new List<Action<BrokerAccount, TradeMsg>>();
        /// <summary>
        /// Requested and Responsed handlers take only the request or response argument, with no
        /// BrokerAccount, so they are subscribed and removed through the one-parameter overloads.
        /// </summary>
        static List<Action<RequestArg>> _listRequested = new List<Action<RequestArg>>();
        static List<Action<ResponseArg>> _listResponsed = new List<Action<ResponseArg>>();
        /// <summary>
        /// Backs the CoverLockOrderChanged event, which callers select with
        /// TraderCallerEventType.CoverLock.
        /// </summary>
        static List<Action<BrokerAccount, CoverLockInfo>> _listCoverLockChanged = new List<Action<BrokerAccount, CoverLockInfo>>();

        /// <summary>
        /// Re-read from StockOptionTradeCallerManager.Main on every access, so each method works on
        /// whichever caller is Main at that moment. A handler attached to an earlier caller is
        /// detached only while that caller is still Main.
        /// </summary>
        static TradeCaller CurrentTradeCaller => StockOptionTradeCallerManager.Main;

        /// <summary>
        /// 移除所有交易事件
        /// </summary>
        public static void RemoveAllTraderCallerEvent()
        {
            // With no current caller, nothing is detached and the lists are left intact, so a
            // later AddAllTraderCallerEvent can still attach them.
            if (CurrentTradeCaller == null)
                return;
            // Each list entry is detached once, duplicates included, and the lists themselves are
            // kept. This is what lets AddAllTraderCallerEvent attach the same handlers again
            // afterwards. Example: a handler subscribed three times is stored three times and
            // detached three times here.
            _listOnOrderChanged.ForEach(o => CurrentTradeCaller.OnOrderChanged -= o);
            _listOnTransactionChanged.ForEach(o => CurrentTradeCaller.OnTransactionChanged -= o);
            _listOnError.ForEach(o => CurrentTradeCaller.OnError -= o);
            _listHasInited.ForEach(o => CurrentTradeCaller.HasInited -= o);
            _listOnBankBrokerChanged.ForEach(o => CurrentTradeCaller.OnBankBrokerChanged -= o);
            _listOnConnected.ForEach(o => CurrentTradeCaller.OnConnected -= o);
            _listOnDisConnected.ForEach(o => CurrentTradeCaller.OnDisConnected -= o);
            _listOnExecOrderChanged.ForEach(o => CurrentTradeCaller.OnExecOrderChanged -= o);
            _listNotify.ForEach(o => CurrentTradeCaller.Notify -= o);
            _listRequested.ForEach(o => CurrentTradeCaller.Requested -= o);
            _listResponsed.ForEach(o => CurrentTradeCaller.Responsed -= o);
            _listCoverLockChanged.ForEach(o => CurrentTradeCaller.CoverLockOrderChanged -= o);
        }

        /// <summary>
        /// 添加所有交易监听事件
        /// </summary>
        public static void AddAllTraderCallerEvent()
        {
            // Returning before the detach and re-attach means the lists are not replayed until
            // Main is set.
            if (CurrentTradeCaller == null)
                return;
            // Detaching first keeps each handler from ending up attached twice when this is called
            // again on the same caller. The detach runs once per list entry and the attach once
            // per distinct handler.
            RemoveAllTraderCallerEvent();
            // Distinct compares delegates by target and method, so repeated subscriptions of one
            // handler collapse to a single attachment. ToList is needed because ForEach is a List
            // method and Distinct returns a sequence.
            _listOnOrderChanged.Distinct().ToList().ForEach(o => CurrentTradeCaller.OnOrderChanged += o);
            _listOnTransactionChanged.Distinct().ToList().ForEach(o => CurrentTradeCaller.OnTransactionChanged += o);
            _listOnError.Distinct().ToList().ForEach(o => CurrentTradeCaller.OnError += o);
            _listHasInited.Distinct().ToList().ForEach(o => CurrentTradeCaller.HasInited += o);
            _listOnBankBrokerChanged.Distinct().ToList().ForEach(o => CurrentTradeCaller.OnBankBrokerChanged += o);
            _listOnConnected.Distinct().ToList().ForEach(o => CurrentTradeCaller.OnConnected += o);
            _listOnDisConnected.Distinct().ToList().ForEach(o => CurrentTradeCaller.OnDisConnected += o);
            _listOnExecOrderChanged.Distinct().ToList().ForEach(o => CurrentTradeCaller.OnExecOrderChanged += o);
            _listNotify.Distinct().ToList().ForEach(o => CurrentTradeCaller.Notify += o);
            _listRequested.Distinct().ToList().ForEach(o => CurrentTradeCaller.Requested += o);
            _listResponsed.Distinct().ToList().ForEach(o => CurrentTradeCaller.Responsed += o);
            _listCoverLockChanged.Distinct().ToList().ForEach(o => CurrentTradeCaller.CoverLockOrderChanged += o);
        }

        #region 事件订阅
        /// <summary>
        /// 订阅一个事件
        /// </summary>
        /// <typeparam name="T">回调方法的参数</typeparam>
        /// <param name="eventType">事件类型</param>
        /// <param name="action">回调方法</param>
        public static void SubscribeTraderCallerEvent<T>(TraderCallerEventType eventType, Action<T> action)
        {
            // If no caller exists yet, the handler is neither attached nor recorded. A
            // subscription made before Main is set is therefore lost and AddAllTraderCallerEvent
            // will not pick it up later.
            if (CurrentTradeCaller == null) return;
            // Event types with no case here are ignored without any signal to the caller.
            switch (eventType)
            {
                case TraderCallerEventType.OnBankBrokerChanged:
                    // The as cast gives null when the delegate does not fit the event's signature,
                    // and that null is still appended to the list below.
                    var onBankBrokerChangedHandler = action as Action<BrokerAccount>;
                    // Detaching just before attaching means a delegate already attached once stays
                    // attached once when it is subscribed again.
                    CurrentTradeCaller.OnBankBrokerChanged -= onBankBrokerChangedHandler;
                    CurrentTradeCaller.OnBankBrokerChanged += onBankBrokerChangedHandler;
                    // The list gains an entry on every call, even for a delegate already present.
                    // This is why the bulk attach uses Distinct and Remove drops every equal
                    // entry.
                    _listOnBankBrokerChanged.Add(onBankBrokerChangedHandler);
                    break;
                case TraderCallerEventType.Requested:
                    var requestedHandler = action as Action<RequestArg>;
                    CurrentTradeCaller.Requested -= requestedHandler;
                    CurrentTradeCaller.Requested += requestedHandler;
                    _listRequested.Add(requestedHandler);
                    break;
                case TraderCallerEventType.Responsed:
                    var responsedHandler = action as Action<ResponseArg>;
                    CurrentTradeCaller.Responsed += responsedHandler;
                    _listResponsed.Add(responsedHandler);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 订阅一个事件
        /// </summary>
        /// <typeparam name="T1">回调方法的参数</typeparam>
        /// <typeparam name="T2">回调方法的参数</typeparam>
        /// <param name="eventType">事件类型</param>
        /// <param name="action">回调方法</param>
        public static void SubscribeTraderCallerEvent<T1, T2>(TraderCallerEventType eventType, Action<T1, T2> action)
        {
            // Covers the events whose handlers take two arguments, almost all of them with the
            // BrokerAccount first.
            if (CurrentTradeCaller == null) return;
            switch (eventType)
            {
                case TraderCallerEventType.OnOrderChanged:
                    var onOrderChangedHandler = action as Action<BrokerAccount, OrderInfo>;
                    CurrentTradeCaller.OnOrderChanged -= onOrderChangedHandler;
                    CurrentTradeCaller.OnOrderChanged += onOrderChangedHandler;
                    _listOnOrderChanged.Add(onOrderChangedHandler);
                    break;
                case TraderCallerEventType.OnTransactionChanged:
                    var onTransactionChangedHandler = action as Action<BrokerAccount, TransactionInfo>;
                    CurrentTradeCaller.OnTransactionChanged -= onTransactionChangedHandler;
                    CurrentTradeCaller.OnTransactionChanged += onTransactionChangedHandler;
                    _listOnTransactionChanged.Add(onTransactionChangedHandler);
                    break;
                case TraderCallerEventType.HasInited:
                    var hasInitedHandler = action as Action<BrokerAccount, bool>;
                    CurrentTradeCaller.HasInited -= hasInitedHandler;
                    CurrentTradeCaller.HasInited += hasInitedHandler;
                    _listHasInited.Add(hasInitedHandler);
                    break;
                case TraderCallerEventType.OnConnected:
                    // OnConnected and OnDisConnected share the signature Action<BrokerAccount,
                    // string>. The same delegate can serve both, and eventType alone decides which
                    // event and list receive it.
                    var onConnectedHandler = action as Action<BrokerAccount, string>;
                    CurrentTradeCaller.OnConnected -= onConnectedHandler;
                    CurrentTradeCaller.OnConnected += onConnectedHandler;
                    _listOnConnected.Add(onConnectedHandler);
                    break;
                case TraderCallerEventType.OnDisConnected:
                    var onDisConnectedHandler = action as Action<BrokerAccount, string>;
                    CurrentTradeCaller.OnDisConnected -= onDisConnectedHandler;
                    CurrentTradeCaller.OnDisConnected += onDisConnectedHandler;
                    _listOnDisConnected.Add(onDisConnectedHandler);
                    break;
                case TraderCallerEventType.OnExecOrderChanged:
                    var onExecOrderChangedHandler = action as Action<BrokerAccount, ExecOrderInfo>;
                    CurrentTradeCaller.OnExecOrderChanged -= onExecOrderChangedHandler;
                    CurrentTradeCaller.OnExecOrderChanged += onExecOrderChangedHandler;
                    _listOnExecOrderChanged.Add(onExecOrderChangedHandler);
                    break;
                case TraderCallerEventType.Notify:
                    var notifyHandler = action as Action<BrokerAccount, TradeMsg>;
                    CurrentTradeCaller.Notify -= notifyHandler;
                    CurrentTradeCaller.Notify += notifyHandler;
                    _listNotify.Add(notifyHandler);
                    break;
                // The enum value CoverLock maps to the CoverLockOrderChanged event and to
                // _listCoverLockChanged.
                case TraderCallerEventType.CoverLock:
                    var coverLockOrderChangedHandler = action as Action<BrokerAccount, CoverLockInfo>;
                    CurrentTradeCaller.CoverLockOrderChanged -= coverLockOrderChangedHandler;
                    CurrentTradeCaller.CoverLockOrderChanged += coverLockOrderChangedHandler;
                    _listCoverLockChanged.Add(coverLockOrderChangedHandler);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 订阅一个事件
        /// </summary>
        /// <typeparam name="T1">回调方法的参数</typeparam>
        /// <typeparam name="T2">回调方法的参数</typeparam>
        /// <typeparam name="T3">回调方法的参数</typeparam>
        /// <param name="eventType">事件类型</param>
        /// <param name="action">回调方法</param>
        public static void SubscribeTraderCallerEvent<T1, T2, T3>(TraderCallerEventType eventType, Action<T1, T2, T3> action)
        {
            // Only OnError has a three-argument handler, so every other eventType passed here is
            // ignored.
            if (CurrentTradeCaller == null) return;
            if (eventType == TraderCallerEventType.OnError)
            {
                var onErrorHandler = action as Action<BrokerAccount, TradeErrorType, string>;
                CurrentTradeCaller.OnError -= onErrorHandler;
                CurrentTradeCaller.OnError += onErrorHandler;
                _listOnError.Add(onErrorHandler);
            }
        }
        #endregion

        #region 事件移除
        /// <summary>
        /// 移除交易事件
        /// </summary>
        /// <typeparam name="T">回调方法的参数</typeparam>
        /// <param name="eventType">事件类型</param>
        /// <param name="action">被移除的回调方法</param>
        public static void RemoveTraderCallerEvent<T>(TraderCallerEventType eventType, Action<T> action)
        {
            // Mirrors the one-argument Subscribe overload. Unknown event types fall to default and
            // change nothing.
            if (CurrentTradeCaller == null) return;
            switch (eventType)
            {
                case TraderCallerEventType.OnBankBrokerChanged:
                    var onBankBrokerChangedHandler = action as Action<BrokerAccount>;
                    CurrentTradeCaller.OnBankBrokerChanged -= onBankBrokerChangedHandler;
                    // The event loses one attachment while the list loses every equal entry.
                    // Example: subscribing the same handler twice leaves one attachment and two
                    // entries, and this call clears both.
                    Remove(_listOnBankBrokerChanged, onBankBrokerChangedHandler);
                    break;
                case TraderCallerEventType.Requested:
                    var requestedHandler = action as Action<RequestArg>;
                    CurrentTradeCaller.Requested -= requestedHandler;
                    Remove(_listRequested, requestedHandler);
                    break;
                case TraderCallerEventType.Responsed:
                    var responsedHandler = action as Action<ResponseArg>;
                    CurrentTradeCaller.Responsed -= responsedHandler;
                    Remove(_listResponsed, responsedHandler);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 移除交易事件
        /// </summary>
        /// <typeparam name="T1">回调方法的参数</typeparam>
        /// <typeparam name="T2">回调方法的参数</typeparam>
        /// <param name="eventType">事件类型</param>
        /// <param name="action">被移除的回调方法</param>
        public static void RemoveTraderCallerEvent<T1, T2>(TraderCallerEventType eventType, Action<T1, T2> action)
        {
            // Accepts every event type, but only the cases whose handler takes exactly two
            // parameters can produce a non-null delegate from the cast. Null casts reach Remove,
            // which skips them.
            if (CurrentTradeCaller == null) return;
            switch (eventType)
            {
                case TraderCallerEventType.OnOrderChanged:
                    var onOrderChangedHandler = action as Action<BrokerAccount, OrderInfo>;
                    CurrentTradeCaller.OnOrderChanged -= onOrderChangedHandler;
                    Remove(_listOnOrderChanged, onOrderChangedHandler);
                    break;
                case TraderCallerEventType.OnTransactionChanged:
                    var onTransactionChangedHandler = action as Action<BrokerAccount, TransactionInfo>;
                    CurrentTradeCaller.OnTransactionChanged -= onTransactionChangedHandler;
                    Remove(_listOnTransactionChanged, onTransactionChangedHandler);
                    break;
                // A two-parameter delegate cannot be the three-parameter OnError handler, so this
                // cast gives null and _listOnError is left unchanged. OnError handlers are removed
                // through the three-argument overload.
                case TraderCallerEventType.OnError:
                    var onErrorHandler = action as Action<BrokerAccount, TradeErrorType, string>;
                    CurrentTradeCaller.OnError -= onErrorHandler;
                    Remove(_listOnError, onErrorHandler);
                    break;
                case TraderCallerEventType.HasInited:
                    var hasInitedHandler = action as Action<BrokerAccount, bool>;
                    CurrentTradeCaller.HasInited -= hasInitedHandler;
                    Remove(_listHasInited, hasInitedHandler);
                    break;
                // As with OnError, a one-parameter handler cannot arrive through this overload, so
                // the cast yields null here. The same holds for the Requested and Responsed cases
                // below.
                case TraderCallerEventType.OnBankBrokerChanged:
                    var onBankBrokerChangedHandler = action as Action<BrokerAccount>;
                    CurrentTradeCaller.OnBankBrokerChanged -= onBankBrokerChangedHandler;
                    Remove(_listOnBankBrokerChanged, onBankBrokerChangedHandler);
                    break;
                case TraderCallerEventType.OnConnected:
                    var onConnectedHandler = action as Action<BrokerAccount, string>;
                    CurrentTradeCaller.OnConnected -= onConnectedHandler;
                    Remove(_listOnConnected, onConnectedHandler);
                    break;
                case TraderCallerEventType.OnDisConnected:
                    var onDisConnectedHandler = action as Action<BrokerAccount, string>;
                    CurrentTradeCaller.OnDisConnected -= onDisConnectedHandler;
                    Remove(_listOnDisConnected, onDisConnectedHandler);
                    break;
                case TraderCallerEventType.OnExecOrderChanged:
                    var onExecOrderChangedHandler = action as Action<BrokerAccount, ExecOrderInfo>;
                    CurrentTradeCaller.OnExecOrderChanged -= onExecOrderChangedHandler;
                    Remove(_listOnExecOrderChanged, onExecOrderChangedHandler);
                    break;
                case TraderCallerEventType.Notify:
                    var notifyHandler = action as Action<BrokerAccount, TradeMsg>;
                    CurrentTradeCaller.Notify -= notifyHandler;
                    Remove(_listNotify, notifyHandler);
                    break;
                case TraderCallerEventType.Requested:
                    var requestedHandler = action as Action<RequestArg>;
                    CurrentTradeCaller.Requested -= requestedHandler;
                    Remove(_listRequested, requestedHandler);
                    break;
                case TraderCallerEventType.Responsed:
                    var responsedHandler = action as Action<ResponseArg>;
                    CurrentTradeCaller.Responsed -= responsedHandler;
                    Remove(_listResponsed, responsedHandler);
                    break;
                case TraderCallerEventType.CoverLock:
                    var coverLockOrderChangedHandler = action as Action<BrokerAccount, CoverLockInfo>;
                    CurrentTradeCaller.CoverLockOrderChanged -= coverLockOrderChangedHandler;
                    Remove(_listCoverLockChanged, coverLockOrderChangedHandler);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 移除交易事件
        /// </summary>
        /// <typeparam name="T1">回调方法的参数</typeparam>
        /// <typeparam name="T2">回调方法的参数</typeparam>
        /// <typeparam name="T3">回调方法的参数</typeparam>
        /// <param name="eventType">事件类型</param>
        /// <param name="action">被移除的回调方法</param>
        public static void RemoveTraderCallerEvent<T1, T2, T3>(TraderCallerEventType eventType, Action<T1, T2, T3> action)
        {
            // The switch matches the two-argument overload, but with a three-parameter delegate
            // only the OnError case can cast successfully.
            if (CurrentTradeCaller == null) return;
            switch (eventType)
            {
                case TraderCallerEventType.OnOrderChanged:
                    var onOrderChangedHandler = action as Action<BrokerAccount, OrderInfo>;
                    CurrentTradeCaller.OnOrderChanged -= onOrderChangedHandler;
                    Remove(_listOnOrderChanged, onOrderChangedHandler);
                    break;
                case TraderCallerEventType.OnTransactionChanged:
                    var onTransactionChangedHandler = action as Action<BrokerAccount, TransactionInfo>;
                    CurrentTradeCaller.OnTransactionChanged -= onTransactionChangedHandler;
                    Remove(_listOnTransactionChanged, onTransactionChangedHandler);
                    break;
                // The single case in this overload where the delegate's arity matches the event,
                // so the only one that can detach anything.
                case TraderCallerEventType.OnError:
                    var onErrorHandler = action as Action<BrokerAccount, TradeErrorType, string>;
                    CurrentTradeCaller.OnError -= onErrorHandler;
                    Remove(_listOnError, onErrorHandler);
                    break;
                case TraderCallerEventType.HasInited:
                    var hasInitedHandler = action as Action<BrokerAccount, bool>;
                    CurrentTradeCaller.HasInited -= hasInitedHandler;
                    Remove(_listHasInited, hasInitedHandler);
                    break;
                case TraderCallerEventType.OnBankBrokerChanged:
                    var onBankBrokerChangedHandler = action as Action<BrokerAccount>;
                    CurrentTradeCaller.OnBankBrokerChanged -= onBankBrokerChangedHandler;
                    Remove(_listOnBankBrokerChanged, onBankBrokerChangedHandler);
                    break;
                case TraderCallerEventType.OnConnected:
                    var onConnectedHandler = action as Action<BrokerAccount, string>;
                    CurrentTradeCaller.OnConnected -= onConnectedHandler;
                    Remove(_listOnConnected, onConnectedHandler);
                    break;
                case TraderCallerEventType.OnDisConnected:
                    var onDisConnectedHandler = action as Action<BrokerAccount, string>;
                    CurrentTradeCaller.OnDisConnected -= onDisConnectedHandler;
                    Remove(_listOnDisConnected, onDisConnectedHandler);
                    break;
                case TraderCallerEventType.OnExecOrderChanged:
                    var onExecOrderChangedHandler = action as Action<BrokerAccount, ExecOrderInfo>;
                    CurrentTradeCaller.OnExecOrderChanged -= onExecOrderChangedHandler;
                    Remove(_listOnExecOrderChanged, onExecOrderChangedHandler);
                    break;
                case TraderCallerEventType.Notify:
                    var notifyHandler = action as Action<BrokerAccount, TradeMsg>;
                    CurrentTradeCaller.Notify -= notifyHandler;
                    Remove(_listNotify, notifyHandler);
                    break;
                case TraderCallerEventType.Requested:
                    var requestedHandler = action as Action<RequestArg>;
                    CurrentTradeCaller.Requested -= requestedHandler;
                    Remove(_listRequested, requestedHandler);
                    break;
                case TraderCallerEventType.Responsed:
                    var responsedHandler = action as Action<ResponseArg>;
                    CurrentTradeCaller.Responsed -= responsedHandler;
                    Remove(_listResponsed, responsedHandler);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Removes every equal entry, so a delegate subscribed twice leaves the list in one call.
        /// </summary>
        static void Remove<T>(List<T> list, T item)
        {
            // A null item is skipped, so a failed cast never removes anything. The Contains check
            // duplicates what List.RemoveAll already tolerates.
            if (item != null && list != null && list.Count > 0 && list.Contains(item))
                list.RemoveAll(x => Equals(x, item));
        }

        /// <summary>
        /// 清除该类绑定的所有的事件
        /// </summary>
        public static void ClearAllEvent()
        {
            // The detach must come before the Clear calls, because it walks these lists to find
            // what to detach. Clearing first would leave the handlers attached with no record of
            // them.
            RemoveAllTraderCallerEvent();
            // The lists are emptied even when RemoveAllTraderCallerEvent returned early because
            // Main was null. After this, AddAllTraderCallerEvent has nothing to re-attach until
            // new subscriptions arrive.
            _listOnOrderChanged.Clear();
            _listOnTransactionChanged.Clear();
            _listOnError.Clear();
            _listHasInited.Clear();
            _listOnBankBrokerChanged.Clear();
            _listOnConnected.Clear();
            _listOnDisConnected.Clear();
            _listOnExecOrderChanged.Clear();
            _listNotify.Clear();
            _listRequested.Clear();
            _listResponsed.Clear();
            _listCoverLockChanged.Clear();
        }

        #endregion
    }
}

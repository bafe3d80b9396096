/*
 * Keeps a static record of handlers for the events of the main TradeCaller so that they can be
 * detached and reattached as a group. The subscribe overloads attach a handler to the current main
 * caller and record it in the list for that event. The remove overloads detach a handler and drop
 * it from its list. AddAllTraderCallerEvent replays every recorded handler onto whichever caller
 * TradeCallerManager.Main returns at that moment, and RemoveAllTraderCallerEvent detaches them
 * without forgetting them. Every public method except ClearAllEvent returns early when there is no
 * main caller.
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
    /// <summary>
    /// 事件管理器，需要放到最开始加载时
    /// </summary>
    public class MainTradeCallerEventManager
    {
        /// <summary>
        /// Read afresh from TradeCallerManager.Main on every access, so each call acts on whichever
        /// caller is main at that moment. To move the recorded handlers to a new main caller,
        /// RemoveAllTraderCallerEvent has to run while the old caller is still main, and
        /// AddAllTraderCallerEvent after the switch, because a removal after the switch targets the
        /// new caller.
        /// </summary>
        private static TradeCaller CurrentTradeCaller
        {
            get { return TradeCallerManager.Main; }
        }

        /// <summary>
        /// One list per event, each holding that event's handlers in registration order without
        /// duplicates. The lists outlive any single caller and are the only record that
        /// AddAllTraderCallerEvent and RemoveAllTraderCallerEvent work from.
        /// </summary>
        private static List<Action<BrokerAccount, OrderInfo>> _listOnOrderChanged = new List<Action<BrokerAccount, OrderInfo>>();
        private static List<Action<BrokerAccount, TransactionInfo>> _listOnTransactionChanged = new List<Action<BrokerAccount, TransactionInfo>>();
        private static List<Action<BrokerAccount, TradeErrorType, string>> _listOnError = new List<Action<BrokerAccount, TradeErrorType, string>>();
        private static List<Action<BrokerAccount, bool>> _listHasInited = new List<Action<BrokerAccount, bool>>();
        private static List<Action<BrokerAccount>> _listOnBankBrokerChanged = new List<Action<BrokerAccount>>();
        private static List<Action<BrokerAccount, string>> _listOnConnected = new List<Action<BrokerAccount, string>>();
        private static List<Action<BrokerAccount, string>> _listOnDisConnected = new List<Action<BrokerAccount, string>>();
        private static List<Action<BrokerAccount, ExecOrderInfo>> _listOnExecOrderChanged = new List<Action<BrokerAccount, ExecOrderInfo>>();
        private static List<Action<BrokerAccount, TradeMsg>> _listNotify = new List<Action<BrokerAccount, TradeMsg>>();
        private static List<Action<RequestArg>> _listRequested = new List<Action<RequestArg>>();
        private static List<Action<ResponseArg>> _listResponsed = new List<Action<ResponseArg>>();

        /// <summary>
        /// 解除当前TradeCaller的事件
        /// </summary>
        public static void RemoveAllTraderCallerEvent()
        {
            // With no main caller nothing is detached and the lists keep their handlers.
            if (CurrentTradeCaller == null) { return; }
            // Each -= takes away one attachment of the handler, and a handler not attached to this
            // caller leaves the event unchanged; the lists themselves are not touched here, so the
            // same handlers can be attached again later.
            _listOnOrderChanged.ForEach(o => { CurrentTradeCaller.OnOrderChanged -= o; });
            _listOnTransactionChanged.ForEach(o => { CurrentTradeCaller.OnTransactionChanged -= o; });
            _listOnError.ForEach(o => { CurrentTradeCaller.OnError -= o; });
            _listHasInited.ForEach(o => { CurrentTradeCaller.HasInited -= o; });
            _listOnBankBrokerChanged.ForEach(o => { CurrentTradeCaller.OnBankBrokerChanged -= o; });
            _listOnConnected.ForEach(o => { CurrentTradeCaller.OnConnected -= o; });
            _listOnDisConnected.ForEach(o => { CurrentTradeCaller.OnDisConnected -= o; });
            _listOnExecOrderChanged.ForEach(o => { CurrentTradeCaller.OnExecOrderChanged -= o; });
            _listNotify.ForEach(o => { CurrentTradeCaller.Notify -= o; });
            _listRequested.ForEach(o => { CurrentTradeCaller.Requested -= o; });
            _listResponsed.ForEach(o => { CurrentTradeCaller.Responsed -= o; });
        }

        /// <summary>
        /// Attaches every recorded handler to the current main caller.
        /// </summary>
        public static void AddAllTraderCallerEvent()
        {
            if (CurrentTradeCaller == null) { return; }
            // Detaching first keeps each handler attached once. Take a handler h recorded once and
            // attached once: the removal takes h off and the loops below put it back, leaving one
            // attachment. Without the removal, a second call would leave two attachments and h
            // would run twice per event.
            RemoveAllTraderCallerEvent();
            _listOnOrderChanged.ForEach(o => { CurrentTradeCaller.OnOrderChanged += o; });
            _listOnTransactionChanged.ForEach(o => { CurrentTradeCaller.OnTransactionChanged += o; });
            _listOnError.ForEach(o => { CurrentTradeCaller.OnError += o; });
            _listHasInited.ForEach(o => { CurrentTradeCaller.HasInited += o; });
            _listOnBankBrokerChanged.ForEach(o => { CurrentTradeCaller.OnBankBrokerChanged += o; });
            _listOnConnected.ForEach(o => { CurrentTradeCaller.OnConnected += o; });
            _listOnDisConnected.ForEach(o => { CurrentTradeCaller.OnDisConnected += o; });
            _listOnExecOrderChanged.ForEach(o => { CurrentTradeCaller.OnExecOrderChanged += o; });
            _listNotify.ForEach(o => { CurrentTradeCaller.Notify += o; });
            _listRequested.ForEach(o => { CurrentTradeCaller.Requested += o; });
            _listResponsed.ForEach(o => { CurrentTradeCaller.Responsed += o; });
        }

        /// <summary>
        /// Handles the events whose handlers take one argument, which are OnBankBrokerChanged,
        /// Requested and Responsed; any other event type matches no case and nothing happens. With
        /// no main caller the handler is not recorded either, so a later AddAllTraderCallerEvent
        /// will not attach it.
        /// </summary>
        public static void SubscribeTraderCallerEvent<T>(TraderCallerEventType eventType, Action<T> action)
        {
            if (CurrentTradeCaller == null) { return; }
            switch (eventType)
            {
                case TraderCallerEventType.OnBankBrokerChanged:
                    // The cast succeeds only when the handler converts to the event's own delegate
                    // type, here Action<BrokerAccount>; a handler of any other type yields null.
                    var onBankBrokerChangedHandler = action as Action<BrokerAccount>;
                    // Removing before adding means a repeated subscription of an equal delegate
                    // (same method and target) leaves it attached once. For example, subscribing
                    // the same method group twice gives one call per event, not two.
                    CurrentTradeCaller.OnBankBrokerChanged -= onBankBrokerChangedHandler;
                    CurrentTradeCaller.OnBankBrokerChanged += onBankBrokerChangedHandler;
                    // The Contains check keeps the list free of duplicates, so
                    // AddAllTraderCallerEvent attaches each handler once and a single Remove call
                    // is enough to forget it.
                    if (!_listOnBankBrokerChanged.Contains(onBankBrokerChangedHandler)) { _listOnBankBrokerChanged.Add(onBankBrokerChangedHandler); }
                    break;
                case TraderCallerEventType.Requested:
                    var requestedHandler = action as Action<RequestArg>;
                    CurrentTradeCaller.Requested -= requestedHandler;
                    CurrentTradeCaller.Requested += requestedHandler;
                    if (!_listRequested.Contains(requestedHandler)) { _listRequested.Add(requestedHandler); }
                    break;
                case TraderCallerEventType.Responsed:
                    var responsedHandler = action as Action<ResponseArg>;
                    CurrentTradeCaller.Responsed -= responsedHandler;
                    CurrentTradeCaller.Responsed += responsedHandler;
                    if (!_listResponsed.Contains(responsedHandler)) { _listResponsed.Add(responsedHandler); }
                    break;
            }

        }

        /// <summary>
        /// Handles the two-argument events OnOrderChanged, OnTransactionChanged, HasInited,
        /// OnConnected, OnDisConnected, OnExecOrderChanged and Notify, each in the same
        /// detach-attach-record way as the one-argument overload.
        /// </summary>
        public static void SubscribeTraderCallerEvent<T1, T2>(TraderCallerEventType eventType, Action<T1, T2> action)
        {
            if (CurrentTradeCaller == null) { return; }
            switch (eventType)
            {
                case TraderCallerEventType.OnOrderChanged:
                    var onOrderChangedHandler = action as Action<BrokerAccount, OrderInfo>;
                    CurrentTradeCaller.OnOrderChanged -= onOrderChangedHandler;
                    CurrentTradeCaller.OnOrderChanged += onOrderChangedHandler;
                    if (!_listOnOrderChanged.Contains(onOrderChangedHandler)) { _listOnOrderChanged.Add(onOrderChangedHandler); }
                    break;
                case TraderCallerEventType.OnTransactionChanged:
                    var onTransactionChangedHandler = action as Action<BrokerAccount, TransactionInfo>;
                    CurrentTradeCaller.OnTransactionChanged -= onTransactionChangedHandler;
                    CurrentTradeCaller.OnTransactionChanged += onTransactionChangedHandler;
                    if (!_listOnTransactionChanged.Contains(onTransactionChangedHandler)) { _listOnTransactionChanged.Add(onTransactionChangedHandler); }
                    break;
                case TraderCallerEventType.HasInited:
                    var hasInitedHandler = action as Action<BrokerAccount, bool>;
                    CurrentTradeCaller.HasInited -= hasInitedHandler;
                    CurrentTradeCaller.HasInited += hasInitedHandler;
                    if (!_listHasInited.Contains(hasInitedHandler)) { _listHasInited.Add(hasInitedHandler); }
                    break;
                case TraderCallerEventType.OnConnected:
                    // OnConnected and OnDisConnected share the delegate type Action<BrokerAccount,
                    // string>, so the same handler fits either, and eventType alone decides which
                    // event and list it joins.
                    var onConnectedHandler = action as Action<BrokerAccount, string>;
                    CurrentTradeCaller.OnConnected -= onConnectedHandler;
                    CurrentTradeCaller.OnConnected += onConnectedHandler;
                    if (!_listOnConnected.Contains(onConnectedHandler)) { _listOnConnected.Add(onConnectedHandler); }
                    break;
                case TraderCallerEventType.OnDisConnected:
                    var onDisConnectedHandler = action as Action<BrokerAccount, string>;
                    CurrentTradeCaller.OnDisConnected -= onDisConnectedHandler;
                    CurrentTradeCaller.OnDisConnected += onDisConnectedHandler;
                    if (!_listOnDisConnected.Contains(onDisConnectedHandler)) { _listOnDisConnected.Add(onDisConnectedHandler); }
                    break;
                case TraderCallerEventType.OnExecOrderChanged:
                    var onExecOrderChangedHandler = action as Action<BrokerAccount, ExecOrderInfo>;
                    CurrentTradeCaller.OnExecOrderChanged -= onExecOrderChangedHandler;
                    CurrentTradeCaller.OnExecOrderChanged += onExecOrderChangedHandler;
                    if (!_listOnExecOrderChanged.Contains(onExecOrderChangedHandler)) { _listOnExecOrderChanged.Add(onExecOrderChangedHandler); }
                    break;
                case TraderCallerEventType.Notify:
                    var notifyHandler = action as Action<BrokerAccount, TradeMsg>;
                    CurrentTradeCaller.Notify -= notifyHandler;
                    CurrentTradeCaller.Notify += notifyHandler;
                    if (!_listNotify.Contains(notifyHandler)) { _listNotify.Add(notifyHandler); }
                    break;
            }
        }

        /// <summary>
        /// OnError is the only event with a three-argument handler, so it is the only case here;
        /// other event types are ignored.
        /// </summary>
        public static void SubscribeTraderCallerEvent<T1, T2, T3>(TraderCallerEventType eventType, Action<T1, T2, T3> action)
        {
            if (CurrentTradeCaller == null) { return; }
            switch (eventType)
            {
                case TraderCallerEventType.OnError:
                    var onErrorHandler = action as Action<BrokerAccount, TradeErrorType, string>;
                    CurrentTradeCaller.OnError -= onErrorHandler;
                    CurrentTradeCaller.OnError += onErrorHandler;
                    if (!_listOnError.Contains(onErrorHandler)) { _listOnError.Add(onErrorHandler); }
                    break;
            }
        }

        /// <summary>
        /// Detaches a one-argument handler from the current main caller and drops it from its list.
        /// With no main caller neither step happens, so the handler stays recorded and a later
        /// AddAllTraderCallerEvent would attach it again.
        /// </summary>
        public static void RemoveTraderCallerEvent<T>(TraderCallerEventType eventType, Action<T> action)
        {
            if (CurrentTradeCaller == null) { return; }

            switch (eventType)
            {
                case TraderCallerEventType.OnBankBrokerChanged:
                    var onBankBrokerChangedHandler = action as Action<BrokerAccount>;
                    CurrentTradeCaller.OnBankBrokerChanged -= onBankBrokerChangedHandler;
                    // Dropping the handler from the list after detaching it keeps a later
                    // AddAllTraderCallerEvent from bringing it back.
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
            }

        }

        /// <summary>
        /// Lists every event type, but an Action&lt;T1, T2&gt; can only convert to the two-argument
        /// delegate types. For OnError, OnBankBrokerChanged, Requested and Responsed the cast gives
        /// null, which leaves both the event and the list unchanged. Those events are removed
        /// through the one-argument and three-argument overloads instead.
        /// </summary>
        public static void RemoveTraderCallerEvent<T1, T2>(TraderCallerEventType eventType, Action<T1, T2> action)
        {
            if (CurrentTradeCaller == null) { return; }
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

            }
        }

        /// <summary>
        /// Has the same cases as the two-argument overload, but with a three-argument handler only
        /// the OnError cast can succeed. OnError is therefore the one event this overload actually
        /// removes from.
        /// </summary>
        public static void RemoveTraderCallerEvent<T1, T2, T3>(TraderCallerEventType eventType, Action<T1, T2, T3> action)
        {
            if (CurrentTradeCaller == null) { return; }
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

            }
        }

        /// <summary>
        /// Removes the first occurrence of item; a null item, or a null or empty list, leaves the
        /// list unchanged. Because the subscribe overloads never add a duplicate, one removal is
        /// enough to forget a handler.
        /// </summary>
        private static void Remove<T>(List<T> list, T item)
        {
            if (item != null && list != null && list.Count > 0 && list.Contains(item))
            {
                list.Remove(item);
            }
        }
        /// <summary>
        /// Detaches all recorded handlers from the current main caller, then forgets them.
        /// </summary>
        public static void ClearAllEvent()
        {
            // Detaching must come before clearing, because once a list is empty nothing here can
            // find the handlers still attached to the caller. With no main caller the detach is
            // skipped, but the lists below are still cleared.
            RemoveAllTraderCallerEvent();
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
        }

    }
}

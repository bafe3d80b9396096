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
        /// This is read again on every access, so it always means whatever caller is Main at that
        /// moment. If Main is replaced, handlers stay on the old caller until
        /// AddAllTraderCallerEvent attaches them to the new one.
        /// </summary>
        private static TradeCaller CurrentTradeCaller
        {
            get { return TradeCallerManager.Main; }
        }

        /// <summary>
        /// These lists are the lasting record of every subscribed handler, kept even when the main
        /// caller changes. The AddAll, RemoveAll and Clear methods replay them against whatever
        /// caller is current.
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
            // With no main caller there is nothing to detach. The lists are left as they are.
            if (CurrentTradeCaller == null) { return; }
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
        /// Attaches every recorded handler to the current main caller. Call this after
        /// TradeCallerManager.Main changes, because handlers are not moved over automatically.
        /// </summary>
        public static void AddAllTraderCallerEvent()
        {
            // With no main caller this does nothing. The recorded handlers stay in their lists for
            // a later call.
            if (CurrentTradeCaller == null) { return; }
            // Detaching first means repeated calls, such as a reconnect, never attach a handler
            // twice. Removing a delegate that is not attached does nothing.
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
        /// Handles only the one-argument events: OnBankBrokerChanged, Requested and Responsed. Any
        /// other event type is ignored without error.
        /// </summary>
        public static void SubscribeTraderCallerEvent<T>(TraderCallerEventType eventType, Action<T> action)
        {
            // While there is no main caller, the subscription is neither attached nor recorded. A
            // later AddAllTraderCallerEvent will not pick it up.
            if (CurrentTradeCaller == null) { return; }
            switch (eventType)
            {
                case TraderCallerEventType.OnBankBrokerChanged:
                    // The 'as' cast gives null when T does not match the event's argument type.
                    var o = action as Action<BrokerAccount>;
                    // Removing before adding keeps this delegate attached to the event at most
                    // once.
                    CurrentTradeCaller.OnBankBrokerChanged -= o;
                    CurrentTradeCaller.OnBankBrokerChanged += o;
                    if (!_listOnBankBrokerChanged.Contains(o)) { _listOnBankBrokerChanged.Add(o); }
                    break;
                case TraderCallerEventType.Requested:
                    var o1 = action as Action<RequestArg>;
                    CurrentTradeCaller.Requested -= o1;
                    CurrentTradeCaller.Requested += o1;
                    if (!_listRequested.Contains(o1)) { _listRequested.Add(o1); }
                    break;
                case TraderCallerEventType.Responsed:
                    var o2 = action as Action<ResponseArg>;
                    CurrentTradeCaller.Responsed -= o2;
                    CurrentTradeCaller.Responsed += o2;
                    if (!_listResponsed.Contains(o2)) { _listResponsed.Add(o2); }
                    break;
            }

        }

        /// <summary>
        /// Handles only the two-argument events; any other event type is ignored. OnError takes
        /// three arguments, so it goes through the three-argument overload.
        /// </summary>
        public static void SubscribeTraderCallerEvent<T1, T2>(TraderCallerEventType eventType, Action<T1, T2> action)
        {
            // As above, nothing is attached or recorded while there is no main caller.
            if (CurrentTradeCaller == null) { return; }
            switch (eventType)
            {
                case TraderCallerEventType.OnOrderChanged:
                    var o = action as Action<BrokerAccount, OrderInfo>;
                    // Detaching before attaching keeps the delegate on the event at most once.
                    CurrentTradeCaller.OnOrderChanged -= o;
                    CurrentTradeCaller.OnOrderChanged += o;
                    if (!_listOnOrderChanged.Contains(o)) { _listOnOrderChanged.Add(o); }
                    break;
                case TraderCallerEventType.OnTransactionChanged:
                    var o1 = action as Action<BrokerAccount, TransactionInfo>;
                    CurrentTradeCaller.OnTransactionChanged -= o1;
                    CurrentTradeCaller.OnTransactionChanged += o1;
                    if (!_listOnTransactionChanged.Contains(o1)) { _listOnTransactionChanged.Add(o1); }
                    break;
                case TraderCallerEventType.HasInited:
                    var o2 = action as Action<BrokerAccount, bool>;
                    CurrentTradeCaller.HasInited -= o2;
                    CurrentTradeCaller.HasInited += o2;
                    if (!_listHasInited.Contains(o2)) { _listHasInited.Add(o2); }
                    break;
                case TraderCallerEventType.OnConnected:
                    var o3 = action as Action<BrokerAccount, string>;
                    CurrentTradeCaller.OnConnected -= o3;
                    CurrentTradeCaller.OnConnected += o3;
                    if (!_listOnConnected.Contains(o3)) { _listOnConnected.Add(o3); }
                    break;
                case TraderCallerEventType.OnDisConnected:
                    var o4 = action as Action<BrokerAccount, string>;
                    CurrentTradeCaller.OnDisConnected -= o4;
                    CurrentTradeCaller.OnDisConnected += o4;
                    if (!_listOnDisConnected.Contains(o4)) { _listOnDisConnected.Add(o4); }
                    break;
                case TraderCallerEventType.OnExecOrderChanged:
                    var o5 = action as Action<BrokerAccount, ExecOrderInfo>;
                    CurrentTradeCaller.OnExecOrderChanged -= o5;
                    CurrentTradeCaller.OnExecOrderChanged += o5;
                    if (!_listOnExecOrderChanged.Contains(o5)) { _listOnExecOrderChanged.Add(o5); }
                    break;
                case TraderCallerEventType.Notify:
                    var o6 = action as Action<BrokerAccount, TradeMsg>;
                    CurrentTradeCaller.Notify -= o6;
                    CurrentTradeCaller.Notify += o6;
                    if (!_listNotify.Contains(o6)) { _listNotify.Add(o6); }
                    break;
            }
        }

        /// <summary>
        /// Handles only OnError, the single three-argument event.
        /// </summary>
        public static void SubscribeTraderCallerEvent<T1, T2, T3>(TraderCallerEventType eventType, Action<T1, T2, T3> action)
        {
            if (CurrentTradeCaller == null) { return; }
            switch (eventType)
            {
                case TraderCallerEventType.OnError:
                    var o = action as Action<BrokerAccount, TradeErrorType, string>;
                    CurrentTradeCaller.OnError -= o;
                    CurrentTradeCaller.OnError += o;
                    if (!_listOnError.Contains(o)) { _listOnError.Add(o); }
                    break;
            }
        }

        /// <summary>
        /// Detaches the handler from the current main caller and drops it from the record. Only the
        /// one-argument events are handled here.
        /// </summary>
        public static void RemoveTraderCallerEvent<T>(TraderCallerEventType eventType, Action<T> action)
        {
            // With no main caller, the handler also stays in its list. A later
            // AddAllTraderCallerEvent will attach it again.
            if (CurrentTradeCaller == null) { return; }

            switch (eventType)
            {
                case TraderCallerEventType.OnBankBrokerChanged:
                    var o = action as Action<BrokerAccount>;
                    CurrentTradeCaller.OnBankBrokerChanged -= o;
                    Remove(_listOnBankBrokerChanged, o);
                    break;
                case TraderCallerEventType.Requested:
                    var o1 = action as Action<RequestArg>;
                    CurrentTradeCaller.Requested -= o1;
                    Remove(_listRequested, o1);
                    break;
                case TraderCallerEventType.Responsed:
                    var o2 = action as Action<ResponseArg>;
                    CurrentTradeCaller.Responsed -= o2;
                    Remove(_listResponsed, o2);
                    break;
            }

        }

        /// <summary>
        /// Detaches the handler from the current caller and deletes its record. Each case casts to
        /// that event's own delegate type; when the types differ, the cast yields null and Remove
        /// ignores it.
        /// </summary>
        public static void RemoveTraderCallerEvent<T1, T2>(TraderCallerEventType eventType, Action<T1, T2> action)
        {
            // As in the other overloads, nothing changes while there is no main caller, not even
            // the record.
            if (CurrentTradeCaller == null) { return; }
            switch (eventType)
            {
                case TraderCallerEventType.OnOrderChanged:
                    var o = action as Action<BrokerAccount, OrderInfo>;
                    CurrentTradeCaller.OnOrderChanged -= o;
                    Remove(_listOnOrderChanged, o);
                    break;
                case TraderCallerEventType.OnTransactionChanged:
                    var o1 = action as Action<BrokerAccount, TransactionInfo>;
                    CurrentTradeCaller.OnTransactionChanged -= o1;
                    Remove(_listOnTransactionChanged, o1);
                    break;
                case TraderCallerEventType.OnError:
                    var o2 = action as Action<BrokerAccount, TradeErrorType, string>;
                    CurrentTradeCaller.OnError -= o2;
                    Remove(_listOnError, o2);
                    break;
                case TraderCallerEventType.HasInited:
                    var o3 = action as Action<BrokerAccount, bool>;
                    CurrentTradeCaller.HasInited -= o3;
                    Remove(_listHasInited, o3);
                    break;
                case TraderCallerEventType.OnBankBrokerChanged:
                    var o4 = action as Action<BrokerAccount>;
                    CurrentTradeCaller.OnBankBrokerChanged -= o4;
                    Remove(_listOnBankBrokerChanged, o4);
                    break;
                case TraderCallerEventType.OnConnected:
                    var o5 = action as Action<BrokerAccount, string>;
                    CurrentTradeCaller.OnConnected -= o5;
                    Remove(_listOnConnected, o5);
                    break;
                case TraderCallerEventType.OnDisConnected:
                    var o6 = action as Action<BrokerAccount, string>;
                    CurrentTradeCaller.OnDisConnected -= o6;
                    Remove(_listOnDisConnected, o6);
                    break;
                case TraderCallerEventType.OnExecOrderChanged:
                    var o7 = action as Action<BrokerAccount, ExecOrderInfo>;
                    CurrentTradeCaller.OnExecOrderChanged -= o7;
                    Remove(_listOnExecOrderChanged, o7);
                    break;
                case TraderCallerEventType.Notify:
                    var o8 = action as Action<BrokerAccount, TradeMsg>;
                    CurrentTradeCaller.Notify -= o8;
                    Remove(_listNotify, o8);
                    break;
                case TraderCallerEventType.Requested:
                    var o9 = action as Action<RequestArg>;
                    CurrentTradeCaller.Requested -= o9;
                    Remove(_listRequested, o9);
                    break;
                case TraderCallerEventType.Responsed:
                    var o10 = action as Action<ResponseArg>;
                    CurrentTradeCaller.Responsed -= o10;
                    Remove(_listResponsed, o10);
                    break;

            }
        }

        /// <summary>
        /// Same set of cases as the two-argument overload. The cast in each case decides whether
        /// the given action actually matches the event.
        /// </summary>
        public static void RemoveTraderCallerEvent<T1, T2, T3>(TraderCallerEventType eventType, Action<T1, T2, T3> action)
        {
            if (CurrentTradeCaller == null) { return; }
            switch (eventType)
            {
                case TraderCallerEventType.OnOrderChanged:
                    var o = action as Action<BrokerAccount, OrderInfo>;
                    CurrentTradeCaller.OnOrderChanged -= o;
                    Remove(_listOnOrderChanged, o);
                    break;
                case TraderCallerEventType.OnTransactionChanged:
                    var o1 = action as Action<BrokerAccount, TransactionInfo>;
                    CurrentTradeCaller.OnTransactionChanged -= o1;
                    Remove(_listOnTransactionChanged, o1);
                    break;
                case TraderCallerEventType.OnError:
                    var o2 = action as Action<BrokerAccount, TradeErrorType, string>;
                    CurrentTradeCaller.OnError -= o2;
                    Remove(_listOnError, o2);
                    break;
                case TraderCallerEventType.HasInited:
                    var o3 = action as Action<BrokerAccount, bool>;
                    CurrentTradeCaller.HasInited -= o3;
                    Remove(_listHasInited, o3);
                    break;
                case TraderCallerEventType.OnBankBrokerChanged:
                    var o4 = action as Action<BrokerAccount>;
                    CurrentTradeCaller.OnBankBrokerChanged -= o4;
                    Remove(_listOnBankBrokerChanged, o4);
                    break;
                case TraderCallerEventType.OnConnected:
                    var o5 = action as Action<BrokerAccount, string>;
                    CurrentTradeCaller.OnConnected -= o5;
                    Remove(_listOnConnected, o5);
                    break;
                case TraderCallerEventType.OnDisConnected:
                    var o6 = action as Action<BrokerAccount, string>;
                    CurrentTradeCaller.OnDisConnected -= o6;
                    Remove(_listOnDisConnected, o6);
                    break;
                case TraderCallerEventType.OnExecOrderChanged:
                    var o7 = action as Action<BrokerAccount, ExecOrderInfo>;
                    CurrentTradeCaller.OnExecOrderChanged -= o7;
                    Remove(_listOnExecOrderChanged, o7);
                    break;
                case TraderCallerEventType.Notify:
                    var o8 = action as Action<BrokerAccount, TradeMsg>;
                    CurrentTradeCaller.Notify -= o8;
                    Remove(_listNotify, o8);
                    break;
                case TraderCallerEventType.Requested:
                    var o9 = action as Action<RequestArg>;
                    CurrentTradeCaller.Requested -= o9;
                    Remove(_listRequested, o9);
                    break;
                case TraderCallerEventType.Responsed:
                    var o10 = action as Action<ResponseArg>;
                    CurrentTradeCaller.Responsed -= o10;
                    Remove(_listResponsed, o10);
                    break;

            }
        }

        /// <summary>
        /// Ignores null items and empty lists, so a failed cast is harmless. List.Remove deletes
        /// only the first equal entry; delegates compare by target and method.
        /// </summary>
        private static void Remove<T>(List<T> list, T item)
        {
            // If the item is missing, nothing changes.
            if (item != null && list != null && list.Count > 0 && list.Contains(item))
            {
                list.Remove(item);
            }
        }
        /// <summary>
        /// Detaches every recorded handler from the current main caller, then forgets them all.
        /// Later calls to AddAllTraderCallerEvent attach nothing until handlers are subscribed
        /// again.
        /// </summary>
        public static void ClearAllEvent()
        {
            // This must run before the lists are cleared. Without their records, handlers that are
            // still attached could no longer be detached here.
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

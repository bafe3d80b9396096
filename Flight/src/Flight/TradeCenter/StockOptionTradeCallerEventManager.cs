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
    /// Static registry that mirrors the handlers attached to the current trade caller, one list per
    /// event, so they can be detached, re-attached or cleared together. All state is shared by the
    /// whole process.
    /// </summary>
    public class StockOptionTradeCallerEventManager
    {
        /// <summary>
        /// Each list records every handler passed to a subscribe method while a caller existed. The
        /// same delegate can appear more than once, because subscribing again adds another entry.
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
        static List<Action<RequestArg>> _listRequested = new List<Action<RequestArg>>();
        static List<Action<ResponseArg>> _listResponsed = new List<Action<ResponseArg>>();
        static List<Action<BrokerAccount, CoverLockInfo>> _listCoverLockChanged = new List<Action<BrokerAccount, CoverLockInfo>>();

        /// <summary>
        /// This is read again on every access, so handlers always go to whatever caller is Main at
        /// that moment. If Main is replaced, AddAllTraderCallerEvent attaches the kept handlers to
        /// the new caller, and handlers left on the old caller are not touched.
        /// </summary>
        static TradeCaller CurrentTradeCaller => StockOptionTradeCallerManager.Main;

        /// <summary>
        /// 移除所有交易事件
        /// </summary>
        public static void RemoveAllTraderCallerEvent()
        {
            // With no caller there is nothing to detach from. The lists stay as they are, so a
            // later AddAllTraderCallerEvent can still attach them.
            if (CurrentTradeCaller == null)
                return;
            // Removing a delegate that is not attached to an event does nothing, so this is
            // harmless for handlers that were never attached to this caller.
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
            // Without a caller the lists are kept and nothing is attached.
            if (CurrentTradeCaller == null)
                return;
            // Detaching first keeps each handler from ending up attached twice when this is called
            // again on the same caller. The detach runs once per list entry and the attach once
            // per distinct handler.
            RemoveAllTraderCallerEvent();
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
            // When there is no caller the handler is not recorded either, so a later
            // AddAllTraderCallerEvent will not attach it; the caller must subscribe again once a
            // caller exists.
            if (CurrentTradeCaller == null) return;
            switch (eventType)
            {
                case TraderCallerEventType.OnBankBrokerChanged:
                    // `as` yields null when T does not match the event's delegate type. Adding or
                    // removing a null delegate on an event does nothing.
                    var action1 = action as Action<BrokerAccount>;
                    // Removing before adding keeps this delegate attached at most once to the
                    // event, even if it is subscribed repeatedly.
                    CurrentTradeCaller.OnBankBrokerChanged -= action1;
                    CurrentTradeCaller.OnBankBrokerChanged += action1;
                    _listOnBankBrokerChanged.Add(action1);
                    break;
                case TraderCallerEventType.Requested:
                    var t2 = action as Action<RequestArg>;
                    CurrentTradeCaller.Requested -= t2;
                    CurrentTradeCaller.Requested += t2;
                    _listRequested.Add(t2);
                    break;
                case TraderCallerEventType.Responsed:
                    var t3 = action as Action<ResponseArg>;
                    // Unlike the other cases, this adds without removing first, so subscribing the
                    // same delegate twice attaches it twice.
                    CurrentTradeCaller.Responsed += t3;
                    _listResponsed.Add(t3);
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
            // Without a caller nothing is attached or recorded.
            if (CurrentTradeCaller == null) return;
            switch (eventType)
            {
                case TraderCallerEventType.OnOrderChanged:
                    // The event type decides the expected delegate type. A mismatched action casts
                    // to null and attaches nothing.
                    var action1 = action as Action<BrokerAccount, OrderInfo>;
                    CurrentTradeCaller.OnOrderChanged -= action1;
                    CurrentTradeCaller.OnOrderChanged += action1;
                    _listOnOrderChanged.Add(action1);
                    break;
                case TraderCallerEventType.OnTransactionChanged:
                    var t2 = action as Action<BrokerAccount, TransactionInfo>;
                    CurrentTradeCaller.OnTransactionChanged -= t2;
                    CurrentTradeCaller.OnTransactionChanged += t2;
                    _listOnTransactionChanged.Add(t2);
                    break;
                case TraderCallerEventType.HasInited:
                    var t5 = action as Action<BrokerAccount, bool>;
                    CurrentTradeCaller.HasInited -= t5;
                    CurrentTradeCaller.HasInited += t5;
                    _listHasInited.Add(t5);
                    break;
                case TraderCallerEventType.OnConnected:
                    // OnConnected and OnDisConnected share the same delegate type, so only
                    // eventType decides which event receives the handler.
                    var t6 = action as Action<BrokerAccount, string>;
                    CurrentTradeCaller.OnConnected -= t6;
                    CurrentTradeCaller.OnConnected += t6;
                    _listOnConnected.Add(t6);
                    break;
                case TraderCallerEventType.OnDisConnected:
                    var t7 = action as Action<BrokerAccount, string>;
                    CurrentTradeCaller.OnDisConnected -= t7;
                    CurrentTradeCaller.OnDisConnected += t7;
                    _listOnDisConnected.Add(t7);
                    break;
                case TraderCallerEventType.OnExecOrderChanged:
                    var t8 = action as Action<BrokerAccount, ExecOrderInfo>;
                    CurrentTradeCaller.OnExecOrderChanged -= t8;
                    CurrentTradeCaller.OnExecOrderChanged += t8;
                    _listOnExecOrderChanged.Add(t8);
                    break;
                case TraderCallerEventType.Notify:
                    var t9 = action as Action<BrokerAccount, TradeMsg>;
                    CurrentTradeCaller.Notify -= t9;
                    CurrentTradeCaller.Notify += t9;
                    _listNotify.Add(t9);
                    break;
                case TraderCallerEventType.CoverLock:
                    var t11 = action as Action<BrokerAccount, CoverLockInfo>;
                    CurrentTradeCaller.CoverLockOrderChanged -= t11;
                    CurrentTradeCaller.CoverLockOrderChanged += t11;
                    _listCoverLockChanged.Add(t11);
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
            // Without a caller nothing is attached or recorded.
            if (CurrentTradeCaller == null) return;
            // OnError is the only event taking three arguments; any other event type is ignored
            // here.
            if (eventType == TraderCallerEventType.OnError)
            {
                var action1 = action as Action<BrokerAccount, TradeErrorType, string>;
                CurrentTradeCaller.OnError -= action1;
                CurrentTradeCaller.OnError += action1;
                _listOnError.Add(action1);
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
            // Without a caller the handler stays in its list, so a later AddAllTraderCallerEvent
            // will attach it again.
            if (CurrentTradeCaller == null) return;
            switch (eventType)
            {
                // The delegate is matched by equality, meaning the same target and method. A new
                // lambda written in the same way is a different delegate and is neither detached
                // nor removed.
                case TraderCallerEventType.OnBankBrokerChanged:
                    var action1 = action as Action<BrokerAccount>;
                    CurrentTradeCaller.OnBankBrokerChanged -= action1;
                    Remove(_listOnBankBrokerChanged, action1);
                    break;
                case TraderCallerEventType.Requested:
                    var t2 = action as Action<RequestArg>;
                    CurrentTradeCaller.Requested -= t2;
                    Remove(_listRequested, t2);
                    break;
                case TraderCallerEventType.Responsed:
                    var t3 = action as Action<ResponseArg>;
                    CurrentTradeCaller.Responsed -= t3;
                    Remove(_listResponsed, t3);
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
            // Without a caller nothing is detached and the list keeps the handler.
            if (CurrentTradeCaller == null) return;
            switch (eventType)
            {
                // Detaching from the event and removing from the list happen together. This keeps
                // the list matching what AddAllTraderCallerEvent would re-attach.
                case TraderCallerEventType.OnOrderChanged:
                    var action1 = action as Action<BrokerAccount, OrderInfo>;
                    CurrentTradeCaller.OnOrderChanged -= action1;
                    Remove(_listOnOrderChanged, action1);
                    break;
                case TraderCallerEventType.OnTransactionChanged:
                    var t2 = action as Action<BrokerAccount, TransactionInfo>;
                    CurrentTradeCaller.OnTransactionChanged -= t2;
                    Remove(_listOnTransactionChanged, t2);
                    break;
                // Here the cast targets a three-argument delegate, which an Action<T1, T2> never
                // is, so this case detaches and removes nothing.
                case TraderCallerEventType.OnError:
                    var t4 = action as Action<BrokerAccount, TradeErrorType, string>;
                    CurrentTradeCaller.OnError -= t4;
                    Remove(_listOnError, t4);
                    break;
                case TraderCallerEventType.HasInited:
                    var t5 = action as Action<BrokerAccount, bool>;
                    CurrentTradeCaller.HasInited -= t5;
                    Remove(_listHasInited, t5);
                    break;
                // Same handling as the single-argument overload: a two-argument action never casts
                // to Action<BrokerAccount>, so nothing is removed.
                case TraderCallerEventType.OnBankBrokerChanged:
                    var t6 = action as Action<BrokerAccount>;
                    CurrentTradeCaller.OnBankBrokerChanged -= t6;
                    Remove(_listOnBankBrokerChanged, t6);
                    break;
                case TraderCallerEventType.OnConnected:
                    var t7 = action as Action<BrokerAccount, string>;
                    CurrentTradeCaller.OnConnected -= t7;
                    Remove(_listOnConnected, t7);
                    break;
                case TraderCallerEventType.OnDisConnected:
                    var t8 = action as Action<BrokerAccount, string>;
                    CurrentTradeCaller.OnDisConnected -= t8;
                    Remove(_listOnDisConnected, t8);
                    break;
                case TraderCallerEventType.OnExecOrderChanged:
                    var t9 = action as Action<BrokerAccount, ExecOrderInfo>;
                    CurrentTradeCaller.OnExecOrderChanged -= t9;
                    Remove(_listOnExecOrderChanged, t9);
                    break;
                case TraderCallerEventType.Notify:
                    var t10 = action as Action<BrokerAccount, TradeMsg>;
                    CurrentTradeCaller.Notify -= t10;
                    Remove(_listNotify, t10);
                    break;
                // A two-argument action never casts to the single-argument Requested or Responsed
                // types, so these cases change nothing.
                case TraderCallerEventType.Requested:
                    var t11 = action as Action<RequestArg>;
                    CurrentTradeCaller.Requested -= t11;
                    Remove(_listRequested, t11);
                    break;
                case TraderCallerEventType.Responsed:
                    var t12 = action as Action<ResponseArg>;
                    CurrentTradeCaller.Responsed -= t12;
                    Remove(_listResponsed, t12);
                    break;
                case TraderCallerEventType.CoverLock:
                    var t13 = action as Action<BrokerAccount, CoverLockInfo>;
                    CurrentTradeCaller.CoverLockOrderChanged -= t13;
                    Remove(_listCoverLockChanged, t13);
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
            // Only the OnError case can match a three-argument action; every other case casts to
            // null and leaves events and lists unchanged.
            if (CurrentTradeCaller == null) return;
            switch (eventType)
            {
                case TraderCallerEventType.OnOrderChanged:
                    var action1 = action as Action<BrokerAccount, OrderInfo>;
                    CurrentTradeCaller.OnOrderChanged -= action1;
                    Remove(_listOnOrderChanged, action1);
                    break;
                case TraderCallerEventType.OnTransactionChanged:
                    var t2 = action as Action<BrokerAccount, TransactionInfo>;
                    CurrentTradeCaller.OnTransactionChanged -= t2;
                    Remove(_listOnTransactionChanged, t2);
                    break;
                case TraderCallerEventType.OnError:
                    var t4 = action as Action<BrokerAccount, TradeErrorType, string>;
                    CurrentTradeCaller.OnError -= t4;
                    Remove(_listOnError, t4);
                    break;
                case TraderCallerEventType.HasInited:
                    var t5 = action as Action<BrokerAccount, bool>;
                    CurrentTradeCaller.HasInited -= t5;
                    Remove(_listHasInited, t5);
                    break;
                case TraderCallerEventType.OnBankBrokerChanged:
                    var t6 = action as Action<BrokerAccount>;
                    CurrentTradeCaller.OnBankBrokerChanged -= t6;
                    Remove(_listOnBankBrokerChanged, t6);
                    break;
                case TraderCallerEventType.OnConnected:
                    var t7 = action as Action<BrokerAccount, string>;
                    CurrentTradeCaller.OnConnected -= t7;
                    Remove(_listOnConnected, t7);
                    break;
                case TraderCallerEventType.OnDisConnected:
                    var t8 = action as Action<BrokerAccount, string>;
                    CurrentTradeCaller.OnDisConnected -= t8;
                    Remove(_listOnDisConnected, t8);
                    break;
                case TraderCallerEventType.OnExecOrderChanged:
                    var t9 = action as Action<BrokerAccount, ExecOrderInfo>;
                    CurrentTradeCaller.OnExecOrderChanged -= t9;
                    Remove(_listOnExecOrderChanged, t9);
                    break;
                case TraderCallerEventType.Notify:
                    var t10 = action as Action<BrokerAccount, TradeMsg>;
                    CurrentTradeCaller.Notify -= t10;
                    Remove(_listNotify, t10);
                    break;
                case TraderCallerEventType.Requested:
                    var t11 = action as Action<RequestArg>;
                    CurrentTradeCaller.Requested -= t11;
                    Remove(_listRequested, t11);
                    break;
                case TraderCallerEventType.Responsed:
                    var t12 = action as Action<ResponseArg>;
                    CurrentTradeCaller.Responsed -= t12;
                    Remove(_listResponsed, t12);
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
            // Detaching must come before clearing, because the lists are the only record of which
            // handlers to take off the caller. If there is no caller, nothing is detached but the
            // lists are still cleared.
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
            _listCoverLockChanged.Clear();
        }

        #endregion
    }
}

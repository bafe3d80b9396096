/*
 * Turns the SDK's virtual callbacks into .NET events that a subscriber wires up. Callbacks not
 * overridden here keep the base class behaviour.
 */
using hundsun.t2sdk;
using Privotec.Util;
using System;

namespace Flight.Quote
{
    /// <summary>
    /// This adapts the SDK callback interface to events. Only connect, close, register and
    /// business-message callbacks are forwarded; register and message handler exceptions are
    /// logged and swallowed.
    /// </summary>
    public class HsSubscriberCallback : CT2CallbackInterface
    {
        public event Action<CT2Connection, CT2BizMessage> OnReceivedMsg;

        public event Action<CT2Connection> OnConnected;

        public event Action<CT2Connection> OnRegistered;

        public event Action<CT2Connection> OnDisConnected;

        /// <summary>
        /// Neither this method nor OnConnect has a try/catch, so an exception from a close or
        /// connect handler propagates back into the SDK's call.
        /// </summary>
        public override void OnClose(CT2Connection lpConnection)
        {
            OnDisConnected?.Invoke(lpConnection);
        }

        public override void OnConnect(CT2Connection lpConnection)
        {
            if (OnConnected != null)
            {
                OnConnected(lpConnection);
            }
        }

        /// <summary>
        /// hSend is dropped; handlers get only the connection and the message.
        /// </summary>
        public override void OnReceivedBizMsg(CT2Connection lpConnection, int hSend, CT2BizMessage lpMsg)
        {
            try
            {
                if (OnReceivedMsg != null)
                {
                    OnReceivedMsg(lpConnection, lpMsg);
                }
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack, goes to the trade log at fatal
                // level, and the callback then returns normally.
                LogHelper.Trade.LogFatal(ex.ToString() ?? "");
            }
        }

        public override void OnRegister(CT2Connection lpConnection)
        {
            try
            {
                if (OnRegistered != null)
                {
                    OnRegistered(lpConnection);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogFatal(ex.ToString() ?? "");
            }
        }
    }
}

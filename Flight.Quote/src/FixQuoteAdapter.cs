/*
 * Connects to a native quote library through FixDLLImport calls and turns its pushed quote records
 * into QuoteInfo objects raised through OnQuoteReceived. Init opens the connection to
 * AdapterCfg.Address, registers a connection-event callback and opens a first quote subscription.
 * The native side then calls OnSubscribeQuote_CallBack for quote data and
 * OnSubscribeConnect_CallBack for connect and disconnect events, and the latter re-subscribes
 * after a reconnect. Sub replaces the current subscription with one for a symbol list, and UnSub
 * cancels it. The isDisposed and isConnect flags gate all of this, and objLock keeps Sub, UnSub,
 * the reconnect path and Dispose from interleaving.
 */
using Jalsavan.Sdk;
using Flight.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using Flight.Quote.FIX;

namespace Flight.Quote
{
    public class FixQuoteAdapter : IQuoteAdapter
    {
        /// <summary>
        /// Serialises every change to callbackConn, quotesSubs and onQuoteCallback made by Sub,
        /// UnSub, the reconnect resubscription and Dispose.
        /// </summary>
        private readonly object objLock = new object();

        public QuoteAdapterCfg AdapterCfg { get; set; }

        public event Action<string, QuoteInfo> OnQuoteReceived;

        /// <summary>
        /// Signature the native library uses to call back with quote data; Cdecl must match the
        /// native side or the stack is corrupted on return.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool CallBackFunc(int conn, int sess, int nSubs, IntPtr pData);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool ConnectCallBackFunc(int conn, int nEvent, IntPtr pData);

        /// <summary>
        /// Both delegates are kept in fields because the native library holds only a raw function
        /// pointer; a delegate held nowhere else could be garbage-collected while native code still
        /// calls it.
        /// </summary>
        private CallBackFunc onQuoteCallback;
        private ConnectCallBackFunc onConnectCallback;

        /// <summary>
        /// Handle returned by Fix_ConnectEx and passed to every later native call; connectSubs and
        /// quotesSubs are handles from the event registration and the quote subscription, positive
        /// on success.
        /// </summary>
        private int callbackConn;
        private int connectSubs;
        private int quotesSubs;

        /// <summary>
        /// Set by Init and by a successful reconnect resubscription, cleared on a failure event and
        /// by Dispose; Sub and UnSub refuse to run while it is false.
        /// </summary>
        private bool isConnect = false;

        private const string ConnectUser = "quoteuser";
        private const string ConnectPassword = "<password>";

        /// <summary>
        /// AdapterCfg must be assigned first; returns false if connecting, registering for events
        /// or the first subscription fails, and isConnect then stays false.
        /// </summary>
        public bool Init()
        {
            if (!SubCallback())
            {
                return false;
            }

            isConnect = true;

            return true;
        }

        /// <summary>
        /// Returns false when disposed, when the list is null or empty, or when either the flag or
        /// the native state says the connection is down. Otherwise it cancels the subscription held
        /// in quotesSubs and opens a new one for exactly these symbols, so each call replaces the
        /// previous set rather than adding to it.
        /// </summary>
        public bool Sub(List<string> symbols)
        {
            if (isDisposed)
            {
                return false;
            }

            lock (objLock)
            {
                // The null-conditional keeps a null list from throwing here, so the null check
                // just below can reject it.
                string[] stringSymbols = symbols?.ToArray();

                if (symbols == null || symbols.Count == 0)
                {
                    return false;
                }

                if (!isConnect)
                {
                    return false;
                }

                // The native connection state is checked as well as isConnect, so both must agree
                // before any subscription call is made.
                if (FixDLLImport.Fix_IsConnect(callbackConn) != 1)
                {
                    return false;
                }

                EnsureUnsubBeforeSub();

                onQuoteCallback = new CallBackFunc(this.OnSubscribeQuote_CallBack);

                // Symbols are joined with semicolons, e.g. ["a", "b"] becomes "a;b".
                string symbolStr = string.Join(";", stringSymbols);
                // quotesSubs is overwritten even when this fails, so a later UnSub uses the failed
                // handle.
                quotesSubs = FixDLLImport.Fix_SubscribeQuote(callbackConn, onQuoteCallback, IntPtr.Zero, null, symbolStr);
                if (quotesSubs <= 0)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Uses the same guards as Sub. The list is only checked for being non-empty: its contents
        /// are not passed on, and the whole subscription in quotesSubs is cancelled. Returns true
        /// only when the native call returns 1.
        /// </summary>
        public bool UnSub(List<string> symbols)
        {
            if (isDisposed)
            {
                return false;
            }

            lock (objLock)
            {
                string[] stringSymbols = symbols?.ToArray();

                if (symbols == null || symbols.Count == 0)
                {
                    return false;
                }

                if (!isConnect)
                {
                    return false;
                }

                if (FixDLLImport.Fix_IsConnect(callbackConn) != 1)
                {
                    return false;
                }

                return FixDLLImport.Fix_Unsubscibe(callbackConn, quotesSubs) == 1;
            }
        }

        /// <summary>
        /// Called by the native library on connection events. Event 0 re-subscribes and sets
        /// isConnect only if that works; event 1 clears isConnect; other codes are ignored. It
        /// returns true in every case.
        /// </summary>
        private bool OnSubscribeConnect_CallBack(int conn, int nEvent, IntPtr data)
        {
            switch (nEvent)
            {
                case 0:     //连接成功
                    if (SubCallbackForConnectAgain())
                    {
                        isConnect = true;
                    }

                    break;

                case 1:     //连接失败
                    isConnect = false;
                    break;

                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// Order matters: cancel any earlier subscription, connect with a timeout of 10, verify the
        /// link, register for connection events, then subscribe. The first failing step returns
        /// false and skips the steps after it.
        /// </summary>
        private bool SubCallback()
        {
            EnsureUnsubBeforeSub();

            const int TimeOut = 10;
            // Throws NullReferenceException if AdapterCfg is null; the user and password come from
            // the class constants, not from AdapterCfg.
            callbackConn = FixDLLImport.Fix_ConnectEx(AdapterCfg.Address, ConnectUser, ConnectPassword, "", "", "", "", false, TimeOut);
            if (FixDLLImport.Fix_IsConnect(callbackConn) != 1)
            {
                return false;
            }

            onConnectCallback = new ConnectCallBackFunc(OnSubscribeConnect_CallBack);
            connectSubs = FixDLLImport.Fix_SetConnEventEx(callbackConn, onConnectCallback, (IntPtr)0);

            if (connectSubs <= 0)
            {
                return false;
            }

            onQuoteCallback = new CallBackFunc(this.OnSubscribeQuote_CallBack);
            // The symbol argument is null here, whereas Sub passes its joined symbol list.
            quotesSubs = FixDLLImport.Fix_SubscribeQuote(callbackConn, onQuoteCallback, IntPtr.Zero, null, null);
            if (quotesSubs <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs on the native event callback, so it takes objLock to avoid racing with Sub, UnSub
        /// or Dispose, and returns false once disposed. Like SubCallback, it subscribes with a null
        /// symbol argument.
        /// </summary>
        private bool SubCallbackForConnectAgain()
        {
            if (isDisposed)
            {
                return false;
            }

            lock (objLock)
            {
                if (FixDLLImport.Fix_IsConnect(callbackConn) != 1)
                {
                    return false;
                }

                onQuoteCallback = new CallBackFunc(this.OnSubscribeQuote_CallBack);
                quotesSubs = FixDLLImport.Fix_SubscribeQuote(callbackConn, onQuoteCallback, IntPtr.Zero, null, null);
                if (quotesSubs <= 0)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Cancels only when the native connection is up, and ignores the result. On the first call
        /// callbackConn still holds its default of 0.
        /// </summary>
        private void EnsureUnsubBeforeSub()
        {
            if (FixDLLImport.Fix_IsConnect(callbackConn) == 1)
            {
                FixDLLImport.Fix_Unsubscibe(callbackConn, quotesSubs);
            }
        }

        /// <summary>
        /// Reads the record count for the session and returns false when it is below 1. Only the
        /// last record (index count - 1) is used, so with 3 records only index 2 is read. Fields
        /// are fetched by numeric field ids, and the symbol is copied into a 512-character buffer.
        /// </summary>
        private bool OnSubscribeQuote_CallBack(int conn, int sess, int nSubs, IntPtr data)
        {
            int retCount = FixDLLImport.Fix_GetCount(sess);
            if (retCount < 1)
            {
                return false;
            }

            int i = retCount - 1;
            StringBuilder objSymbol = new StringBuilder(512);
            FixDLLImport.Fix_GetItem(sess, 719, objSymbol, 512, i);

            double uplimitPrice = FixDLLImport.Fix_GetDouble(sess, 706, i);//涨停价
            double downlimitPrice = FixDLLImport.Fix_GetDouble(sess, 703, i);//跌停价

            double sellPrice1 = FixDLLImport.Fix_GetDouble(sess, 850, i);//卖价1 
            double sellPrice2 = FixDLLImport.Fix_GetDouble(sess, 852, i);//卖价2
            double sellPrice3 = FixDLLImport.Fix_GetDouble(sess, 854, i);//卖价3
            double sellPrice4 = FixDLLImport.Fix_GetDouble(sess, 856, i);//卖价4
            double sellPrice5 = FixDLLImport.Fix_GetDouble(sess, 1359, i);//卖价5

            double buyPrice1 = FixDLLImport.Fix_GetDouble(sess, 842, i);//买价1
            double buyPrice2 = FixDLLImport.Fix_GetDouble(sess, 844, i);//买价2
            double buyPrice3 = FixDLLImport.Fix_GetDouble(sess, 846, i);//买价3
            double buyPrice4 = FixDLLImport.Fix_GetDouble(sess, 848, i);//买价4
            double buyPrice5 = FixDLLImport.Fix_GetDouble(sess, 1357, i);//买价5

            int sellVolume1 = FixDLLImport.Fix_GetLong(sess, 851, i); //卖量1
            int sellVolume2 = FixDLLImport.Fix_GetLong(sess, 853, i); //卖量2

            int sellVolume3 = FixDLLImport.Fix_GetLong(sess, 855, i); //卖量3
            int sellVolume4 = FixDLLImport.Fix_GetLong(sess, 857, i); //卖量4
            int sellVolume5 = FixDLLImport.Fix_GetLong(sess, 1360, i); //卖量5

            int buyVolume1 = FixDLLImport.Fix_GetLong(sess, 843, i); //买量1
            int buyVolume2 = FixDLLImport.Fix_GetLong(sess, 845, i); //买量2
            int buyVolume3 = FixDLLImport.Fix_GetLong(sess, 847, i); //买量3
            int buyVolume4 = FixDLLImport.Fix_GetLong(sess, 849, i); //买量4
            int buyVolume5 = FixDLLImport.Fix_GetLong(sess, 1358, i); //买量5


            double newestPrice = FixDLLImport.Fix_GetDouble(sess, 729, i);//最新价
            double preSettlePrice = FixDLLImport.Fix_GetDouble(sess, 813, i);//昨结算
            double settlementPrice = FixDLLImport.Fix_GetDouble(sess, 1809, i);//今结算
            double clearPrice = FixDLLImport.Fix_GetDouble(sess, 726, i); //昨收价

            int totalVolume = FixDLLImport.Fix_GetLong(sess, 528, i); //成交总量
            int todayPosition = FixDLLImport.Fix_GetLong(sess, 1807, i);  //今仓
            int prePosition = FixDLLImport.Fix_GetLong(sess, 1806, i);  //昨仓

            // Ask and bid prices that are NaN or outside the limit band become 0. A settlement
            // price below 1 or above Int32.MaxValue becomes 0. Rise = last - previous settlement,
            // e.g. 105 - 100 = 5. TodayPosition is the difference, e.g. 1500 - 1200 = 300, while
            // Position keeps the raw value 1500.
            QuoteInfo quoteInfo = new QuoteInfo
            {
                Symbol = objSymbol.ToString(),

                AskPrice1 = ConvertAskBidPrice(sellPrice1, uplimitPrice, downlimitPrice),       //卖方有效
                AskPrice2 = ConvertAskBidPrice(sellPrice2, uplimitPrice, downlimitPrice),
                AskPrice3 = ConvertAskBidPrice(sellPrice3, uplimitPrice, downlimitPrice),
                AskPrice4 = ConvertAskBidPrice(sellPrice4, uplimitPrice, downlimitPrice),
                AskPrice5 = ConvertAskBidPrice(sellPrice5, uplimitPrice, downlimitPrice),


                BidPrice1 = ConvertAskBidPrice(buyPrice1, uplimitPrice, downlimitPrice),       //买方有效
                BidPrice2 = ConvertAskBidPrice(buyPrice2, uplimitPrice, downlimitPrice),
                BidPrice3 = ConvertAskBidPrice(buyPrice3, uplimitPrice, downlimitPrice),
                BidPrice4 = ConvertAskBidPrice(buyPrice4, uplimitPrice, downlimitPrice),
                BidPrice5 = ConvertAskBidPrice(buyPrice5, uplimitPrice, downlimitPrice),

                AskVolume1 = sellVolume1,
                AskVolume2 = sellVolume2,
                AskVolume3 = sellVolume3,
                AskVolume4 = sellVolume4,
                AskVolume5 = sellVolume5,

                BidVolume1 = buyVolume1,
                BidVolume2 = buyVolume2,
                BidVolume3 = buyVolume3,
                BidVolume4 = buyVolume4,
                BidVolume5 = buyVolume5,

                UpperLimitPx = uplimitPrice,
                LowerLimitPx = downlimitPrice,

                LastPrice = newestPrice,
                Rise = newestPrice - preSettlePrice,

                Position = todayPosition,
                PrePosition = prePosition,
                Volume = totalVolume,
                TodayPosition = todayPosition - prePosition,
                PreClosePx = clearPrice,
                PreSettlementPx = preSettlePrice,
                SettlementPx = settlementPrice < 1 || settlementPrice > Int32.MaxValue ? 0 : settlementPrice //正常范围内才赋值
            };

            // A fraction, not a percentage: 5 / 100 gives 0.05.
            quoteInfo.RisePercent = quoteInfo.Rise / preSettlePrice;

            // Handlers run synchronously inside the native callback, before it returns true.
            if (OnQuoteReceived != null)
            {
                OnQuoteReceived(quoteInfo.Symbol, quoteInfo);
            }

            return true;
        }

        #region IDisposable

        private bool isDisposed = false;
        /// <summary>
        /// Checks isDisposed again under the lock so two concurrent calls close the connection only
        /// once. Afterwards Sub, UnSub and the reconnect path all return false.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            lock (objLock)
            {
                if (isDisposed)
                {
                    return;
                }

                isDisposed = true;
                isConnect = false;
                FixDLLImport.Fix_Close(callbackConn);
            }
        }

        /// <summary>
        /// The band is inclusive: with limits 90 and 110, a price of 110 is kept and 110.5 becomes
        /// 0. If either limit is NaN, its comparison is false and does not zero the price.
        /// </summary>
        private double ConvertAskBidPrice(double price, double upperLimitPrice, double lowerLimitPrice)
        {
            if (double.IsNaN(price) || price > upperLimitPrice || price < lowerLimitPrice)
            {
                price = 0;
            }

            return price;
        }

        #endregion
    }

    /// <summary>
    /// Settings handed to an adapter. The FIX adapter reads only Address; the KSFT adapter reads
    /// Address, BrokerAccount and Password.
    /// </summary>
    public class QuoteAdapterCfg
    {
        public string Address { get; set; }
        public string Auth { get; set; }
        public string BrokerAccount { get; set; }
        public string Password { get; set; }
        public string SafeMode { get; set; }
        public string CommuPassword { get; set; }
        public bool IsFens { get; set; }
    }
}

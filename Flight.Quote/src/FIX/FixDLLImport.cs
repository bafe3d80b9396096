/*
 * Declares the native entry points the quote adapter calls: open and close a connection, watch its
 * events, subscribe quotes for a market and symbol list, and read fields of a pushed quote session
 * by field id and row. Every declaration uses StdCall, and the declarations that take text marshal
 * it as ANSI.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Flight.Quote.FIX
{
    /// <summary>
    /// P/Invoke declarations of the FIX API library (FixApi.dll) for its quote calls, with the
    /// callback types the quote adapter hands in: connect, connection events, the quote
    /// subscription and the fields of a pushed quote.
    /// </summary>
    public static class FixDLLImport
    {
        public const string DllName = "FixApi.dll";

        /// <summary>
        /// The bool parameter is marshalled as a four-byte Win32 BOOL by default.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Fix_ConnectEx(string pszAddr, string pszUser, string pszPwd, string pszFileCert, string pszCertPwd, string pszFileCA, string pszProcotol, bool bVerify, int nTimeOut);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern int Fix_IsConnect(int conn);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern int Fix_Close(int conn);

        /// <summary>
        /// Passing a delegate does not keep it alive. The caller must hold a reference for as long
        /// as the library may call back, or the garbage collector can free it.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern int Fix_SetConnEventEx(int conn, FixQuoteAdapter.ConnectCallBackFunc pfn, IntPtr data);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Fix_SubscribeQuote(int conn, FixQuoteAdapter.CallBackFunc pfn, IntPtr data, string pszMarket, string pszSymbols);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern int Fix_Unsubscibe(int conn, int subs);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern int Fix_GetCount(int sess);

        /// <summary>
        /// val receives ANSI text, so the StringBuilder needs a capacity of at least size
        /// characters before the call.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Fix_GetItem(int sess, int id, StringBuilder val, int size, int row);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern int Fix_GetLong(int sess, int id, int row);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern double Fix_GetDouble(int sess, int id, int row);
    }
}

/*
 * Declares the native entry points of FixApi.dll, all with the StdCall convention. Calls split by
 * the handle they take: conn for a connection (status, close, events and the order, trade and
 * message subscriptions) and sess for a session allocated on a connection. Through the session a
 * request is built from a function number and numbered fields, run, and its answer read back by
 * field id and row; callbacks come back through the two delegate types.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Flight.TradeCore
{
    /// <summary>
    /// P/Invoke declarations of the FIX API library (FixApi.dll): connections, sessions, request
    /// fields, answers, subscriptions and the terminal information it collects.
    /// </summary>
    public static class FixDLLImport
    {
        /// <summary>
        /// Every import below binds to this file name; P/Invoke loads the library at the first call
        /// to any of them, so a missing DLL surfaces then as a DllNotFoundException.
        /// </summary>
        public const string DllName = "FixApi.dll";

        /// <summary>
        /// A delegate instance handed to native code must stay referenced from managed code for as
        /// long as the library may call it, or the garbage collector can reclaim it; the bool
        /// return marshals as a four-byte Win32 BOOL.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate bool CallBackFunc(int conn, int sess, int nSubs, IntPtr data);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate bool ConnectCallBackFunc(int conn, int nEvent, IntPtr data);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern int Fix_Initialize();

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern int Fix_Uninitialize();

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Fix_SetAppInfo(string pszAppName, string pszVersion);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Fix_SetDefaultInfo(string pszUser, string pszWTFS, string pszFBDM, string pszDestFBDM);

        /// <summary>
        /// bVerify marshals as a four-byte BOOL and the strings as ANSI, so characters outside the
        /// system code page do not survive the call.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Fix_ConnectEx(string pszAddr, string pszUser, string pszPwd, string pszFileCert, string pszCertPwd, string pszFileCA, string pszProcotol, bool bVerify, int nTimeOut);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern int Fix_IsConnect(int conn);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern int Fix_Close(int conn);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern int Fix_AllocateSession(int conn);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern int Fix_ReleaseSession(int sess);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern int Fix_SetTimeOut(int sess, int timeOut);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern int Fix_CreateHead(int sess, int nFunc);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Fix_SetString(int sess, int id, string val);

        /// <summary>
        /// Carries only a 32-bit int; larger integers fit only through the string or double
        /// setters.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern int Fix_SetLong(int sess, int id, int val);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern int Fix_SetDouble(int sess, int id, double val);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern int Fix_Run(int sess);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern int Fix_GetCode(int sess);

        /// <summary>
        /// Text comes back through a caller-supplied StringBuilder; size tells the library how many
        /// characters it may write, so it has to match the builder's capacity.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Fix_GetErrMsg(int sess, StringBuilder msg, int size);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern int Fix_GetCount(int sess);

        /// <summary>
        /// row selects which answer row to read; Fix_GetLong and Fix_GetDouble take the same field
        /// id and row.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Fix_GetItem(int sess, int id, StringBuilder val, int size, int row);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern int Fix_GetLong(int sess, int id, int row);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern double Fix_GetDouble(int sess, int id, int row);

        /// <summary>
        /// The StringBuilder marshals as a writable buffer, so the library can rewrite the text in
        /// place.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Fix_Encode(StringBuilder data);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern int Fix_SetConnEventEx(int conn, ConnectCallBackFunc pfn, IntPtr data);

        /// <summary>
        /// The three subscription calls share one shape: a connection, the callback and its data
        /// pointer, then four ANSI strings passed as given.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Fix_SubscribeOrderRtn(int conn, CallBackFunc pfn, IntPtr data, string pszKHH, string pszGSDM, string pszYYB, string pszRtnType);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Fix_SubscribeTradeRtn(int conn, CallBackFunc pfn, IntPtr data, string pszKHH, string pszGSDM, string pszYYB, string pszRtnType);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Fix_SubscribeTrdMessage(int conn, CallBackFunc pfn, IntPtr data, string pszKHH, string pszGSDM, string pszYYB, string pszRtnType);

        /// <summary>
        /// Bound to FixApi.dll through DllName, not to the Windows API function of the same name;
        /// it fills two caller-supplied buffers, each with its own size.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int GetSystemInfo(StringBuilder info, int infoSize, StringBuilder infoInt, int infoIntSize);
    }
}

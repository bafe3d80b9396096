using System;
using System.Runtime.InteropServices;

namespace Flight.Sdk.Condition
{
    /// <summary>
    /// P/Invoke declarations of the condition-order middle station for RequestTransMid: Initialize
    /// connects an account, SubTradePush and SubCondiPush register the reply callbacks, and
    /// ReqCondiOrder sends a JSON request; each returns a negative value when it cannot be sent.
    /// The library is the one Flight.TradeCore's simulation TradeImport names.
    /// </summary>
    public static class TradeImport
    {
        const string DllName = @"ConditionCppWrap.dll";

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public delegate void OnRspNofityDel(int funcID, int requestID, int code, string value);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public delegate void OnRspRowDel(int funcID, int requestID, string value, [MarshalAs(UnmanagedType.I1)] bool isLast);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void OnRspCondiDel(int funcID, int requestID, IntPtr value, int len);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int Initialize(string address, string account);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SubTradePush(OnRspNofityDel onRspNofity, OnRspRowDel onRspRow);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SubCondiPush(OnRspCondiDel onRspCondi);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int ReqCondiOrder(int requestID, string json);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void CloseT();
    }
}

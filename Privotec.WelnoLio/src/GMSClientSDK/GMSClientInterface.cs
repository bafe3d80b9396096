/*
 * Declares the native SDK entry points and wraps them so callers pass models and managed
 * delegates. CreatServerSession yields the handle that ConnectSession, PushRequestAsync,
 * GetSessionStatus and DestructionSession take. Each delegate handed to native code is also stored
 * in a static field or dictionary. A marshaled function pointer stays valid only while its
 * delegate is reachable, and the garbage collector cannot see references held by native code.
 * Session delegates are released in DestructionSession, and response delegates are keyed by their
 * request's pContent.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

namespace Privotec.WelnoLio.GMSClientSDK
{
    /// <summary>
    /// Wrapper of the native GMS session SDK (GMSClientSDK.dll): models go across as JSON, and the
    /// callbacks handed to the SDK are kept alive here for as long as the SDK may call them.
    /// </summary>
    public static class GMSClientInterface
    {
        private const string SDK = "GMSClientSDK";

        public enum GMSEngineVersion
        {
            GMSOptVersion = 0,
        }

        public enum LogType
        {
            GMS_LOG_LEVEL_DEBUG = 0,
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void LogCallback(string msg);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void SessionEventCallback(IntPtr hSession, int sessionEvent, int error, string msg);

        /// <summary>
        /// Unlike the other callbacks, header and body arrive as raw pointers with lengths rather
        /// than as marshaled strings.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ServerPushCallback(IntPtr hSession, IntPtr header, uint headerLength, IntPtr body, uint bodyLength);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void ResponseCallback(IntPtr pContent, int result, string header, uint headerLength, string body, uint bodyLength);

        /// <summary>
        /// Kept in a field so the log delegate passed to GMS_SDKInit is not collected while the SDK
        /// may still log through it.
        /// </summary>
        private static LogCallback _log;
        /// <summary>
        /// Holds the event and push delegates for each session handle; removing an entry lets them
        /// be collected.
        /// </summary>
        private static readonly ConcurrentDictionary<IntPtr, Delegate[]> _sessionCallbacks = new ConcurrentDictionary<IntPtr, Delegate[]>();
        /// <summary>
        /// Holds the response delegates by request context pointer; a later request with the same
        /// pContent replaces the stored delegate.
        /// </summary>
        private static readonly ConcurrentDictionary<IntPtr, ResponseCallback> _responseCallbacks = new ConcurrentDictionary<IntPtr, ResponseCallback>();

        [DllImport(SDK, EntryPoint = "GMS_SDKInit", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NativeSDKInit(int version, LogCallback log, int level);

        [DllImport(SDK, EntryPoint = "GMS_SetAuthInfo", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void NativeSetAuthInfo(string authInfoJson);

        [DllImport(SDK, EntryPoint = "GMS_CreateServerSession", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr NativeCreateServerSession(string serverInfoJson, SessionEventCallback sessionEvent, ServerPushCallback serverPush, out int error);

        [DllImport(SDK, EntryPoint = "GMS_ConnectSession", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int NativeConnectSession(IntPtr hSession, string authHeadJson);

        [DllImport(SDK, EntryPoint = "GMS_PushRequestAsync", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int NativePushRequestAsync(IntPtr hSession, IntPtr pContent, ResponseCallback response, int requestType, string header, string body);

        [DllImport(SDK, EntryPoint = "GMS_GetSessionStatus", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NativeGetSessionStatus(IntPtr hSession);

        [DllImport(SDK, EntryPoint = "GMS_DestructionSession", CallingConvention = CallingConvention.Cdecl)]
        private static extern void NativeDestructionSession(IntPtr hSession);

        public static bool SDKInit(GMSEngineVersion version, Action<string> log, LogType level)
        {
            // The wrapper lambda lets log be null: messages are then dropped instead of throwing
            // inside a native callback.
            _log = msg => log?.Invoke(msg);
            // A native result of 0 means success, and any other code gives false.
            return NativeSDKInit((int)version, _log, (int)level) == 0;
        }

        public static void SetAuthInfo(AuthInfoModel authInfo)
        {
            NativeSetAuthInfo(JsonHelper.SerializeObjectByModel(authInfo));
        }

        public static IntPtr CreatServerSession(ServerInfoModel serverInfo, SessionEventCallback sessionEvent, ServerPushCallback serverPush, out int error)
        {
            var hSession = NativeCreateServerSession(JsonHelper.SerializeObjectByModel(serverInfo), sessionEvent, serverPush, out error);
            // A zero handle means creation failed (see error), and no delegates are stored for it.
            if (hSession != IntPtr.Zero)
            {
                _sessionCallbacks[hSession] = new Delegate[] { sessionEvent, serverPush };
            }
            return hSession;
        }

        public static void ConnectSession(IntPtr hSession, AuthHead authHead)
        {
            NativeConnectSession(hSession, JsonHelper.SerializeObjectByModel(authHead));
        }

        public static void PushRequestAsync(IntPtr hSession, IntPtr pContent, ResponseCallback response, int requestType, string header, string body)
        {
            // Stored before the native call so the delegate is already rooted if the SDK invokes
            // it before the call returns.
            _responseCallbacks[pContent] = response;
            NativePushRequestAsync(hSession, pContent, response, requestType, header, body);
        }

        public static int GetSessionStatus(IntPtr hSession)
        {
            return NativeGetSessionStatus(hSession);
        }

        public static void DestructionSession(IntPtr hSession)
        {
            // The native session is destroyed first so its delegates stay reachable until the SDK
            // can no longer call them.
            NativeDestructionSession(hSession);
            _sessionCallbacks.TryRemove(hSession, out _);
        }
    }
}

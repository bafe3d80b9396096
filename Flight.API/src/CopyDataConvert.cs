using Flight.API;
using Flight.Base;
using System;

namespace Flight.API
{
    /// <summary>
    /// Native layout read from lParam; field order must match Windows COPYDATASTRUCT.
    /// </summary>
    public struct COPYDATASTRUCT_C
    {
        private UIntPtr dwDataNative;//protocal Int dwData
        public uint dwData { get { return (uint)dwDataNative.ToUInt64(); } set { dwDataNative = (UIntPtr)value; } }
        public uint cbData;//Length of the string
        public IntPtr lpData;//can be int data or string data
    }

    /// <summary>
    /// The CopyData Message fowards to another program
    /// </summary>
    public struct COPYDATASTRUCT_C_SHARP
    {
        /// <summary>
        /// Layout used for sending; lpData marshals as a native string pointer.
        /// </summary>
        private UIntPtr dwDataNative;//protocal Int dwData
        public uint dwData { get { return (uint)dwDataNative.ToUInt64(); } set { dwDataNative = (UIntPtr)value; } }
        public uint cbData;//Length of the string
        public string lpData;//can be int data or string data
    }

    /// <summary>
    /// The CopyData Message fowards to another program
    /// </summary>
    public struct COPYDATASTRUCT_C_SHARP_EX
    {
        public uint dwData;//protocal Int dwData
        public uint cbData;//Length of the string
        public string lpData;//can be int data or string data
        /// <summary>
        /// Raw pointer from the native struct, kept alongside the decoded string.
        /// </summary>
        public IntPtr pre_lpData;
    }

    public class CopyDataConvert
    {
        /// <summary>
        /// Maps outgoing app message types to protocol codes; unmapped types give 0.
        /// </summary>
        public uint ConvertMsgType(MsgType msg)
        {
            uint msgType = 0;
            switch (msg)
             {
                case MsgType.NormeVikLoginResponse:
                    msgType = (uint)NormeVikProtocol.LoginResponse;
                    break;
                case MsgType.NormeVikAppExit:
                    msgType = (uint)NormeVikProtocol.AppExit;
                    break;
                case MsgType.NormeVikConnectionState:
                    msgType = (uint)NormeVikProtocol.ConnectionState;
                    break;
                default:
                    break;
            }
            return msgType;
        }

        /// <summary>
        /// Maps incoming protocol codes to app message types; LoginResponse and ConnectionState are
        /// outbound only and give None.
        /// </summary>
        public  MsgType ConvertDwtype(int msg)
        {
            MsgType msgType = MsgType.None; 
            switch (msg)
            {
                case (int)NormeVikProtocol.AppExit:
                    msgType = MsgType.NormeVikAppExit;
                    break;
                case (int)NormeVikProtocol.WindowShowOrHide:
                    msgType = MsgType.NormeVikShowOrHideWindow;
                    break;
                case (int)NormeVikProtocol.LoadUserList:
                    msgType = MsgType.NormeVikUserList;
                    break;
                case (int)NormeVikProtocol.SencodLoadUserList:
                    msgType = MsgType.NormeVikSencondUserList;
                    break;
                default:
                    break;
            }
            return msgType;
        }
    }

    public class NormeVikKeys
    {
        /// <summary>
        /// Payload strings for a LoginResponse message.
        /// </summary>
        public const string LoginResponseSuccess = "0";
        public const string LoginResponseFail = "1";
    }
   
}

using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Flight.Base;

using System.Windows.Interop;

namespace Flight.API
{
    /// <summary>
    /// CopyData 跟外部程序交互
    /// </summary>
    public class CopyDataAPI:ICopyDatable
    {
        
        /// <summary>
        /// Windows message number for WM_COPYDATA; the hook matches incoming messages against it
        /// and both send paths use it.
        /// </summary>
        public  const int WM_COPYDATA = 0x004A;
        /// <summary>
        /// Milliseconds SendMessageTimeout waits for the parent window before giving up, so a hung
        /// host cannot block the sender indefinitely.
        /// </summary>
        public  const int TIMEOUT=500;//ms

       /// <summary>
       /// 自定义事件
       /// </summary>
        public event DelegateReceiveGolbal OnReceiveGolbalMsg;

        private IntPtr SelfIntPtr { get; set; } = IntPtr.Zero;

        private CopyDataConvert copyDataConvert = new CopyDataConvert();

        /// <summary>
        /// Self window's handle 
        /// </summary>
        public IntPtr ParentIntPtr { get; set; }

        /// <summary>
        /// 注册CopyData
        /// </summary>
        /// <param name="window">注册程序的Window 对象</param>
        public void RegisterWindow(System.Windows.Window window)
        {
            // EnsureHandle creates the HWND even if the window has not been shown yet, so sending
            // and hooking can start before the window appears.
            this.SelfIntPtr = new WindowInteropHelper(window).EnsureHandle();
            HwndSource hSource = HwndSource.FromHwnd(this.SelfIntPtr);
            if (hSource != null)
            {
                // The hook is only added when an HwndSource exists for the handle; otherwise
                // incoming messages are never received.
                hSource.AddHook(WndProc);
            }
        }

        /// <summary>
        /// 回调事件
        /// </summary>
        /// <param name="hwnd">The handle</param>
        /// <param name="msg">the message</param>
        /// <param name="wParam">A pointer to the window receiving the copy data message. 发送</param>
        /// <param name="lParam">A pointer to a CopyDataStruct structure that contains the data to be copied.</param>
        /// <param name="handled">Whether the Microsoft Windows Presentation Foundation (WPF) message was handled</param>
        /// <returns></returns>
        unsafe IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
           
            if (msg == WM_COPYDATA)
            {
                COPYDATASTRUCT_C_SHARP_EX copydataStruct = new COPYDATASTRUCT_C_SHARP_EX();
                
                // lParam of WM_COPYDATA points to a native COPYDATASTRUCT owned by the sender,
                // valid only during this call, so the payload is copied out here.
                COPYDATASTRUCT_C* CdataStruct = (COPYDATASTRUCT_C*)(lParam.ToPointer());

                copydataStruct.dwData = CdataStruct->dwData;
                copydataStruct.cbData = CdataStruct->cbData;
                copydataStruct.pre_lpData = (*CdataStruct).lpData;
                // cbData is unsigned, so this branch never runs and every message goes on to be
                // read.
                if (copydataStruct.cbData < 0)
                {
                    handled = true;
                    return hwnd;//hwnd
                }

                if (copydataStruct.cbData >= 0)
                {
                    byte[] Buffer = new byte[copydataStruct.cbData];// gets the string from NormeVik
                    // Copies exactly cbData bytes; a zero length yields an empty string without
                    // touching lpData.
                    Marshal.Copy(CdataStruct->lpData, Buffer, 0, (int)copydataStruct.cbData);
                    // Decoded with the system ANSI code page, matching how SendMessage measures
                    // byte counts.
                    copydataStruct.lpData = Encoding.Default.GetString(Buffer);

                    int msgType = (int)copydataStruct.dwData;

                    // Unknown dwData values become MsgType.None but are still raised to listeners.
                    MsgType reciveMsgType = this.copyDataConvert.ConvertDwtype(msgType);

                    string msgString = copydataStruct.lpData;

                    this.OnReceiveGolbalMsg?.Invoke(reciveMsgType, msgString);   //发送事件 UI
                     
                }
                
            }
            return hwnd;
        }

        #region 发送方

        /// <summary>
        /// 异步发送
        /// </summary>
        /// <param name="msgType"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public int SendAsync(MsgType msgType, string msg)
        {
            // Only MsgType values of 5000 and above are sent to the host; lower values return 0
            // silently.
            if ((int)msgType < 5000)
            {
                return 0;
            }
            uint dwType = this.copyDataConvert.ConvertMsgType(msgType);
            // Fire-and-forget: the result and any exception from the send are not observed, and
            // the call always returns 0.
            Task.Run(() =>
            {
               return this.SendMessage(dwType, msg);
            });
            return 0;
        }
        public int Send(MsgType msgType, string msg)
        {
            if ((int)msgType < 5000)
            {
                return 0;
            }
            uint dwType = this.copyDataConvert.ConvertMsgType(msgType);
            return this.SendMessage(dwType, msg);
        }
        private int SendMessage(uint msgType, string msg)
        {
            // A null message sends nothing.
            if (msg == null)
            {
                return 0;
            }
            COPYDATASTRUCT_C_SHARP _sendingStruct = default;
            _sendingStruct.dwData = msgType;
            // cbData is the ANSI byte count of msg, e.g. "0" gives 1.
            _sendingStruct.cbData = (uint)Encoding.Default.GetByteCount(msg);
            _sendingStruct.lpData = msg;

            IntPtr ptrCopyData = Marshal.AllocCoTaskMem(Marshal.SizeOf(_sendingStruct));
            // StructureToPtr marshals lpData as a native string that the struct points to;
            // DestroyStructure frees that string and FreeCoTaskMem the struct block.
            Marshal.StructureToPtr(_sendingStruct, ptrCopyData, false);

            if (this.SelfIntPtr != IntPtr.Zero)
            {
                IntPtr result = IntPtr.Zero;
                // 0x2 is SMTO_ABORTIFHUNG; the return value and result are not checked.
                int returnvalue = SendMessageTimeoutA(this.ParentIntPtr, WM_COPYDATA, this.SelfIntPtr, ptrCopyData, 0x2, CopyDataAPI.TIMEOUT, ref result);
            }
            else
            {
                // With no own handle registered, wParam is zero and the call waits with no
                // timeout.
                SendMessage(this.ParentIntPtr, CopyDataAPI.WM_COPYDATA, IntPtr.Zero, ptrCopyData); //Sender is null now. 
            }
            Marshal.DestroyStructure(ptrCopyData, typeof(COPYDATASTRUCT_C_SHARP));
            Marshal.FreeCoTaskMem(ptrCopyData);
            return 0;
        }

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        static extern int SendMessage(IntPtr hwnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32", EntryPoint = "SendMessageTimeout")]
        private static extern int SendMessageTimeoutA(IntPtr hwnd, int MSG, IntPtr wParam, IntPtr lParam, int fuFlags, int uTimeout, ref IntPtr lpdwResult);

        #endregion
    }
}

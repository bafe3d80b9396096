using System;

namespace Flight.API
{
    using System.Security.Permissions;
    using System.Windows;
    using System.Windows.Interop;

    /// <summary>
    /// 课堂终端客户端 CopyData发送接口
    /// 主进程与宿主程序交互
    /// </summary>
    public interface ICopyDatable:ICommunicable
    {
        /// <summary>
        /// Must be called before messages can be received.
        /// </summary>
        void RegisterWindow(Window window); //Get self window handle
        /// <summary>
        /// Target window handle that outgoing messages are sent to.
        /// </summary>
        IntPtr ParentIntPtr { get; set; }
    }
}

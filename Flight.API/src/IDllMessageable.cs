using System;

namespace Flight.API
{
    /// <summary>
    /// 主进程与内部Dll进程交互
    /// </summary>
    public interface IDllMessageable:ICommunicable
    {
        /// <summary>
        /// 内部主进程接收Dll进程
        /// </summary>
        Action<int, string> ReceiveDllMsgAction { set; } 
        /// <summary>
        /// 向内部Dll进程发送消息
        /// </summary>
        /// <param name="msgType">协议类型</param>
        /// <param name="msg">消息内容</param>
        void NotifyReciveDllMsg(int msgType, string msg);
        /// <summary>
        /// 异步情况下，向内部Dll进程发送消息
        /// </summary>
        /// <param name="msgType">协议类型</param>
        /// <param name="msg">消息内容</param>
        void NotifyReciveDllMsgAsync(int msgType, string msg);
    }
}

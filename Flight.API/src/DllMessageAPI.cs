/*
 * Relays messages in both directions between this process and an outside party. Outbound, Send
 * calls the delegate set through ReceiveDllMsgAction at once, while SendAsync queues the message
 * for a background thread that calls the same delegate. Inbound, NotifyReciveDllMsg raises
 * OnReceiveGolbalMsg on the caller's thread, while NotifyReciveDllMsgAsync queues it for a second
 * background thread that raises the event. Both threads start in the constructor and loop for the
 * object's lifetime.
 */
using Flight.Base;
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Flight.API
{
    public delegate void DelegateReceiveGolbal(MsgType msgType, string msg);
    public class DllMessageAPI
    {
        private ConcurrentQueue<string[]> tradeReceiveQueue = new ConcurrentQueue<string[]>();
        private ConcurrentQueue<string[]> tradeSendQueue = new ConcurrentQueue<string[]>();
        private Thread tradeRecevieThread;
        private Thread tradeSendThread;
        /// <summary>
        /// Both workers are background threads, so they never keep the process alive at exit.
        /// </summary>
        public DllMessageAPI()
        {
            tradeRecevieThread = new Thread(ExecuteTradeReceive)
            {
                IsBackground = true
            };
            tradeRecevieThread.Start();
            tradeSendThread = new Thread(ExecuteTradeSend)
            {
                IsBackground = true
            };
            tradeSendThread.Start();
        }
        /// <summary>
        /// Write-only; while it is unset, Send and the send thread discard outgoing messages.
        /// </summary>
        private Action<int, string> _sendDllAction; public Action<int, string> ReceiveDllMsgAction
        {
            set => _sendDllAction = value;
        }
        public int Send(MsgType msgType, string msg)
        {
            _sendDllAction?.Invoke((int)msgType, msg);
            return 0;
        }
        public int SendAsync(MsgType msgType, string msg)
        {
            // The type is queued as its enum name text; ExecuteTradeSend parses it back and drops
            // any entry that fails to parse.
            tradeSendQueue.Enqueue(new string[] { msgType.ToString(), msg });
            return 0;
        }
        private void ExecuteTradeSend()
        {
            while (true)
            {
                string[] entry;
                if (tradeSendQueue.TryDequeue(out entry))
                {
                    if (entry != null)
                    {
                        if (entry.Length == 2)
                        {
                            if (Enum.TryParse(entry[0], out MsgType msgType))
                            {
                                _sendDllAction?.Invoke((int)msgType, entry[1]);
                            }
                        }
                    }
                }
                else
                {
                    // An empty queue is polled again after 20 ms, so a queued message can wait
                    // about that long.
                    Thread.Sleep(20);
                }
            }
        }


        public event DelegateReceiveGolbal OnReceiveGolbalMsg;
        ///<summary>
        /// 直接触发接收事件
        ///</summary>
        ///<param name="msgType">消息格式</param>
        ///<param name="msg">消息内容</param>
        public void NotifyReciveDllMsg(int msgType, string msg)
        {
            // Handlers run synchronously here, and the int is cast without any range check.
            this.OnReceiveGolbalMsg?.Invoke((MsgType)msgType, msg);
        }
        ///<summary>
        /// 插入到队列，接收模块异常退出，外部不会阻塞
        ///</summary>
        ///<param name="msgType">消息格式</param>
        ///<param name="msg">消息内容</param>
        public void NotifyReciveDllMsgAsync(int msgType, string msg)
        {
            // The type is queued as decimal text, so 5 becomes "5" and ExecuteTradeReceive
            // converts it back with Convert.ToInt32.
            this.tradeReceiveQueue.Enqueue(new string[] { msgType.ToString(), msg });
        }
        private void ExecuteTradeReceive()
        {
            while (true)
            {
                string[] entry;
                if (this.tradeReceiveQueue.TryDequeue(out entry))
                {
                    if (entry != null)
                    {
                        if (entry.Length == 2)
                        {
                            var msgType = (MsgType)Convert.ToInt32(entry[0]);
                            // Handlers run on this worker thread, not on the thread that queued
                            // the message.
                            this.OnReceiveGolbalMsg?.Invoke(msgType, entry[1]);
                        }
                    }
                }
                else
                {
                    Thread.Sleep(20);
                }
            }
        }
    }
}

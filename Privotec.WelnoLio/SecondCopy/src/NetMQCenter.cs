/*
 * Provides one NetMQ bridge to a local peer for the whole process. InitServer connects a request
 * socket to the send port and binds a response socket on the receive port, then starts two
 * background loops. SendMessage only enqueues. The send loop dequeues each message, serializes it,
 * sends it and waits for the reply frame, because a request socket must alternate send and
 * receive. The receive loop blocks for a frame and answers at once with an empty frame. It then
 * raises ReceiveNotifyEvent with the deserialized message on a thread-pool task. Both loops keep
 * running only while HappData.IsHappRun is true and the sockets were created.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Privotec.MqApi;
using NetMQ;
using NetMQ.Sockets;

namespace Privotec.WelnoLio
{
    public delegate void DelegateReceiveGolbal(MsgData data);

    public delegate void DelegateReplyGolbal(MsgData data);

    public class NetMqCenter
    {
        private RequestSocket _sendSocket;
        private ResponseSocket _recieveSocket;

        /// <summary>
        /// Used both as the start-up wait before each loop begins and as the idle wait when the
        /// send queue is empty.
        /// </summary>
        private const int EXE_DELAY_TIME = 1000;

        private static NetMqCenter _netmqCenter;

        private static object centerLock = new object();

        private bool _initSuccess;

        public event DelegateReceiveGolbal ReceiveNotifyEvent;

        public event DelegateReplyGolbal ReplyEvent;

        /// <summary>
        /// Double-checked locking: the lock is taken only while no instance exists, and the second
        /// check stops two racing threads from each creating one.
        /// </summary>
        public static NetMqCenter Instance
        {
            get
            {
                if (_netmqCenter == null)
                {
                    lock (centerLock)
                    {
                        if (_netmqCenter == null)
                        {
                            _netmqCenter = new NetMqCenter();
                        }
                    }
                }
                return _netmqCenter;
            }
        }

        public NetMqCenter()
        {

        }

        /// <summary>
        /// In NetMQ addresses, "&gt;" connects and "@" binds. If creating either socket throws,
        /// _initSuccess stays false and both loops exit after their first delay.
        /// </summary>
        public void InitServer(string sendPort, string recievePort)
        {
            try
            {
                _sendSocket = new RequestSocket(">tcp://localhost:" + sendPort);

                _recieveSocket = new ResponseSocket("@tcp://localhost:" + recievePort);

                _initSuccess = true;
            }
            catch (System.Exception ex)
            {
                TraceIDControl.instance.AddErrorTraceAndLog(ex, "InitServer", "Netmq InitServer failed:" + ex.ToString());
            }
            
            StartSendTask();
            StartReceiveTask();
        }

        private ConcurrentQueue<MsgData> _sendQueue = new ConcurrentQueue<MsgData>();

        public void SendMessage(MsgData data)
        {
            _sendQueue.Enqueue(data);
        }

        /// <summary>
        /// async void, so the caller does not wait and errors inside the loop are only logged. If
        /// serialization fails, msg stays empty and an empty frame is still sent, which keeps the
        /// request/reply exchange in step.
        /// </summary>
        private async void StartSendTask()
        {
            await Task.Delay(EXE_DELAY_TIME);

            while (HappData.IsHappRun && _initSuccess)
            {
                try
                {
                    MsgData data;
                    if (_sendQueue.TryDequeue(out data))
                    {
                        string msg = string.Empty;
   
                        try
                        {
                            msg = JsonHelper.Instanse.Serialize(data);
                        }
                        catch (Exception e)
                        {
                            Logger.LogWhenInnerUser($"发送消息时序列化失败，对象:{data} 错误信息:{e.Message}");
                        }
             
                        Logger.LogWhenInnerUser("发送消息：" + msg);
                        _sendSocket.SendFrame(msg);
                        // The reply content is discarded, but it must be received before the next
                        // SendFrame, or the request socket refuses to send.
                        _sendSocket.ReceiveFrameString();
                    }
                    else
                    {
                        await Task.Delay(EXE_DELAY_TIME);
                    }

                }
                catch (System.Exception ex)
                {
                    TraceIDControl.instance.AddErrorTraceAndLog(ex, "StartSendTask", "SendFrame failed:" + ex.ToString());
                }

            }
        }

        private async void StartReceiveTask()
        {
            await Task.Delay(EXE_DELAY_TIME);

            while (HappData.IsHappRun && _initSuccess)
            {
                try
                {
                    // Blocks the loop's thread until a frame arrives, so the run flag is checked
                    // again only after each message.
                    var msg = _recieveSocket.ReceiveFrameString();
                    Logger.LogWhenInnerUser("收到消息：" + msg);
                    // Answers before handling the message, so the peer's request socket is
                    // released without waiting for event handlers.
                    _recieveSocket.SendFrame("");

                    // Handlers run on the thread pool, so two messages received close together may
                    // be handled in either order. Empty frames are dropped.
                    Task.Run(() =>
                    {
                        if (string.IsNullOrEmpty(msg))
                        {
                            return;
                        }

                        var data = JsonHelper.Instanse.DeserializeToStr<MsgData>(msg);
                        ReceiveNotifyEvent?.Invoke(data);
                    });
                }
                catch (System.Exception ex)
                {
                    TraceIDControl.instance.AddErrorTraceAndLog(ex, "StartReceiveTask", "ReceiveFrameString failed:" + ex.ToString());
                }
            }
        }
    }
}

/*
 * Bridges this process to a peer over two NetMQ sockets. SendMessage queues outgoing MsgData, and
 * a background loop sends the queued items one at a time over a request socket. A second loop
 * answers each frame arriving on a response socket and raises ReceiveNotifyEvent with the
 * deserialized message. Both loops start from InitServer and run while HappData.IsHappRun is true;
 * they exit at once if socket creation failed.
 */
using Privotec.WelnoLio.GMSClientSDK;
using NetMQ;
using NetMQ.Sockets;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Privotec.WelnoLio
{
    public class NetMqCenter
    {

        private RequestSocket _sendSocket;
        private ResponseSocket _recieveSocket;
        private const int EXE_DELAY_TIME = 1000;

        private static NetMqCenter _netmqCenter;

        private bool _initSuccess;

        private ConcurrentQueue<Privotec.MqApi.MsgData> _sendQueue = new ConcurrentQueue<MqApi.MsgData>();

        /// <summary>
        /// Double-checked locking on centerLock ensures that concurrent first callers share a
        /// single instance.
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

        public void InitServer(string sendPort, string recievePort)
        {
            try
            {
                // In NetMQ addresses '>' connects and '@' binds: the request socket connects to
                // sendPort, and the response socket binds recievePort, which throws if that port
                // is already taken.
                _sendSocket = new RequestSocket(string.Format(@">tcp://localhost:{0}", sendPort));
                _recieveSocket = new ResponseSocket("@tcp://localhost:" + recievePort);
                _initSuccess = true;
            }
            catch (Exception ex)
            {
                TraceIDControl.instance.AddErrorTraceAndLog(ex, "InitServer", "Netmq InitServer failed:" + ex.ToString());
            }
            
            // The loops start even after a failure; they then find _initSuccess false and return
            // after their first delay.
            StartSendTask();
            StartReceiveTask();
        }

        /// <summary>
        /// 发送mq服务消息
        /// </summary>
        /// <param name="data"></param>
        public void SendMessage(MqApi.MsgData data)
        {
            // Only queues the message; the send loop delivers queued items in FIFO order.
            _sendQueue.Enqueue(data);
        }

        /// <summary>
        /// Errors are caught per iteration and logged, and a message whose send threw is not
        /// requeued.
        /// </summary>
        private async void StartSendTask()
        {
            await Task.Delay(EXE_DELAY_TIME);
            while (HappData.IsHappRun && _initSuccess)
            {
                try
                {
                    Privotec.MqApi.MsgData data;
                    if (_sendQueue.TryDequeue(out data))
                    {
                        var msgBody = JsonHelper.SerializeObjectByModel(data);
                        Logger.LogWhenInnerUser("发送消息：" + msgBody);
                    _sendSocket.SendFrame(msgBody);
                        // A request socket must get a reply before its next send, so each send
                        // blocks for the peer's answer, whose text is discarded.
                        _sendSocket.ReceiveFrameString();
                    }
                    else
                    {
                        await Task.Delay(EXE_DELAY_TIME);
                    }
                }
                catch (Exception ex)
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
                    var msg = _recieveSocket.ReceiveFrameString();
                    Logger.LogWhenInnerUser("收到消息：" + msg);
                    // A response socket must answer before its next receive, so the empty reply
                    // goes first. Handling then moves to the thread pool, so handlers for
                    // consecutive messages may overlap or finish out of order.
                    _recieveSocket.SendFrame("");

                    Task.Run(() =>
                    {
                        if (string.IsNullOrEmpty(msg))
                            return;
                       Privotec.MqApi.MsgData data = JsonHelper.DeserializeObjectByString<Privotec.MqApi.MsgData>(msg);

                        ReceiveNotifyEvent?.Invoke(data);
                    });
                }
                catch (Exception ex)
                {
                    TraceIDControl.instance.AddErrorTraceAndLog(ex, "StartReceiveTask", "ReceiveFrameString failed:" + ex.ToString());
                }
            }
        }
        public event DelegateReceiveGolbal ReceiveNotifyEvent;
        public event DelegateReplyGolbal ReplyEvent;

        private static object centerLock = new object();
    }
}

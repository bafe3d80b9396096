using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using NetMQ;
using NetMQ.Sockets;
using Newtonsoft.Json;
using Privotec.MqApi;
using Privotec.WelnoLio;
using Xunit;

namespace Tests.WelnoLio
{
    /// <summary>
    /// Inside the helper's domain: starts the helper process's parts the way its Main does (without
    /// the WPF Application, which does not run here), plays the terminal on the two NetMQ ports and
    /// runs the tests' jobs.
    /// </summary>
    public sealed class Terminal : MarshalByRefObject
    {
        public const int Timeout = 10000;

        private static readonly List<MsgData> _fromHelper = new List<MsgData>();
        private static RequestSocket _toHelper;

        public static string Argument { get; private set; }

        public Terminal()
        {
            var sendPort = FreePort();
            var recievePort = FreePort();
            Argument = $"HappSendPort={sendPort},HappRecievePort={recievePort},Version=3.0.2.41,ProcessId={Process.GetCurrentProcess().Id}";

            var assembly = typeof(FutureHelperProduct).Assembly;
            assembly.GetType("Privotec.WelnoLio.Program").GetMethod("InitParam", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { new[] { Argument } });
            File.Delete(HelperLogPath());
            assembly.GetType("Privotec.WelnoLio.Logger").GetMethod("InitLogger").Invoke(null, null);
            new FutureHelperProduct();
            GMSClientManager.GetInstance().StartGMSClient();

            // The terminal binds the port the helper sends to and connects to the one it listens on.
            var bound = new ManualResetEventSlim();
            new Thread(() => Receive(recievePort, bound)) { IsBackground = true }.Start();
            bound.Wait(Timeout);
            _toHelper = new RequestSocket($">tcp://localhost:{sendPort}");
        }

        /// <summary>Runs one job in this domain; returns its failure, if any.</summary>
        public string Run(Action job)
        {
            try
            {
                job();
                return null;
            }
            catch (Exception e)
            {
                return e.ToString();
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>Sends one message to the helper as the terminal does and waits for its empty reply.</summary>
        public static void Send(HelperMsgType type, string body)
        {
            _toHelper.SendFrame(JsonConvert.SerializeObject(new MsgData(type, body)));
            Assert.True(_toHelper.TryReceiveFrameString(TimeSpan.FromMilliseconds(Timeout), out var reply), "the helper did not answer");
            Assert.Equal("", reply);
        }

        /// <summary>Waits for a message from the helper of the given type whose body contains the text.</summary>
        public static MsgData WaitFor(HelperMsgType type, string bodyPart = "")
        {
            MsgData found = null;
            Until(() =>
            {
                lock (_fromHelper)
                {
                    found = _fromHelper.FirstOrDefault(m => m.MsgType == type && (m.MsgBody ?? "").Contains(bodyPart));
                }
                return found != null;
            }, $"no {type} message containing '{bodyPart}' reached the terminal");
            return found;
        }

        public static void Until(Func<bool> condition, string failure)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < Timeout, failure);
                Thread.Sleep(50);
            }
        }

        /// <summary>The helper's log of today: its folder name holds backslashes, one file name in the temp folder here.</summary>
        public static string HelperLogPath()
        {
            return Path.GetTempPath() + "Privotec\\PrivotecFuturePro\\" + HappData.HappVersion + "\\期货通Helper_" + DateTime.Now.ToString("yyyyMMdd") + ".log";
        }

        public static string HelperLog()
        {
            using (var stream = new FileStream(HelperLogPath(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void Receive(int port, ManualResetEventSlim bound)
        {
            using (var socket = new ResponseSocket($"@tcp://localhost:{port}"))
            {
                bound.Set();
                while (true)
                {
                    if (socket.TryReceiveFrameString(TimeSpan.FromMilliseconds(100), out var frame))
                    {
                        socket.SendFrame("");
                        lock (_fromHelper)
                        {
                            _fromHelper.Add(JsonConvert.DeserializeObject<MsgData>(frame));
                        }
                    }
                }
            }
        }

    }
}

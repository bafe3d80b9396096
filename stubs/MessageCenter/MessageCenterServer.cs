// Stand-in for the message centre (消息中心) that Privotec.WelnoLio's PrivotecTcpClient talks to:
// a loopback TCP server speaking the same framing (FD FD FD FD, eight hex digits of body length,
// a type byte, the body). It answers the token with a verify reply, a login with errorcode=0 and
// a heartbeat with a heartbeat, records every text command, and sends pushes on request.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace MessageCenter
{
    public class MessageCenterServer : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly ConcurrentBag<TcpClient> _clients = new ConcurrentBag<TcpClient>();
        private TcpClient _current;

        /// <summary>Tokens received, in order.</summary>
        public ConcurrentQueue<string> Tokens { get; } = new ConcurrentQueue<string>();

        /// <summary>Text commands received (up to their '\0'), in order.</summary>
        public ConcurrentQueue<string> Commands { get; } = new ConcurrentQueue<string>();

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public MessageCenterServer()
        {
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        /// <summary>Sends one push of app 43 to the last connected client.</summary>
        public void Push(string aid, string pushId, string protocol)
        {
            var json = "{\"PushMsgs\":[{\"appid\":\"43\",\"id\":\"" + pushId + "\",\"aid\":\"" + aid + "\",\"protocol\":" + Quote(protocol) + "}]}";
            var head = Encoding.ASCII.GetBytes("instid=0\nmethod=udns\naction=pushmsgs\nrettype=json\nerrorcode=0\0");
            var jsonBytes = Encoding.UTF8.GetBytes(json);
            Send(_current, 0, head.Concat(BitConverter.GetBytes(jsonBytes.Length)).Concat(jsonBytes).ToArray());
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    _clients.Add(client);
                    _current = client;
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                var stream = client.GetStream();
                bool verified = false;
                while (true)
                {
                    var head = Read(stream, 13);
                    var body = Read(stream, Convert.ToInt32(Encoding.ASCII.GetString(head, 4, 8), 16));
                    if (!verified)
                    {
                        verified = true;
                        Tokens.Enqueue(Encoding.GetEncoding("GB2312").GetString(body));
                        Send(client, 9, Verify("VerifyCode=0\n"));
                    }
                    else if (body.Length == 4)
                    {
                        Send(client, 9, body);
                    }
                    else
                    {
                        var text = Encoding.ASCII.GetString(body);
                        var command = text.Substring(0, text.IndexOf('\0') < 0 ? text.Length : text.IndexOf('\0'));
                        Commands.Enqueue(command);
                        if (command.Contains("action=login"))
                        {
                            Send(client, 0, Encoding.ASCII.GetBytes(command.Replace("appid=43", "errorcode=0") + "\0"));
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        private static byte[] Verify(string lines)
        {
            var result = Encoding.UTF8.GetBytes("login");
            var values = Encoding.UTF8.GetBytes(lines);
            return new byte[] { (byte)'A' }
                .Concat(BitConverter.GetBytes((ushort)result.Length)).Concat(result)
                .Concat(BitConverter.GetBytes((ushort)values.Length)).Concat(values).ToArray();
        }

        private static void Send(TcpClient client, byte type, byte[] body)
        {
            var frame = new byte[] { 0xFD, 0xFD, 0xFD, 0xFD }
                .Concat(Encoding.ASCII.GetBytes(body.Length.ToString("x8"))).Concat(new[] { type }).Concat(body).ToArray();
            lock (client)
            {
                client.GetStream().Write(frame, 0, frame.Length);
            }
        }

        private static byte[] Read(NetworkStream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                if ((n = stream.Read(buffer, read, count - read)) == 0)
                {
                    throw new EndOfStreamException();
                }
            }
            return buffer;
        }

        private static string Quote(string text)
        {
            return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        public void Dispose()
        {
            _listener.Stop();
            foreach (var client in _clients)
            {
                client.Close();
            }
        }
    }
}

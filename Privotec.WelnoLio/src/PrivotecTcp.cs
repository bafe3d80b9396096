/*
 * Opens a TCP connection to a host, choosing the socket address family from what DNS returns and
 * preferring IPv6 when both families resolve. Each connect attempt is bounded by connectTimeout
 * through a race with Task.Delay, and the returned client is not guaranteed to be connected, so
 * callers must check Connected. Null means DNS failed or returned no addresses.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Privotec.WelnoLio
{
    public class PrivotecTcp
    {
        /// <summary>
        /// 创建一个TcpClient, 可以是IPv6的
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public static async Task<TcpClient> CreateTCPConnection(string host, int port, int connectTimeout)
        {
            IPAddress[] addresses = null;
            try
            {
                // Resolution is synchronous and is not covered by connectTimeout.
                addresses = Dns.GetHostAddresses(host);
            }
            catch (System.Exception ex)
            {
                Logger.LogWarn($"域名解析失败 {host} {ex.ToString()}");
            }

            // 当前机器的域名解析不成功，或者找不到任何地址；
            // 那么就不再往下走了，判定为连接失败。
            if (addresses == null || addresses.Length == 0)
            {
                return null;
            }

            // With only IPv4, the default client connects by host name; with only IPv6, an IPv6
            // client does the same. With both, IPv6 addresses are tried first and then IPv4, so
            // the worst case waits about twice connectTimeout, for example 6 s for 3000 ms.
            var v6 = addresses.Where(it => it.AddressFamily == AddressFamily.InterNetworkV6);
            if (v6.Count() == 0)
            {
                var tcp_client = new TcpClient();
                await ClientConnectWithTimeout(tcp_client, host, port, connectTimeout);
                return tcp_client;
            }
            else if (v6.Count() == addresses.Length)
            {
                var tcp_client = new TcpClient(System.Net.Sockets.AddressFamily.InterNetworkV6);
                await ClientConnectWithTimeout(tcp_client, host, port, connectTimeout);
                return tcp_client;
            }
            else
            {
                // 测试v6的连通性
                var tcp_client = new TcpClient(System.Net.Sockets.AddressFamily.InterNetworkV6);
                await ClientConnectWithTimeout(tcp_client, v6.ToArray(), port, connectTimeout);
                if (tcp_client.Connected)
                {
                    return tcp_client;
                }

                // 测试V4的连通性
                tcp_client.Close();
                tcp_client = new TcpClient();
                var v4 = addresses.Where(it => it.AddressFamily != AddressFamily.InterNetworkV6);
                await ClientConnectWithTimeout(tcp_client, v4.ToArray(), port, connectTimeout);
                return tcp_client;
            }

        }

        /// <summary>
        /// 可以设置一个pc上连接超时时间的连接方法
        /// </summary>
        /// <param name="tcp_client"></param>
        /// <param name="host"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        private static async Task ClientConnectWithTimeout(TcpClient tcp_client, string host, int port, int connectTimeout)
        {
            Task connectTask = tcp_client.ConnectAsync(host, port);
            // The connect task is not cancelled when the delay wins; the method returns and leaves
            // it running.
            await Task.WhenAny(connectTask, Task.Delay(connectTimeout));
        }

        private static async Task ClientConnectWithTimeout(TcpClient tcp_client, IPAddress[] ips, int port, int connectTimeout)
        {
            Task connectTask = tcp_client.ConnectAsync(ips, port);
            await Task.WhenAny(connectTask, Task.Delay(connectTimeout));
        }
    }
}

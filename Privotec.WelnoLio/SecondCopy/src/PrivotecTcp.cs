/*
 * Opens a TCP connection to a host, choosing the socket family from its DNS results. Single-family
 * results connect by name on a matching client; mixed results try all IPv6 addresses first, then
 * the others on a fresh client. Each attempt waits at most connectTimeout ms and is not cancelled
 * when that passes, so the returned client may be unconnected and callers must check Connected.
 * null means DNS failed or returned no addresses.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Privotec.WelnoLio
{
    public class PrivotecTcp
    {
        public static async Task<TcpClient> CreateTCPConnection(string host, int port, int connectTimeout)
        {
            IPAddress[] addresses = null;
            try
            {
                addresses = System.Net.Dns.GetHostAddresses(host);
            } catch (Exception ex)
            {
                Logger.LogWarn("域名解析失败 " + host + " " + ex.ToString());
            }
            if (addresses == null || addresses.Length == 0)
            {
                return null;
            }
            var v6s = Array.FindAll(addresses, it => it.AddressFamily == AddressFamily.InterNetworkV6);
            if (v6s.Length == 0)
            {
                var tcpClient = new TcpClient();
                await ClientConnectWithTimeout(tcpClient, host, port, connectTimeout);
                return tcpClient;
            }
            if (v6s.Length == addresses.Length)
            {
                var tcpClient = new TcpClient(AddressFamily.InterNetworkV6);
                await ClientConnectWithTimeout(tcpClient, host, port, connectTimeout);
                return tcpClient;
            }

            // The mixed case can take up to twice connectTimeout: at 3000 ms per stage, up to 6000
            // ms pass before the IPv4 client is returned.
            var tcpClient1 = new TcpClient(AddressFamily.InterNetworkV6);
            await ClientConnectWithTimeout(tcpClient1, v6s, port, connectTimeout);
            if (tcpClient1.Connected)
            {
                return tcpClient1;
            }
            tcpClient1.Close();

            var tcpClient2 = new TcpClient();
            var notv6s = Array.FindAll(addresses, it => !(it.AddressFamily == AddressFamily.InterNetworkV6));
            await ClientConnectWithTimeout(tcpClient2, notv6s, port, connectTimeout);
            return tcpClient2;
        }

        static async Task ClientConnectWithTimeout(TcpClient tcp_client, string host, int port, int connectTimeout)
        {
            // WhenAny does not rethrow a failed connect, so a refused connection shows only as
            // Connected being false.
            await Task.WhenAny(tcp_client.ConnectAsync(host, port),
                        Task.Delay(connectTimeout));
        }
        static async Task ClientConnectWithTimeout(TcpClient tcp_client, IPAddress[] ips, int port, int connectTimeout)
        {
            await Task.WhenAny(tcp_client.ConnectAsync(ips, port),
                        Task.Delay(connectTimeout));
        }
    }
}

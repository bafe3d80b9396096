// The stand-in's HTTPS front, for the addresses the code names with https:// (the account-analysis
// back panel's settlement packages, the analysis switch): a loopback TLS server under a self-signed
// certificate made at start (for the host name and 127.0.0.1), answering GET and POST requests from a
// handler given the path and the posted body (the answer, or 404 when it has none). A client trusts
// the certificate by its hash (Certificate), or a run by adding it to the trusted roots.
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace WebServer
{
    public sealed class HttpsFront : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly Func<string, string, byte[]> _answer;

        /// <summary>A front on a loopback port (0: a free one).</summary>
        public HttpsFront(string hostName, Func<string, string, byte[]> answer, int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _answer = answer;
            Certificate = SelfSigned(hostName);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _ = AcceptAsync();
        }

        public int Port { get; }

        public X509Certificate2 Certificate { get; }

        public void Dispose()
        {
            _listener.Stop();
        }

        private async Task AcceptAsync()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        /// <summary>One request a connection: the request line's path is answered, then the connection closes.</summary>
        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (var tls = new SslStream(client.GetStream()))
                {
                    tls.AuthenticateAsServer(Certificate, false, SslProtocols.Tls12, false);
                    var head = new StringBuilder();
                    var one = new byte[1];
                    while (!head.ToString().EndsWith("\r\n\r\n") && tls.Read(one, 0, 1) == 1)
                        head.Append((char)one[0]);
                    string[] requestLine = head.ToString().Split(' ');
                    string length = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.None).FirstOrDefault(h => h.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase));
                    var posted = new byte[length == null ? 0 : int.Parse(length.Substring(15).Trim())];
                    for (int read = 0, got = 1; read < posted.Length && got > 0; read += got)
                        got = tls.Read(posted, read, posted.Length - read);
                    byte[] body = requestLine.Length > 1 && (requestLine[0] == "GET" || requestLine[0] == "POST") ? _answer(Uri.UnescapeDataString(requestLine[1].Split('?')[0]), Encoding.UTF8.GetString(posted)) : null;
                    string status = body == null ? "404 Not Found" : "200 OK";
                    body = body ?? new byte[0];
                    byte[] header = Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Type: application/octet-stream\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n");
                    tls.Write(header, 0, header.Length);
                    tls.Write(body, 0, body.Length);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
            }
        }

        private static X509Certificate2 SelfSigned(string hostName)
        {
            var keyGenerator = new RsaKeyPairGenerator();
            keyGenerator.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            AsymmetricCipherKeyPair keys = keyGenerator.GenerateKeyPair();
            var name = new X509Name("CN=" + hostName);
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(BigInteger.ValueOf(DateTime.UtcNow.Ticks));
            generator.SetIssuerDN(name);
            generator.SetSubjectDN(name);
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddDays(30));
            generator.SetPublicKey(keys.Public);
            generator.AddExtension(X509Extensions.SubjectAlternativeName, false, new GeneralNames(new[] { new GeneralName(GeneralName.DnsName, hostName), new GeneralName(GeneralName.IPAddress, "127.0.0.1"), new GeneralName(GeneralName.DnsName, "127.0.0.1") }));
            Org.BouncyCastle.X509.X509Certificate certificate = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", keys.Private));
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry(hostName, new AsymmetricKeyEntry(keys.Private), new[] { new X509CertificateEntry(certificate) });
            using (var pfx = new MemoryStream())
            {
                store.Save(pfx, "stand-in".ToCharArray(), new SecureRandom());
                return new X509Certificate2(pfx.ToArray(), "stand-in", X509KeyStorageFlags.Exportable);
            }
        }
    }
}

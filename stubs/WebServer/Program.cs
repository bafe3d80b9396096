// Starts the web-services stand-in (see WebServer.cs) on the loopback port given as the first
// argument (default 9702, the port workspace\HttpReplaceConfig.json names) and its HTTPS front for
// the account-analysis switch's host on the second (default 9703, the port the shipped
// workspace\DNSTest.xml gives futures-api.example); the front's certificate is written to
// futures-api.example.cer in the current folder for the run to trust. An empty line stops it.
using System.Security.Cryptography.X509Certificates;

namespace WebServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var server = new WebServer(args.Length > 0 ? int.Parse(args[0]) : 9702))
            {
                var https = server.Https("futures-api.example", args.Length > 1 ? int.Parse(args[1]) : 9703);
                File.WriteAllText("futures-api.example.cer", "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(https.Certificate.Export(X509ContentType.Cert), Base64FormattingOptions.InsertLineBreaks) + "\n-----END CERTIFICATE-----\n");
                Console.WriteLine($"web services on http://127.0.0.1:{server.Port}/, https://127.0.0.1:{https.Port}/ (certificate {Path.GetFullPath("futures-api.example.cer")})");
                while (!string.IsNullOrEmpty(Console.ReadLine()))
                {
                }
            }
        }
    }
}

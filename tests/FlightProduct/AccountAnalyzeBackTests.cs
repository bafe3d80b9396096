using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Privotec.DrawLineTool.Manager;
using Privotec.Util;
using Xunit;

namespace Tests.FlightProduct
{
    /// <summary>
    /// The account-analysis back panel (AccountAnalyzeBackControl): its settlement package is
    /// downloaded from the address the panel names (its host pointed at the web stand-in's HTTPS
    /// front through HttpHelper's host map) and unpacked as the panel does (gzip, then tar) into
    /// the statement folder the analysis reads (DebugArg.SettlementDir); a package the server
    /// lacks gives no download.
    /// </summary>
    [Collection("Jalsavan web")]
    public class AccountAnalyzeBackTests
    {
        private const string MockSettlementDataUrl = "https://settlement.example/test/{0}.tar.gz";
        private static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>The panel's confirm button: the unpacked statement folder, or null when the download fails.</summary>
        private static async Task<string> Download(string packName, string dirName)
        {
            var dir = Path.Combine(Dir, "users", "AccountAnalyze");
            Directory.CreateDirectory(dir);
            var filePath = Path.Combine(dir, packName + ".tar.gz");
            File.Delete(filePath);
            var content = await HttpHelper.HttpByteArrayAsync(string.Format(MockSettlementDataUrl, packName), 4000);
            if (content == null)
                return null;
            File.WriteAllBytes(filePath, content);
            var path = ZipHelper.ExtractGZip(filePath, dir);
            if (path != null)
                ZipHelper.ExtractTar(path, dir);
            return Path.Combine(dir, packName, dirName);
        }

        [Fact]
        public async Task ThePackageIsDownloadedAndUnpackedIntoTheStatementFolder()
        {
            var validation = ServicePointManager.ServerCertificateValidationCallback;
            var unpacked = Path.Combine(Dir, "users", "AccountAnalyze", "mock01");
            if (Directory.Exists(unpacked))
                Directory.Delete(unpacked, true);
            using (var web = new WebServer.WebServer())
            {
                var https = web.Https("settlement.example");
                DnsTestManager.Instance.DnsMainIp["settlement.example"] = "127.0.0.1:" + https.Port;
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => certificate.GetCertHashString() == https.Certificate.GetCertHashString();
                try
                {
                    Assert.Null(await Download("no-such-package", "ctp"));
                    var settleDir = await Download("mock01", "ctp");

                    Assert.Equal(File.ReadAllText(Path.Combine(Dir, "FlightSdk", "CtpStatement.txt")), File.ReadAllText(Path.Combine(settleDir, "20261211.txt")));
                }
                finally
                {
                    ServicePointManager.ServerCertificateValidationCallback = validation;
                    DnsTestManager.Instance.DnsMainIp.TryRemove("settlement.example", out _);
                }
            }
        }
    }
}

// The settlement statement packages the account-analysis back panel downloads
// (https://<host>/test/<name>.tar.gz): the folder webdata/settlement/<name> packed as a gzip'd
// tar whose entries start with <name>/ (one folder a counter, one statement text a day).
using System.IO.Compression;
using System.Text;

namespace WebServer
{
    public static class SettlementPackageService
    {
        /// <summary>The package of /test/&lt;name&gt;.tar.gz, or null for another path or no such folder.</summary>
        public static byte[] Answer(string dataDirectory, string path)
        {
            const string prefix = "/test/", suffix = ".tar.gz";
            if (!path.StartsWith(prefix) || !path.EndsWith(suffix))
                return null;
            string name = Path.GetFileName(path.Substring(prefix.Length, path.Length - prefix.Length - suffix.Length));
            string root = Path.Combine(dataDirectory, "settlement");
            if (name.Length == 0 || !Directory.Exists(Path.Combine(root, name)))
                return null;
            using (var packed = new MemoryStream())
            {
                using (var gzip = new GZipStream(packed, CompressionMode.Compress, true))
                {
                    foreach (string file in Directory.GetFiles(Path.Combine(root, name), "*", SearchOption.AllDirectories).OrderBy(f => f))
                    {
                        byte[] content = File.ReadAllBytes(file);
                        gzip.Write(Header(file.Substring(root.Length + 1).Replace('\\', '/'), content.Length), 0, 512);
                        gzip.Write(content, 0, content.Length);
                        gzip.Write(new byte[(512 - content.Length % 512) % 512], 0, (512 - content.Length % 512) % 512);
                    }
                    gzip.Write(new byte[1024], 0, 1024);
                }
                return packed.ToArray();
            }
        }

        /// <summary>A ustar header of a regular file.</summary>
        private static byte[] Header(string entryName, long size)
        {
            var header = new byte[512];
            void Put(int offset, string text) => Encoding.ASCII.GetBytes(text).CopyTo(header, offset);
            Put(0, entryName);
            Put(100, "0000644\0");
            Put(108, "0000000\0");
            Put(116, "0000000\0");
            Put(124, Convert.ToString(size, 8).PadLeft(11, '0') + "\0");
            Put(136, Convert.ToString(DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 8).PadLeft(11, '0') + "\0");
            Put(148, "        ");
            header[156] = (byte)'0';
            Put(257, "ustar\0");
            Put(263, "00");
            Put(148, Convert.ToString(header.Sum(b => b), 8).PadLeft(6, '0') + "\0 ");
            return header;
        }
    }
}

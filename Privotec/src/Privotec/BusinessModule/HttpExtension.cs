/*
 * Helper code for HTTP status codes and gzip byte handling. is_good treats any 2xx code as
 * success. GzipUtil compresses or decompresses whole byte arrays in memory, and can read and
 * decompress a gzip file from disk.
 */
using System;
using System.Net;
using System.IO;
using System.IO.Compression;

namespace Privotec.BusinessModule
{
    public static class HttpExtension
    {
        public static bool is_good(this HttpStatusCode statusCode)
        {
            // The range is half-open, so 200 and 299 count as success while 199 and 300 do not.
            return (int) statusCode >= 200 && (int)statusCode <300;
        }
    }

    public static class GzipUtil
    {
        #region 压缩
        public static byte[] Compress(byte[] rawData)
        {
            // Null or empty input is returned unchanged instead of being wrapped in a gzip header;
            // Decompress mirrors this.
            if (rawData == null || rawData.Length == 0)
            {
                return rawData;
            }

            MemoryStream ms = new MemoryStream();
            // leaveOpen true keeps ms usable after the gzip stream is closed. Closing it before
            // ToArray flushes the last block and trailer into ms.
            var compressedzipStream = new GZipStream(ms, CompressionMode.Compress, true);
            compressedzipStream.Write(rawData, 0, rawData.Length);
            compressedzipStream.Close();

            var buffer = ms.ToArray();
            ms.Close();
            return buffer;
        }
        #endregion

        #region 解压
        public static byte[] Decompress(byte[] rawData)
        {
            if (rawData == null || rawData.Length == 0)
            {
                return rawData;
            }

            using (MemoryStream inputStream = new MemoryStream(rawData))
            using (MemoryStream outputStream = new MemoryStream())
            {
                using (GZipStream gzipStream = new GZipStream(inputStream, CompressionMode.Decompress))
                {
                    gzipStream.CopyTo(outputStream);
                }

                return outputStream.ToArray();
            }
        }
        #endregion

        #region Gzip解压缩文件

        public static byte[] DecompressFromFile(string zipPathFile)
        {
            // A missing file gives an empty array rather than an exception.
            if (File.Exists(zipPathFile))
            {
                // FileShare.ReadWrite lets the file be read while another handle has it open for
                // writing.
                using (var sourceStream = File.Open(zipPathFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (var unZipStream = new MemoryStream())
                    {
                        using (var gZipStream = new GZipStream(sourceStream, CompressionMode.Decompress))
                        {
                            gZipStream.CopyTo(unZipStream);
                            return unZipStream.ToArray();
                        }
                    }
                }
            }
            else
            {
                return new byte[0];
            }
        }

        #endregion
    }
}

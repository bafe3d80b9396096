/*
 * Unpacks a gzip file into a plain file, and a tar archive into folders and regular files under a
 * target folder, as two separate calls. ExtractTar reads 512-byte headers with ReadBlock and
 * ReadString, copies each file's data with Copy, and seeks past the padding so the next read
 * starts on a header. Both methods log any exception and return null.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Privotec.Util
{
    /// <summary>
    /// Unpacks the .tar.gz packages downloaded from the server.
    /// </summary>
    public static class ZipHelper
    {
        /// <summary>
        /// Unpacks a .gz file into dir, under its name without ".gz". Returns the new file's
        /// path, or null when the file cannot be read.
        /// </summary>
        public static string ExtractGZip(string gzipPath, string dir)
        {
            try
            {
                Directory.CreateDirectory(dir);
                var name = Path.GetFileName(gzipPath);
                // Only a trailing ".gz" in any letter case is cut, so "data.tar.GZ" becomes
                // "data.tar"; any other name is kept as it is.
                if (name.EndsWith(".gz", StringComparison.OrdinalIgnoreCase))
                {
                    name = name.Substring(0, name.Length - 3);
                }
                var target = Path.Combine(dir, name);
                using (var input = new GZipStream(File.OpenRead(gzipPath), CompressionMode.Decompress))
                using (var output = File.Create(target))
                {
                    input.CopyTo(output);
                }
                return target;
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"ExtractGZip {gzipPath}: {ex}");
                return null;
            }
        }

        /// <summary>
        /// Unpacks the files and folders of a tar archive into dir. Returns dir, or null when the
        /// archive cannot be read.
        /// </summary>
        public static string ExtractTar(string tarPath, string dir)
        {
            try
            {
                var root = Path.GetFullPath(dir);
                using (var stream = File.OpenRead(tarPath))
                {
                    var header = new byte[512];
                    // A header that starts with a zero byte marks the end-of-archive blocks, and a
                    // missing or partial block also ends the loop.
                    while (ReadBlock(stream, header) && header[0] != 0)
                    {
                        var name = ReadString(header, 0, 100);
                        // In the ustar layout the 155-byte prefix at offset 345 holds the leading
                        // folders of a long path.
                        var prefix = ReadString(header, 345, 155);
                        if (prefix.Length > 0)
                        {
                            name = prefix + "/" + name;
                        }
                        // The size field is octal text, and the leading "0" turns an empty field
                        // into 0. Example: "00000001750" gives 1000 bytes, padded to 1024, so 24
                        // bytes are skipped after the copy.
                        var size = Convert.ToInt64("0" + ReadString(header, 124, 12).Trim(), 8);
                        var type = (char)header[156];
                        var target = Path.GetFullPath(Path.Combine(root, name));
                        // The entry's data is padded to whole 512-byte blocks.
                        long padded = (size + 511) / 512 * 512;
                        // Type '5' is a folder, and '0' and NUL are regular files; an entry of any
                        // other type is skipped by seeking over its data.
                        if (type == '5')
                        {
                            Directory.CreateDirectory(target);
                        }
                        else if (type == '0' || type == '\0')
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(target));
                            using (var output = File.Create(target))
                            {
                                Copy(stream, output, size);
                            }
                            padded -= size;
                        }
                        stream.Seek(padded, SeekOrigin.Current);
                    }
                }
                return dir;
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"ExtractTar {tarPath}: {ex}");
                return null;
            }
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than asked, so this loops until the block is full,
        /// and returns false when the stream ends first.
        /// </summary>
        private static bool ReadBlock(Stream stream, byte[] block)
        {
            int read = 0;
            while (read < block.Length)
            {
                int n = stream.Read(block, read, block.Length - read);
                if (n == 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        /// <summary>
        /// Header fields are NUL-padded, so the text stops at the first zero byte or at the field's
        /// length.
        /// </summary>
        private static string ReadString(byte[] block, int offset, int length)
        {
            int end = offset;
            while (end < offset + length && block[end] != 0)
            {
                end++;
            }
            return Encoding.UTF8.GetString(block, offset, end - offset);
        }

        /// <summary>
        /// Copies at most count bytes, and stops early if the input runs out.
        /// </summary>
        private static void Copy(Stream input, Stream output, long count)
        {
            var buffer = new byte[81920];
            while (count > 0)
            {
                int n = input.Read(buffer, 0, (int)Math.Min(buffer.Length, count));
                if (n == 0)
                {
                    break;
                }
                output.Write(buffer, 0, n);
                count -= n;
            }
        }
    }
}

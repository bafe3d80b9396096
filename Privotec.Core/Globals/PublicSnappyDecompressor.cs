using System;

namespace Privotec.Core.Globals
{
    /// <summary>
    /// Decompresses Snappy block data (the platform's diagnostic payloads are Snappy-compressed
    /// before they are encrypted); the block format is read by the served Snappier package.
    /// </summary>
    public static class PublicSnappyDecompressor
    {
        public static byte[] Decompress(byte[] data, int offset, int length)
        {
            return Snappier.Snappy.DecompressToArray(new ReadOnlySpan<byte>(data, offset, length));
        }
    }
}

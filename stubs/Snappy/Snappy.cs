// Stand-in for the Snappy.Standard API that Jalsavan.Sdk's DataCenterWrap calls (Snappy.Snappy.Compress);
// the compression itself is done by the served Snappier package.
namespace Snappy
{
    public static class Snappy
    {
        /// <summary>Snappy block format, as Snappy.Standard writes it.</summary>
        public static byte[] Compress(byte[] data)
        {
            return Snappier.Snappy.CompressToArray(data);
        }
    }
}

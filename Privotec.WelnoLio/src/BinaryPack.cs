/*
 * Builds a message buffer made of a fixed 13-byte head followed by a body, with head bytes 4 to 11
 * holding the body length as eight lowercase hex ASCII digits. FillBody resizes the buffer and
 * copies the body in, ImportBytes swaps in a whole buffer, BodyLength parses the length back and
 * WriteToBinaryFile saves the buffer.
 */
using System;

namespace Privotec.Core.Protocols
{
    public sealed class BinaryPack
    {
        static byte[] GarvitiaHead => new byte[] { 0xFD, 0xFD, 0xFD, 0xFD, 0x00, 0x00, 0x00, 0x00, 0X00, 0X00, 0X00, 0X00, 0X09 };

        public static int GarvitiaHeadLength => GarvitiaHead.Length;
        private byte[] _full_bytes = GarvitiaHead.Clone() as byte[];
        public BinaryPack()
        {

        }
        public void WriteToBinaryFile(string filePath)
        {
            try
            {
                System.IO.File.WriteAllBytes(filePath, _full_bytes);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 填充Body数据
        /// </summary>
        /// <param name="bodyBytes"></param>
        public void FillBody(byte[] bodyBytes)
        {
            ResizeBody(bodyBytes.Length);
            bodyBytes.CopyTo(_full_bytes, BodyStartIndex);
        }

        public void ImportBytes(byte[] bodyBytes)
        {
            // The given array becomes the buffer itself, so later changes made by the caller show
            // through.
            _full_bytes = bodyBytes;
        }


        /// <summary>
        /// 对指定文件报文，重新缩放Body大小
        /// </summary>
        /// <param name="newBodySize"></param>
        public void ResizeBody(int newBodySize)
        {
            // Resize keeps the head and any old body prefix, then pads with zeros or truncates; a
            // 20-byte body gives a 33-byte buffer.
            Array.Resize(ref _full_bytes, BodyStartIndex + newBodySize);

            // For a size of 20 the field becomes the ASCII text 00000014 at offset 4.
            System.Text.Encoding.ASCII.GetBytes(newBodySize.ToString("x8")).CopyTo(_full_bytes, BodyLengthStartIndex);
        }

        public int HeadStartIndex => 0;
        public int HeadLength => GarvitiaHeadLength;

        public int BodyStartIndex => HeadLength;

        public int BodyLength
        {
            get
            {
                try
                {
                    // A buffer shorter than 12 bytes, or non-hex text in the field, yields 0
                    // instead of throwing.
                    return Convert.ToInt32(System.Text.Encoding.ASCII.GetString(_full_bytes, BodyLengthStartIndex, 8), 16);
                }
                catch (Exception)
                {
                    return 0;
                }
            }
        }

        int BodyLengthStartIndex => 4;

        /// <summary>
        /// 报文长度
        /// </summary>
        public int FullBytesLength => FullBytes.Length;

        /// <summary>
        /// 整个报文
        /// </summary>
        public byte[] FullBytes => _full_bytes;
    }
}

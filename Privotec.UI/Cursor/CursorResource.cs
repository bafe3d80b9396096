namespace Privotec.UI.Cursor
{
    /// <summary>
    /// The chart tools' cursor files (.cur) by name. The platform's cursor images are not part of
    /// this build: each name gives a blank 32 x 32 placeholder cursor, hot spot in the middle, so
    /// the tools still set a cursor.
    /// </summary>
    public static class CursorResource
    {
        public static byte[] hand => BlankCursor();

        public static byte[] handgrab => BlankCursor();

        public static byte[] pen => BlankCursor();

        public static byte[] eraser => BlankCursor();

        public static byte[] eraser_hit => BlankCursor();

        public static byte[] Rectangle => BlankCursor();

        public static byte[] privotec_hand => BlankCursor();

        public static byte[] Ruler_Black => BlankCursor();

        public static byte[] Ruler_White => BlankCursor();

        public static byte[] Ellipse => BlankCursor();

        public static byte[] Line => BlankCursor();

        public static byte[] Text => BlankCursor();

        /// <summary>
        /// A .cur file of one 32 x 32 monochrome image whose AND mask is all set: every pixel shows
        /// what is under it.
        /// </summary>
        private static byte[] BlankCursor()
        {
            const int size = 32, maskBytes = size * size / 8, headerBytes = 40, paletteBytes = 8;
            const int imageBytes = headerBytes + paletteBytes + maskBytes * 2;
            var file = new byte[6 + 16 + imageBytes];
            var w = new System.IO.BinaryWriter(new System.IO.MemoryStream(file));
            w.Write((short)0); w.Write((short)2); w.Write((short)1);            // cursor file, one image
            w.Write((byte)size); w.Write((byte)size); w.Write((byte)2); w.Write((byte)0);
            w.Write((short)(size / 2)); w.Write((short)(size / 2));            // hot spot
            w.Write(imageBytes); w.Write(6 + 16);
            w.Write(headerBytes); w.Write(size); w.Write(size * 2);          // bitmap header: XOR and AND masks
            w.Write((short)1); w.Write((short)1); w.Write(0); w.Write(maskBytes * 2);
            w.Write(0); w.Write(0); w.Write(2); w.Write(0);
            w.Write(0x00000000); w.Write(0x00FFFFFF);                        // palette: black, white
            w.Write(new byte[maskBytes]);                                    // XOR mask: no colour change
            for (var i = 0; i < maskBytes; i++)
            {
                w.Write((byte)0xFF);                                          // AND mask: transparent
            }
            return file;
        }
    }
}

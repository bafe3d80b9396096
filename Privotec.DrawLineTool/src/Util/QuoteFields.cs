/*
 * Keeps the real-time quote field descriptors in static fields behind get/set properties, shared
 * by the whole process. A reader of a property gets whatever descriptor was last assigned to it,
 * so a replacement made anywhere is seen everywhere afterwards. Each of these descriptors is built
 * with an id, an empty string, FieldDataType.Double and 1.
 */
namespace Privotec.Core
{
    /// <summary>
    /// 行情相关RealDate字段.
    /// </summary>
    public static partial class QuoteFields
    {
        /// <summary>
        /// Field descriptors for real-time quote data. The first constructor argument is the field
        /// id; the setters let callers replace a descriptor process-wide.
        /// </summary>
        private static QuoteField _prevClose = new QuoteField(6, "", FieldDataType.Double, 1);
        /// <summary>
        /// The setter stores any value as given, null included, and later reads return it
        /// unchanged.
        /// </summary>
        public static QuoteField PrevClose { get { return _prevClose; } set { _prevClose = value; } }

        private static QuoteField _high = new QuoteField(8, "", FieldDataType.Double, 1);
        public static QuoteField High { get { return _high; } set { _high = value; } }

        private static QuoteField _low = new QuoteField(9, "", FieldDataType.Double, 1);
        public static QuoteField Low { get { return _low; } set { _low = value; } }

        private static QuoteField _open = new QuoteField(7, "", FieldDataType.Double, 1);
        public static QuoteField Open { get { return _open; } set { _open = value; } }

        /// <summary>
        /// Close (id 11) and Latest (id 10) are separate descriptors, so replacing one leaves the
        /// other in place.
        /// </summary>
        private static QuoteField _close = new QuoteField(11, "", FieldDataType.Double, 1);
        public static QuoteField Close { get { return _close; } set { _close = value; } }

        private static QuoteField _latest = new QuoteField(10, "", FieldDataType.Double, 1);
        public static QuoteField Latest { get { return _latest; } set { _latest = value; } }

        private static QuoteField _transactionVolume = new QuoteField(13, "", FieldDataType.Double, 1);
        public static QuoteField TransactionVolume { get { return _transactionVolume; } set { _transactionVolume = value; } }

        /// <summary>
        /// TransactionAmount uses id 19, apart from the run 6 to 13 used by the other fields.
        /// </summary>
        private static QuoteField _transactionAmount = new QuoteField(19, "", FieldDataType.Double, 1);
        public static QuoteField TransactionAmount { get { return _transactionAmount; } set { _transactionAmount = value; } }
    }
}

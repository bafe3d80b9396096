/*
 * Each value spells its constant's own name, casing included. Const values are copied into the
 * code that uses them at build time.
 */
namespace Privotec.Core
{
    /// <summary>
    /// The names of the market pages whose layouts and optional panels are kept per page.
    /// </summary>
    public static class QuotationLayoutKeys
    {
        public const string Block = "Block";

        public const string Bonds = "Bonds";

        public const string Exchange = "Exchange";

        public const string Fund = "Fund";

        public const string GoldSpot = "GoldSpot";

        public const string INDEX = "INDEX";

        public const string IndexFuture = "IndexFuture";

        public const string LondonGold = "LondonGold";

        public const string NewThreeBoard = "NewThreeBoard";

        public const string NewThreeBoardIndex = "NewThreeBoardIndex";

        public const string NewThreeBoardT = "NewThreeBoardT";

        public const string SHSZ = "SHSZ";

        public const string UK = "UK";

        public const string USA = "USA";

        public const string YesterdayUpperBlock = "YesterdayUpperBlock";

        /// <summary>
        /// Unlike most keys this one is lower-case, so "HongKong" is a different string.
        /// </summary>
        public const string hongkong = "hongkong";

        /// <summary>
        /// The @ lets the keyword global be used as a name; the value itself is "global".
        /// </summary>
        public const string @global = "global";
    }
}

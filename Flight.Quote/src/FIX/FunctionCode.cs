/*
 * Defines integer identifiers for quote fields, labelled by their summaries: security code, highs
 * and lows, five buy and five sell price levels with paired MRSL and MCSL values, latest,
 * settlement and previous prices, and holding figures. Only constants are declared; nothing here
 * reads or maps them.
 */
namespace Flight.Quote.FIX
{
    /// <summary>
    /// Every value is distinct, so any one number matches at most one constant here.
    /// </summary>
    public class FunctionCode
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        public const int FID_ZQDM = 719;
        /// <summary>
        /// 最高价
        /// </summary>
        public const int FID_ZGJ = 707;
        /// <summary>
        /// 最低价
        /// </summary>
        public const int FID_ZDJ = 704;
        /// <summary>
        /// 最高报价
        /// </summary>
        public const int FID_ZGBJ = 706;
        /// <summary>
        /// 最低报价
        /// </summary>
        public const int FID_ZDBJ = 703;
        /// <summary>
        /// 买价
        /// </summary>
        public const int FID_MRJG1 = 842;
        /// <summary>
        /// Levels 1 to 4 step by 2 from 842 (level 3 is 842 + 2 × 2 = 846), but level 5 jumps to
        /// 1357, so levels cannot be computed from level 1.
        /// </summary>
        public const int FID_MRJG2 = 844;
        public const int FID_MRJG3 = 846;
        public const int FID_MRJG4 = 848;
        public const int FID_MRJG5 = 1357;

        /// <summary>
        /// Each MRSLn equals MRJGn + 1, level 5 included (1357 + 1 = 1358).
        /// </summary>
        public const int FID_MRSL1 = 843;
        public const int FID_MRSL2 = 845;
        public const int FID_MRSL3 = 847;
        public const int FID_MRSL4 = 849;
        public const int FID_MRSL5 = 1358;
        /// <summary>
        /// 卖出价
        /// </summary>
        public const int FID_MCJG1 = 850;
        /// <summary>
        /// Same layout as the buy side: 850 upward in steps of 2, each MCSLn one higher, level 5
        /// apart at 1359.
        /// </summary>
        public const int FID_MCJG2 = 852;
        public const int FID_MCJG3 = 854;
        public const int FID_MCJG4 = 856;
        public const int FID_MCJG5 = 1359;

        public const int FID_MCSL1 = 851;
        public const int FID_MCSL2 = 853;
        public const int FID_MCSL3 = 855;
        public const int FID_MCSL4 = 857;
        public const int FID_MCSL5 = 1360;
        /// <summary>
        /// 最新价
        /// </summary>
        public const int FID_ZXJ = 729;
        /// <summary>
        /// 结算价
        /// </summary>
        public const int FID_JSJ = 1809;
        /// <summary>
        /// 昨结算价
        /// </summary>
        public const int FID_ZJSJ = 813;
        /// <summary>
        /// 昨收价
        /// </summary>
        public const int FID_ZSP = 726;

        public const int FID_CJSL = 528;
        /// <summary>
        /// 持仓量
        /// </summary>
        public const int FID_CCL = 1807;
        /// <summary>
        /// 昨持仓量
        /// </summary>
        public const int FID_ZCCL = 1806;
    }
}

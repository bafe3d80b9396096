namespace Privotec.Core
{
    /// <summary>The benchmark indexes that securities of a market are shown against.</summary>
    public static class releated_securites
    {
        /// <summary>上证指数</summary>
        public static readonly Security sh_index = new Security(Markets.ShanghaiIndex, "1A0001");

        /// <summary>深证成指</summary>
        public static readonly Security sz_index = new Security(Markets.ShenzhenIndex, "399001");

        /// <summary>创业板指</summary>
        public static readonly Security sz_cyb_market = new Security(Markets.ShenzhenIndex, "399006");

        /// <summary>道琼斯指数</summary>
        public static readonly Security usa_index = new Security(Markets.UsaIndex, "DJI");

        /// <summary>恒生指数</summary>
        public static readonly Security hongkong_index = new Security(Markets.HongkongIndex, "HSI");

        /// <summary>三板做市</summary>
        public static readonly Security three_board_make_market_index = new Security(Markets.NewThreeBoardIndex, "899002");

        /// <summary>伦敦金融时报100指数</summary>
        public static readonly Security uk_market_index = new Security(Markets.UKIndex, "FTSE");
    }
}

namespace Privotec.Core
{
    /// <summary>
    /// The fixed blocks. Blocks kept on the client (watchlists, recent, rank) have negative ids;
    /// the server's market blocks have positive ids.
    /// </summary>
    public static class Blocks
    {
        /// <summary>No block.</summary>
        public static readonly Block bad = new Block(0, string.Empty);

        /// <summary>本地自选</summary>
        public static readonly Block local_securities = new Block(-1, "自选");

        /// <summary>我的收藏</summary>
        public static readonly Block my_favourite = new Block(-2, "我的收藏");

        /// <summary>最近浏览</summary>
        public static readonly Block my_recent = new Block(-3, "最近浏览");

        /// <summary>期货排行</summary>
        public static readonly Block FuturesSummaryRank = new Block(-4, "期货排行");

        /// <summary>股指期货</summary>
        public static readonly Block index_futures = new Block(1001, "股指期货");

        /// <summary>国内期货</summary>
        public static readonly Block country_futures = new Block(1002, "国内期货");

        /// <summary>外盘期货</summary>
        public static readonly Block foreign_futures = new Block(1003, "外盘期货");

        /// <summary>行业板块</summary>
        public static readonly Block industry_type = new Block(1004, "行业板块");

        /// <summary>TAS合约</summary>
        public static readonly Block TasSecurities = new Block(1005, "TAS合约");

        /// <summary>
        /// Night-session blocks, each mapped to the market block whose securities it shows.
        /// </summary>
        public static readonly Dictionary<Block, Block> NightBlockDic = new Dictionary<Block, Block>();
    }
}

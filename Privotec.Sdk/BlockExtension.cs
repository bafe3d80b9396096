using Privotec.Core;

namespace Privotec.Sdk
{
    public static class BlockExtension
    {
        /// <summary>
        /// Whether the block id is one of the watchlist groups' (35 to 42, the indicator groups, and
        /// 232 to 333, the new ones).
        /// </summary>
        public static bool isBlockStockId(this Block block)
        {
            return (block.id >= 35 && block.id <= 42) || (block.id >= 232 && block.id <= 333);
        }

        /// <summary>The fixed blocks that list one market's securities, with that market.</summary>
        private static readonly Dictionary<Block, Market> MarketBlocks = new Dictionary<Block, Market>
        {
            { Blocks.index_futures, Markets.IndexFuture },
        };

        /// <summary>Whether the block lists one market's securities (the quote server's market list).</summary>
        public static bool isMarketBlock(this Block block) => block.TryGetBlockMarket() != null;

        /// <summary>Whether the block is a night-session block of Blocks.NightBlockDic.</summary>
        public static bool isNightBlock(this Block block) => Blocks.NightBlockDic.ContainsKey(block);

        /// <summary>The market a market block lists, or null for any other block.</summary>
        public static Market TryGetBlockMarket(this Block block) => MarketBlocks.TryGetValue(block, out Market market) ? market : null;
    }
}

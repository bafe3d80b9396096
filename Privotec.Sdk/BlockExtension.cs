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
    }
}

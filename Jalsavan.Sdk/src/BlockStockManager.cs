namespace Jalsavan.Sdk
{
    /// <summary>
    /// The user's stock pools (block stocks): current is the IBlockStockFun that AppService serves
    /// in this process.
    /// </summary>
    public static class BlockStockManager
    {
        public static IBlockStockFun current => AppService.GetService<IBlockStockFun>();
    }
}

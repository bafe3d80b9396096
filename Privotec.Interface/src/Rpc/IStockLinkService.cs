using System.Threading.Tasks;


namespace Privotec.Interface.Rpc
{
    /// <summary>
    /// Supplies the stock link mapping table. When refresh is true, a new snapshot is requested.
    /// </summary>
    public interface IStockLinkService
    {
        /// <summary>
        /// 获取映射表接口
        /// </summary>
        /// <param name="refresh"></param>
        /// <returns></returns>
        Task<StockLinkSnapshot> GetStockLinkSnapshot(bool refresh);
    }
}

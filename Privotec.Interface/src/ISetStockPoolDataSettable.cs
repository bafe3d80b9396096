/*
 * Holds a Privotec.Core.RealtimeReplyData value that callers can both read and replace.
 */
namespace Privotec.Interface
{
    /// <summary>
    /// 设置自选池的接口
    /// </summary>
    public interface ISetStockPoolDataSettable
    {
        Privotec.Core.RealtimeReplyData StockPoolData { get; set; }
    }
}

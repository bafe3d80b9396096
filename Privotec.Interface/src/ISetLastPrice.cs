/*
 * Exposes one last price, as a double, that callers can read and overwrite.
 */
namespace Privotec.Interface
{
    /// <summary>
    /// 设置最新价格
    /// </summary>
    public interface ISetLastPrice
    {
        double LastPrice { get; set; }
    }
}

/*
 * Holds one brush key string that callers can read and set.
 */
namespace Privotec.Interface
{
    /// <summary>
    /// 设置颜色
    /// 从StockTechnicalAnalysis改过来因为在.Net4中发现这个小接口不支持的
    /// </summary>
    public interface IColorSettable
    {
        string BrusheKey { get; set; }
    }
}

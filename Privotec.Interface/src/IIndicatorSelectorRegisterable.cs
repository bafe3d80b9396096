/*
 * Accepts a chart function to register with an indicator selector.
 */
namespace Privotec.Interface
{
    /// <summary>
    /// 指标选择器注册接口
    /// </summary>
    public interface IIndicatorSelectorRegisterable
    {
        void RegisterFunction(IChartFunction value);
    }
}

/*
 * Raises a period change with the sender, a period name and an id; the delegate type is nested in
 * the interface.
 */
namespace Privotec.Interface
{
    /// <summary>
    /// 用于监听是否直接响应切换周期
    /// </summary>
    public interface IChartChangePeriodEvent
    {
        event ChartChangePeriodDelegate ChartChangePeriodEventHandler;
        delegate void ChartChangePeriodDelegate(object sender, string periodName, int periodID);
    }
}

/*
 * Returns the chart Widget package associated with the given type parameter.
 */
using Privotec.Sdk.ModuleModel;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// 用以提供图表控件的Package集合
    /// </summary>
    public interface IChartPackGettable
    {
        Widget GetChartPack<T>();
    }
}

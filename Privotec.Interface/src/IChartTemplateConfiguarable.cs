/*
 * Applies the default template to the implementer through one parameterless call.
 */
namespace Privotec.Interface
{
    /// <summary>
    /// 有图组合的菜单模板
    /// </summary>
    public interface IChartTemplateConfiguarable
    {
        void ApplyDefault();
    }
}

/*
 * Exposes a chart's template style and its small or big size setting.
 */
namespace Privotec.BusinessModule
{
    public interface ITemplateConfiguarable
    {
        TemplateStyle TemplateStyle { set; get; }
        ChartSize ChartSize { set; get; }
    }
}

using Privotec.Sdk.ModuleModel;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The deal-detail filter as a module: ModuleHost creates it under WidgetKeys.FuturesFilter.
    /// </summary>
    public class FuturesFilterModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.FuturesFilter;

        public override Widget CreateWidget()
        {
            return new FuturesFilterWidget();
        }
    }
}

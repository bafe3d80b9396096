using Privotec.Sdk.ModuleModel;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The position profit as a module: ModuleHost creates it under WidgetKeys.PositionProfit.
    /// </summary>
    public class PositionProfitModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.PositionProfit;

        public override Widget CreateWidget()
        {
            return new PositionProfitWidget();
        }
    }
}

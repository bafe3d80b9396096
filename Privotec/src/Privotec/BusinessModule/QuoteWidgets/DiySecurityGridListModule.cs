using Privotec.Sdk.ModuleModel;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The layout's watch-list grid as a module: ModuleHost creates it under WidgetKeys.DiySecurityGridList.
    /// </summary>
    public class DiySecurityGridListModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.DiySecurityGridList;

        public override Widget CreateWidget()
        {
            return new DiySecurityGridListWidget();
        }
    }
}

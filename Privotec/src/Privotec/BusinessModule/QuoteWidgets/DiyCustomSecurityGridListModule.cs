using Privotec.Sdk.ModuleModel;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The layout tool bar's watch list (自选列表) as a module: the layout's watch-list grid, created
    /// under WidgetKeys.DiyCustomSecurityGridList.
    /// </summary>
    public class DiyCustomSecurityGridListModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.DiyCustomSecurityGridList;

        public override Widget CreateWidget()
        {
            return new DiySecurityGridListWidget();
        }
    }
}

using Privotec.Sdk.ModuleModel;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The futures security list as a module: ModuleHost creates it under WidgetKeys.FutureSecurityList.
    /// </summary>
    public class FutureSecurityListModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.FutureSecurityList;

        public override Widget CreateWidget()
        {
            return new FutureSecurityListWidget();
        }
    }
}

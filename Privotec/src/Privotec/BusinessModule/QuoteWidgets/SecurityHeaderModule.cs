using Privotec.Sdk.ModuleModel;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The security header as a module: ModuleHost creates it under WidgetKeys.SecurityHeader.
    /// </summary>
    public class SecurityHeaderModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.SecurityHeader;

        public override Widget CreateWidget()
        {
            return new SecurityHeaderWidget();
        }
    }
}

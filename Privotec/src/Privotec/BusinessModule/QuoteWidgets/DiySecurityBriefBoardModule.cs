using Privotec.Sdk.ModuleModel;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The brief quote board as a module: ModuleHost creates it under WidgetKeys.DiySecurityBriefBoard.
    /// </summary>
    public class DiySecurityBriefBoardModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.DiySecurityBriefBoard;

        public override Widget CreateWidget()
        {
            return new SecurityBriefBoardWidget();
        }
    }
}

using Privotec.Sdk.ModuleModel;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The bid/ask board as a module: ModuleHost creates it under WidgetKeys.DiyBidAskBoard.
    /// </summary>
    public class DiyBidAskBoardModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.DiyBidAskBoard;

        public override Widget CreateWidget()
        {
            return new BidAskBoardWidget();
        }
    }
}

using Privotec.Sdk.ModuleModel;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The trade history as a module: ModuleHost creates it under WidgetKeys.DiyTradeHistory.
    /// </summary>
    public class DiyTradeHistoryModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.DiyTradeHistory;

        public override Widget CreateWidget()
        {
            return new TradeHistoryWidget();
        }
    }
}

/*
 * Gathers the string keys of the trade widgets as constants, each set by nameof to the text of its
 * own identifier. No two keys can share a value while their names differ, and code can refer to a
 * widget by a checked symbol rather than a literal.
 */
namespace Privotec.Sdk.ModuleModel
{
    /// <summary>
    /// Widget keys of the trade modules (Flight.Product's DiyDefaultModuleModel).
    /// </summary>
    public static class TradeWidgetKeys
    {
        /// <summary>
        /// Renaming any constant here also changes its string, so a key already stored under the
        /// old text would stop matching. Assemblies compiled against the old const keep the old
        /// value until they are rebuilt.
        /// </summary>
        public const string AccountAnalyze = nameof(AccountAnalyze);
        public const string AssetControl = nameof(AssetControl);
        public const string DiyArbitrageTrade = nameof(DiyArbitrageTrade);
        public const string DiyArbitrageTradeSetting = nameof(DiyArbitrageTradeSetting);
        public const string GridStrategyTrade = nameof(GridStrategyTrade);
        public const string KeyboardOrder = nameof(KeyboardOrder);
        public const string MouseOrder = nameof(MouseOrder);
        public const string QryConditionOrder = nameof(QryConditionOrder);
        public const string QryOrderInfo = nameof(QryOrderInfo);
        public const string QryPositionInfo = nameof(QryPositionInfo);
        public const string QryStopOrder = nameof(QryStopOrder);
        public const string QryTradeInfo = nameof(QryTradeInfo);
        public const string QryTradeLog = nameof(QryTradeLog);
        public const string StrategyManagement = nameof(StrategyManagement);
        public const string ThreeKeyBoard = nameof(ThreeKeyBoard);
        public const string TradeCapturePackage = nameof(TradeCapturePackage);
        public const string TradeMainWidget = nameof(TradeMainWidget);
        public const string TradeSettings = nameof(TradeSettings);
        public const string TradeToolBar = nameof(TradeToolBar);
        public const string TraditionalBoard = nameof(TraditionalBoard);
    }
}

/*
 * Holds the platform's widget keys as string constants, each equal to its own identifier through
 * nameof, so a lookup by key compares against exactly the name written here.
 */
namespace Privotec.Sdk.ModuleModel
{
    /// <summary>
    /// Widget keys of the platform's modules: layouts and configs store them, ModuleHost finds the
    /// module by them.
    /// </summary>
    public static class WidgetKeys
    {
        /// <summary>
        /// Keep each value in step with its name, because changing the name changes the stored
        /// text. Const strings are copied into the code that uses them, so callers built earlier
        /// still carry the old key.
        /// </summary>
        public const string BlockStockAddSecurities = nameof(BlockStockAddSecurities);
        public const string DiyBidAskBoard = nameof(DiyBidAskBoard);
        public const string DiyCustomSecurityGridList = nameof(DiyCustomSecurityGridList);
        public const string DiySecurityBriefBoard = nameof(DiySecurityBriefBoard);
        public const string DiySecurityGridList = nameof(DiySecurityGridList);
        public const string DiyTradeHistory = nameof(DiyTradeHistory);
        public const string DrawlineControl = nameof(DrawlineControl);
        public const string FutureKeyboardElf = nameof(FutureKeyboardElf);
        public const string FutureSecurityList = nameof(FutureSecurityList);
        public const string FuturesFilter = nameof(FuturesFilter);
        public const string FuturesSecurityRank = nameof(FuturesSecurityRank);
        public const string FuturesWatchAssist = nameof(FuturesWatchAssist);
        public const string MainChartGroup = nameof(MainChartGroup);
        public const string PositionProfit = nameof(PositionProfit);
        public const string RefactoryChartGroup = nameof(RefactoryChartGroup);
        public const string RefactoryComponent = nameof(RefactoryComponent);
        public const string SecurityHeader = nameof(SecurityHeader);
    }
}

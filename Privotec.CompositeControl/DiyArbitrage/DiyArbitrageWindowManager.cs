using Privotec.UI.StandardWindows;

namespace Privotec.CompositeControl.DiyArbitrage
{
    /// <summary>
    /// The confirmations of the DIY-arbitrage trade paths.
    /// </summary>
    public static class DiyArbitrageWindowManager
    {
        /// <summary>
        /// Asks before a close that would touch the legs of an arbitrage position; true when the
        /// user goes on.
        /// </summary>
        public static bool ShowCloseOrderConfirmWindow()
        {
            return DialogWindowShow.Show("当前合约存在套利持仓，平仓可能拆开套利组合，是否继续？", "平仓确认", "继续", "取消") == StandardDialogResult.Yes;
        }
    }
}

/*
 * Toggles a watch icon and a title panel, and applies a WatchRange to the watch assist.
 */
using Privotec.Interface.DataProvider;

namespace Privotec.Interface
{
    public interface IFuturesWatchAssist
    {
        bool IfShowSmallWindowButton { get; set; } //期货期权盯盘图标
        bool IfShowTitlePanel { get; set; }

        void SetWatchAssist(WatchRange watchRange);
    }
}

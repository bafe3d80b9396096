/*
 * Forwards a hotkey to a chart group with an optional parameter that defaults to null.
 */
using Flight.Base;

namespace Privotec.Interface
{
    public interface IChartGroupShortCut
    {
        void ShortCutNotify(HotkeyEnum hotkeyEnum, object paramter = null);
    }
}

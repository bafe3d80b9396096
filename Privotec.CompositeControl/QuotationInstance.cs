using System.Collections.Concurrent;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// The chart-bar command (period or mode) last chosen in each window, by window id, so a chart
    /// group opened again in that window starts on it.
    /// </summary>
    public class QuotationInstance
    {
        public static readonly QuotationInstance instance = new QuotationInstance();

        private readonly ConcurrentDictionary<string, QuotationBarCommandInfo> _selected = new ConcurrentDictionary<string, QuotationBarCommandInfo>();

        public QuotationBarCommandInfo GetSelectCommand(string windowId)
        {
            return windowId != null && _selected.TryGetValue(windowId, out var info) ? info : null;
        }

        public void SetSelectedCommand(string windowId, QuotationBarCommandInfo info)
        {
            if (windowId == null) return;
            if (info == null) _selected.TryRemove(windowId, out _);
            else _selected[windowId] = info;
        }
    }
}

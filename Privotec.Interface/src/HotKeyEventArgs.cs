/*
 * Chart event argument carrying one HotkeyEnum value, supplied to the constructor and stored in a
 * settable property.
 */
using Flight.Base;
using Drawing.Abstraction.Interface;

namespace Privotec.Interface
{
    public class HotKeyEventArgs : ChartEventArgs
    {
        public HotkeyEnum HotkeyEnumType { get; set; }

        public HotKeyEventArgs(HotkeyEnum hotkeyEnum)
        {
            this.HotkeyEnumType = hotkeyEnum;
        }
    }
}

/*
 * Chart event arguments carrying one HotkeyEnum value, set by the constructor.
 */
using Flight.Base;

namespace Privotec.Interface.CustomizedArgs
{
    public class HotKeyEventArgs : ChartEventArgs
    {
        public HotkeyEnum HotkeyEnumType { get; set; }

        public HotKeyEventArgs(HotkeyEnum hotkeyEnum)
        {
            HotkeyEnumType = hotkeyEnum;
        }

    }
}

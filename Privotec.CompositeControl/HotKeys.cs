using System.Windows.Input;
using Flight.Base;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// Finds the hotkey a key press stands for (Privotec.Sdk.HotKeys, which the spin boxes below
    /// this assembly use too).
    /// </summary>
    internal static class HotKeys
    {
        public const HotkeyEnum None = Privotec.Sdk.HotKeys.None;

        public static HotkeyEnum Of(KeyEventArgs e) => Privotec.Sdk.HotKeys.Of(e);
    }
}

/*
 * Holds preview and normal key-down callbacks, each given the hotkey, an object and the key args.
 */
using System;
using System.Windows.Input;
using Flight.Base;

namespace Privotec.Interface
{
    //判断是否全局操作
    public interface IHotKeyboardGlobal
    {
        Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }
        Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }
    }
}

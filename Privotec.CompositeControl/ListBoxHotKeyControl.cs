using System;
using System.Windows.Controls;
using System.Windows.Input;
using Flight.Base;
using Privotec.Interface;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// A ListBox that hands its key presses, with the hotkey they stand for, to its owner.
    /// </summary>
    public class ListBoxHotKeyControl : ListBox, IHotKeyboardGlobal
    {
        public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }

        public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            PreviewKeyDownAction?.Invoke(Privotec.Sdk.HotKeys.Of(e), this, e);
            if (!e.Handled) base.OnPreviewKeyDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            KeyDownAction?.Invoke(Privotec.Sdk.HotKeys.Of(e), this, e);
            if (!e.Handled) base.OnKeyDown(e);
        }
    }
}

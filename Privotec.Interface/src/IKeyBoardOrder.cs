/*
 * Runs a keyboard order from a KeyboardConfig and a WPF key event.
 */
using System.Windows.Input;

namespace Privotec.Interface
{
    public interface IKeyBoardOrder
    {
        void ExecuteKeyBoardOrder(KeyboardConfig config, KeyEventArgs e);
    }
}

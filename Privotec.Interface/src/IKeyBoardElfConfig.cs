/*
 * Holds a keyboard type and accepts a KeyboardHandler to register.
 */
namespace Privotec.Interface
{
    public interface IKeyBoardElfConfig
    {
        KeyBoardType keyBoardType { get; set; }
        void RegisterHandleKeyboardHandle(KeyboardHandler args);
    }
}

/*
 * Callback type that delivers one KeyboardElfResultCastArgs result, with no sender.
 */
namespace Privotec.Interface
{
    public delegate void KeyboardHandler(KeyboardElfResultCastArgs args);
}

/*
 * Holds one flag, IsgotoMainWindow, readable and writable by callers.
 */
namespace Privotec.Interface
{
    public interface IGotoMainWindow
    {
        bool IsgotoMainWindow { get; set; }
    }
}

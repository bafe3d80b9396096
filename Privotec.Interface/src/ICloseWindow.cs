/*
 * Raises CloseWindow, saves a note asynchronously with a bool result, and reports a tip flag.
 */
using System.Threading.Tasks;

namespace Privotec.Interface
{
    public interface ICloseWindow
    {
        event CloseWindowHandle CloseWindow;

        Task<bool> SaveNote(object sender);

        bool GetIsTip();
    }
}

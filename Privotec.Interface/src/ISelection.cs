/*
 * Offers one method that clears the current selection.
 */
namespace Privotec.Interface
{
    public interface ISelection
    {
        void ClearSelection();
    }
}

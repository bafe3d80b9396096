/*
 * Lets a caller scroll an implementing grid back to its top.
 */
namespace Privotec.Interface
{
    public interface GridControllable
    {
        void ScrollToTop();
    }
}

/*
 * Raises LoginSuccess and reports through IsCancelling whether cancelling is underway.
 */
namespace Privotec.Interface
{
    public interface ILoginable
    {
        event LoginOkHandler LoginSuccess;
        bool IsCancelling();
    }
}

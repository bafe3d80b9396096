/*
 * Publishes after_getting_futures through a futures_handler delegate for subscribers to handle.
 */
namespace Privotec.Interface
{
    public interface IShanghaiFuturesGettabe
    {
        event futures_handler after_getting_futures;
    }
}

/*
 * Lets a component receive the current time, price, volume and times.
 */
namespace Privotec.Interface
{
    public interface ITradeTimeSettable
    {
        void SetCurTime(long time, double price, int volume, int times);
    }
}

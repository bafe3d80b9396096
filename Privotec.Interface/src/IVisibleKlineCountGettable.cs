/*
 * Exposes MaxVisibleCount, the largest number of Kline items a view shows.
 */
namespace Privotec.Interface
{
    public interface IVisibleKlineCountGettable
    {
        int MaxVisibleCount { get; }
    }
}

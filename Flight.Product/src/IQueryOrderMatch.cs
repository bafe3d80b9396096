/*
 * Given an order filter type, returns an integer match result.
 */
namespace Flight.Product
{
    interface IQueryOrderMatch
    {
        int Match(FilterType type);
    }
}

/*
 * Contract for types that run a search on the given text.
 */
namespace Flight.Product
{
    interface IQuerySearch
    {
        void Search(string searchText);
    }
}

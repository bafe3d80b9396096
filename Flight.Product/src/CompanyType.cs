/*
 * Company categories with explicit numeric values, so stored numbers keep their meaning.
 */
namespace Flight.Product
{
    public enum CompanyType
    {
        Future = 0,
        StockOption = 1,
        Stock = 2,
    }
}

/*
 * An interface with no members; it adds only a type to check.
 */
namespace Flight.Product
{
    public interface IWidgetConext
    {
    }
}

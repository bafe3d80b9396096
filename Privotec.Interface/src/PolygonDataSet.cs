/*
 * Declares a class with no fields, properties or methods.
 */
namespace Privotec.Interface
{
    public class PolygonDataSet
    {
    }
}

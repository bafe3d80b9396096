/*
 * Declares an empty class that carries no values of its own.
 */
namespace Privotec.Interface
{
    public class DateTimeSet
    {
    }
}

/*
 * Declares an empty class: no fields, properties or methods.
 */
namespace Privotec.Interface
{
    public class LineInfo
    {
    }
}

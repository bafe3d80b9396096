/*
 * Declares an interface with no members, so implementers need nothing.
 */
namespace Privotec.Interface
{
    public interface IFieldDisplayNumber
    {
    }
}

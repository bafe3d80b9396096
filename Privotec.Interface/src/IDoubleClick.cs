/*
 * Raises a double-click event whose handlers receive the sender and an action string and return a
 * bool.
 */
namespace Privotec.Interface
{
    public interface IDoubleClick
    {
        event PrivotecDoubleClickHandler PrivotecDoubleClick;
    }
}

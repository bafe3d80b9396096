/*
 * A single callback that asks the implementer to update its note.
 */
namespace Privotec.Interface
{
    public interface IUpdateNote
    {
        void UpdateNote();
    }
}

/*
 * Lets a caller set a selected index as an integer.
 */
using Privotec;

namespace Privotec.Interface
{
    public interface ISelectedIndexSettable
    {
        void SetSelectedIndex( int index );
    }
}

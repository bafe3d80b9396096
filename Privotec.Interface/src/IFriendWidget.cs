/*
 * Holds one Border element that callers can read and replace.
 */
using System.Windows.Controls;

namespace Privotec.Interface
{
    public interface IFriendWidget
    {
        Border FriendWidget { get; set; }
    }
}

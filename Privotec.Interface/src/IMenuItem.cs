/*
 * A menu item that is told of a context menu opening, with the security and period. It holds a
 * header text key.
 */
using Privotec.Core;

namespace Privotec.Interface
{
    public interface IMenuItem
    {
        void OnNotifyContextMenuOpening( Security security,Period period );

        Security CurSecurity { get; set; }

        string HeaderTextKey { get; set;} 
    }
}

/*
 * Chart event arguments carrying a WPF cursor, set once in the constructor and read-only
 * afterwards.
 */
using System.Windows.Input;

namespace Privotec.Interface.CustomizedArgs
{
    public class CursorArgs : ChartEventArgs
    {
        public Cursor ChartCursor { get; private set; }

        public CursorArgs(Cursor cursor)
        {
            this.ChartCursor = cursor;
        }
    }
}

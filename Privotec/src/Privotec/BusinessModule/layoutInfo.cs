/*
 * Holds a row and column pair as two public, mutable integer fields.
 */
namespace Privotec.BusinessModule
{
    public class layoutInfo
    {
        public int row;
        public int col;
        public layoutInfo(int _row , int _col)
        {
            row = _row;
            col = _col;
        }
    }
}

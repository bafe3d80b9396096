/*
 * Keyboard modes with explicit values, so reordering the members keeps their integers.
 */
namespace Privotec.Interface
{
    //键盘模式
    public enum KeyBoardType
    {
        Default_type=0,//默认值（当没有板块，或者是打开独立键盘）
        Only_Stocks=1,//全键盘（只有股票键盘，没有期货键盘）
    }
}

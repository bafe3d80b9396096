/*
 * Lets a caller get or set the TradeBoardType used by an implementer.
 */
namespace Privotec.Interface
{
    public interface IThreeKeyBoardCustomBoardSettable
    {
        TradeBoardType boardType { get; set; }
    }
}

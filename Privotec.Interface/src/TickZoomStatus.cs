/*
 * Seven zoom steps; defualt is 3, with three steps below it and three above.
 */
namespace Privotec.Interface
{
    public enum TickZoomStatus
    {
        reduce3,
        reduce2,
        reduce1,
        defualt,
        add1,
        add2,
        add3,
    }
}

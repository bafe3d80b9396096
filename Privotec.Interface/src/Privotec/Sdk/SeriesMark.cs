/*
 * Lists four series marks; None is 0, so it is the enum's default value.
 */
namespace Privotec.Sdk
{
    public enum SeriesMark
    {
        None = 0,
        Rise = 1,
        Fall = 2,
        Fixed = 3
    }
}

/*
 * Sources of a left-item argument, with explicit values 0 to 2.
 */
namespace Privotec.Interface
{
    public enum LeftItemArgSourceType
    {
        None = 0,
        LocalConfig = 1,
        GotoPage = 2
    }
}

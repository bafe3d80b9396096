/*
 * Option kind filter: All, Call or Put, with implicit values 0 to 2.
 */
namespace Privotec.Interface
{
    public enum OptionKindType
    {
        All,
        Call,
        Put,
    }
}

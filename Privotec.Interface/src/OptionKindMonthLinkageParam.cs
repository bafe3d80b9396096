/*
 * Declares a class with no members and no state.
 */
namespace Privotec.Interface
{
    public class OptionKindMonthLinkageParam
    {
    }
}

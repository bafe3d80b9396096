/*
 * Adds a read-only option kind and month linkage parameter to the settable interface.
 */
namespace Privotec.Interface
{
    public interface IOptionKindMonthLinkage : IOptionKindMonthSettable
    {
        OptionKindMonthLinkageParam OptionLinkageParam { get; }
    }
}

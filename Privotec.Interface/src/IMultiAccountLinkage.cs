/*
 * Adds a read-only account linkage parameter to a trade-account settable widget.
 */
namespace Privotec.Interface
{
    public interface IMultiAccountLinkage : ITradeAccountSettable
    {
        AccountLinkageParam AccountLinkageParam { get; }
    }
}

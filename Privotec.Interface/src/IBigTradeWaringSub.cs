/*
 * Two write-only flags, first subscription and cancel, are pushed into the implementer.
 */
namespace Privotec.Interface
{
    public interface IBigTradeWaringSub
    {
        bool IsFirstDoSub
        {
            set;
        }

        bool IsCancel
        {
            set;
        }
    }
}

/*
 * Lets a host set the new strategy button message; the value is write-only.
 */
namespace Privotec.Interface
{
    public interface INewStrategySettable
    {
        string SetNewStrategyBtnMsg
        {
            set;
        }
    }
}

/*
 * Answers a single bool query about replay status by trade.
 */
namespace Privotec.Interface.Rpc
{
    public interface IQuoteReplayService
    {
        bool GetReplayStatusByTrade();
    }
}

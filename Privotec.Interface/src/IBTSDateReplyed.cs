/*
 * Two reply callbacks, trend and history, each taking any number of codes, including none.
 */
namespace Privotec.Interface
{
    public interface IBTSDateReplyed
    {
        void TrendReply(params string[] codes);
        void HistoryReply(params string[] codes);
    }
}

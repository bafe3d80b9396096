/*
 * Holds the current watch list type and a parameterless call that sets the sort mode.
 */
namespace Privotec.Interface
{
    public interface ISecurityListSettable
    {
        WatchListType CurrentWatchListType { get; set; }
        void SetSortMode();
    }
}

/*
 * Exposes the current watch-list type as a property that every implementer must let callers both
 * read and assign.
 */
using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// IWatchListSettable
    /// </summary>
    public interface IWatchListSettable
    {
        /// <summary>
        /// CurrentWatchListType
        /// </summary>
        WatchListType CurrentWatchListType
        {
            get;
            set;
        }
    }
}

/*
 * Scrolls asynchronously, given a sender, an end index and sort arguments.
 */
using System.Threading.Tasks;
using Privotec.Core;

namespace Privotec.Interface
{
    public interface IScollToVisible
    {
        Task SetScrollIndex(object sender, int EndIndex, SortArgs sort_Args);
    }
}

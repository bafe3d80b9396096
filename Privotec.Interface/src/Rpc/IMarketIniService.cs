/*
 * Returns a MarketIniSnapshot through a Task, so callers await it.
 */
using System.Threading.Tasks;

namespace Privotec.Interface.Rpc
{

    public interface IMarketIniService
    {
        Task<MarketIniSnapshot> GetMarketIniSnapshot();
    }

}

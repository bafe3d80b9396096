/*
 * Declares one step of a strategy's state sequence, holding the strategy, a shared context and a
 * name, with asynchronous move-next, pause, enter and exit calls that each return a ResultInfo.
 */
using Flight.Base;
using System.Collections.Concurrent;

using System.Threading.Tasks;

namespace Flight.BusinessModule
{
    public interface IStrategyState
    {
        DiyArbiStrategy Strategy { get; set; }
        StrategyStateContext Context { get; set; }
        string Name { get; set; }
        Task<ResultInfo> MoveNext();
        Task<ResultInfo> Pause();
        /// <summary>
        /// 进入
        /// </summary>
        /// <returns></returns>
        Task<ResultInfo> EnterState();
        /// <summary>
        /// 退出
        /// </summary>
        /// <returns></returns>
        Task<ResultInfo> ExitState();
    }
}

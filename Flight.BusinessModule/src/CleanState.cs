/*
 * Ends a strategy run in three steps. It cancels the strategy's outstanding orders, cleans up the
 * leg positions still held, and then switches the context to the End state. Entering, exiting and
 * pausing do nothing.
 */
using Flight.Base;
using System;
using System.Threading.Tasks;

namespace Flight.BusinessModule
{
    internal class CleanState : IStrategyState
    {
        public DiyArbiStrategy Strategy { get; set; }
        public StrategyStateContext Context { get; set; }
        public string Name { get; set; } = "CleanState";
        public async Task<ResultInfo> MoveNext()
        {
            // Cancellation is awaited before position cleanup, so the two steps always run in this
            // order.
            await DiyArbiOrderManager.Instance.CancelStrategyOrders(Strategy.BrokerAccount, Strategy.ID);
            await DiyArbiPosManager.Instance.CleanStrategyLames(Strategy.BrokerAccount, Strategy.Contract, Strategy.OrderSide, Strategy.OrderList);
            // The transition to End runs only after both awaited steps complete. An exception from
            // either step propagates, and the state is never changed.
            Context.ChangeState(nameof(CleanState), StrategyStateType.End);
            return new ResultInfo(0, "ok");
        }
        public async Task<ResultInfo> Pause()
        {
            return new ResultInfo(0, "ok");
        }
        public async Task<ResultInfo> EnterState()
        {
            return new ResultInfo(0, "ok");
        }

        public async Task<ResultInfo> ExitState()
        {
            return new ResultInfo(0, "ok");
        }
    }
}

/*
 * Holds a paused strategy in place. MoveNext waits on a semaphore that starts with zero permits,
 * so it returns only after Pause releases one. Entering and exiting do nothing, and Dispose frees
 * the semaphore.
 */
using Flight.Base;
using System;
using System.Threading;
using System.Threading.Tasks;
using Jalsavan.Sdk.DiyArbitrage;

namespace Flight.BusinessModule
{
    internal class PauseState : IStrategyState, IDisposable
    {
        public DiyArbiStrategy Strategy { get; set; }
        public StrategyStateContext Context { get; set; }
        public string Name { get; set; } = "PauseState";
        private SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(0);
        public async Task<ResultInfo> MoveNext()
        {
            // Each call waits for its own permit, so every return needs one Pause before it.
            await _semaphoreSlim.WaitAsync();
            return new ResultInfo(0, "ok");
        }
        public async Task<ResultInfo> Pause()
        {
            // A Pause issued before MoveNext waits is kept as a permit, so the next MoveNext
            // returns at once.
            _semaphoreSlim.Release();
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
        public void Dispose()
        {
            _semaphoreSlim.Dispose();
        }
    }
}

/*
 * Provides an awaitable lock. LockAsync waits on a one-slot semaphore and yields a disposable
 * whose Dispose frees the slot, so each holder keeps the lock until it disposes that object.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Privotec.Util
{
    public sealed class AsyncLock
    {
        private readonly Task<IDisposable> _releaser;
        private readonly SemaphoreSlim _slim = new SemaphoreSlim(1, 1);
        public AsyncLock()
        {
            // One completed releaser task is built once and shared by every acquisition, because
            // the releaser holds no per-call state.
            _releaser = Task.FromResult((IDisposable)new Releaser(this));
        }

        public Task<IDisposable> LockAsync()
        {
            var waitTask = _slim.WaitAsync();

            // A wait that finished at once returns the cached task; otherwise a synchronous
            // continuation yields the same releaser.
            return waitTask.IsCompleted
                ? _releaser
                : waitTask.ContinueWith(
                    (_, state) => (IDisposable)state,
                    _releaser.Result,
                    CancellationToken.None,
                    TaskContinuationOptions.ExecuteSynchronously,
                    TaskScheduler.Default);
        }

        public int CurrentCount => _slim.CurrentCount;

        private sealed class Releaser : IDisposable
        {
            private readonly AsyncLock m_toRelease;

            internal Releaser(AsyncLock toRelease)
            {
                m_toRelease = toRelease;
            }

            public void Dispose()
            {
                m_toRelease._slim.Release();
            }
        }
    }
}

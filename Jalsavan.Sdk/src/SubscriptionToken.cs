/*
 * Wraps an unsubscribe action so that Dispose, or a using block, runs it at most once.
 */
using System;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// 订阅令牌，用于取消订阅
    /// </summary>
    public class SubscriptionToken : IDisposable
    {
        private readonly Action _unsubscribeAction;
        private bool _disposed;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="unsubscribeAction">取消订阅的操作</param>
        internal SubscriptionToken(Action unsubscribeAction)
        {
            // A null action fails here rather than later, at Dispose.
            _unsubscribeAction = unsubscribeAction ?? throw new ArgumentNullException(nameof(unsubscribeAction));
        }

        /// <summary>
        /// 取消订阅
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
                return;

            // The flag is set before invoking, so an action that throws is not run again on a
            // later Dispose.
            _disposed = true;
            _unsubscribeAction?.Invoke();
        }
    }
}

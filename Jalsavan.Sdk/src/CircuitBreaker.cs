/*
 * Trips a breaker after repeated errors and resets it after a cooldown, with all state guarded by
 * one lock. Callers report each failure through SetErrorCount, which records a timestamp and fuses
 * once the newest errorCount timestamps fall within errorTime ms. IsAllowExecute then returns
 * false until recoveryTime ms have passed since fusing. At that point the getter itself clears the
 * history and unfuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// 熔断器
    /// </summary>
    public class CircuitBreaker
    {
        private int _errorTime;
        private int _errorCount;
        private int _recoveryTime; //熔断恢复时间(ms)
        private bool _isFused;

        /// <summary>
        /// 是否允许执行
        /// </summary>
        public bool IsAllowExecute
        {
            get
            {
                lock (lockTrader)
                {
                    if (_isFused)
                    {
                        if ((System.DateTime.Now - _lastFusingTime).TotalMilliseconds > _recoveryTime)
                        {
                            // Clearing the history here means errors from before the outage cannot
                            // re-trip the breaker on the next single failure.
                            _errorDateTimes.Clear();
                            _isFused = false;  //已经显示解除熔断器了。
                            return true;
                        }

                        return false;
                    }

                    return true;
                }
            }
        }

        /// <summary>
        /// 发生某行为多少毫秒内达到了频率上限，则触发熔断
        /// </summary>
        /// <param name="errorTime">发错误行为的的间隔，单位：毫秒</param>
        /// <param name="errorCount">错误行为的数量上限</param>
        /// <param name="recoveryTime">熔断恢复时间，单位：毫秒</param>
        public CircuitBreaker(int errorTime = 1000, int errorCount = 3, int recoveryTime = 3000)
        {
            _errorTime = errorTime;
            _errorCount = errorCount;
            _recoveryTime = recoveryTime;
        }

        private DateTime _lastFusingTime = System.DateTime.Now; //记录上一次熔断的时间

        private List<DateTime> _errorDateTimes = new List<DateTime>(); //记录的错误列表

        /// <summary>
        /// 统计错误
        /// </summary>
        public void SetErrorCount()
        {
            lock (lockTrader)
            {
                _errorDateTimes.Add(System.DateTime.Now);

                // Only an unfused breaker can fuse, so further errors while fused do not push the
                // recovery deadline back.
                if (_isFused == false && IsMetFuseCondition())
                {
                    _isFused = true;
                    _lastFusingTime = System.DateTime.Now;
                }
            }
        }

        //检查是否达到了熔断条件
        private bool IsMetFuseCondition()
        {
            if (_errorDateTimes.Count >= _errorCount)
            {
                // Worked example with the defaults (1000, 3): errors at 0, 400 and 900 ms span 900
                // ms, which is under 1000, so it fuses. Errors at 0, 600 and 1200 span 1200 ms, so
                // it does not.
                IEnumerable<DateTime> lastErrorTimes = _errorDateTimes.Skip(Math.Max(0, _errorDateTimes.Count() - _errorCount));
                return (lastErrorTimes.Last() - lastErrorTimes.First()).TotalMilliseconds < _errorTime;
            }

            return false;
        }

        private readonly object lockTrader = new object();
    }
}

/*
 * Records the times at which errors are reported and switches into a fused state once the most
 * recent errors, up to the configured count, all fall within the configured time window. While
 * fused, IsAllowExecute returns false until the recovery time has passed since the trip; it then
 * clears the recorded errors and reopens. SetErrorCount and IsAllowExecute share the error list
 * and the fused flag under one lock, so callers report failures through SetErrorCount and check
 * IsAllowExecute before each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Flight.TradeCenter
{
    #region 熔断器实现

    /// <summary>
    /// 熔断器类
    /// 每个客户端单独使用一个熔断器
    /// 同一个熔断器不能加载不同的客户端，因为会合并成一个交易错误
    /// 给Trader加一个个基于错误率的熔断器，在统计窗口内错误数量大于阈值，就熔断一段时间
    /// 熔断期间的交易请求全部拒绝实现快速失败
    /// </summary>
    public class CircuitBreaker
    {
        /// <summary>
        /// 统计错误的时间窗口(毫秒)
        /// </summary>
        private int _errorTime;
        /// <summary>
        /// 触发熔断的错误次数
        /// </summary>
        private int _errorCount;
        /// <summary>
        /// 熔断恢复时间(毫秒)
        /// </summary>
        private int _recoveryTime;
        /// <summary>
        /// 最近一次熔断时间
        /// </summary>
        private DateTime _lastFusingTime = DateTime.Now;
        /// <summary>
        /// 当前是否出于熔断状态
        /// </summary>
        private bool _isFused;

        /// <summary>
        /// 用来存储调用接口发生异常的时间集合
        /// </summary>
        private List<DateTime> _errorDateTimes = new List<DateTime>();


        /// <summary>
        /// 是否允许通过熔断器
        /// </summary>
        public bool IsAllowExecute
        {
            get
            {
                lock (lockTrader)
                {
                    if (_isFused)
                    {
                        // The comparison is strict, so with the default 3000 ms a check made
                        // exactly 3000 ms after the trip is still rejected.
                        if ((DateTime.Now - _lastFusingTime).TotalMilliseconds > _recoveryTime)
                        {
                            // Clearing the history stops errors recorded before the trip from
                            // tripping the breaker again after a single new error.
                            _errorDateTimes.Clear();
                            _isFused = false;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
            }
        }

        /// <summary>
        /// 熔断适配
        /// 防止共用一个熔断器，一个客户端触发多次，就会影响另一个客户端没触发
        /// </summary>
        /// <param name="errorTime"></param>
        /// <param name="errorCount"></param>
        /// <param name="recoveryTime"></param>
        public CircuitBreaker(int errorTime = 1000, int errorCount = 3, int recoveryTime = 3000)
        {
            _errorTime = errorTime;
            _errorCount = errorCount;
            _recoveryTime = recoveryTime;
        }

        /// <summary>
        /// Both members lock on this one object, so the list, flag and trip time are always read
        /// and changed together.
        /// </summary>
        private readonly object lockTrader = new object();
        /// <summary>
        /// 发生错误
        /// </summary>
        public void SetErrorCount()
        {
            lock (lockTrader)
            {
                //记录错误发生时间
                _errorDateTimes.Add(DateTime.Now);
                //如果没有处于熔断状态
                if (!_isFused)
                {
                    //满足熔断条件
                    if (IsMetFuseCondition())
                    {
                        //设置为熔断状态
                        _isFused = true;
                        // Recovery is timed from this moment. Errors reported while fused are
                        // still recorded but do not restart the timer. Example with the defaults:
                        // errors at 0, 400 and 900 ms span 900 ms, which is under 1000, so the
                        // breaker trips. Errors at 0, 400 and 1200 ms span 1200 ms and do not trip
                        // it.
                        _lastFusingTime = DateTime.Now;
                    }
                }
            }
        }
        //判断是否满足熔断条件
        private bool IsMetFuseCondition()
        {
            //如果实际的错误计数达到设定的错误计数
            if (_errorDateTimes.Count >= _errorCount)
            {
                //取最近设定次数的错误信息
                IEnumerable<DateTime> lastResult = _errorDateTimes.Skip(Math.Max(0, _errorDateTimes.Count - _errorCount));
                //如果最后的(时间-最早的)小于设定的错误时间
                return (lastResult.Last() - lastResult.First()).TotalMilliseconds < _errorTime;
            }
            // Until the list holds at least the configured number of errors, the breaker cannot
            // trip.
            return false;
        }
    }

    #endregion
}

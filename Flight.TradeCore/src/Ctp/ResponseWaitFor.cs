/*
 * Matches replies to requests by string id so that a calling thread can block until its reply
 * arrives. Multi-part replies are gathered by StepAdd under partLocker. ComplateStepAdd then takes
 * the list, casts each part to T and stores it as one ResultInfo<List<T>> through AddWhole.
 * AddWhole writes into responseDict under the reader-writer lock, and WaitFor polls that
 * dictionary, removing and returning the entry once it is present. Because WaitFor polls, the
 * reply may be stored before or after the wait begins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Flight.Base;
using Privotec.Util;

namespace Flight.TradeCore.Ctp
{
    public class ResponseWaitFor
    {
        /// <summary>
        /// Holds one finished reply per id. AddWhole for an existing id overwrites it, and WaitFor
        /// deletes the entry it returns, so each reply reaches a single waiter.
        /// </summary>
        private readonly Dictionary<string, ResultInfo> responseDict =
          new Dictionary<string, ResultInfo>();
        /// <summary>
        /// Holds parts still being collected, in arrival order, and is guarded by partLocker alone.
        /// </summary>
        private readonly Dictionary<string, List<Object>> stepResponseDict = new Dictionary<string, List<Object>>();
        private readonly ReaderWriterLockSlim responseLocker = new ReaderWriterLockSlim();

        private readonly object partLocker = new object();

        public bool StepAdd(string id, object value)
        {
            if (string.IsNullOrWhiteSpace(id) || value == null)
                return false;

            lock (partLocker)
            {
                if (stepResponseDict.ContainsKey(id))
                {
                    stepResponseDict[id].Add(value);
                }
                else
                {
                    List<Object> tmp = new List<Object>();
                    tmp.Add(value);
                    stepResponseDict.Add(id, tmp);
                }
            }

            return true;
        }
        /// <summary>
        /// 分段处理完成后，合并处理，并添加到主缓存中
        /// </summary>
        public void ComplateStepAdd<T>(string id, int errorNo, string errorMsg)
            where T : class
        {
            List<object> tmpList = null;
            // The list is taken and removed in one locked step, so a part added afterwards starts
            // a new list for the next completion.
            lock (partLocker)
            {
                if (stepResponseDict.ContainsKey(id))
                {
                    tmpList = stepResponseDict[id];
                    stepResponseDict.Remove(id);
                }
            }
            List<T> tmpVal = null;
            if (tmpList != null)
            {
                // A part that is not a T becomes a null entry rather than being dropped, so the
                // list keeps one entry per part. Three parts with one of another type give three
                // entries, one of them null.
                tmpVal = tmpList.Select(s => s as T).ToList();
            }
            // With no parts collected, Data is null rather than an empty list. The result is still
            // stored, so the waiter receives the error number and message.
            AddWhole(id, errorNo, errorMsg, tmpVal);
        }

        public bool AddWhole<T>(
            string id,
            int errorNo,
            string errorMsg,
            T value = default(T))
        {
            if (string.IsNullOrWhiteSpace(id))
                return false;

            ResultInfo<T> tmpResult =
              new ResultInfo<T>(errorNo, errorMsg, default(T)) { Data = value };
            responseLocker.EnterWriteLock();
            try
            {
                if (!responseDict.ContainsKey(id))
                {
                    responseDict.Add(id, tmpResult);
                }
                else
                {
                    responseDict[id] = tmpResult;
                }
            }
            finally
            {
                responseLocker.ExitWriteLock();
            }

            return true;
        }

        /// <summary>
        /// Returns true when the id has a finished reply or any collected parts. The two
        /// dictionaries are checked one after the other, each under its own lock.
        /// </summary>
        public bool Contains(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
                return false;

            responseLocker.EnterReadLock();
            try
            {
                if (responseDict.ContainsKey(id))
                    return true;
            }
            finally
            {
                responseLocker.ExitReadLock();
            }

            lock (partLocker)
            {
                if (stepResponseDict.ContainsKey(id))
                    return true;
            }

            return false;
        }

        public ResultInfo<T> WaitFor<T>(
            string id,
            int timeout = 5000,
            string functionName = "",
            bool ignoreTimeout = false)
        {
            // A blank id or a non-positive timeout returns -1 at once, without waiting.
            if (string.IsNullOrWhiteSpace(id) || timeout <= 0)
                return new ResultInfo<T>(-1, "交易等待应答时参数错误", default(T));

            int SleepTime = 20;
            // Polls every 20 ms, so a timeout of 5000 gives 250 checks. A timeout under 20 gives
            // no checks and goes straight to the timeout result.
            // No lock is held while sleeping, so the reply's AddWhole is never kept waiting.
            for (int i = 0; i < timeout / SleepTime; i++)
            {
                // The first check runs without sleeping, so a reply that is already stored is
                // returned immediately.
                if (i > 0)
                    Thread.Sleep(SleepTime);
                // The upgradeable lock lets this thread take the write lock below to remove the
                // entry. Only one thread can hold it at a time.
                responseLocker.EnterUpgradeableReadLock();
                try
                {
                    if (!responseDict.ContainsKey(id))
                        continue;

                    ResultInfo tmpVal = responseDict[id];

                    try
                    {
                        responseLocker.EnterWriteLock();
                        responseDict.Remove(id);
                    }
                    finally
                    {
                        responseLocker.ExitWriteLock();
                    }

                    // If the stored entry is not a ResultInfo<T>, for example because it was added
                    // with another type argument, the error number and message are kept but Data
                    // is default(T).
                    ResultInfo<T> tmpRslt = tmpVal as ResultInfo<T>;
                    if (tmpRslt == null)
                        return new ResultInfo<T>(tmpVal.ErrorNo, tmpVal.ErrorMsg, default(T));
                    else
                        return tmpRslt;
                }
                finally
                {
                    responseLocker.ExitUpgradeableReadLock();
                }
            }

            if (!string.IsNullOrEmpty(functionName))
            {
                LogHelper.Trade.LogWarn("WaitFor Timeout:" + functionName);
            }

            // With ignoreTimeout the caller gets code 0, "OK" and default data, the same shape as
            // a success that carries no data.
            if (ignoreTimeout)
                return new ResultInfo<T>(0, "OK", default(T));
            else
                return new ResultInfo<T>(-2, "交易等待应答超时", default(T));
        }

        /// <summary>
        /// Drops only a finished reply; parts collected by StepAdd for the id stay.
        /// </summary>
        public bool Remove(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
                return false;

            responseLocker.EnterWriteLock();
            try
            {
                if (responseDict.ContainsKey(id))
                {
                    return responseDict.Remove(id);
                }
            }
            finally
            {
                responseLocker.ExitWriteLock();
            }

            return false;
        }

        public void Clear()
        {
            // This is the only method that holds both locks together, taking partLocker first and
            // then the write lock.
            lock (partLocker)
            {
                if (stepResponseDict.Count > 0)
                {
                    stepResponseDict.Clear();
                }
                if (responseDict.Count > 0)
                {
                    responseLocker.EnterWriteLock();
                    try
                    {
                        responseDict.Clear();
                    }
                    finally
                    {
                        responseLocker.ExitWriteLock();
                    }
                }
            }
        }
    }

}

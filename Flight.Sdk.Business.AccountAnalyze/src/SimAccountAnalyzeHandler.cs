/*
 * Runs a simulated-account settlement analysis on a remote service and reports the outcome through
 * the IAccountAnalyze events. StartAnalyzeAsync requests a run and keeps the returned timestamp.
 * ProcessAnalyze then polls that run's status through ReqCalculateStatusWithRetry, while
 * UpdateProgress raises a synthetic progress figure until the polling task ends. All three share
 * one cancellation source. Dispose cancels it, and Dispose also runs when AccountAnalyzeManager
 * raises ExitAccountAnalyze.
 */
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Privotec.Util;
using Newtonsoft.Json.Linq;
using Jalsavan.Sdk;
using System.Threading;

namespace Flight.Sdk.Business.AccountAnalyze
{
    /// <summary>
    /// 模拟结算单计算handle
    /// </summary>
    public class SimAccountAnalyzeHandler : IAccountAnalyze, IDisposable
    {
        /// <summary>重试获取间隔（毫秒）</summary>
        private const int CALCULATEWAITDELAY = 5000;
        /// <summary>
        /// Supplies the AccountID sent with both the start request and the status polls.
        /// </summary>
        private Flight.Base.BrokerAccount _account;
        /// <summary>时间戳</summary>
        private string _timeStamp;
        /// <summary>当前进度</summary>
        double _currentProgress;
        /// <summary>计算结果Task</summary>
        Task<bool> _processTask;
        /// <summary>结算操作成功</summary>
        public event Action RequestSettlementSuccess;
        /// <summary>结算操作失败</summary>
        public event Action<bool> RequestSettlementError;
        /// <summary>进度更新中</summary>
        public event Action<double> RequestSettlementProgressing;
        public DebugArg MockArg { get; set; }
        public string DefaultStartTime { get; set; }
        public string DefaultEndTime { get; set; }
        public bool IsBackgroundAnalyze { get; set; } = false;
        /// <summary>
        /// Subscribes to the manager's exit event; Dispose removes this subscription.
        /// </summary>
        internal SimAccountAnalyzeHandler(Flight.Base.BrokerAccount account)
        {
            _account = account;
            AccountAnalyzeManager.Instance.ExitAccountAnalyze += OnExitAccountAnalyze;
        }
        /// <summary>
        /// 开始执行仿真账户的结算单
        /// </summary>
        public async Task StartAnalyzeAsync(bool noLimit)
        {
            // Each call creates a new source and replaces the previous one without cancelling it.
            _cancelTokenSource = new CancellationTokenSource();
            // StartNew with an async lambda returns a Task<Task>. Awaiting it waits only until the
            // lambda reaches its first pending await, so the caller resumes before the analysis
            // ends and learns the result from the events.
            await Task.Factory.StartNew(async () =>
            {
                string timeStamp;
                try
                {
                    timeStamp = await AccountAnalyzeWebHelper.StartMoniAnalysis(_account.AccountID);
                }
                catch (Exception e)
                {
                    APMLogger.AddTradeExceptionAndLocal(e, "SimAccountAnalyzeHandler.StartAnalyzeAsync");
                    RequestSettlementError?.Invoke(false);
                    return;
                }
                // An empty timestamp is reported as success, with no polling and without setting
                // the processing flag.
                if (string.IsNullOrEmpty(timeStamp))
                {
                    RequestSettlementSuccess?.Invoke();
                    return;
                }
                AccountAnalyzeManager.Instance.SetIsProcessing(true, IsBackgroundAnalyze);
                _timeStamp = timeStamp;
                // ProcessAnalyze assigns _processTask before its first await, so it must run
                // before UpdateProgress, which reads that task at once; neither call is awaited.
                ProcessAnalyze();
                UpdateProgress();
            }, _cancelTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }
        /// <summary>
        /// 处理结算单分析逻辑
        /// </summary>
        /// <returns></returns>
        async Task ProcessAnalyze()
        {
            try
            {
                // Ten polls, each preceded by a 5000 ms wait, allow roughly 50 seconds before
                // failure is reported.
                _processTask = ReqCalculateStatusWithRetry(10);
                bool isResult = await _processTask;
                if (isResult)
                {
                    RequestSettlementSuccess?.Invoke();
                }
                else
                {
                    RequestSettlementError?.Invoke(false);
                }
            }
            catch (Exception e)
            {
                APMLogger.AddTradeExceptionAndLocal(e, "SimAccountAnalyzeHandler.ProcessAnalyze");
            }
            finally
            {
                // Clears the processing flag whether polling succeeded, failed or threw.
                AccountAnalyzeManager.Instance.SetIsProcessing(false, false);
            }
        }
        /// <summary>
        /// 核实获取结算单状态 count 重试次数
        /// </summary>
        /// <returns></returns>
        async Task<bool> ReqCalculateStatusWithRetry(int count)
        {
            try
            {
                // Returns true only for a status other than CALCULATE_FAIL or CALCULATE_ING. A
                // still-calculating status recurses with one fewer attempt; count reaching zero,
                // cancellation or an exception all give false.
                if (count <= 0)
                {
                    return false;
                }
                if (_cancelTokenSource.IsCancellationRequested)
                {
                    LogHelper.Trade.LogInfo("moni accountanalyze has been canceled");
                    return false;
                }
                // The wait comes before each query, so the first status check happens five seconds
                // after polling starts.
                await Task.Delay(CALCULATEWAITDELAY);
                CalculateStatus calculateStatus = await AccountAnalyzeWebHelper.GetMoniAnalysisStatus(_account.AccountID, _timeStamp);
                if (calculateStatus == CalculateStatus.CALCULATE_FAIL)
                {
                    LogHelper.Trade.LogWarn("GetMoniCalculateStatus Failed");
                    return false;
                }
                else if (calculateStatus == CalculateStatus.CALCULATE_ING)
                {
                    LogHelper.Trade.LogWarn("GetMoniCalculateStatus Calculating");
                    return await ReqCalculateStatusWithRetry(--count);
                }
                else
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                LogHelper.Trade.LogWarn("ReqCalculateStatusWithRetry exception:" + e.ToString());
                return false;
            }
        }
        /// <summary>
        /// 更新进度百分比
        /// </summary>
        /// <returns></returns>
        async Task UpdateProgress()
        {
            // Adds one every 50 ms and stops rising at 99, which it reaches after about five
            // seconds, near the first poll. The loop ends once the polling task completes or
            // cancellation is requested. The value is never reset, so a later run continues from
            // where the last one stopped.
            while (_processTask.IsCompleted == false && _processTask.IsCanceled == false && !_cancelTokenSource.IsCancellationRequested)
            {
                _currentProgress = _currentProgress + 1;
                if (_currentProgress >= 99)
                {
                    _currentProgress = 99;
                }
                RequestSettlementProgressing?.Invoke(_currentProgress);
                await Task.Delay(50);
            }
        }
        /// <summary>
        /// Handles the manager's exit signal by clearing processing and disposing; this cancels the
        /// source, so a pending poll returns false at its next check.
        /// </summary>
        private void OnExitAccountAnalyze()
        {
            AccountAnalyzeManager.Instance.SetIsProcessing(false, false);
            Dispose();
        }

        #region IDisposable Support
        private bool disposedValue = false;
        private CancellationTokenSource _cancelTokenSource;

        /// <summary>
        /// Only the first call acts: it unsubscribes from the exit event, then cancels and disposes
        /// the shared source.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    AccountAnalyzeManager.Instance.ExitAccountAnalyze -= OnExitAccountAnalyze;
                    _cancelTokenSource?.Cancel();
                    _cancelTokenSource?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}

using System;
using System.Threading.Tasks;

namespace Flight.Sdk.Business.AccountAnalyze
{
    /// <summary>
    /// Implementations report the outcome through the three events rather than through the task
    /// returned by StartAnalyzeAsync.
    /// </summary>
    public interface IAccountAnalyze
    {
        /// <summary>结算操作成功</summary>
        event Action RequestSettlementSuccess;
        /// <summary>结算操作失败</summary>
        event Action<bool> RequestSettlementError;
        /// <summary>进度更新中</summary>
        event Action<double> RequestSettlementProgressing;
        /// <summary>模拟账户参数</summary>
        DebugArg MockArg { get; set; }
        string DefaultStartTime { get; set; }
        /// <summary>The last settlement day to fetch (yyyyMMdd), as the page's recalculation gives it; empty for the broker's last closed day.</summary>
        string DefaultEndTime { get; set; }
        /// <summary>是否后台查询</summary>
        bool IsBackgroundAnalyze { get; set; }
        Task StartAnalyzeAsync(bool noLimit);

    }
}

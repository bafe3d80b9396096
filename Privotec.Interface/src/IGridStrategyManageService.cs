using Flight.Base;
using System.Collections.Generic;

namespace Privotec.Interface
{
    /// <summary>
    /// 网格交易策略管理相关接口
    /// </summary>
    public interface IGridStrategyManageService
    {
        /// <summary>
        /// 获取所有策略信息
        /// </summary>
        /// <returns></returns>
        List<GridStrategyInfo> GetStrategyInfos();

        /// <summary>
        /// 增加正在运行的策略
        /// </summary>
        /// <param name="strategyInfo"></param>
        /// <returns></returns>
        bool AddRunningStrategy(GridStrategyInfo strategyInfo);
        
        /// <summary>
        /// 删除策略
        /// </summary>
        /// <param name="strategyInfo"></param>
        /// <returns></returns>
        bool RemoveStrategy(GridStrategyInfo strategyInfo);

        /// <summary>
        /// 合约是否被策略单占用
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        ResultInfo<string> OrderLockedByStragety(string symbol);

        /// <summary>
        /// 判断合约是否已在运行中
        /// </summary>
        /// <returns></returns>
        bool IsRunningByStrategy(string symbol);

        /// <summary>
        /// 判断策略功能是否异常
        /// </summary>
        /// <returns></returns>
        bool StrategyAbend();
    }
}

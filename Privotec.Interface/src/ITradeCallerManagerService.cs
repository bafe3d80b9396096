using System;
using System.Collections.Generic;
using Flight.Base;

namespace Privotec.Interface
{
    /// <summary>
    /// 交易账户管理类
    /// </summary>
    public interface ITradeCallerManagerService
    {
        /// <summary>
        /// 交易账户主账号变化事件
        /// </summary>
        event Action<BrokerAccount> MainTraderChanged;

        //交易主账户变化以及必须连接与否状态变化
        event Action<BrokerAccount, bool> TraderChanged;

        /// <summary>
        /// 获取交易账户个数
        /// </summary>
        /// <returns>账户个数</returns>
        int GetTradeCallersCount();

        /// <summary>
        /// 获取交易连接的主账户
        /// </summary>
        /// <returns></returns>
        BrokerAccount GetMainBrokerAccount();

        /// <summary>
        /// Returns the main broker account that goes with the given account.
        /// </summary>
        BrokerAccount GetMainBrokerAccount(BrokerAccount account);

        /// <summary>
        /// 设置指定账户为主账户
        /// </summary>
        /// <param name="account">账户ID</param>
        void SetMainAccount(BrokerAccount account, bool isRefreshData = false);

        /// <summary>
        /// 主账户设置成功的账户
        /// </summary>
        /// <returns></returns>
        List<BrokerAccount> GetMainBrokerAccounts();

        /// <summary>
        /// 是否存在该账户(同一个组内)
        /// </summary>
        /// <param name="account"></param>
        /// <param name="useTraderMember">成员</param>
        /// <returns></returns>
        bool ExistTradeCallers(BrokerAccount account, UseTraderMember useTraderMember = UseTraderMember.All);

        /// <summary>
        /// Removes every main trade caller; there may be no main account afterwards.
        /// </summary>
        void RemoveAllMainTradeCaller();

        /// <summary>
        /// 删除指定的账户
        /// </summary>
        /// <param name="account">账户信息</param>
        /// <returns>错误信息</returns>
        bool RemoveTradeCaller(BrokerAccount account, UseTraderMember member , bool disposeImmediately = false);

        /// <summary>
        /// 获取交易账户
        /// </summary>
        /// <param name="account">账户信息</param>
        /// <returns>交易账户</returns>
        ITradeCaller Get(BrokerAccount account);

        /// <summary>
        /// Finds the trade caller for this account that also serves the given member.
        /// </summary>
        ITradeCaller Get(BrokerAccount account, UseTraderMember useTraderMember);

        /// <summary>
        /// 添加交易账户
        /// </summary>
        /// <param name="trade">交易账户</param>
        /// <returns>错误信息</returns>
        ResultInfo AddTradeCaller(ITradeCaller trade);
    }
}

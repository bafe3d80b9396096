using System;
using Flight.Base;

namespace Privotec.Interface
{
    /// <summary>
    /// Manages stock option trade callers for each broker account, separate from the futures
    /// manager.
    /// </summary>
    public interface IStockOptionTradeCallerManagerService
    {
        //主账户切换
        event Action< BrokerAccount > StockOptionMainTraderChanged;

        //交易主账户变化以及必须连接与否状态变化
        event Action< BrokerAccount, bool> StockOptionTraderChanged;

        /// <summary>
        /// Maps the given account to its stock option broker account.
        /// </summary>
        BrokerAccount GetStockBrokerAccount(BrokerAccount brokerAccount);
        /// <summary>
        /// 获取交易账户个数
        /// </summary>
        /// <returns>账户个数</returns>
        int GetTradeCallersCount();

        /// <summary>
        /// 获取主账号的当前交易所下的合约代码
        /// </summary>
        /// <returns></returns>
        Counter GetCurrentCounter();

         /// <summary>
         /// Removes every main trade caller; the main account is left unset afterwards.
         /// </summary>
         void RemoveAllMainTradeCaller();

        /// <summary>
        /// 删除指定的账户
        /// </summary>
        /// <param name="account">账户信息</param>
        void RemoveStockLink(BrokerAccount account);


        /// <summary>
        /// 删除指定的账户
        /// </summary>
        /// <param name="account">账户信息</param>
        /// <returns>错误信息</returns>
        bool RemoveTradeCaller(BrokerAccount account,UseTraderMember member , bool disposeImmediately = false);

        /// <summary>
        /// Main account of the stock option side; GetCurrentCounter reads its counter.
        /// </summary>
        BrokerAccount GetMainBrokerAccount();
        /// <summary>
        /// 获取交易账户
        /// </summary>
        /// <param name="account">账户信息</param>
        /// <returns>交易账户</returns>
        ITradeCaller Get(BrokerAccount account,UseTraderMember useTraderMember);

        /// <summary>
        /// 获取交易账户
        /// </summary>
        /// <param name="account">账户信息</param>
        /// <returns>交易账户</returns>
        ITradeCaller Get(BrokerAccount account);

        /// <summary>
        /// 添加交易账户
        /// </summary>
        /// <param name="trade">交易账户</param>
        /// <returns>错误信息</returns>
        ResultInfo AddTradeCaller(ITradeCaller trade);
        /// <summary>
        /// 设置指定账户为主账户
        /// </summary>
        /// <param name="account">账户ID</param>
        void SetMainAccount(BrokerAccount account, bool isRefreshData = false);

        /// <summary>
        /// 成员交易账户是否已启动
        /// </summary>
        /// <param name="account"></param>
        /// <param name="useTraderMember"></param>
        /// <returns></returns>
        bool ExistTradeCallers(BrokerAccount account, UseTraderMember useTraderMember = UseTraderMember.All);
    }
}

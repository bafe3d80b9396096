using Flight.Base;
using System;
using System.Threading.Tasks;

namespace Privotec.Interface.Rpc
{
    /// <summary>
    /// Trade login per broker account. Inited reports every login result, success or failure, while
    /// LoginSucceed fires only on success.
    /// </summary>
    public interface ITradeLoginService
    {
        /// <summary>
        /// 交易登录结果推送
        /// </summary>
        event Action<ResultInfo<BrokerAccount>> Inited;

        /// <summary>
        /// 交易登录成功推送
        /// </summary>
        event Action<BrokerAccount> LoginSucceed;

        /// <summary>
        /// 交易登录入口
        /// </summary>
        /// <param name="account"></param>
        /// <param name="userMember"></param>
        /// <param name="checkAccess"></param>
        /// <param name="isReTry"></param>
        /// <returns></returns>
        Task<ResultInfo> BeginLoginWithRetry(BrokerAccount account, UseTraderMember userMember, bool checkAccess = true, bool isReTry = false);

        /// <summary>
        /// 释放交易资源
        /// </summary>
        /// <param name="account"></param>
        void DisposeTrader(BrokerAccount account);

        /// <summary>
        /// 通过交易账户获取交易CURL
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        ITradeCaller GetTradeCaller(BrokerAccount account);
    }
}

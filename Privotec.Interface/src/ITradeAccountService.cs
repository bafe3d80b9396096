using System;
using System.Collections.Generic;
using System.Linq;
using Flight.Base;

namespace Privotec.Interface
{
    /// <summary>
    /// 交易账户服务
    /// </summary>
    public interface ITradeAccountService
    {
        //账户变化通知（单个账户的变化）
        //1.账户增删
        //2.连接分组变化
        //3.是否可用持久化
        //4.修改密码(重新连接)
        //5.上下移动账户位置
        event Action<TradeAccount, MutliTradeAccountOperate> AccountChanged;

        //账户分组发生变化（多个账户分组发生变化时需要调用）
        //1.账户增删
        //2.连接分组变化
        event Action<BrokerAccount, string, string> AccountGroupChanged;// 账户 旧连接组和 新链接组

        /// <summary>
        /// Short display name for the account.
        /// </summary>
        string GetAccountName(BrokerAccount brokerAccount);

        /// <summary>
        /// Full display name, longer than GetAccountName.
        /// </summary>
        string GetFullAccountName( BrokerAccount brokerAccount );
        /// <summary>
        /// 获取交易账户
        /// </summary>
        /// <param name="brokerAccount">账户信息</param>
        /// <returns></returns>
        TradeAccount GetAccount(BrokerAccount brokerAccount);

        /// <summary>
        /// 获取账户列表
        /// </summary>
        /// <param name="group">账户分组</param>
        /// <param name="isChecked">是否选中</param>
        /// <param name="sortDefault">是否对账户进行默认排序</param>
        /// <returns></returns>
        List<TradeAccount> GetAccounts(TradeGroup group, bool? isChecked = null, bool sortDefault = true);

        /// <summary>
        /// 获取账户列表
        /// </summary>
        /// <param name="groupID">账户分组ID</param>
        /// <param name="isChecked">是否选中</param>
        /// <param name="sortDefault">是否对账户进行默认排序</param>
        /// <returns></returns>
        List<TradeAccount> GetAccounts(string groupID = "", bool? isChecked = null, bool sortDefault = true);

        /// <summary>
        /// 增加账户
        /// </summary>
        /// <param name="account">账户信息</param>
        /// <returns></returns>
        ResultInfo AddAccount(TradeAccount account);

        /// <summary>
        /// 设置账户可用性
        /// </summary>
        /// <param name="account">账户信息</param>
        /// <param name="isAvailable">是否可用</param>
        /// <returns></returns>
        ResultInfo SetAccountIsAvailable(List<BrokerAccount> account, bool isAvailable);

        /// <summary>
        /// 设置账户的订单比例份额
        /// </summary>
        /// <param name="account"></param>
        /// <param name="orderShare"></param>
        /// <returns></returns>
        ResultInfo SetAccountUserOrderShare(BrokerAccount account, int orderShare);

        /// <summary>
        /// 设置账户的订单倍率
        /// </summary>
        /// <param name="account"></param>
        /// <param name="orderMultiple"></param>
        /// <returns></returns>
        ResultInfo SetAccountUserOrderMultiple(BrokerAccount account, decimal orderMultiple);

        /// <summary>
        /// 设置账户用户姓名
        /// </summary>
        /// <param name="account"></param>
        /// <param name="UserName"></param>
        /// <returns></returns>
        ResultInfo SetAccountUserName(BrokerAccount account, string UserName);

        /// <summary>
        /// 设置账户用户API类型
        /// </summary>
        /// <param name="account"></param>
        /// <param name="apiID"></param>
        /// <returns></returns>
        ResultInfo SetAccountApi(BrokerAccount account, int apiID);

        /// <summary>
        /// 设置账户期货公司
        /// </summary>
        /// <param name="account"></param>
        /// <param name="counterID"></param>
        /// <param name="apiID"></param>
        /// <returns></returns>
        ResultInfo SetAccountCounter(BrokerAccount account, int counterID,int apiID);

        /// <summary>
        /// 设置账户密码
        /// </summary>
        /// <param name="account"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        ResultInfo SetAccounPassword(BrokerAccount account, string password);

        /// <summary>
        /// 删除账户
        /// </summary>
        /// <param name="account">账户Key</param>
        /// <returns></returns>
        ResultInfo Remove(TradeAccount account);

        /// <summary>
        /// 设置账户归属的分组
        /// </summary>
        /// <param name="account"></param>
        /// <param name="groupID"></param>
        /// <returns></returns>
        ResultInfo SetAccountGroup(BrokerAccount account, string groupID);

        /// <summary>
        /// 账户上移
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        bool UpTop(BrokerAccount account); 

        /// <summary>
        /// 清空分组
        /// </summary>
        /// <param name="groupID"></param>
        void RemoveAccountsGroup(string groupID);

        /// <summary>
        /// Login status of the account, checked against the given member; All is the default.
        /// </summary>
        bool GetLoginStatus(BrokerAccount brokerAccount, UseTraderMember useTraderMember = UseTraderMember.All);
    }
}

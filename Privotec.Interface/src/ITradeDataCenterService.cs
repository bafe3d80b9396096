using Flight.Base;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privotec.Interface
{
    /// <summary>
    /// 交易数据中心
    /// </summary>
    public interface ITradeDataCenterService
    {
        #region 资金账户

        /// <summary>
        /// 账户持仓变化（盯市价格、费用、可用资金更新）
        /// </summary>
        event Action<BrokerAccount, AssetInfo> OnAssetInfoChanged;

        /// <summary>
        /// 请求获取账户资金
        /// </summary>
        /// <param name="account">账户</param>
        /// <param name = "source" >调用来源</param>
        /// <param name="init">第一次</param>
        /// <returns>任务</returns>
        Task RequestAssetInfo(BrokerAccount account, string source, bool init = false);

        /// <summary>
        /// 获取账户资金
        /// </summary>
        /// <param name="account">账户</param>
        /// <returns>资金账户</returns>
        AssetInfo GetAssetInfo(BrokerAccount account);

        /// <summary>
        /// 获取账户资金
        /// </summary>
        /// <param name="accounts">账户</param>
        /// <returns>资金账户</returns>
        List<AssetInfo> GetAssetInfos(List<BrokerAccount> accounts);

        /// <summary>
        /// 主账户更新资金
        /// </summary>
        /// <param name="account">账户</param>
        void UpdateAssetInfo(BrokerAccount account, List<PositionInfo> positionInfos);

        #endregion

        #region 委托账户

        /// <summary>
        /// 账户委托变化事件
        /// </summary>
        event Action<BrokerAccount, OrderInfo> OrderDataChanged;

        /// <summary>
        /// 委托状态变化为3
        /// </summary>
        event Action<BrokerAccount, OrderInfo> OnEffectOrderChanged;

        /// <summary>
        /// 委托账户成交变化事件
        /// </summary>
        event Action<BrokerAccount, OrderInfo, TransactionInfo> TransactionOrderDataChanged;

        /// <summary>
        /// 获取账户委托
        /// </summary>
        /// <param name="accounts"></param>
        /// <returns></returns>
        List<OrderInfo> GetOrderInfos(List<BrokerAccount> accounts);

        /// <summary>
        /// 获取账户委托
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        List<OrderInfo> GetOrderInfos(BrokerAccount account);

        /// <summary>
        /// 获取账户委托
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        List<OrderInfo> GetOpenOrderInfos(BrokerAccount account);

        /// <summary>
        /// 账户请求委托
        /// </summary>
        /// <param name="account"></param>
        /// <param name="source">调用来源</param>
        /// <param name="init">第一次</param>
        /// <returns></returns>
        Task RequestOrderInfo(BrokerAccount account, string source, bool init = false);

        /// <summary>
        /// 账户是否初始化过
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        bool AccountOrderDataCenterInited(BrokerAccount account);
        #endregion

        #region 持仓账户

        /// <summary>
        /// 账户持仓变化事件
        /// </summary>
        event Action<BrokerAccount, List<PositionInfo>> PositionUpdatedNotify;

        /// <summary>
        /// 账户持仓盈亏变化事件
        /// </summary>
        event Action<string, List<PositionInfo>> PositionProfitUpdated;

        /// <summary>
        /// 持仓明细变化
        /// </summary>
        event Action<BrokerAccount, List<PositionDetail>> PositionDetailUpdatedNotify;

        /// <summary>
        /// 期货持仓希腊值变化
        /// </summary>
        event Action<List<PositionInfo>> PositionDollarGreekUpdated;

        /// <summary>
        /// 获取账户的持仓明细
        /// </summary>
        /// <param name="accounts">账户</param>
        /// <returns>持仓明细</returns>
        List<PositionDetail> GetPositionDetail(List<BrokerAccount> accounts);

        /// <summary>
        /// 获取账户的持仓明细
        /// </summary>
        /// <param name="account">账户</param>
        /// <returns>持仓明细</returns>
        List<PositionDetail> GetPositionDetail(BrokerAccount account);

        /// <summary>
        /// 获取账户持仓
        /// </summary>
        /// <param name="accounts"></param>
        /// <returns></returns>
        List<PositionInfo> GetPositionInfos(List<BrokerAccount> accounts);

        /// <summary>
        /// 获取账户持仓
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        List<PositionInfo> GetPositionInfos(BrokerAccount account);

        /// <summary>
        /// 获取账户持仓
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        Task<List<PositionInfo>> GetAndRequestPositionInfos(BrokerAccount account);

        /// <summary>
        /// 账户请求持仓
        /// </summary>
        /// <param name="account"></param>
        /// <param name="source">调用来源</param>
        /// <param name="requestAsset">是否同时刷新资金账户</param>
        /// <param name="requestArbitrage">是否同加载跨品种价差信息</param>
        /// <param name="init">第一次</param>
        /// <returns></returns>
        Task RequestPositionInfos(BrokerAccount account, string source, bool requestAsset, bool requestArbitrage, bool init = false);

        /// <summary>
        /// 账户请求持仓
        /// </summary>
        /// <param name="account"></param>
        /// <param name="source">调用来源</param>
        /// <param name="requestArbitrage">是否同加载跨品种价差信息</param>
        /// <returns></returns>
        Task RequestPositionInfos(BrokerAccount account, string source, bool requestArbitrage = false);

        /// <summary>
        /// 账户请求持仓明细
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        Task UpdatePositionDetails(BrokerAccount account);

        /// <summary>
        /// Recalculates position-detail profit for the symbol after a quote.
        /// </summary>
        void UpdateDetailProfitByQuote(string symbol);

        #endregion

        #region 成交账户

        /// <summary>
        /// 账户成交变化事件
        /// </summary>
        event Action<BrokerAccount, TransactionInfo> TransactionDataChanged;

        /// <summary>
        /// 账户请求成交
        /// </summary>
        /// <param name="account"></param>
        /// <param name = "source" >调用来源</param>
        /// <param name="init">第一次</param>
        /// <returns></returns>
        Task RequestTransactionInfos(BrokerAccount account, string source, bool init = false);

        /// <summary>
        /// 获取主账户成交
        /// </summary>
        /// <param name="accounts"></param>
        /// <returns></returns>
        List<TransactionInfo> GetTransactionInfos(List<BrokerAccount> accounts);

        /// <summary>
        /// 获取账户成交
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        List<TransactionInfo> GetTransactionInfos(BrokerAccount account);

        #endregion

        /// <summary>
        /// Shuts down the data centre.
        /// </summary>
        void Close();
    }
}

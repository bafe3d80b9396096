/*
 * Forwards each asset, order, position and transaction call to an ITradeDataCenterService proxy
 * from DataProcessService and keeps no data of its own. The Request methods hand back the proxy's
 * Task, so awaiting one waits on the data process, while the Get methods return the proxy's result
 * directly; updates arrive through the nine events, whose handlers attach straight to the proxy.
 */
using Flight.Base;
using Privotec.Interface;

namespace Product.FuturePro
{
    /// <summary>
    /// Assets, orders, positions and fills in a window process: the data process's trade data
    /// centre answers, and its change notices come to the subscribers here.
    /// </summary>
    public class BpTradeDataCenterHandler : ITradeDataCenterService
    {
        /// <summary>
        /// Fetched once per instance at construction; every member uses this one proxy.
        /// </summary>
        private readonly ITradeDataCenterService _remote = DataProcessService.Get<ITradeDataCenterService>();

        /// <summary>
        /// Each add and remove goes to the proxy, so a handler stays registered there until it is
        /// removed with the same delegate.
        /// </summary>
        public event Action<BrokerAccount, AssetInfo> OnAssetInfoChanged { add => _remote.OnAssetInfoChanged += value; remove => _remote.OnAssetInfoChanged -= value; }
        public event Action<BrokerAccount, OrderInfo> OrderDataChanged { add => _remote.OrderDataChanged += value; remove => _remote.OrderDataChanged -= value; }
        public event Action<BrokerAccount, OrderInfo> OnEffectOrderChanged { add => _remote.OnEffectOrderChanged += value; remove => _remote.OnEffectOrderChanged -= value; }
        public event Action<BrokerAccount, OrderInfo, TransactionInfo> TransactionOrderDataChanged { add => _remote.TransactionOrderDataChanged += value; remove => _remote.TransactionOrderDataChanged -= value; }
        public event Action<BrokerAccount, List<PositionInfo>> PositionUpdatedNotify { add => _remote.PositionUpdatedNotify += value; remove => _remote.PositionUpdatedNotify -= value; }
        public event Action<string, List<PositionInfo>> PositionProfitUpdated { add => _remote.PositionProfitUpdated += value; remove => _remote.PositionProfitUpdated -= value; }
        public event Action<BrokerAccount, List<PositionDetail>> PositionDetailUpdatedNotify { add => _remote.PositionDetailUpdatedNotify += value; remove => _remote.PositionDetailUpdatedNotify -= value; }
        public event Action<List<PositionInfo>> PositionDollarGreekUpdated { add => _remote.PositionDollarGreekUpdated += value; remove => _remote.PositionDollarGreekUpdated -= value; }
        public event Action<BrokerAccount, TransactionInfo> TransactionDataChanged { add => _remote.TransactionDataChanged += value; remove => _remote.TransactionDataChanged -= value; }

        /// <summary>
        /// The source string and init flag are passed through unchanged; what they select is
        /// decided remotely.
        /// </summary>
        public Task RequestAssetInfo(BrokerAccount account, string source, bool init = false) => _remote.RequestAssetInfo(account, source, init);
        public AssetInfo GetAssetInfo(BrokerAccount account) => _remote.GetAssetInfo(account);
        /// <summary>
        /// List overloads send all accounts in one call rather than one call per account.
        /// </summary>
        public List<AssetInfo> GetAssetInfos(List<BrokerAccount> accounts) => _remote.GetAssetInfos(accounts);
        public void UpdateAssetInfo(BrokerAccount account, List<PositionInfo> positionInfos) => _remote.UpdateAssetInfo(account, positionInfos);

        public List<OrderInfo> GetOrderInfos(List<BrokerAccount> accounts) => _remote.GetOrderInfos(accounts);
        public List<OrderInfo> GetOrderInfos(BrokerAccount account) => _remote.GetOrderInfos(account);
        public List<OrderInfo> GetOpenOrderInfos(BrokerAccount account) => _remote.GetOpenOrderInfos(account);
        public Task RequestOrderInfo(BrokerAccount account, string source, bool init = false) => _remote.RequestOrderInfo(account, source, init);
        /// <summary>
        /// Reports the data process's view of whether this account's order data has been
        /// initialised.
        /// </summary>
        public bool AccountOrderDataCenterInited(BrokerAccount account) => _remote.AccountOrderDataCenterInited(account);

        public List<PositionDetail> GetPositionDetail(List<BrokerAccount> accounts) => _remote.GetPositionDetail(accounts);
        public List<PositionDetail> GetPositionDetail(BrokerAccount account) => _remote.GetPositionDetail(account);
        public List<PositionInfo> GetPositionInfos(List<BrokerAccount> accounts) => _remote.GetPositionInfos(accounts);
        public List<PositionInfo> GetPositionInfos(BrokerAccount account) => _remote.GetPositionInfos(account);
        /// <summary>
        /// One remote call; the returned Task is the proxy's.
        /// </summary>
        public Task<List<PositionInfo>> GetAndRequestPositionInfos(BrokerAccount account) => _remote.GetAndRequestPositionInfos(account);
        /// <summary>
        /// Two RequestPositionInfos overloads: the longer one carries the asset and init flags, and
        /// the shorter defaults requestArbitrage to false.
        /// </summary>
        public Task RequestPositionInfos(BrokerAccount account, string source, bool requestAsset, bool requestArbitrage, bool init = false) => _remote.RequestPositionInfos(account, source, requestAsset, requestArbitrage, init);
        public Task RequestPositionInfos(BrokerAccount account, string source, bool requestArbitrage = false) => _remote.RequestPositionInfos(account, source, requestArbitrage);
        public Task UpdatePositionDetails(BrokerAccount account) => _remote.UpdatePositionDetails(account);
        /// <summary>
        /// Keyed by symbol alone, with no account.
        /// </summary>
        public void UpdateDetailProfitByQuote(string symbol) => _remote.UpdateDetailProfitByQuote(symbol);

        /// <summary>
        /// Same shape as the order and position requests: an account, a source string and an init
        /// flag.
        /// </summary>
        public Task RequestTransactionInfos(BrokerAccount account, string source, bool init = false) => _remote.RequestTransactionInfos(account, source, init);
        public List<TransactionInfo> GetTransactionInfos(List<BrokerAccount> accounts) => _remote.GetTransactionInfos(accounts);
        public List<TransactionInfo> GetTransactionInfos(BrokerAccount account) => _remote.GetTransactionInfos(account);

        /// <summary>
        /// Close acts through the proxy; there is nothing local to release.
        /// </summary>
        public void Close() => _remote.Close();
    }
}

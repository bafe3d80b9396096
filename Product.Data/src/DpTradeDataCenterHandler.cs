/*
 * Adapts the static DataCenterManger's asset, order, position and trade centers to
 * ITradeDataCenterService. The constructor subscribes to nine center events, and each private
 * handler re-raises the same arguments on the matching public event, so consumers can subscribe
 * here instead of on the centers. Queries, requests and updates pass straight through to the
 * matching center with their arguments unchanged, awaiting where the center returns a task. The
 * handler keeps no fields of its own; all data lives in DataCenterManger.
 */
using Flight.Base;
using Privotec.Interface;
using Jalsavan.Sdk;

namespace Product.Data;

using Flight.TradeCenter.DataCenter;

internal class DpTradeDataCenterHandler : ITradeDataCenterService
{
    /// <summary>
    /// Subscriptions are attached per instance and never detached in this class, so every
    /// constructed instance re-raises each center event once more.
    /// </summary>
    public  DpTradeDataCenterHandler()
    {
        DataCenterManger.AssestCenter.OnAssetInfoChanged += AssestCenter_OnAssetInfoChanged;
        DataCenterManger.OrderCenter.OrderDataChanged += OrderCenter_OrderDataChanged;
        DataCenterManger.OrderCenter.OnEffectOrderChanged += OrderCenter_OnEffectOrderChanged;
        DataCenterManger.OrderCenter.TransactionOrderDataChanged += OrderCenter_TransactionOrderDataChanged;
        DataCenterManger.PositionCenter.PositionUpdatedNotify += PositionCenter_PositionUpdatedNotify;
        DataCenterManger.PositionCenter.PositionProfitUpdated += PositionCenter_PositionProfitUpdated;
        DataCenterManger.PositionCenter.PositionDetailUpdatedNotify += PositionCenter_PositionDetailUpdatedNotify;
        DataCenterManger.PositionCenter.PositionDollarGreekUpdated += PositionCenter_PositionDollarGreekUpdated;
        DataCenterManger.TradeCenter.TransactionDataChanged += TradeCenter_TransactionDataChanged;
    }
    
    /// <summary>
    /// Each event is raised with ?.Invoke, which reads the delegate once, so raising with no
    /// subscribers does nothing.
    /// </summary>
    public event Action<BrokerAccount, AssetInfo> OnAssetInfoChanged;
    public event Action<BrokerAccount, OrderInfo> OrderDataChanged;
    public event Action<BrokerAccount, OrderInfo> OnEffectOrderChanged;
    public event Action<BrokerAccount, OrderInfo, TransactionInfo> TransactionOrderDataChanged;
    public event Action<BrokerAccount, List<PositionInfo>> PositionUpdatedNotify;
    /// <summary>
    /// Unlike the other position events, this one is keyed by a symbol string rather than an
    /// account, matching the position center's event.
    /// </summary>
    public event Action<string, List<PositionInfo>> PositionProfitUpdated;
    public event Action<BrokerAccount,List<PositionDetail>> PositionDetailUpdatedNotify;
    public event Action<BrokerAccount, TransactionInfo> TransactionDataChanged;
    /// <summary>
    /// Carries only the position list, with no account attached.
    /// </summary>
    public event Action<List<PositionInfo>> PositionDollarGreekUpdated;

    /// <summary>
    /// Every handler below only forwards its arguments to the public event of the same name.
    /// </summary>
    private void TradeCenter_TransactionDataChanged(BrokerAccount account, TransactionInfo transaction)
    {
        TransactionDataChanged?.Invoke(account,transaction);
    }

    private void PositionCenter_PositionDetailUpdatedNotify(BrokerAccount account, List<PositionDetail> details)
    {
        PositionDetailUpdatedNotify?.Invoke(account,details);
    }

    private void PositionCenter_PositionDollarGreekUpdated(List<PositionInfo> list)
    {
        PositionDollarGreekUpdated?.Invoke(list);
    }

    private void PositionCenter_PositionProfitUpdated(string symbol, List<PositionInfo> positions)
    {
        PositionProfitUpdated?.Invoke(symbol,positions);
    }

    private void PositionCenter_PositionUpdatedNotify(BrokerAccount account, List<PositionInfo> positions)
    {
        PositionUpdatedNotify?.Invoke(account, positions);
    }

    private void OrderCenter_TransactionOrderDataChanged(BrokerAccount account, OrderInfo order, TransactionInfo transaction)
    {
        TransactionOrderDataChanged?.Invoke(account, order, transaction);
    }


    private void OrderCenter_OnEffectOrderChanged(BrokerAccount account, OrderInfo order)
    {
        OnEffectOrderChanged?.Invoke(account, order);
    }

    private void OrderCenter_OrderDataChanged(BrokerAccount account, OrderInfo order)
    {
        OrderDataChanged?.Invoke(account, order);
    }

    private void AssestCenter_OnAssetInfoChanged(BrokerAccount account, AssetInfo asset)
    {
        OnAssetInfoChanged?.Invoke(account, asset);
    }

    /// <summary>
    /// The center's GetAndRequest result, and any exception it throws, reach the caller unchanged
    /// through the await.
    /// </summary>
    public async Task<List<PositionInfo>> GetAndRequestPositionInfos(BrokerAccount account)
    {
        return await DataCenterManger.PositionCenter.GetAndRequest(account);
    }

    public AssetInfo GetAssetInfo(BrokerAccount account)
    {
        return DataCenterManger.AssestCenter.Get(account);
    }

    /// <summary>
    /// List overloads hand the list to the center as given; how an empty or null list is treated is
    /// up to the center.
    /// </summary>
    public List<AssetInfo> GetAssetInfos(List<BrokerAccount> accounts)
    {
        return DataCenterManger.AssestCenter.Get(accounts);
    }
    
    public List<OrderInfo> GetOpenOrderInfos(BrokerAccount account)
    {
        return DataCenterManger.OrderCenter.GetOpenOrderInfos(account);
    }
    
    public List<OrderInfo> GetOrderInfos(List<BrokerAccount> accounts)
    {
        return DataCenterManger.OrderCenter.Get(accounts);
    }

    public List<OrderInfo> GetOrderInfos(BrokerAccount account)
    {
        return DataCenterManger.OrderCenter.Get(account);
    }

    public List<PositionDetail> GetPositionDetail(List<BrokerAccount> accounts)
    {
        return DataCenterManger.PositionCenter.GetPositionDetail(accounts);
    }

    public List<PositionDetail> GetPositionDetail(BrokerAccount account)
    {
        return DataCenterManger.PositionCenter.GetPositionDetail(account);
    }

    public List<PositionInfo> GetPositionInfos(List<BrokerAccount> accounts)
    {
        return DataCenterManger.PositionCenter.Get(accounts);
    }

    public List<PositionInfo> GetPositionInfos(BrokerAccount account)
    {
        return DataCenterManger.PositionCenter.Get(account);
    }
    
    public List<TransactionInfo> GetTransactionInfos(List<BrokerAccount> accounts)
    {
        return DataCenterManger.TradeCenter.Get(accounts);
    }

    public List<TransactionInfo> GetTransactionInfos(BrokerAccount account)
    {
        return DataCenterManger.TradeCenter.Get(account);
    }

    /// <summary>
    /// The source tag and init flag are passed through untouched, and init defaults to false.
    /// </summary>
    public async Task RequestAssetInfo(BrokerAccount account, string source, bool init = false)
    {
        await DataCenterManger.AssestCenter.Request(account,source,init);
    }

    public async Task RequestOrderInfo(BrokerAccount account, string source, bool init = false)
    {
        await DataCenterManger.OrderCenter.Request(account,source,init);
    }

    /// <summary>
    /// This overload needs both requestAsset and requestArbitrage, so a call such as (account, "x",
    /// true) binds instead to the overload below with requestArbitrage true.
    /// </summary>
    public async Task RequestPositionInfos(BrokerAccount account, string source, bool requestAsset, bool requestArbitrage, bool init = false)
    {
        await DataCenterManger.PositionCenter.Request(account,source,requestAsset,requestArbitrage,init);
    }

    /// <summary>
    /// Calls a different center overload that takes no requestAsset or init argument.
    /// </summary>
    public async Task RequestPositionInfos(BrokerAccount account, string source, bool requestArbitrage = false)
    {
        await DataCenterManger.PositionCenter.Request(account,source,requestArbitrage);
    }

    public async Task RequestTransactionInfos(BrokerAccount account, string source, bool init = false)
    {
        await DataCenterManger.TradeCenter.Request(account,source,init);
    }

    /// <summary>
    /// Synchronous: the position list goes to the asset center's UpdateAssetInfo for that account.
    /// </summary>
    public void UpdateAssetInfo(BrokerAccount account, List<PositionInfo> positionInfos)
    {
        DataCenterManger.AssestCenter.UpdateAssetInfo(account,positionInfos);
    }

    /// <summary>
    /// Keyed by symbol rather than account.
    /// </summary>
    public void UpdateDetailProfitByQuote(string symbol)
    {
        DataCenterManger.PositionCenter.UpdateDetailProfitByQuote(symbol);
    }

    public async Task UpdatePositionDetails(BrokerAccount account)
    {
        await DataCenterManger.PositionCenter.UpdatePositionDetails(account);
    }
    public void Close()
    {
        DataCenterManger.Close();
    }
    /// <summary>
    /// True only when the order center's InitedAccounts has this account as a key, matched by that
    /// collection's key equality for BrokerAccount.
    /// </summary>
    public bool AccountOrderDataCenterInited(BrokerAccount account)
    {
        return DataCenterManger.OrderCenter.InitedAccounts.ContainsKey(account);
    }

}

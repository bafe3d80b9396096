using System;
using Flight.Base;
using Privotec.CompositeControl.WatchAssist;
using Jalsavan.Sdk;

namespace Product.Data
{
    /// <summary>
    /// 套利合约列表
    /// </summary>
    public sealed class ArbitrageContractsConfigPersister : JsonRootArrayConfigPersister<ArbitrageContractsModel, ArbitrageContract>
    {
        /// <summary>
        /// The model's array is stored under the "ContractList" root key.
        /// </summary>
        public ArbitrageContractsConfigPersister(string filePath) : base(filePath, "ContractList")
        {

        }
    }

    /// <summary>
    /// 交易账号配置
    /// </summary>
    public sealed class TradeAccountListConfigPersister : JsonRootArrayConfigPersister<TradeAccountListModel, TradeAccount>
    {
        /// <summary>
        /// Account lists are stored Base64-encoded under "TradeAccounts". Reading older plain files
        /// depends on the crypto implementation.
        /// </summary>
        public TradeAccountListConfigPersister(string filePath) : base(filePath, "TradeAccounts", new Base64ContentCrypto())
        {

        }
    }

    /// <summary>
    /// 交易账号组
    /// </summary>
    public sealed class TradeGroupListConfigPersister : JsonRootArrayConfigPersister<TradeGroupListModel, TradeGroup>
    {


        /// <summary>
        /// Trade groups use the same Base64 encoding as accounts, under the "TradeGroups" key.
        /// </summary>
        public TradeGroupListConfigPersister(string filePath) : base(filePath, "TradeGroups", new Base64ContentCrypto())
        {

        }
    }

    /// <summary>
    /// 开盘啦自定义版块
    /// </summary>
    public sealed class WatchAssistSelfBlockConfigPersister : JsonRootArrayConfigPersister<WatchAssistSelfBlockModel, Int32>
    {
        /// <summary>
        /// Only block ids are stored, as integers, under "BlockIds".
        /// </summary>
        public WatchAssistSelfBlockConfigPersister(string filePath) : base(filePath, "BlockIds")
        {
            
        }
    }
}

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
        /// The model's "ContractList" array is stored as the file's root array.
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
        /// Account lists ("TradeAccounts") are stored Base64-encoded as a root array. Reading older
        /// plain files depends on the crypto implementation.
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
        /// Trade groups ("TradeGroups") use the same Base64 encoding as accounts, as a root array.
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
        /// Only block ids ("BlockIds") are stored, as a root array of integers.
        /// </summary>
        public WatchAssistSelfBlockConfigPersister(string filePath) : base(filePath, "BlockIds")
        {
            
        }
    }
}

/*
 * Supplies the UFX record classes to SettlementParse and cleans up UFX-specific values after each
 * record is filled. Underscores are removed from order sides, 仓 is removed from trade offsets, and
 * asset records have their balance and equity fields reconciled.
 */
using Jalsavan.Sdk;
using System;

namespace Flight.Sdk.Business.AccountAnalyze
{
    /// <summary>
    /// 万能结算单解析类
    /// </summary>
    internal class UfxParse : SettlementParse
    {
        protected override Type AssetType { get; set; } = typeof(UfxAsset);
        protected override Type BankSerialType { get; set; } = typeof(UfxBankSerial);
        protected override Type ClosePositionType { get; set; } = typeof(UfxClosePosition);
        protected override Type TradeType { get; set; } = typeof(UfxTrade);
        protected override Type PositionDetailType { get; set; } = typeof(UfxPositionDetail);

        internal UfxParse(string accountID, string qsid, string wtid) : base(accountID, qsid, wtid, Flight.Base.CounterType.UFX)
        {

        }
        /// <summary>
        /// Mutates the instance in place; the ref parameter is never reassigned.
        /// </summary>
        protected override void ProcessParseModel(ref Object instance)
        {
            if (instance is UfxClosePosition)
            {
                UfxClosePosition ufxClosePosition = (UfxClosePosition)instance;
                ufxClosePosition.UfxOrderSide = ufxClosePosition.UfxOrderSide?.Replace("_", "");
            }
            else if (instance is UfxTrade)
            {
                UfxTrade ufxTrade = (UfxTrade)instance;
                ufxTrade.UfxOrderSide = ufxTrade.UfxOrderSide?.Replace("_", "");
                ufxTrade.UfxOffset = ufxTrade.UfxOffset?.Replace("仓", "");
            }
            else if (instance is UfxAsset)
            {
                UfxAsset ufxAsset = (UfxAsset)instance;
                // When the balance column is empty but both market values parse (current culture),
                // the balance is derived as market value minus option market value; for example,
                // 1000 and 200 give "800".
                if (string.IsNullOrEmpty(ufxAsset.UfxEnd) && double.TryParse(ufxAsset.UfxMarketValue, out double marketValue) && double.TryParse(ufxAsset.UfxOptionMarketValue, out double optionMarketValue))
                {
                    //当前权益=客户市值-期权市值
                    ufxAsset.UfxEnd = (marketValue - optionMarketValue).ToString();
                }
                //当前权益字段
                if (!string.IsNullOrEmpty(ufxAsset.UfxEnd))
                {
                    // Whenever a non-empty balance exists, it overwrites UfxProperty, so the
                    // stored equity matches the balance.
                    ufxAsset.UfxProperty = ufxAsset.UfxEnd;
                }
            }
        }
    }
}

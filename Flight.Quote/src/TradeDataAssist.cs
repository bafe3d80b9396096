/*
 * Turns the margin helpers into single-number lookups: leverage for futures, the buyer's option
 * premium, and the seller's margin, each rounded to two decimals. The methods return -1 on invalid
 * input or a missing main broker account, so callers must read -1 as "not available" rather than
 * as a value. Stock options are recognised through IsStockOption and checked against the
 * stock-option trade caller manager; other codes are checked against the general one.
 */
using Flight.Base;
using Privotec.Api.Quotes;
using Privotec.Interface;
using System;
using System.Threading.Tasks;
using Jalsavan.Sdk;

namespace Flight.Quote
{
    public class TradeDataAssist
    {
        /// <summary>
        /// Leverage is the inverse of the long by-money margin ratio: a ratio of 0.12 gives 1 /
        /// 0.12 = 8.33. Blank symbols, codes that are not futures and unavailable rates return -1.
        /// </summary>
        public static async Task<double> GetLeverage(BrokerAccount account, string symbol)
        {
            if (string.IsNullOrWhiteSpace(symbol))
            {
                return -1;
            }
            var code = new Code_F(symbol);
            if (code.ProductClass != ProductClass.Futures)
            {
                return -1;
            }
            var contractMargin = await TradeCallerExtension.GetContractMargin(account, code);
            if (contractMargin == null)
            {
                return -1;
            }
            return Math.Round(Flight.Base.Extension.Divide(1, contractMargin.LongMarginRatioByMoney), 2);//保留两位小数
        }

        public static async Task<double> GetOptionRoyaltyAsync(BrokerAccount account, string symbol, double price, double optionPreSettlementPx = 0, double futurePreSettlementPx = 0, double futurePreClosePx = 0)
        {
            if (string.IsNullOrWhiteSpace(symbol) || double.IsNaN(price))
            {
                return -1;
            }
            //期权卖开Royalty ( 权利金)买开Royalty =期权最新价 * 合约乘数
            var code = new Code_F(symbol);
            // The account that must exist depends on the code. Stock options need a main account
            // in the stock-option manager; everything else needs one in the general manager.
            if ((code.IsStockOption() && AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount() == null)
                || (!code.IsStockOption() && AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount() == null))
            {
                return -1;
            }
            MarginInfo marginEntity;
            // CFFEX is checked before the stock-option case. Remaining codes use the non-CFFEX
            // futures option formula with the supplied previous prices.
            if (code.Exchange == Exchange_F.CFFEX)
            {
                marginEntity = await TradeCallerExtension.GetCFFEXOptionMarginAsync(account, code.InstrumentId, price, optionPreSettlementPx, futurePreClosePx)
                    .ConfigureAwait(false);
            }
            else if (code.IsStockOption() && AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount() != null)
            {
                marginEntity = await TradeCallerExtension.GetStockOptionMargin(account, code, price, optionPreSettlementPx, futurePreClosePx)
                    .ConfigureAwait(false);
            }
            else
            {
                marginEntity = await TradeCallerExtension.GetOptionMarginAsync(account, code, price, optionPreSettlementPx, futurePreSettlementPx)
                    .ConfigureAwait(false);
            }
            // Returns only the buyer side, which is price times the trade coefficient: a price of
            // 50 with coefficient 100 gives 5000.
            return Math.Round(marginEntity.MarginLong, 2);//保留两位小数
        }

        public static async Task<double> GetMarginAsync(BrokerAccount account, string symbol, double price, double optionPreSettlementPx = 0, double futurePreSettlementPx = 0, double futurePreClosePx = 0,
            HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            if (string.IsNullOrWhiteSpace(symbol) || double.IsNaN(price))
            {
                return -1;
            }
            var code = new Code_F(symbol);
            if ((code.IsStockOption() && AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount() == null)
                || (!code.IsStockOption() && AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount() == null))
            {
                return -1;
            }
            MarginInfo marginEntity;
            // Futures options branch by exchange. Stock options are priced with the stock-option
            // manager's main account instead of the passed account, and everything else prices one
            // lot through the futures dispatcher.
            if (code.ProductClass == ProductClass.Options)
            {
                if (code.Exchange == Exchange_F.CFFEX)
                {
                    marginEntity = await TradeCallerExtension.GetCFFEXOptionMarginAsync(account, code.InstrumentId, price, optionPreSettlementPx, futurePreClosePx, hedgeFlag)
                        .ConfigureAwait(false);
                }
                else
                {
                    marginEntity = await TradeCallerExtension.GetOptionMarginAsync(account, code, price, optionPreSettlementPx, futurePreSettlementPx, hedgeFlag)
                        .ConfigureAwait(false);
                }

            }
            else if (code.IsStockOption() && AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount() != null)
            {
                marginEntity = await TradeCallerExtension.GetStockOptionMargin(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount(), code, price, optionPreSettlementPx, futurePreClosePx)
                    .ConfigureAwait(false);
            }
            else
            {
                marginEntity = await TradeCallerExtension.GetMargin(account, code, price, 1);
            }
            // Reports the seller (MarginShort) side for every product, so a futures result is the
            // short margin for one lot.
            return Math.Round(marginEntity.MarginShort, 2); ;//保留两位小数
        }
    }
}

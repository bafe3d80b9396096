/*
 * Fetches snapshot quotes and keeps live push subscriptions for securities given as symbol
 * strings, turning each reply or push into a QuoteInfo. Symbols are converted to a Security,
 * requested with the fixed _fieldList, and the resulting field dictionary goes to HandleHQ.
 * HandleHQ resolves the exchange code and calls InitHQ to build the QuoteInfo before optionally
 * raising OnQuoteReceived. Subscriptions are DataPushJob objects kept in _pushJobs under their
 * Security; pushes find their security by reverse lookup in that map, and the unsubscribe paths
 * stop a job and remove it. Fields missing from a reply, or flagged as not updated in a push, fall
 * back to the previous quote returned by GetOldQuoteFunc.
 */
using Flight.API;
using Flight.Base;
using Privotec.Api.Quotes;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalsavan.Sdk;

namespace Flight.Quote
{
    public class PrivotecClientQuote
    {
        //行情列表推送
        private List<QuoteField> _fieldList = new List<QuoteField>()
        {
            QuoteFields.latest,
            QuoteFields.ask_price_1, QuoteFields.ask_price_2, QuoteFields.ask_price_3, QuoteFields.ask_price_4,
            QuoteFields.ask_price_5, QuoteFields.ask_count_1, QuoteFields.ask_count_2, QuoteFields.ask_count_3, 
            QuoteFields.ask_count_4, QuoteFields.ask_count_5,
            QuoteFields.bid_price_1, QuoteFields.bid_price_2, QuoteFields.bid_price_3, QuoteFields.bid_price_4, 
            QuoteFields.bid_price_5, QuoteFields.bid_count_1, QuoteFields.bid_count_2, QuoteFields.bid_count_3,
            QuoteFields.bid_count_4, QuoteFields.bid_count_5,
            QuoteFields.open, QuoteFields.position_increase_daily,
            QuoteFields.upperlim, QuoteFields.pre_posistion,
            QuoteFields.lowerlim, QuoteFields.position, QuoteFields.high, QuoteFields.low,
            QuoteFields.TransactionVolume, QuoteFields.pre_settlement, QuoteFields.prev_close,
            QuoteFields.settlement_price,
            QuoteFields.original_code
        };

        /// <summary>
        /// Keyed by Security. Assignment in SubscribeFutHq replaces any entry for the same key, and
        /// QuotationPushed searches the values by reference to map a job back to its security.
        /// </summary>
        private ConcurrentDictionary<Security, DataPushJob> _pushJobs = new ConcurrentDictionary<Security, DataPushJob>();

        /// <summary>
        /// Called with the instrument id; if it is unset or returns null, a fresh QuoteInfo
        /// supplies the fallback values.
        /// </summary>
        public Func<string, QuoteInfo> GetOldQuoteFunc; //获取未检查的原始的行情数据方法
        public event Action<string, QuoteInfo> OnQuoteReceived;

        /// <summary>
        /// 主要用于F10界面订阅新机会数据及页面第一次加载时订阅新机会列表中的品种
        /// </summary>
        public async Task RequestAndSubscribeQuote(List<string> codeList)
        {
            // Codes are handled one at a time, awaiting each snapshot. A code that cannot be
            // converted is logged and skipped. A failed snapshot is only logged, and the code is
            // still subscribed. The snapshot runs with isNeedPush true, so a successful one also
            // raises OnQuoteReceived.
            foreach (string code in codeList)
            {
                Security security = QuerySupport.ConvertSymbolToSecurity(code);
                if (Security.IsNullOrBad(security))
                {
                    LogHelper.Trade.LogError("ConvertSymbolToSecurity failed when SubscribeQuote: " + code);
                    continue;
                }


                if (await RequestQuotation(security) == null)
                    LogHelper.Trade.LogError("RequestQuotation failed when SubscribeQuote: " + code);

                SubscribeFutHq(security);
            }
        }

        /// <summary>
        /// Same conversion and snapshot as RequestAndSubscribeQuote, but it drops codes whose
        /// market differs from the argument and never subscribes.
        /// </summary>
        public async Task RequestQuoteByMarket(List<string> codeList, Market market)
        {
            foreach (string code in codeList)
            {
                Security security = QuerySupport.ConvertSymbolToSecurity(code);
                if (Security.IsNullOrBad(security))
                {
                    LogHelper.Trade.LogError("ConvertSymbolToSecurity failed when SubscribeQuote: " + code);
                    continue;
                }
                if (security.Market != market)
                {
                    continue;
                }
                if (await RequestQuotation(security) == null)
                    LogHelper.Trade.LogError("RequestQuotation failed when SubscribeQuote: " + code);
            }
        }

        /// <summary>
        /// Returns null when the symbol does not convert to a usable Security.
        /// </summary>
        public async Task<QuoteInfo> RequestQuotation(string symbol, bool isNeedPush = true)
        {
            Security security = QuerySupport.ConvertSymbolToSecurity(symbol);
            if (Security.IsNullOrBad(security))
                return null;

            return await RequestQuotation(security, isNeedPush);
        }

        /// <summary>
        /// Returns null on timeout, on a bad or empty reply, or when the reply has no entry for
        /// this security. Otherwise HandleHQ runs with isPush false, so every field present in the
        /// reply is taken as is.
        /// </summary>
        private async Task<QuoteInfo> RequestQuotation(Security security, bool isNeedPush = true)
        {
            var rsp_v2 = await NewProtocol.DataCenter.RequestRealtimeV2(security, _fieldList);
            if (rsp_v2.IsTimeOutResponse())
            {
                LogHelper.Trade.LogWarn("RequestQuotation rsp_v2 IsTimeOutResponse : " + security.Code);
                return null;
            }

            // The reply is parsed into reply_data before rsp_v2.Reset is called, and only
            // reply_data is read afterwards.
            var reply_data = new RealtimeReplyData(rsp_v2, _fieldList);
            rsp_v2.Reset();
            if (reply_data.IsBad())
            {
                LogHelper.Trade.LogWarn("RequestQuotation reply_data IsBad : " + security.Code);
                return null;
            }

            if (reply_data.data == null || reply_data.data.Count == 0)
            {
                LogHelper.Trade.LogWarn("RequestQuotation reply_data.data is empty:" + security.Code);
                return null;
            }

            if (!reply_data.data.ContainsKey(security))
            {
                return null;
            }

            return HandleHQ(security, reply_data.data[security], false, isNeedPush);
        }

        private void SubscribeFutHq(Security security)
        {
            // The push job is subscribed with the same _fieldList, so pushed data is decoded
            // against the same fields as snapshots.
            var push_job = NewProtocol.DataCenter.SubscribeRealtimeV2(security, _fieldList);
            push_job.Pushed += QuotationPushed;
            _pushJobs[security] = push_job;
        }

        /// <summary>
        /// Runs for every push of every job. It returns silently when the job is no longer in
        /// _pushJobs, for example after UnSubscribeQuote removed it, or when the changed data has
        /// no entry for that security.
        /// </summary>
        private void QuotationPushed(DataPushJob push_job, DataResponse rsp_v2)
        {
            var pushChangedData = (rsp_v2 as DataResponseV2).AsPushChanged();
            var sec = Security.BadSecurity;

            try
            {
                var pair = _pushJobs.FirstOrDefault(x => x.Value == push_job);
                if (pair.Key == null || Security.IsNullOrBad(pair.Key))
                    return;
                sec = pair.Key;

                if (!pushChangedData.ContainsKey(sec))
                    return;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // FindDataBySecurity can yield null, which makes HandleHQ return null without raising
            // an event.
            var field_data = new GenericSubscribePushData(rsp_v2 as DataResponseV2, _fieldList)
                .FindDataBySecurity(sec);
            HandleHQ(sec, field_data, true, true);
        }

        /// <summary>
        /// Returns null for null data. The event key and QuoteInfo.Symbol are the resolved code's
        /// InstrumentId, not the security's own code. isNeedPush decides whether OnQuoteReceived is
        /// raised; isPush is passed through to InitHQ.
        /// </summary>
        private QuoteInfo HandleHQ(Security security, Dictionary<Field, object> data, bool isPush = false, bool isNeedPush = true)
        {
            if (data == null)
            {
                return null;
            }
            //合约名也没有用，以防万一
            Code_F code = Code_F.BadValue;

            // For option and arbitrage markets the exchange code is taken first from original_code
            // in the data, then from the option code table or the arbitrage manager. If all of
            // these fail, the code stays BadValue.
            if (security.Market.IsProOrderOption() || security.Market.IsArbitrageMarket())
            {
                object originalCode;
                data.TryGetValue(QuoteFields.original_code, out originalCode);

                // ValueAsString is applied even when original_code is absent and originalCode is
                // therefore null.
                string exCode = originalCode.ValueAsString();
                if (!string.IsNullOrEmpty(exCode))
                {
                    code = new Code_F(exCode);
                }
                else if (security.Market.IsProOrderOption())
                {
                    // 普通期权
                    JALSAVANOptionCode jalsavanOpCode = QuerySupport.OptionCodes.Find(x => x.JALSAVANCode.Equals(security.Code.ToString()));
                    if (jalsavanOpCode != null)
                    {
                        code = new Code_F(jalsavanOpCode.ExchangeCode);
                    }
                }
                else if (security.Market.IsArbitrageMarket())
                {
                    // 价差 指数
                    string exchangeCode;
                    ArbitrageContractManager.Instance.TryGetExchangeCode(security.Code.ToString(), out exchangeCode);
                    code = new Code_F(exchangeCode);
                }
            }
            else
            {
                // For ordinary markets the exchange code is built directly from the security code.
                code = new Code_F(security.Code.ToString());
            }

            // Level-2 futures get all five depth levels in InitHQ, whatever their exchange.
            var isLevel2 = security.Market.IsFurtureLevel2();

            QuoteInfo quoteInfo = InitHQ(code, data, isPush, isLevel2);
            if (isNeedPush)
            {
                if (OnQuoteReceived != null)
                    OnQuoteReceived(code.InstrumentId, quoteInfo);
            }
            return quoteInfo;
        }

        /// <summary>
        /// Each job is stopped before the map is cleared; a late push from a stopped job then finds
        /// no key in QuotationPushed and is ignored.
        /// </summary>
        public void UnAllSubscribe()
        {
            foreach (var item in _pushJobs)
            {
                item.Value.Stop();
            }
            _pushJobs.Clear();
        }

        //取消订阅(收藏的品种)
        public void UnSubscribeQuote(List<string> codeList)
        {
            // Nothing is unsubscribed when the product type is Stk.
            if (ApiController.Instance.ProductType == ProductType.Stk)
                return;

            foreach (string code in codeList)
            {
                // The subscription key is rebuilt from the exchange code: codes that are bad or
                // whose exchange is not in MarketFutDic are skipped, and options take their market
                // from MarketOptionDic.
                Code_F codeTemp = new Code_F(code);
                if (codeTemp.IsBad)
                    continue; //index fut

                if (!QuerySupport.MarketFutDic.ContainsKey(codeTemp.Exchange))
                    continue; //index fut

                string market = codeTemp.ProductClass == ProductClass.Options ? QuerySupport.MarketOptionDic[codeTemp.Exchange] : QuerySupport.MarketFutDic[codeTemp.Exchange];
                string instrumentId = codeTemp.DisplayCode;
                //这是在找同花顺的期权合约编码
                if (codeTemp.ProductClass == ProductClass.Options)
                {
                    // Maps the exchange option code back to its JALSAVAN code so the rebuilt Security
                    // matches the key used at subscribe time.
                    JALSAVANOptionCode jalsavanOpCode = QuerySupport.OptionCodes.Find(x => x.ExchangeCode.Equals(codeTemp.DisplayCode));
                    if (jalsavanOpCode != null)
                    {
                        instrumentId = jalsavanOpCode.JALSAVANCode;
                    }
                }
                var security = new Security(market, instrumentId);

                if (Security.IsNullOrBad(security)) // index fut
                    continue;

                // Matches keys with Equals, so the rebuilt Security must compare equal to the one
                // stored by SubscribeFutHq.
                var pair = _pushJobs.FirstOrDefault(x => x.Key.Equals(security));

                if (pair.Key == null || pair.Value == null)
                    continue;

                // The job is stopped before removal so it delivers no further pushes.
                pair.Value.Stop();
                DataPushJob pd;
                _pushJobs.TryRemove(pair.Key, out pd);
            }
        }

        /// <summary>
        /// Each field is read through GetQuoteDicValue, with the previous quote as fallback. Depth
        /// levels 2 to 5 are filled only for SHFE, CFFEX or level-2 markets; elsewhere they keep
        /// QuoteInfo defaults, while level 1 is always set. TodayPosition is Position minus
        /// PrePosition: 12500 against 12000 gives 500.
        /// </summary>
        public QuoteInfo InitHQ(Code_F code, Dictionary<Field, object> data, bool isPush, bool isLevel2)
        {
            QuoteInfo quoteInfo = new QuoteInfo();
            #region 用来判断上一次的估值是否更新，因为推送回来的数据里没有的话会出现NaN
            QuoteInfo lastQuoteInfo = null;

            if (GetOldQuoteFunc != null)
            {
                lastQuoteInfo = GetOldQuoteFunc(code.InstrumentId);
            }

            if (lastQuoteInfo == null)
            {
                lastQuoteInfo = new QuoteInfo();
            }
            #endregion

            quoteInfo.Symbol = code.InstrumentId;
            quoteInfo.LastPrice = GetQuoteDicValue(data, QuoteFields.latest, lastQuoteInfo.LastPrice, isPush);
            quoteInfo.PreClosePx = GetQuoteDicValue(data, QuoteFields.prev_close, lastQuoteInfo.PreClosePx, isPush);
            quoteInfo.PreSettlementPx = GetQuoteDicValue(data, QuoteFields.pre_settlement, lastQuoteInfo.PreSettlementPx, isPush);
            quoteInfo.OpenPrice = GetQuoteDicValue(data, QuoteFields.open, lastQuoteInfo.OpenPrice, isPush);
            // Rise and RisePercent are computed only after LastPrice and the three reference
            // prices are set, because they read them from quoteInfo.
            quoteInfo.Rise = GetRisePrice(quoteInfo);
            quoteInfo.RisePercent = GetRisePercent(quoteInfo);
            quoteInfo.AskPrice1 = GetQuoteDicValue(data, QuoteFields.ask_price_1, lastQuoteInfo.AskPrice1, isPush);
            quoteInfo.BidPrice1 = GetQuoteDicValue(data, QuoteFields.bid_price_1, lastQuoteInfo.BidPrice1, isPush);

            if ((code.Exchange == Exchange_F.SHFE || code.Exchange == Exchange_F.CFFEX) | isLevel2)
            {

                quoteInfo.AskPrice2 = GetQuoteDicValue(data, QuoteFields.ask_price_2, lastQuoteInfo.AskPrice2, isPush);
                quoteInfo.AskPrice3 = GetQuoteDicValue(data, QuoteFields.ask_price_3, lastQuoteInfo.AskPrice3, isPush);
                quoteInfo.AskPrice4 = GetQuoteDicValue(data, QuoteFields.ask_price_4, lastQuoteInfo.AskPrice4, isPush);
                quoteInfo.AskPrice5 = GetQuoteDicValue(data, QuoteFields.ask_price_5, lastQuoteInfo.AskPrice5, isPush);

                quoteInfo.AskVolume2 = GetVolumeValue(data, QuoteFields.ask_count_2, lastQuoteInfo.AskVolume2, isPush);
                quoteInfo.AskVolume3 = GetVolumeValue(data, QuoteFields.ask_count_3, lastQuoteInfo.AskVolume3, isPush);
                quoteInfo.AskVolume4 = GetVolumeValue(data, QuoteFields.ask_count_4, lastQuoteInfo.AskVolume4, isPush);
                quoteInfo.AskVolume5 = GetVolumeValue(data, QuoteFields.ask_count_5, lastQuoteInfo.AskVolume5, isPush);

                quoteInfo.BidPrice2 = GetQuoteDicValue(data, QuoteFields.bid_price_2, lastQuoteInfo.BidPrice2, isPush);
                quoteInfo.BidPrice3 = GetQuoteDicValue(data, QuoteFields.bid_price_3, lastQuoteInfo.BidPrice3, isPush);
                quoteInfo.BidPrice4 = GetQuoteDicValue(data, QuoteFields.bid_price_4, lastQuoteInfo.BidPrice4, isPush);
                quoteInfo.BidPrice5 = GetQuoteDicValue(data, QuoteFields.bid_price_5, lastQuoteInfo.BidPrice5, isPush);

                quoteInfo.BidVolume2 = GetVolumeValue(data, QuoteFields.bid_count_2, lastQuoteInfo.BidVolume2, isPush);
                quoteInfo.BidVolume3 = GetVolumeValue(data, QuoteFields.bid_count_3, lastQuoteInfo.BidVolume3, isPush);
                quoteInfo.BidVolume4 = GetVolumeValue(data, QuoteFields.bid_count_4, lastQuoteInfo.BidVolume4, isPush);
                quoteInfo.BidVolume5 = GetVolumeValue(data, QuoteFields.bid_count_5, lastQuoteInfo.BidVolume5, isPush);
            }

            quoteInfo.AskVolume1 = GetVolumeValue(data, QuoteFields.ask_count_1, lastQuoteInfo.AskVolume1, isPush);
            quoteInfo.BidVolume1 = GetVolumeValue(data, QuoteFields.bid_count_1, lastQuoteInfo.BidVolume1, isPush);

            quoteInfo.UpperLimitPx = GetQuoteDicValue(data, QuoteFields.upperlim, lastQuoteInfo.UpperLimitPx, isPush);
            quoteInfo.LowerLimitPx = GetQuoteDicValue(data, QuoteFields.lowerlim, lastQuoteInfo.LowerLimitPx, isPush);

            quoteInfo.PrePosition = GetVolumeValue(data, QuoteFields.pre_posistion, lastQuoteInfo.PrePosition, isPush);
            quoteInfo.Position = GetVolumeValue(data, QuoteFields.position, lastQuoteInfo.Position, isPush);  
            quoteInfo.TodayPosition = quoteInfo.Position - quoteInfo.PrePosition;
            quoteInfo.Volume = GetVolumeValue(data, QuoteFields.TransactionVolume, lastQuoteInfo.Volume, isPush);

            quoteInfo.SettlementPx = GetQuoteDicValue(data, QuoteFields.settlement_price, lastQuoteInfo.SettlementPx, isPush);

            return quoteInfo;
        }

        /// <summary>
        /// The reference price follows RiseType.ShowRiseType; a mode not listed leaves Rise at 0.
        /// </summary>
        private double GetRisePrice(QuoteInfo hq)
        {
            double Rise = 0;
            switch (RiseType.ShowRiseType)
            {
                case RiseType.RiseFallModeType.PreSettlement:
                    Rise = hq.LastPrice - hq.PreSettlementPx;
                    break;
                case RiseType.RiseFallModeType.PreClose:
                    Rise = hq.LastPrice - hq.PreClosePx;
                    break;
                case RiseType.RiseFallModeType.Open:
                    Rise = hq.LastPrice - hq.OpenPrice;
                    break;
            }
            return Rise;
        }

        /// <summary>
        /// Divides Rise by the absolute reference, so the sign comes from Rise alone: a Rise of -30
        /// against a PreSettlementPx of 3000 gives -0.01. A mode not listed gives 0.
        /// </summary>
        private double GetRisePercent(QuoteInfo hq)
        {
            double Rise = 0;
            switch (RiseType.ShowRiseType)
            {
                case RiseType.RiseFallModeType.PreSettlement:
                    Rise = hq.Rise.Divide(Math.Abs(hq.PreSettlementPx), 0);
                    break;
                case RiseType.RiseFallModeType.PreClose:
                    Rise = hq.Rise.Divide(Math.Abs(hq.PreClosePx), 0);
                    break;
                case RiseType.RiseFallModeType.Open:
                    Rise = hq.Rise.Divide(Math.Abs(hq.OpenPrice), 0);
                    break;
            }
            return Rise;
        }

        /// <summary>
        /// 获取持仓数据
        /// </summary>
        /// <param name="datalist">完整推送数据</param>
        /// <param name="field">返回的字段</param>
        /// <returns></returns>
        private int GetVolumeValue(Dictionary<Field, object> datalist, QuoteField field, double oldQuote, bool isPush = false)
        {
            double num = GetQuoteDicValue(datalist, field, oldQuote, isPush);

            if (Double.IsNaN(num))
            {
                return 0;
            }
            return (int)num;
        }

        /// <summary>
        /// 获取字段值
        /// </summary>
        /// <param name="datalist"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        private double GetQuoteDicValue(Dictionary<Field, object> datalist, QuoteField field, double oldQuote, bool isPush = false)
        {
            double num = double.NaN;

            if (!datalist.ContainsKey(field))
            {
                num = oldQuote;
            }
            else
            {
                object valueTemp = datalist[field];
                num = datalist[field].ValueAsDouble();

                if (isPush && valueTemp is double && valueTemp.ValueAsDouble().IsPushNoUpdate())
                {
                    num = oldQuote;
                }
            }
            return num;
        }

        /// <summary>
        /// Only stops and clears the push jobs; OnQuoteReceived subscribers and GetOldQuoteFunc
        /// stay attached.
        /// </summary>
        public void Dispose()
        {
            UnAllSubscribe();
        }
    }
}

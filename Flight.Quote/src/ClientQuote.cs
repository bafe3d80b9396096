/*
 * Turns instrument code strings into exchange securities. For each one it fetches a one-off
 * realtime snapshot, keeps a push subscription open and raises OnQuoteReceived with a QuoteInfo
 * built from every snapshot or push that carries data. SubscribeQuote maps each code to a
 * Security, awaits RequestQuotation, then calls SubscribeFutHq, which stores the push job in
 * _pushJobs. QuotationPushed later finds the security by searching that dictionary for the job
 * that fired. HandleHQ maps the security back to an instrument code, and InitHQ merges the new
 * fields with the last quote from GetOldQuoteFunc, so fields a message leaves out keep their
 * previous value.
 */
using Flight.API;
using Flight.Base;
using Flight.Sdk;
using Privotec.Api.Quotes;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

namespace Flight.Quote
{
    public class ClientQuote
    {
        /// <summary>
        /// Fields requested for both the snapshot and the push subscription, and passed to the
        /// reply parsers as well, so a QuoteInfo value can only be filled from a field listed here.
        /// </summary>
        private List<QuoteField> _fieldList = new List<QuoteField>()
        {
            QuoteFields.latest,             //现价/参考价
            QuoteFields.ask_price_1,        //卖1价
            QuoteFields.ask_price_2,        //卖2价
            QuoteFields.ask_price_3,        //卖3价
            QuoteFields.ask_price_4,        //卖4价
            QuoteFields.ask_price_5,        //卖5价
            QuoteFields.ask_count_1,        //卖1量
            QuoteFields.ask_count_2,        //卖2量
            QuoteFields.ask_count_3,        //卖3量
            QuoteFields.ask_count_4,        //卖4量
            QuoteFields.ask_count_5,        //卖5量
            QuoteFields.bid_price_1,        //买1价
            QuoteFields.bid_price_2,        //买2价
            QuoteFields.bid_price_3,        //买3价
            QuoteFields.bid_price_4,        //买4价
            QuoteFields.bid_price_5,        //买5价
            QuoteFields.bid_count_1,        //买1量
            QuoteFields.bid_count_2,        //买2量
            QuoteFields.bid_count_3,        //买3量
            QuoteFields.bid_count_4,        //买4量
            QuoteFields.bid_count_5,        //买5量
            QuoteFields.open,               //开盘价
            QuoteFields.position_increase_daily,    //持仓增减量(估算)/沪期权盘前持仓
            QuoteFields.upperlim,           //今日涨停价
            QuoteFields.pre_posistion,      //昨持仓
            QuoteFields.lowerlim,           //今日跌停价
            QuoteFields.position,           //当前持仓,持仓（俄美行情）
            QuoteFields.high,               //最高价
            QuoteFields.low,                //最低价
            QuoteFields.transaction_volume_shou,    //成交量
            QuoteFields.pre_settlement,     //昨结算
            QuoteFields.prev_close,         //昨收价
            QuoteFields.settlement_price    //结算价
        };

        /// <summary>
        /// One push job per Security. A push callback only carries its job, so QuotationPushed
        /// recovers the security by scanning these values.
        /// </summary>
        private ConcurrentDictionary<Security, DataPushJob> _pushJobs = new ConcurrentDictionary<Security, DataPushJob>();

        /// <summary>
        /// Raised with the instrument id and the built quote for each snapshot or push that yields
        /// data for a known security.
        /// </summary>
        public event Action<string, QuoteInfo> OnQuoteReceived;

        /// <summary>
        /// Returns the previously stored quote for an instrument id. InitHQ falls back to it for
        /// each field a message leaves out, and uses an empty QuoteInfo when this delegate is unset
        /// or returns null.
        /// </summary>
        public Func<string, QuoteInfo> GetOldQuoteFunc;

        /// <summary>
        /// Runs as async void, so the caller cannot await completion. Codes are handled one after
        /// another, and each snapshot is awaited before its subscription is opened.
        /// </summary>
        public async void SubscribeQuote(List<string> codeList)
        {
            Security security;

            foreach (string ins in codeList)
            {
                Code_F codeTemp = new Code_F(ins);

                // Codes that fail to parse, or whose exchange is not a key of MarketFutDic, are
                // skipped without notice. Options then take their market name from MarketOptionDic
                // under the same exchange key.
                if (!codeTemp.IsBad && QuerySupport.MarketFutDic.ContainsKey(codeTemp.Exchange))
                {
                    string exchg = codeTemp.ProductClass == ProductClass.Option ? QuerySupport.MarketOptionDic[codeTemp.Exchange] : QuerySupport.MarketFutDic[codeTemp.Exchange];
                    string t_exchg = exchg;
                    t_exchg = exchg;
                    string code = codeTemp.DisplayCode;

                    // For options, the display code is replaced by the matching JALSAVANCode when
                    // OptionCodes has one, otherwise the display code is used as is. HandleHQ
                    // reverses this mapping.
                    if (codeTemp.ProductClass == ProductClass.Option)
                    {
                        JALSAVANOptionCode optioncode = QuerySupport.OptionCodes.Find(x => x.ExchangeCode.Equals(codeTemp.DisplayCode));
                        if (optioncode != null)
                        {
                            code = optioncode.JALSAVANCode;
                        }
                    }

                    security = new Security(t_exchg, code);

                    if (!Security.IsNullOrBad(security))
                    {
                        try
                        {
                            // Awaited before subscribing, so the snapshot's quote is raised before
                            // the subscription that could deliver pushes exists.
                            await RequestQuotation(security);
                        }
                        catch (Exception)
                        {
                            // A failed snapshot leaves the push subscription to supply the values.
                        }
                        // The subscription is opened even when the snapshot threw or returned
                        // nothing for this security.
                        SubscribeFutHq(security);
                    }
                }
            }
        }

        #region 请求行情
        private async Task RequestQuotation(Security security)
        {
            // RealtimeReplyData is constructed from data before data.Reset() is called.
            var data = await NewProtocol.DataCenter.RequestRealtimeV2(security, _fieldList);
            var reply = new RealtimeReplyData(data, _fieldList);

            data.Reset();

            var dictionary = reply.data;
            // With no entry for this security nothing is raised, and the caller still opens the
            // push subscription.
            if (dictionary.Count == 0 || !dictionary.ContainsKey(security))
            {
                return;
            }
            // isPush is false here, so snapshot values are never replaced by the old quote's
            // values through the IsPushNoUpdate check.
            HandleHQ(security, dictionary[security], false);
        }

        private void SubscribeFutHq(Security security)
        {
            // The job is stored by security so that QuotationPushed, UnSubscribeQuote and Dispose
            // can find it again.
            var _push_job = NewProtocol.DataCenter.SubscribeRealtimeV2(security, _fieldList);
            _push_job.Pushed += QuotationPushed;
            _pushJobs[security] = _push_job;
        }

        private void QuotationPushed(DataPushJob push_job, DataResponse rsp_v2)
        {
            var reply = (rsp_v2 as DataResponseV2).AsPushChanged();
            Security key = Security.BadSecurity;
            try
            {
                // FirstOrDefault on the dictionary yields a default pair with a null Key when no
                // stored job matches, which the following check turns into an early return.
                var pair = _pushJobs.FirstOrDefault(x => x.Value == push_job);
                if (pair.Key == null || Security.IsNullOrBad(pair.Key))
                {
                    return;
                }

                key = pair.Key;

                // The changed-field view is checked for this security first, and a push without it
                // raises no event.
                if (!reply.ContainsKey(key))
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // The whole message is parsed again with the field list to get this security's values.
            // A null result is ignored by HandleHQ.
            var dataPushReply = new GenericSubscribePushData(rsp_v2 as DataResponseV2, _fieldList);
            var data = dataPushReply.find_data_by_security(key);
            // isPush is true, so values flagged by IsPushNoUpdate keep the old quote's value.
            HandleHQ(key, data, true);
        }

        private void HandleHQ(Security security, Dictionary<Field, object> data, bool isPush = false)
        {
            if (data == null)
            {
                return;
            }
            // Starts as Code_F._badValue. For an option market with no matching OptionCodes entry
            // it stays that way, and the event is still raised with its InstrumentId.
            var code = Code_F._badValue;
            var exchange = security.Market;

            // Option markets map the JALSAVANCode back to the exchange code. Other markets parse
            // the security's own code.
            if (exchange.IsProOrderOption())
            {
                JALSAVANOptionCode optioncode = QuerySupport.OptionCodes.Find(x => x.JALSAVANCode.Equals(security.Code.ToString()));
                if (optioncode != null)
                {
                    code = new Code_F(optioncode.ExchangeCode);
                }
            }
            else
            {
                code = new Code_F(security.Code.ToString());
            }

            QuoteInfo quoteinfo = InitHQ(code, data, isPush);

            OnQuoteReceived?.Invoke(code.InstrumentId, quoteinfo);
        }
        #endregion

        #region 取消订阅
        /// <summary>
        /// Acts only when productType is QQH. For any other product type the call does nothing, and
        /// the jobs run until Dispose. The code mapping repeats SubscribeQuote's so the same
        /// Security key is built.
        /// </summary>
        public void UnSubscribeQuote(List<string> codeList)
        {
            if (ApiController.Instance.productType == ProductType.QQH)
            {
                Security security;

                foreach (var ins in codeList)
                {
                    Code_F codeTemp = new Code_F(ins);

                    if (!codeTemp.IsBad && QuerySupport.MarketFutDic.ContainsKey(codeTemp.Exchange))
                    {
                        string exchg = codeTemp.ProductClass == ProductClass.Option ? QuerySupport.MarketOptionDic[codeTemp.Exchange] : QuerySupport.MarketFutDic[codeTemp.Exchange];
                        string t_exchg = exchg;
                        t_exchg = exchg;
                        string code = codeTemp.DisplayCode;

                        if (codeTemp.ProductClass == ProductClass.Option)
                        {
                            JALSAVANOptionCode optioncode = QuerySupport.OptionCodes.Find(x => x.ExchangeCode.Equals(codeTemp.DisplayCode));
                            if (optioncode != null)
                            {
                                code = optioncode.JALSAVANCode;
                            }
                        }

                        security = new Security(t_exchg, code);

                        if (!Security.IsNullOrBad(security))
                        {
                            // Matches by Equals over all keys. A found job is stopped before it is
                            // removed from the map.
                            var push = _pushJobs.FirstOrDefault(x => x.Key.Equals(security));
                            if (push.Key != null)
                            {
                                if (push.Value != null)
                                {
                                    push.Value.Stop();
                                    DataPushJob unUserJob;

                                    _pushJobs.TryRemove(push.Key, out unUserJob);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region 计算行情数据

        /// <summary>
        /// Builds a new QuoteInfo in which each field comes from data when present, else from the
        /// previous quote. Example: old LastPrice 100 and PreSettlementPx 98, with a push carrying
        /// only latest = 102, gives LastPrice 102, PreSettlementPx 98, Rise 4 and RisePercent 4/98
        /// ≈ 0.0408, a fraction rather than a percentage.
        /// </summary>
        public QuoteInfo InitHQ(Code_F code, Dictionary<Field, object> data, bool isPush = false)
        {
            QuoteInfo quote = new QuoteInfo();
            // 获取上一次的行情-- 计算出成交量相对之前的增加量
            QuoteInfo oldQuote = GetOldQuoteFunc?.Invoke(code.InstrumentId);
            if (oldQuote == null)
                oldQuote = new QuoteInfo();
            quote.Symbol = code.InstrumentId;
            quote.LastPrice = GetQuoteDicValue(data, QuoteFields.latest, oldQuote.LastPrice, isPush);
            quote.PreSettlementPx = GetQuoteDicValue(data, QuoteFields.pre_settlement, oldQuote.PreSettlementPx, isPush);
            quote.Rise = quote.LastPrice - quote.PreSettlementPx;
            // Avoids dividing by zero when pre-settlement is 0, for example when neither this
            // message nor the old quote has it.
            quote.RisePercent = quote.PreSettlementPx == 0 ? 0 : quote.Rise / quote.PreSettlementPx;

            quote.AskPrice1 = GetQuoteDicValue(data, QuoteFields.ask_price_1, oldQuote.AskPrice1, isPush);
            quote.BidPrice1 = GetQuoteDicValue(data, QuoteFields.bid_price_1, oldQuote.BidPrice1, isPush);
            //外盘第一档数据
            if (code.Exchange != Exchange_F.NYMEX)
            {
                quote.AskPrice2 = GetQuoteDicValue(data, QuoteFields.ask_price_2, oldQuote.AskPrice2, isPush);
                quote.AskPrice3 = GetQuoteDicValue(data, QuoteFields.ask_price_3, oldQuote.AskPrice3, isPush);
                quote.AskPrice4 = GetQuoteDicValue(data, QuoteFields.ask_price_4, oldQuote.AskPrice4, isPush);
                quote.AskPrice5 = GetQuoteDicValue(data, QuoteFields.ask_price_5, oldQuote.AskPrice5, isPush);
                //Volume
                quote.AskVolume2 = GetVolumeValue(data, QuoteFields.ask_count_2, oldQuote.AskVolume2, isPush);
                quote.AskVolume3 = GetVolumeValue(data, QuoteFields.ask_count_3, oldQuote.AskVolume3, isPush);
                quote.AskVolume4 = GetVolumeValue(data, QuoteFields.ask_count_4, oldQuote.AskVolume4, isPush);
                quote.AskVolume5 = GetVolumeValue(data, QuoteFields.ask_count_5, oldQuote.AskVolume5, isPush);

                quote.BidPrice2 = GetQuoteDicValue(data, QuoteFields.bid_price_2, oldQuote.BidPrice2, isPush);
                quote.BidPrice3 = GetQuoteDicValue(data, QuoteFields.bid_price_3, oldQuote.BidPrice3, isPush);
                quote.BidPrice4 = GetQuoteDicValue(data, QuoteFields.bid_price_4, oldQuote.BidPrice4, isPush);
                quote.BidPrice5 = GetQuoteDicValue(data, QuoteFields.bid_price_5, oldQuote.BidPrice5, isPush);

                quote.BidVolume2 = GetVolumeValue(data, QuoteFields.bid_count_2, oldQuote.BidVolume2, isPush);
                quote.BidVolume3 = GetVolumeValue(data, QuoteFields.bid_count_3, oldQuote.BidVolume3, isPush);
                quote.BidVolume4 = GetVolumeValue(data, QuoteFields.bid_count_4, oldQuote.BidVolume4, isPush);
                quote.BidVolume5 = GetVolumeValue(data, QuoteFields.bid_count_5, oldQuote.BidVolume5, isPush);
            }
            quote.AskVolume1 = GetVolumeValue(data, QuoteFields.ask_count_1, oldQuote.AskVolume1, isPush);
            quote.BidVolume1 = GetVolumeValue(data, QuoteFields.bid_count_1, oldQuote.BidVolume1, isPush);

            quote.UpperLimitPx = GetQuoteDicValue(data, QuoteFields.upperlim, oldQuote.UpperLimitPx, isPush);
            quote.LowerLimitPx = GetQuoteDicValue(data, QuoteFields.lowerlim, oldQuote.LowerLimitPx, isPush);

            quote.PrePosition = GetVolumeValue(data, QuoteFields.pre_posistion, oldQuote.PrePosition, isPush);
            quote.Position = GetVolumeValue(data, QuoteFields.position, oldQuote.Position, isPush);
            // Derived from the two positions. Position 1500 and PrePosition 1200 give 300, and the
            // result is negative when the position has fallen.
            quote.TodayPosition = quote.Position - quote.PrePosition;
            //成交量
            quote.Volume = GetVolumeValue(data, QuoteFields.transaction_volume_shou, oldQuote.Volume, isPush);

            quote.PreClosePx = GetQuoteDicValue(data, QuoteFields.prev_close, oldQuote.PreClosePx, isPush);
            quote.SettlementPx = GetQuoteDicValue(data, QuoteFields.settlement_price, oldQuote.SettlementPx, isPush);

            return quote;
        }

        /// <summary>
        /// The double result is cast to int, which truncates toward zero: 12.9 becomes 12.
        /// </summary>
        private int GetVolumeValue(Dictionary<Field, object> datalist, QuoteField field, double oldQuote, bool isPush = false)
        {
            return (int)GetQuoteDicValue(datalist, field, oldQuote, isPush);
        }

        /// <summary>
        /// Picks a field value by three rules. An absent field returns the old value. On a push, a
        /// raw double flagged by IsPushNoUpdate also returns the old value. Any NaN that remains
        /// becomes 0. The NaN check runs after that substitution, so a NaN old value also ends up
        /// as 0.
        /// </summary>
        private double GetQuoteDicValue(Dictionary<Field, object> datalist, QuoteField field, double oldQuote, bool isPush = false)
        {
            double value = 0;
            if (!datalist.ContainsKey(field))
            {
                value = oldQuote;
            }
            else
            {
                object fieldvalue = datalist[field];
                value = datalist[field].ValueAsDouble();

                if (isPush)
                {
                    // Only boxed doubles are tested. Other types converted by ValueAsDouble pass
                    // through unchanged.
                    if (fieldvalue is double && (fieldvalue.ValueAsDouble().IsPushNoUpdate()))
                    {
                        value = oldQuote;
                    }
                }
                if (double.IsNaN(value))
                {
                    value = 0;
                }
            }


            return value;
        }


        #endregion
        #region 资源回收
        /// <summary>
        /// Stops every stored job regardless of product type, unlike UnSubscribeQuote, then empties
        /// the map.
        /// </summary>
        public void Dispose()
        {
            foreach (KeyValuePair<Security, DataPushJob> job in _pushJobs)
            {
                job.Value.Stop();
            }
            _pushJobs.Clear();
        }
        #endregion
    }
}
